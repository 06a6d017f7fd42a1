/*
 * Pools game objects by type. For each type registered through AddObjectType, four parallel lists
 * at the same index hold the type ID, a free list, an active list and the number of objects
 * created so far. CreateObjects fills a type's free list once, the Get methods move the first free
 * object onto the active list, and ReinsertObject moves an object back by matching its Index. When
 * the free list is empty, most typed getters add four more objects and retry, but game pieces and
 * piece segments return null instead. A type must be registered before it is created or requested,
 * and Dispose clears the lists and disposes the texture manager.
 */
using System;
using System.Collections;

namespace Hexcentric
{
	/// <summary>
	/// This class should be ignorent of the types of objects it contains.
	/// Every object contains an ID and have a function that returns it.  The
	/// CObjectManager is instantiated with a list of the types of objects it can
	/// contain.  The object manager has a lists of the objects it contains.  For
	/// each type in the list of types that this object manager contains it has a list
	/// of the objects in the scene.  One of them will be the free objects, ie objects
	/// that have been created but currently not used.  Another one will be the objects
	/// that are being used. 
	/// Objects can be requested by type.  These objects are removed from the list of
	/// free objects and placed into the list of objects being used.
	/// </summary>
	public class CObjectManager : System.IDisposable
	{
		private CMeshManager m_clMeshManager = null;
		private CTextureManager m_clTextureManager = null;
		/// <summary>
		/// The position of a type in this list is the key into the free, active and count lists.
		/// AddObjectType appends to all four lists together, so they stay aligned.
		/// </summary>
		private ArrayList m_clObjIDs = null;
		private ArrayList m_clFreeObjects = null;
		private ArrayList m_clActiveObjects = null;
		/// <summary>
		/// Holds boxed ints: how many objects of the type have been created. IncreaseTypeCount also
		/// uses this as the first Index to give new objects.
		/// </summary>
		private ArrayList m_clObjCounts = null;

		public CObjectManager()
		{
			m_clObjIDs = new ArrayList();
			m_clFreeObjects = new ArrayList();
			m_clActiveObjects = new ArrayList();
			m_clObjCounts = new ArrayList();
		}

		/// <summary>
		/// Registering a type that is already present returns false and leaves every list
		/// unchanged.
		/// </summary>
		public bool AddObjectType( EObjectTypes eID )
		{
			int iInd = GetIndOfType( eID );
			if( -1 != iInd )
			{
				return false;
			}
			m_clObjIDs.Add( eID );
			m_clActiveObjects.Add( new ArrayList() );
			m_clFreeObjects.Add( new ArrayList() );
			m_clObjCounts.Add( 0 );
			return true;
		}

		/// <summary>
		/// Creates a number of objects of the same type.  It is expected that these
		/// objects share meshs and textures.
		/// </summary>
		public bool CreateObjects( EObjectTypes eID, int iNumCreate )
		{	
			int iInd = GetIndOfType( eID );
			if( -1 == iInd )
			{
				return false;
			}

			/// this function can only create objects on the first call.
			int iExistingObjs = (int )m_clObjCounts[iInd];
			// A non-zero count means objects were already created, so a second call for the same
			// type is rejected.
			if( 0 != iExistingObjs )
			{
				return false;
			}

			// For game pieces, steel pieces and segments, the helper's result is returned. For the
			// other types the helper's result is ignored and true is returned.
			if( EObjectTypes.GAME_PIECE == eID )
			{
				return CreateGamePieces( iNumCreate );
			}
			else if( EObjectTypes.STEEL_PIECE == eID )
			{
				return CreateSteelPieces( iNumCreate );
			}
			else if( EObjectTypes.PIECE_SEGMENT == eID )
			{
				return CreatePieceSegments( iNumCreate );
			}
			else if( EObjectTypes.FIRE_ITEM == eID )
			{
				CreateFireItems( iNumCreate );
			}
			else if( EObjectTypes.BOMB_ITEM == eID )
			{
				CreateBombItems( iNumCreate );
			}
			else if( EObjectTypes.ACID_ITEM == eID )
			{
				CreateAcidItems( iNumCreate );
			}
			else if( EObjectTypes.MYSTERY_PIECE == eID )
			{
				CreateMysteryPieces( iNumCreate );
			}
			else if( EObjectTypes.MAGIC_PIECE == eID )
			{
				CreateMagicPieces( iNumCreate );
			}
			else if( EObjectTypes.LINK_REQ_PIECE == eID )
			{
				CreateLinkReqPieces( iNumCreate );
			}
			else if( EObjectTypes.PLACEMENT_REQ_PIECE == eID )
			{
				CreatePlacementReqPieces( iNumCreate );
			}
			else if( EObjectTypes.ATTACK_ITEM == eID )
			{
				CreateAttackItems( iNumCreate );
			}
			else	
			{
				// This is reached only for a type that is registered but has no branch here. The
				// type stays registered with a count of 0.
				throw new Exception( "Object type not handled: " + eID.ToString() );
			}
			
			return true;
		}

		private bool CreateGamePieces( int iNumCreate )
		{
			// A count of zero or less returns false and leaves the count at 0, so a later
			// CreateObjects call for this type is still allowed.
			if( 0 >= iNumCreate )
			{
				return false;
			}

			int iType = GetIndOfType( EObjectTypes.GAME_PIECE );
			if( -1 == iType )
			{
				return false;
			}

			ArrayList clGP = (ArrayList )m_clFreeObjects[iType];				

			for( int i = 0; iNumCreate > i; ++i )
			{
				CBaseHex clGamePiece = new CBaseHex();
				// Index is the creation position, 0 to n-1 within the type. ReinsertObject finds
				// objects by this value, so it must be unique per type.
				clGamePiece.Index = i;
				clGP.Add( clGamePiece );
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		private bool CreateSteelPieces( int iNumCreate )
		{
			if( 0 >= iNumCreate )
			{
				return false;
			}

			int iType = GetIndOfType( EObjectTypes.STEEL_PIECE );
			if( -1 == iType )
			{
				return false;
			}

			ArrayList clSP = (ArrayList )m_clFreeObjects[iType];				
			for( int i = 0; iNumCreate > i; ++i )
			{
				CBaseHex clSteelPiece = new CSteelHex();
				clSteelPiece.Index = i;
				clSP.Add( clSteelPiece );
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		public bool CreatePieceSegments( int iNumCreate )
		{	
			// This helper and the ones below skip the checks done for game and steel pieces. With
			// iNumCreate of zero or less the loop adds nothing, and that value is still stored as
			// the count.
			int iType = GetIndOfType( EObjectTypes.PIECE_SEGMENT );
			ArrayList clPS = (ArrayList)m_clFreeObjects[iType];				
			for( int i = 0; iNumCreate > i; ++i )
			{
				CPieceSegment clSegment = new CPieceSegment();	
				clSegment.Index = i;
				clPS.Add( clSegment );
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		public bool CreateFireItems( int iNumCreate )
		{	
			int iType = GetIndOfType( EObjectTypes.FIRE_ITEM );
			ArrayList clFI = (ArrayList)m_clFreeObjects[iType];

			for( int i = 0; iNumCreate > i; ++i )
			{
				CFireItem clItem = new CFireItem();
				clItem.Index = i;
				clFI.Add( clItem ); 
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		public bool CreateBombItems( int iNumCreate )
		{	
			int iType = GetIndOfType( EObjectTypes.BOMB_ITEM );
			ArrayList clBombs = (ArrayList)m_clFreeObjects[iType];

			for( int i = 0; iNumCreate > i; ++i )
			{
				CBombItem clBomb = new CBombItem();
				clBomb.Index = i;
				clBombs.Add( clBomb );
			}

			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		public bool CreateAttackItems( int iNumCreate )
		{	
			int iType = GetIndOfType( EObjectTypes.ATTACK_ITEM );
			ArrayList clItems = (ArrayList )m_clFreeObjects[iType];

			for( int i = 0; iNumCreate > i; ++i )
			{
				CAttackItem clItem = new CAttackItem();
				clItem.Index = i;
				clItems.Add( clItem );
				
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		public bool CreateAcidItems( int iNumCreate )
		{	
			int iType = GetIndOfType( EObjectTypes.ACID_ITEM );
			ArrayList clAIs = (ArrayList )m_clFreeObjects[iType];

			for( int i = 0; iNumCreate > i; ++i )
			{
				CAcidItem clAI = new CAcidItem();
				clAI.Index = i;
				clAIs.Add( clAI );
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		public bool CreateMysteryPieces( int iNumCreate )
		{
			int iType = GetIndOfType( EObjectTypes.MYSTERY_PIECE );
			ArrayList clMPs = (ArrayList )m_clFreeObjects[iType];

			for( int i = 0; iNumCreate > i; ++i )
			{
				CMysteryPiece clItem = new CMysteryPiece();
				clItem.Index = i;
				clMPs.Add( clItem );
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;

		}

		public bool CreateMagicPieces( int iNumCreate )
		{
			int iType = GetIndOfType( EObjectTypes.MAGIC_PIECE );
			ArrayList clMPs = (ArrayList )m_clFreeObjects[iType];

			for( int i = 0; iNumCreate > i; ++i )
			{
				CMagicPiece clItem = new CMagicPiece();
				clItem.Index = i;
				clMPs.Add( clItem );
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		public bool CreateLinkReqPieces( int iNumCreate )
		{
			int iType = GetIndOfType( EObjectTypes.LINK_REQ_PIECE );
			ArrayList clLRPs = (ArrayList )m_clFreeObjects[iType];

			for( int i = 0; iNumCreate > i; ++i )
			{
				CLinkReqPiece clItem = new CLinkReqPiece();
				clItem.Index = i;
				clLRPs.Add( clItem );
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		public bool CreatePlacementReqPieces( int iNumCreate )
		{
			int iType = GetIndOfType( EObjectTypes.PLACEMENT_REQ_PIECE );
			ArrayList clPRPs = (ArrayList )m_clFreeObjects[iType];

			for( int i = 0; iNumCreate > i; ++i )
			{
				CPlacementReqPiece clItem = new CPlacementReqPiece();
				clItem.Index = i;
				clPRPs.Add( clItem );
			}
			m_clObjCounts[iType] = iNumCreate;
			return true;
		}

		private int GetIndOfType( EObjectTypes eType )
		{
			// Linear scan over registered types. The position found is the index into the parallel
			// lists, and -1 means the type is not registered.
			for( int i = 0; i < m_clObjIDs.Count; ++i )
			{
				if((EObjectTypes)m_clObjIDs[i] == eType )
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// This object shouldn't know that it is CBaseObj.
		/// We need a generic way of getting an object from
		/// LV1 and LV2.
		/// Checks objects that are free, returns that object.
		/// </summary>
		private object GetObject( EObjectTypes eType )
		{
			int iInd = GetIndOfType( eType );
			if( -1 == iInd )
			{
				throw new Exception( "Object type requested that isn't stored in the CObjectManager." );
			}

			ArrayList clFreeObjects = (ArrayList )m_clFreeObjects[iInd];
			// An empty free list returns null without touching either list. Growing the pool is
			// left to the caller (GetObj).
			if( 0 >= clFreeObjects.Count )
			{
				return null;
			}
			// Objects are taken from the front, while ReinsertObject appends to the back. For
			// example, free [0,1,2] gives out 0 and leaves [1,2]; reinserting 0 gives [1,2,0].
			object clRetObject = clFreeObjects[0];
			ArrayList clActiveObjects = (ArrayList )m_clActiveObjects[iInd];
			clActiveObjects.Add( clRetObject );
			clFreeObjects.RemoveAt(0);
			return clRetObject;
		}

		public CBaseHex GetGamePiece()
		{
			// Calls GetObject directly, so this pool never grows and returns null once all game
			// pieces are active.
			return (CBaseHex )GetObject( EObjectTypes.GAME_PIECE );
		}
		public CSteelHex GetSteelHex()
		{	
			return (CSteelHex )GetObj( EObjectTypes.STEEL_PIECE );
		}

		public CLinkReqPiece GetLinkReqPiece()
		{	
			return (CLinkReqPiece )GetObj( EObjectTypes.LINK_REQ_PIECE );
		}

		public CPlacementReqPiece GetPlacementReqPiece()
		{	
			return (CPlacementReqPiece )GetObj( EObjectTypes.PLACEMENT_REQ_PIECE );
		}

		public CBombItem GetBombItem()
		{	
			return (CBombItem )GetObj( EObjectTypes.BOMB_ITEM );
		}

		/// <summary>
		/// Every type here must derive from CBaseHex for the return type to hold. PIECE_SEGMENT has
		/// no branch and throws.
		/// </summary>
		private CBaseHex CreateType( EObjectTypes eType )
		{
			if( EObjectTypes.GAME_PIECE == eType )
				return new CBaseHex();
			else if( EObjectTypes.STEEL_PIECE == eType )
				return new CSteelHex();
			else if( EObjectTypes.FIRE_ITEM == eType )
				return new CFireItem();
			else if( EObjectTypes.BOMB_ITEM == eType )
				return new CBombItem();
			else if( EObjectTypes.ACID_ITEM == eType )
				return new CAcidItem();
			else if( EObjectTypes.MYSTERY_PIECE == eType )
				return new CMysteryPiece();
			else if( EObjectTypes.MAGIC_PIECE == eType )
				return new CMagicPiece();
			else if( EObjectTypes.LINK_REQ_PIECE == eType )
				return new CLinkReqPiece();
			else if( EObjectTypes.PLACEMENT_REQ_PIECE == eType )
				return new CPlacementReqPiece();
			else if( EObjectTypes.ATTACK_ITEM == eType )
				return new CAttackItem();
			else
				throw new Exception( "Unhandled type " + eType.ToString() );
		}

		/// <summary>
		/// Adds four more free objects of the given type.
		/// </summary>
		private void IncreaseTypeCount( EObjectTypes eType )
		{
			int iType = GetIndOfType( eType );
			ArrayList clFreeVals = (ArrayList)m_clFreeObjects[iType];
			int iTimes = 4;
			// Creates four objects, with Index running on from the current count. With a count of
			// 10, the new objects get Index 10 to 13 and the count becomes 14, so indexes stay
			// unique within the type.
			for( int i = (int )m_clObjCounts[iType]; (iTimes+(int )m_clObjCounts[iType]) > i; ++i )
			{				
				CBaseHex clObj = CreateType( eType );
				clObj.Index = i;
				clFreeVals.Add( clObj );
			}
			m_clObjCounts[iType] = (int )m_clObjCounts[iType] +iTimes;
		}

		private CBaseHex GetObj( EObjectTypes eType )
		{
			// GetObject throws for an unregistered type. When the free list is merely empty, the
			// pool grows by four and is asked once more, which then finds a free object.
			CBaseHex clRet = (CBaseHex )GetObject( eType );
			int iType = GetIndOfType( eType );
			if( null == clRet && -1 != iType )
			{
				IncreaseTypeCount( eType );
				clRet = (CBaseHex )GetObject( eType );
			}
			return clRet;
		}

		public CAcidItem GetAcidItem()
		{	
			return (CAcidItem )GetObj( EObjectTypes.ACID_ITEM );
		}

		public CAttackItem GetAttackItem()
		{	
			return (CAttackItem )GetObj( EObjectTypes.ATTACK_ITEM );
		}

		public CFireItem GetFireItem()
		{	
			return (CFireItem )GetObj( EObjectTypes.FIRE_ITEM );
		}

		public CMysteryPiece GetMysteryPiece()
		{	
			return (CMysteryPiece )GetObj( EObjectTypes.MYSTERY_PIECE );
		}

		public CMagicPiece GetMagicPiece()
		{	
			return (CMagicPiece )GetObj( EObjectTypes.MAGIC_PIECE );
		}

		public CPieceSegment GetPieceSegment()
		{	
			// Piece segments bypass GetObj and have no CreateType branch, so an exhausted pool
			// returns null rather than growing.
			object clObj = GetObject( EObjectTypes.PIECE_SEGMENT );
			if( null == clObj )
			{
				return null;
			}
			return (CPieceSegment )clObj;
		}

		/// <summary>
		/// Takes an object previously aquired in a get and places it back into
		/// its free list.
		/// </summary>
		public void ReinsertObject( CBaseObj clObj )
		{
			if( null == clObj )
			{
				throw new Exception( "Attempted to insert a null object into the CObjectManager." );
			}

			// The object's own Type property selects which active and free lists to search.
			int iType = GetIndOfType( clObj.Type );

			if( -1 == iType )
			{
				throw new Exception( "Object type to insert isn't stored in the CObjectManager." );
			}

			ArrayList clActiveObjects = (ArrayList)m_clActiveObjects[iType];

			int iInd = 0;
			// Matching is by Index, not by reference, and it is the stored instance that moves to
			// the free list. The method returns right after RemoveAt, so the enumeration never
			// continues over the changed list.
			foreach( object clVal in clActiveObjects )
			{
				if( ((CBaseObj)clVal).Index == clObj.Index )
				{
					((ArrayList )m_clFreeObjects[iType]).Add( clVal );
					clActiveObjects.RemoveAt( iInd );
					return;
				}
				++iInd;
			}
			// Reached when no active object of the type has this Index, for example when the same
			// object is reinserted twice.
			throw new Exception( "Object to insert isn't stored in the CObjectManager." );
		}

		public CTextureManager GSTextureManager
		{
			get { return m_clTextureManager; }
			set { m_clTextureManager = value; }
		}

		public CMeshManager GSMeshManager
		{
			get { return m_clMeshManager; }
			set { m_clMeshManager = value; }
		}

		#region IDisposable Members

		/// <summary>
		/// Clears and releases the lists and disposes the texture manager, while the mesh manager
		/// reference is left as it is. Any later Get, Create or Reinsert call would dereference a
		/// null list.
		/// </summary>
		public void Dispose()
		{
			if( null != m_clObjIDs )
			{
				m_clObjIDs.Clear();
				m_clObjIDs = null;
			}
			if( null != m_clFreeObjects )
			{
				m_clFreeObjects.Clear();
				m_clFreeObjects = null;
			}
			if( null != m_clActiveObjects )
			{
				m_clActiveObjects.Clear();
				m_clActiveObjects = null;
			}
			if( null != m_clObjCounts )
			{
				m_clObjCounts.Clear();
				m_clObjCounts = null;
			}

			if( null != m_clTextureManager )
			{
				m_clTextureManager.Dispose();
				m_clTextureManager = null;
			}

		}

		#endregion
	}
}
