using System;
using System.Collections;

namespace Hexcentric
{
	/// <summary>
	/// Instances of this class contain the ids and numbers
	/// of object that need to be created in an instance of
	/// a CObjectManager.  This gets written implicitly out
	/// to the level files.
	/// </summary>
	public class CObjsToCreate
	{	
		private ArrayList m_clObjectTypes = null;
		private ArrayList m_clObjectCounts = null;

		public CObjsToCreate()
		{
			m_clObjectTypes = new ArrayList();
			m_clObjectCounts = new ArrayList();
		}

		public void Clear()
		{
			m_clObjectCounts.Clear();
			m_clObjectTypes.Clear();
		}

		public void AddObjects( EObjectTypes eType, int iCount, bool bReletive )
		{
			int iInd = m_clObjectTypes.IndexOf( eType );

			if( -1 == iInd )
			{	
				m_clObjectCounts.Add( iCount );
				m_clObjectTypes.Add( eType );			
			}
			else
			{
				if( bReletive )
				{
					m_clObjectCounts[iInd] = (int)m_clObjectCounts[iInd] + iCount;
				}
				else
				{
					m_clObjectCounts[iInd] = iCount;
				}

			}
		}

		public void CreateObjects( CObjectManager clObjM, CObjFiles clObjsData )
		{
			for( int i = 0; i < m_clObjectCounts.Count; ++i )
			{
				clObjsData.SetManagerToUseObjType( (EObjectTypes)m_clObjectTypes[i], clObjM );
				clObjM.CreateObjects( (EObjectTypes)m_clObjectTypes[i], (int)m_clObjectCounts[i] );
			}
		}
	}

}
