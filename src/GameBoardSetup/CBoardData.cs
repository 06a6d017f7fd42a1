using System.Collections;

namespace Hexcentric
{
	/// <summary>
	/// A level's board: its size and the segments set up on it at the start (null when there are none).
	/// </summary>
	public class CBoardData
	{
		public int m_iW;
		public int m_iH;
		public CBoardInitObjects m_clInits = null;
	}

	/// <summary>
	/// The board's initial segments, in file order.
	/// </summary>
	public class CBoardInitObjects
	{
		private ArrayList m_clSetupValues = new ArrayList(); // of CSegmentSetup

		public CBoardInitObjects()
		{
		}

		public void AddSetupValue(CSegmentSetup clSetup)
		{ m_clSetupValues.Add(clSetup); }

		public ArrayList GSetupValues
		{ get { return m_clSetupValues; } }
	}

	/// <summary>
	/// A described piece: its type and segment IDs (null: random colours, one: all six alike, six: one per side).
	/// </summary>
	public class CHexSetup
	{
		public EObjectTypes m_eHexTypeID;
		public int[] m_aSegments = null;
	}
}
