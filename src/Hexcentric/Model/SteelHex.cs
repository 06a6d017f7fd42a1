using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CSteelHex.
    /// 
    /// Used to store the hexagons that can be totally destroyed by acid,
    /// and also are unaffected by explosions and that sort of thing.
	/// </summary>
	public class CSteelHex : CBaseHex
    {
        int m_iMeltNeeded; //The number of melts to get rid of this piece
                                    //Default is zero, which is unreachable
                                    //by specific acid hexes

		public CSteelHex()
            :
            base()
		{
			m_eObjType = EObjectTypes.STEEL_PIECE;
            m_iMeltNeeded = 0;
            m_bLinkable = false;
		}

        #region Get/set methods
        public int GSMeltNeeded
        {
            get
            {
                return m_iMeltNeeded;
            }
            set
            {
                m_iMeltNeeded = value;
            }
        }
        #endregion

	}
}
