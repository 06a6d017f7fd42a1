/*
 * Names three spawn start modes; FIRST_OPEN is the zero default.
 */
namespace Hexcentric
{
    public enum ESpawnStartTypes
    {
        FIRST_OPEN,
        RANDOM_STORED,
        COMPLETLY_RANDOM,
    }
}
