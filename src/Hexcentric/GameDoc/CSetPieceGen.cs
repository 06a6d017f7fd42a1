/*
 * Holds one CPieceGenerator reference, starting null, as a set tagged PieceGenSet.
 */
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	public class CSetPieceGen : CBaseSet
	{
        public CSetPieceGen()
        {
            m_eType = ESetType.PieceGenSet;
        }

        public CPieceGenerator m_clPieceGen = null;
	}
}
