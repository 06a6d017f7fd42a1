/*
 * Maps removal event types to stored transform objects through two lists that are matched by
 * index.
 */
using System;
using System.Collections;


namespace Hexcentric
{
	public class CRemovalSetups
	{
		private ArrayList m_clTypes = new ArrayList();
		private ArrayList m_clObjs = new ArrayList();

		/// <summary>
		/// Returns null for a type that was never added; after duplicate adds, IndexOf finds the
		/// first entry.
		/// </summary>
		public CCreateTransformMod GetRemObj(ERemovalEventTypes eType)
		{
			int iInd = m_clTypes.IndexOf(eType);

			if (-1 == iInd)
				return null;
			return (CCreateTransformMod)(m_clObjs[iInd]);
		}
		/// <summary>
		/// Both lists grow together, so an index into one names the matching entry in the other.
		/// </summary>
		public void AddType(ERemovalEventTypes eType, CCreateTransformMod clObjStore)
		{
			m_clTypes.Add(eType);
			m_clObjs.Add(clObjStore);
		}
		/// <summary>
		/// Matching is exact and case-sensitive; any other string, including null, throws.
		/// </summary>
		public static ERemovalEventTypes StringToType(string clString)
		{
			if ("Falling" == clString)
				return ERemovalEventTypes.Falling;
			else if ("Burning" == clString)
				return ERemovalEventTypes.Burning;
			else if ("Melting" == clString)
				return ERemovalEventTypes.Melting;
			else
				throw new Exception("String not handled.");
		}
	}
}
