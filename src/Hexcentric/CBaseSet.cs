/*
 * A set object records its kind in an ESetType value, which its constructor sets and GetObjType
 * reads back.
 */
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CBaseSet.
	/// </summary>
	public class CBaseSet
	{
        public enum ESetType
        {
            BaseSet,
            BoardHandlerSet,
            DetSpawnSet,
            PieceGenSet,
            InputSet,
        }

        public CBaseSet()
		{        
            m_eType = ESetType.BaseSet;
		}
        public ESetType GetObjType()
        {
            return m_eType;
        }

        /// <summary>
        /// Each subclass constructor overwrites the BaseSet default here.
        /// </summary>
        protected ESetType m_eType;
	}
}
