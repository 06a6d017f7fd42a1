/*
 * Defines an exception that carries an ENetworkMessage code naming the network error.
 */
using System;

namespace Hexcentric.Networking
{
    class NetworkException : Exception
    {
        public ENetworkMessage m_eErrorType;

        public NetworkException(ENetworkMessage eType)
        {
            m_eErrorType = eType;
        }
    }

}
