/*
 * Turns loaded object descriptions into per-type data with their meshes and textures loaded. The
 * base SetObjDefaults loads the mesh and texture through the managers and keeps the described
 * transform. Each subclass has its own SetObjDefaults overload taking its own load type, which
 * calls the base version first and then copies its values or loads extra textures. Arrays and
 * lists stay null until SetObjDefaults runs, so the getters need it called first.
 * CLockedBaseHexData counts unlocked colours and the chosen arrangement, and CreateWithUnlocked
 * hands out a reduced CBaseHexData copy.
 */
using System;
using System.Collections;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// What the piece generator builds one object type from: the resources an ObjData file names, loaded.
	/// Mesh, texture and transform are shared by most types; a file without one leaves it empty.
	/// </summary>
	public abstract class CBaseObjectData
	{
		/// <summary>
		/// Holds NO_MESH with index -1 when the description names no mesh.
		/// </summary>
		public SMeshID m_stMeshID;
		public CTexture m_clTexture = null;
		public CTransform m_clTransform = null;

		/// <summary>
		/// Set once by each subclass constructor and never changed afterwards.
		/// </summary>
		private EObjectTypes m_eType;

		protected CBaseObjectData(EObjectTypes eType)
		{ m_eType = eType; }

		public EObjectTypes GType
		{ get { return m_eType; } }

		public void SetObjDefaults(CLoadObjData clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			m_stMeshID = LoadMesh(clLoad.m_clMesh, clD3D, clMeshM, clTexM);
			m_clTexture = LoadTexture(clLoad.m_clTexture, clD3D, clTexM);
			// The reference is kept, not copied, so this data and the load object share one
			// CTransform.
			m_clTransform = clLoad.m_clTransform;
		}

		// Loads a mesh from MeshData/ (no name: no mesh).
		protected static SMeshID LoadMesh(string clFile, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			// These defaults are what is returned when no file is named; with a name, GetMeshID
			// overwrites them after the mesh is added.
			SMeshID stID = new SMeshID();
			stID.eType = EMeshType.NO_MESH;
			stID.iInd = -1;
			if (null != clFile)
			{
				clMeshM.AddStaticXMesh(clFile, clD3D, clTexM);
				clMeshM.GetMeshID(clFile, out stID);
			}
			return stID;
		}

		// Loads a texture from MeshData/ (no name: null).
		protected static CTexture LoadTexture(string clFile, Device clD3D, CTextureManager clTexM)
		{
			// The texture is added under its file name and then fetched back by that same name.
			clTexM.AddTexture(clFile, clD3D, false);
			return clTexM.GetTexture(clFile);
		}

		// Value to texture pairs (DictionaryEntry int -> CTexture).
		protected static ArrayList LoadTexAndVals(int[] aVals, string[] aFiles, Device clD3D, CTextureManager clTexM)
		{
			ArrayList clRet = new ArrayList();
			// Values and files are paired by index, so aFiles needs at least as many entries as
			// aVals.
			for (int i = 0; i < aVals.Length; ++i)
				clRet.Add(new DictionaryEntry(aVals[i], LoadTexture(aFiles[i], clD3D, clTexM)));
			return clRet;
		}
	}

	public class CBaseHexData : CBaseObjectData
	{
		public float m_fHexSideLength;
		public int[] m_aSegIDs = null;			// colours, the last one the blank non-linkable segment
		public CTexture[] m_aTextures = null;	// one per segment ID

		protected int[][] m_aArraingments = null;	// each 6 indices into the 3 colours a piece is dealt
		protected int m_iArraingment = -1;			// -1: random arrangements

		public CBaseHexData() : base(EObjectTypes.GAME_PIECE)
		{
		}

		public void SetObjDefaults(CLoadBaseHexData clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			base.SetObjDefaults(clLoad, clD3D, clMeshM, clTexM);
			m_fHexSideLength = clLoad.m_fHexSideLength;
			m_aSegIDs = clLoad.m_aSegIDs;
			// One texture per segment ID, so m_aSegTextures must be at least as long as m_aSegIDs.
			m_aTextures = new CTexture[m_aSegIDs.Length];
			for (int i = 0; i < m_aTextures.Length; ++i)
				m_aTextures[i] = LoadTexture(clLoad.m_aSegTextures[i], clD3D, clTexM);
			m_aArraingments = clLoad.m_aArraingments;
			// The first arrangement is chosen when any exist; with none, -1 selects random
			// arrangements.
			m_iArraingment = (0 == m_aArraingments.Length) ? -1 : 0;
		}

		// A copy that deals only the first iNumColors colours (plus the blank).
		protected CBaseHexData CopyWithColors(int iNumColors)
		{
			CBaseHexData clRet = new CBaseHexData();
			clRet.m_stMeshID = m_stMeshID;
			clRet.m_clTransform = m_clTransform;
			clRet.m_fHexSideLength = m_fHexSideLength;
			// One extra slot for the blank. With five segment IDs [a, b, c, d, blank] and
			// iNumColors 2, the copy gets [a, b, blank] and the matching textures.
			clRet.m_aSegIDs = new int[iNumColors + 1];
			clRet.m_aTextures = new CTexture[iNumColors + 1];
			Array.Copy(m_aSegIDs, clRet.m_aSegIDs, iNumColors);
			Array.Copy(m_aTextures, clRet.m_aTextures, iNumColors);
			clRet.m_aSegIDs[iNumColors] = m_aSegIDs[m_aSegIDs.Length - 1];
			clRet.m_aTextures[iNumColors] = m_aTextures[m_aTextures.Length - 1];
			// The arrangement table is shared by reference with the source.
			clRet.m_aArraingments = m_aArraingments;
			clRet.m_iArraingment = m_iArraingment;
			return clRet;
		}

		public int[] GArraingment
		{ get { return (-1 == m_iArraingment) ? null : m_aArraingments[m_iArraingment]; } }

		/// <summary>
		/// Returns -1 when the value is not one of the segment IDs.
		/// </summary>
		public int GetIndForSegVal(int iSegVal)
		{ return Array.IndexOf(m_aSegIDs, iSegVal); }
	}

	/// <summary>
	/// Progress mode's full colour and arrangement set, of which more is dealt as the player removes pieces.
	/// </summary>
	public class CLockedBaseHexData : CBaseHexData
	{
		private const int C_START_COLORS = 2;	// the fewest the generator deals without reusing a colour
		private int m_iNumColors = C_START_COLORS;

		public void Reset()
		{
			m_iNumColors = C_START_COLORS;
			m_iArraingment = (0 == m_aArraingments.Length) ? -1 : 0;
		}

		public void UnlockColor()
		{
			// The cap excludes the blank. With five segment IDs at most four colours unlock.
			if (m_iNumColors < m_aSegIDs.Length - 1)
				++m_iNumColors;
		}

		public void UnlockArraingment()
		{
			// Does nothing once random mode is on, and stops at the last arrangement.
			if (-1 != m_iArraingment && m_iArraingment < m_aArraingments.Length - 1)
				++m_iArraingment;
		}

		/// <summary>
		/// Random mode stays until Reset picks the first arrangement again.
		/// </summary>
		public void UseRandArraingments()
		{ m_iArraingment = -1; }

		public CBaseHexData CreateWithUnlocked()
		{ return CopyWithColors(Math.Min(m_iNumColors, m_aSegIDs.Length - 1)); }
	}

	public class CPieceSegmentData : CBaseObjectData
	{
		public CPieceSegmentData() : base(EObjectTypes.PIECE_SEGMENT) {}
	}

	public class CMysteryPieceData : CBaseObjectData
	{
		public CMysteryPieceData() : base(EObjectTypes.MYSTERY_PIECE) {}
	}

	public class CSteelHexData : CBaseObjectData
	{
		public int m_iSegID;
		public int m_iMeltUnits;

		public CSteelHexData() : base(EObjectTypes.STEEL_PIECE) {}

		public void SetObjDefaults(CLoadSteelHex clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			base.SetObjDefaults(clLoad, clD3D, clMeshM, clTexM);
			m_iSegID = clLoad.m_iSegID;
			m_iMeltUnits = clLoad.m_iMeltUnits;
		}
	}

	public class CMagicPieceData : CBaseObjectData
	{
		public int m_iSegVal;

		public CMagicPieceData() : base(EObjectTypes.MAGIC_PIECE) {}

		public void SetObjDefaults(CLoadMagicPieceData clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			base.SetObjDefaults(clLoad, clD3D, clMeshM, clTexM);
			m_iSegVal = clLoad.m_iSegVal;
		}
	}

	public class CFireItemData : CBaseObjectData
	{
		public float m_fDispP;
		public float m_fBurnTime;

		public CFireItemData() : base(EObjectTypes.FIRE_ITEM) {}

		public void SetObjDefaults(CLoadFireItem clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			base.SetObjDefaults(clLoad, clD3D, clMeshM, clTexM);
			m_fDispP = clLoad.m_fDispP;
			m_fBurnTime = clLoad.m_fBurnTime;
		}
	}

	public class CBombItemData : CBaseObjectData
	{
		public float m_fDispP;
		public Vector3 m_stDistDraw;
		public float m_fFuseTime;

		public CBombItemData() : base(EObjectTypes.BOMB_ITEM) {}

		public void SetObjDefaults(CLoadBombItem clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			base.SetObjDefaults(clLoad, clD3D, clMeshM, clTexM);
			m_fDispP = clLoad.m_fDispP;
			m_stDistDraw = clLoad.m_stDistDraw;
			m_fFuseTime = clLoad.m_fFuseTime;
		}
	}

	public class CAcidItemData : CBaseObjectData
	{
		public float m_fMeltTime;

		public CAcidItemData() : base(EObjectTypes.ACID_ITEM) {}

		public void SetObjDefaults(CLoadAcidItem clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			base.SetObjDefaults(clLoad, clD3D, clMeshM, clTexM);
			m_fMeltTime = clLoad.m_fMeltTime;
		}
	}

	public class CLinkReqPieceData : CBaseObjectData
	{
		/// <summary>
		/// One generator is shared by all instances.
		/// </summary>
		private static Random m_clRand = new Random();
		private ArrayList m_clTexAndVals = null; // DictionaryEntry: link requirement -> symbol texture

		public CLinkReqPieceData() : base(EObjectTypes.LINK_REQ_PIECE) {}

		public void SetObjDefaults(CLoadLinkReqPieceData clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			base.SetObjDefaults(clLoad, clD3D, clMeshM, clTexM);
			m_clTexAndVals = LoadTexAndVals(clLoad.m_aReqs, clLoad.m_aReqTextures, clD3D, clTexM);
		}

		public DictionaryEntry GRandomValue
		{ get { return (DictionaryEntry)m_clTexAndVals[m_clRand.Next(m_clTexAndVals.Count)]; } }
	}

	public class CPlacementReqPieceData : CBaseObjectData
	{
		public CTexture m_clSegTexture = null;
		public int m_iSegID;
		public ArrayList m_clTexAndVals = null; // DictionaryEntry: placements left -> symbol texture

		public CPlacementReqPieceData() : base(EObjectTypes.PLACEMENT_REQ_PIECE) {}

		public void SetObjDefaults(CLoadPlacementReqPieceData clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			base.SetObjDefaults(clLoad, clD3D, clMeshM, clTexM);
			// The segment texture is loaded separately from the base texture set by the base call.
			m_clSegTexture = LoadTexture(clLoad.m_clSegTexture, clD3D, clTexM);
			m_iSegID = clLoad.m_iSegID;
			m_clTexAndVals = LoadTexAndVals(clLoad.m_aReqs, clLoad.m_aReqTextures, clD3D, clTexM);
		}
	}

	public class CAttackItemData : CBaseObjectData
	{
		private SMeshID[] m_aSymbolMeshes = null;		// by CAttackItem.EAttackTypes
		private CTexture[] m_aSymbolTextures = null;

		public CAttackItemData() : base(EObjectTypes.ATTACK_ITEM) {}

		public void SetObjDefaults(CLoadAttackItem clLoad, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			base.SetObjDefaults(clLoad, clD3D, clMeshM, clTexM);
			// Both arrays are sized by the mesh list, so the texture list must be at least as
			// long.
			m_aSymbolMeshes = new SMeshID[clLoad.m_aSymbolMeshes.Length];
			m_aSymbolTextures = new CTexture[clLoad.m_aSymbolMeshes.Length];
			for (int i = 0; i < m_aSymbolMeshes.Length; ++i)
			{
				// A missing mesh name leaves NO_MESH for that attack type.
				m_aSymbolMeshes[i] = LoadMesh(clLoad.m_aSymbolMeshes[i], clD3D, clMeshM, clTexM);
				m_aSymbolTextures[i] = LoadTexture(clLoad.m_aSymbolTextures[i], clD3D, clTexM);
			}
		}

		public SMeshID GetSymbolMesh(CAttackItem.EAttackTypes eType)
		{ return m_aSymbolMeshes[(int)eType]; }

		public CTexture GetSymbolTexture(CAttackItem.EAttackTypes eType)
		{ return m_aSymbolTextures[(int)eType]; }
	}
}
