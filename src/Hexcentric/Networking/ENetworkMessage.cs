/*
 * Network status values; NoError is the zero value an unset field holds.
 */
namespace Hexcentric.Networking
{
    public enum ENetworkMessage
    {
        NoError,
		LostServer,
		LostOpponent,
		NoServerFound,
		WaitingForConnection,
		NetworkGameEnded,
    }
}
