namespace Hexcentric
{
    public enum EObjectTypes
    {
        NONE,
        PIECE_SEGMENT,
        GAME_PIECE,
        STEEL_PIECE,
        FIRE_ITEM,
        BOMB_ITEM,
        MYSTERY_PIECE,
        MAGIC_PIECE,
        ACID_ITEM,
        LINK_REQ_PIECE,
        PLACEMENT_REQ_PIECE,
        ATTACK_ITEM,
    }
}
