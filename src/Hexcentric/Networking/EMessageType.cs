/*
 * Kinds of network message; None comes first, so it is the zero default.
 */
namespace Hexcentric.Networking
{
	public enum EMessageType
	{
		None,
		PlayerLostGame,
		PlayerWonGame,
		PlayerAttacks,
		PlayerAttacked,
		PlayerStartGame,
		PlayerDisconnected,
		LostServer,
		ReactionData,
		RandSeed,
		BoardDescrip,
	}
}
