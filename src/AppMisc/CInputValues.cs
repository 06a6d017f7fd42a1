/*
 * Stores eight key bindings indexed by EKeyTypes; Pause and Menu both name slot 7.
 */
using System.Windows.Forms;

namespace Hexcentric.MiscAppObjs
{
    public class CInputValues
    {
		public enum EKeyTypes
        {
			Up = 0,
			Left = 1,
			Down = 2,
			Right = 3,
			RotLeft = 4,
			RotRight = 5,
			Set = 6,
			Pause = 7,
			Menu = 7
        }
		public enum EAction
		{
			Action1 = 0,
			Action2 = 1,
			Action3 = 2,
			Action4 = 3,
			Action5 = 4,
			Action6 = 5,
			Action7 = 6,
			Pause = 7
		}
		public Keys[] m_aInputVals;

        public CInputValues()
        { m_aInputVals = new Keys[8]; }

		/// <summary>
		/// If the key is already bound in some slot, the two slots exchange keys: with Up=W and
		/// Down=S, SetKey(Down, W) gives Up=S and Down=W.
		/// </summary>
		public void SetKey(EKeyTypes eType, Keys eValue)
		{
			int iType = (int)eType;

			for (int i = 0; i < m_aInputVals.Length; i++)
			{
				if (eValue == m_aInputVals[i])
				{
					m_aInputVals[i] = m_aInputVals[iType];
					m_aInputVals[iType] = eValue;
					return;
				}
			}
			m_aInputVals[iType] = eValue;
		}
    }
}
