/*
 * Loads per-object-type data files on demand and registers the resulting object data with a piece
 * generator. LoadTypeData maps a type to a loader method and a file name. Each loader reads its
 * file into a loader object and builds the matching data object. It has that object set its
 * defaults using the device and the mesh and texture managers, then passes it to
 * CPieceGenerator.StoreObjectData. The loader object is kept in a field, and later requests for
 * that type return at once, so each type is stored at most once per instance.
 */
using System;
using System.IO;


using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;



namespace Hexcentric
{
	public class CObjFiles
	{
		private string m_clFileName;
		/// <summary>
		/// Primary data directory; GSObjDataPath replaces it with a caller prefix plus "ObjData/".
		/// </summary>
		private string m_clObjDataPath = null;
		/// <summary>
		/// Fallback directory, used when opening a file from the primary one throws.
		/// </summary>
		private string m_clDefaultObjDataPath = null;
		/// <summary>
		/// Each loader field from here on also marks its type as already requested.
		/// </summary>
		private CLoadSteelHex m_clSteelHex = null;
		private CLoadBaseHexData m_clHexagonPiece = null;
		private CLoadPieceSegmentData m_clPieceSegment = null;
		private CLoadMysteryPieceData m_clMysteryPiece = null;
		private CLoadMagicPieceData m_clMagicPiece = null;
		private CLoadLinkReqPieceData m_clLinkReqPiece = null;
		private CLoadPlacementReqPieceData m_clPlacementReqPiece = null;
		private CLoadAcidItem m_clAcidItemPiece = null;
		private CLoadBombItem m_clBombItemPiece = null;
		private CLoadFireItem m_clFireItem = null;
		private CLoadAttackItem m_clAttackItem = null;

		public CObjFiles()
		{
			// Both defaults are relative paths, so they resolve against the process working
			// directory.
			m_clObjDataPath = "ObjData/";
			m_clDefaultObjDataPath = "ObjDataFiles/";
		}
		public void SetFile(string clFileName)
		{ m_clFileName = (string)clFileName.Clone(); }
		/// <summary>
		/// Any exception from the first open, such as a missing file, leads to a second attempt
		/// under the fallback directory; an error on that attempt goes to the caller.
		/// </summary>
		private StreamReader OpenObjFile(string clFile)
		{
			try
			{
				return new StreamReader(m_clObjDataPath + clFile);
			}
			catch
			{
				return new StreamReader(m_clDefaultObjDataPath + clFile);
			}
		}
		/// <summary>
		/// Eleven types are handled; any other value throws an exception carrying the type's name.
		/// </summary>
		public void LoadTypeData(EObjectTypes eType, Device clD3D, CPieceGenerator clPieceGen, CTextureManager clTexM, CMeshManager clMeshM)
		{
			if (EObjectTypes.STEEL_PIECE == eType)
				LoadSteelHexegonPiece(clD3D, clPieceGen, clTexM, clMeshM, "SteelHex.txt");
			else if (EObjectTypes.GAME_PIECE == eType)
				LoadHexagonPiece(clD3D, clPieceGen, clTexM, clMeshM, "BaseHex.txt");
			else if (EObjectTypes.PIECE_SEGMENT == eType)
				LoadPieceSegment(clD3D, clPieceGen, clTexM, clMeshM, "PieceSegment.txt");
			else if (EObjectTypes.FIRE_ITEM == eType)
				LoadFireItem(clD3D, clPieceGen, clTexM, clMeshM, "FireItem.txt");
			else if (EObjectTypes.BOMB_ITEM == eType)
				LoadBombItem(clD3D, clPieceGen, clTexM, clMeshM, "BombItem.txt");
			else if (EObjectTypes.MYSTERY_PIECE == eType)
				LoadMysteryPiece(clD3D, clPieceGen, clTexM, clMeshM, "MysteryPiece.txt");
			else if (EObjectTypes.MAGIC_PIECE == eType)
				LoadMagicPiece(clD3D, clPieceGen, clTexM, clMeshM, "MagicPiece.txt");
			else if (EObjectTypes.ACID_ITEM == eType)
				LoadAcidItem(clD3D, clPieceGen, clTexM, clMeshM, "AcidItem.txt");
			else if (EObjectTypes.LINK_REQ_PIECE == eType)
				LoadLinkReqPiece(clD3D, clPieceGen, clTexM, clMeshM, "LinkReqPiece.txt");
			else if (EObjectTypes.PLACEMENT_REQ_PIECE == eType)
				LoadPlacementReqPiece(clD3D, clPieceGen, clTexM, clMeshM, "PlacementReqPiece.txt");
			else if (EObjectTypes.ATTACK_ITEM == eType)
				LoadAttackItem(clD3D, clPieceGen, clTexM, clMeshM, "AttackItem.txt");
			else
				throw new Exception("Unhandled Type: " + eType.ToString());
		}
		/// <summary>
		/// Creates new texture and mesh managers with the texture path "MeshData/", which does not
		/// depend on the object data path.
		/// </summary>
		public void CreateManagers(out CTextureManager oTexM, out CMeshManager oMeshM)
		{
			oTexM = new CTextureManager();
			oTexM.GSTexturePath = "MeshData/";
			oMeshM = new CMeshManager();
			oMeshM.GSTexturePath = "MeshData/";
		}
		private void LoadPieceSegment(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			// The marker is assigned before the file is opened, so if opening or parsing throws,
			// later calls still return here without storing anything.
			if (null != m_clPieceSegment)
				return;
			m_clPieceSegment = new CLoadPieceSegmentData();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clPieceSegment.LoadDataFile(clFile);
			clFile.Close();

			CPieceSegmentData clPieceSeg = new CPieceSegmentData();
			clPieceSeg.SetObjDefaults(m_clPieceSegment, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPieceSeg);
		}
		/// <summary>
		/// Reached for FIRE_ITEM with FireItem.txt; its marker is independent of the other types,
		/// so loading one type never blocks another.
		/// </summary>
		private void LoadFireItem(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clFireItem)
				return;
			m_clFireItem = new CLoadFireItem();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clFireItem.LoadDataFile(clFile);
			clFile.Close();

			CFireItemData clPieceItem = new CFireItemData();
			clPieceItem.SetObjDefaults(m_clFireItem, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPieceItem);
		}
		/// <summary>
		/// Reached for ATTACK_ITEM with AttackItem.txt; the data object is built only if
		/// LoadDataFile returns normally.
		/// </summary>
		private void LoadAttackItem(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clAttackItem)
				return;
			m_clAttackItem = new CLoadAttackItem();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clAttackItem.LoadDataFile(clFile);
			clFile.Close();

			CAttackItemData clPieceItem = new CAttackItemData();
			clPieceItem.SetObjDefaults(m_clAttackItem, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPieceItem);
		}
		/// <summary>
		/// Reached for BOMB_ITEM with BombItem.txt; because the file is opened through OpenObjFile,
		/// a copy in the fallback directory is used when the primary open throws.
		/// </summary>
		private void LoadBombItem(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clBombItemPiece)
				return;
			m_clBombItemPiece = new CLoadBombItem();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clBombItemPiece.LoadDataFile(clFile);
			clFile.Close();

			CBombItemData clPieceItem = new CBombItemData();
			clPieceItem.SetObjDefaults(m_clBombItemPiece, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPieceItem);
		}
		/// <summary>
		/// Reached for ACID_ITEM with AcidItem.txt; the reader is closed before the data object is
		/// built, and only the parsed loader is passed on.
		/// </summary>
		private void LoadAcidItem(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clAcidItemPiece)
				return;
			m_clAcidItemPiece = new CLoadAcidItem();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clAcidItemPiece.LoadDataFile(clFile);
			clFile.Close();

			CAcidItemData clPieceItem = new CAcidItemData();
			clPieceItem.SetObjDefaults(m_clAcidItemPiece, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPieceItem);
		}
		/// <summary>
		/// Reached for LINK_REQ_PIECE with LinkReqPiece.txt; a repeat request stores nothing more
		/// in the generator.
		/// </summary>
		private void LoadLinkReqPiece(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clLinkReqPiece)
				return;
			m_clLinkReqPiece = new CLoadLinkReqPieceData();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clLinkReqPiece.LoadDataFile(clFile);
			clFile.Close();

			CLinkReqPieceData clPieceReq = new CLinkReqPieceData();
			clPieceReq.SetObjDefaults(m_clLinkReqPiece, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPieceReq);
		}
		/// <summary>
		/// Reached for PLACEMENT_REQ_PIECE with PlacementReqPiece.txt, using the same open, parse,
		/// close, build and store order.
		/// </summary>
		private void LoadPlacementReqPiece(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clPlacementReqPiece)
				return;
			m_clPlacementReqPiece = new CLoadPlacementReqPieceData();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clPlacementReqPiece.LoadDataFile(clFile);
			clFile.Close();

			CPlacementReqPieceData clPieceReq = new CPlacementReqPieceData();
			clPieceReq.SetObjDefaults(m_clPlacementReqPiece, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPieceReq);
		}
		/// <summary>
		/// Unlike the other loaders, this one passes a path string to LoadDataFile and bypasses
		/// OpenObjFile, so BaseHex.txt has no fallback to the default directory.
		/// </summary>
		private void LoadHexagonPiece(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clHexagonPiece)
				return;
			m_clHexagonPiece = new CLoadBaseHexData();
			m_clHexagonPiece.LoadDataFile(m_clObjDataPath + clFileName);

			CBaseHexData clPiece = new CBaseHexData();
			clPiece.SetObjDefaults(m_clHexagonPiece, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPiece);
		}
		/// <summary>
		/// Reached for STEEL_PIECE with SteelHex.txt, through OpenObjFile and its fallback.
		/// </summary>
		private void LoadSteelHexegonPiece(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clSteelHex)
				return;
			m_clSteelHex = new CLoadSteelHex();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clSteelHex.LoadDataFile(clFile);
			clFile.Close();

			CSteelHexData clPiece = new CSteelHexData();
			clPiece.SetObjDefaults(m_clSteelHex, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPiece);
		}
		/// <summary>
		/// Reached for MYSTERY_PIECE with MysteryPiece.txt.
		/// </summary>
		private void LoadMysteryPiece(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clMysteryPiece)
				return;
			m_clMysteryPiece = new CLoadMysteryPieceData();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clMysteryPiece.LoadDataFile(clFile);
			clFile.Close();

			CMysteryPieceData clPiece = new CMysteryPieceData();
			clPiece.SetObjDefaults(m_clMysteryPiece, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPiece);
		}
		/// <summary>
		/// Reached for MAGIC_PIECE with MagicPiece.txt.
		/// </summary>
		private void LoadMagicPiece(Device clD3D, CPieceGenerator clPieceGen,
			CTextureManager clTexM, CMeshManager clMeshM, string clFileName)
		{
			if (null != m_clMagicPiece)
				return;
			m_clMagicPiece = new CLoadMagicPieceData();
			StreamReader clFile = OpenObjFile(clFileName);
			m_clMagicPiece.LoadDataFile(clFile);
			clFile.Close();

			CMagicPieceData clPiece = new CMagicPieceData();
			clPiece.SetObjDefaults(m_clMagicPiece, clD3D, clMeshM, clTexM);

			clPieceGen.StoreObjectData(clPiece);
		}
		/// <summary>
		/// Only forwards the type to the object manager; nothing here loads the type's file, which
		/// is a separate LoadTypeData call.
		/// </summary>
		public void SetManagerToUseObjType(EObjectTypes eType, CObjectManager clObjM)
		{
			clObjM.AddObjectType(eType);
		}
		/// <summary>
		/// The setter appends "ObjData/" to the given prefix, so "Mods/" yields "Mods/ObjData/".
		/// Changing it does not reload types that are already marked as loaded.
		/// </summary>
		public string GSObjDataPath
		{
			set { m_clObjDataPath = value + "ObjData/"; }
			get { return m_clObjDataPath; }
		}
	}
}
