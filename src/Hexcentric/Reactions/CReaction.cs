namespace Hexcentric
{
	/// <summary>
	/// One reaction of the character: a sprite shown for m_fTime seconds (0 = until another event reaction starts).
	/// </summary>
	public class CReaction
	{
		// Game events a reaction answers to (the order of the event blocks in ReactionData.txt)
		public enum EDataType
		{
			JUST_START_GAME,
			ATTACK_ACTIVE,
			WIN_GAME,
			LOSE_GAME
		}

		public float m_fTime;
		public CBaseSprite m_clSprite = null;
	}
}
