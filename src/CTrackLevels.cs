/*
 * Returns level names from LevelOrders.txt in line order, reopening the file on each call and
 * wrapping to the first line after the last.
 */
using System.IO;

namespace Hexcentric
{
	public class CTrackLevels
	{
		private int m_iNextLev;
		private string m_clPath;

		public CTrackLevels()
		{ m_iNextLev = 0; }
		public void GetNextLev(out int oLevInd, out string oLevel)
		{
			using (StreamReader clFile = new StreamReader(m_clPath + "LevelOrders.txt"))
			{
				if (0 == m_iNextLev)
					m_iNextLev = 1;  //send first level.

				for (int i=m_iNextLev; i>1; i--)
					clFile.ReadLine();
				oLevel = clFile.ReadLine();
				oLevInd = m_iNextLev++;
				if (null == oLevel)
				{
					Reset();
					GetNextLev(out oLevInd, out oLevel);
				}
			}
		}
		public void Reset()
		{ m_iNextLev = 0; }
		public string SPath
		{ set { m_clPath = value; } }
		public int SNextLev
		{ set { m_iNextLev = value; } }
	}
}
