using System;
using System.IO;

using Microsoft.DirectX;
using System.Globalization;

namespace Hexcentric
{
	/// <summary>
	/// Reads one ObjData file, line by line in a fixed order: "Key = value" lines (the value is token 2),
	/// lists as "Key = n" then n lines "value file", and a transform as 3 lines "x y z" (position, rotation,
	/// scale). Meshes and textures are file names under MeshData/.
	/// </summary>
	public abstract class CLoadObjData
	{
		public string m_clMesh = null;
		public string m_clTexture = null;
		public CTransform m_clTransform = null;

		/// <summary>
		/// Returns token [2] of a "Key = value" line split on single spaces. A value holding a
		/// space is cut at its first space. Reading past the end of the file throws, because
		/// ReadLine then returns null.
		/// </summary>
		protected static string Val(StreamReader clFile)
		{ return clFile.ReadLine().Split(' ')[2]; }

		protected static int IVal(StreamReader clFile)
		{ return Convert.ToInt32(Val(clFile)); }

		/// <summary>
		/// Uses the invariant culture so "1.5" reads the same on machines whose decimal separator
		/// is a comma.
		/// </summary>
		protected static float FVal(StreamReader clFile)
		{ return (float)Convert.ToDouble(Val(clFile), CultureInfo.InvariantCulture); }

		/// <summary>
		/// Reads a count line, then exactly that many "value file" lines. aVals[i] pairs with
		/// aFiles[i]. A count of 0 gives two empty arrays and reads no further lines.
		/// </summary>
		protected static void LoadValFiles(StreamReader clFile, out int[] aVals, out string[] aFiles)
		{
			aVals = new int[IVal(clFile)];
			aFiles = new string[aVals.Length];
			for (int i = 0; i < aVals.Length; ++i)
			{
				// These lines have no "=": token [0] is the value and token [1] the file. Anything
				// after the file name is ignored.
				string[] aLine = clFile.ReadLine().Split(' ');
				aVals[i] = Convert.ToInt32(aLine[0]);
				aFiles[i] = aLine[1];
			}
		}
	}

	// Mesh, SideLength, Segments (ID texture; the last the blank), Arraingments (n lines of 6 indices 0-2; 0 = random), transform.
	public class CLoadBaseHexData : CLoadObjData
	{
		public float m_fHexSideLength;
		public int[] m_aSegIDs = null;
		public string[] m_aSegTextures = null;
		public int[][] m_aArraingments = null;

		public void LoadDataFile(string clPath)
		{
			using (StreamReader clFile = new StreamReader(clPath))
			{
				LoadDataFile(clFile);
			}
		}

		public void LoadDataFile(StreamReader clFile)
		{
			m_clMesh = Val(clFile);
			m_fHexSideLength = FVal(clFile);
			LoadValFiles(clFile, out m_aSegIDs, out m_aSegTextures);
			// The count line is followed by that many lines of space-separated integers. Every
			// token must parse, so a trailing or doubled space makes an empty token and
			// Convert.ToInt32 throws.
			m_aArraingments = new int[IVal(clFile)][];
			for (int i = 0; i < m_aArraingments.Length; ++i)
				m_aArraingments[i] = Array.ConvertAll(clFile.ReadLine().Split(' '), Convert.ToInt32);
			// The transform is always last. The reads must follow the file's order exactly, since
			// nothing checks the keys.
			m_clTransform = CLoadSetupData.LoadStandardTransform(clFile);
		}
	}

	// Texture, SegID, MeltUnits.
	public class CLoadSteelHex : CLoadObjData
	{
		public int m_iSegID;
		public int m_iMeltUnits;

		public void LoadDataFile(StreamReader clFile)
		{
			m_clTexture = Val(clFile);
			m_iSegID = IVal(clFile);
			m_iMeltUnits = IVal(clFile);
		}
	}

	// Mesh, transform.
	public class CLoadPieceSegmentData : CLoadObjData
	{
		public void LoadDataFile(StreamReader clFile)
		{
			m_clMesh = Val(clFile);
			m_clTransform = CLoadSetupData.LoadStandardTransform(clFile);
		}
	}

	// Texture.
	public class CLoadMysteryPieceData : CLoadObjData
	{
		public void LoadDataFile(StreamReader clFile)
		{ m_clTexture = Val(clFile); }
	}

	// Texture, SegVal.
	public class CLoadMagicPieceData : CLoadObjData
	{
		public int m_iSegVal;

		public void LoadDataFile(StreamReader clFile)
		{
			m_clTexture = Val(clFile);
			m_iSegVal = IVal(clFile);
		}
	}

	// Mesh, Reqs (link requirement, symbol texture), transform.
	public class CLoadLinkReqPieceData : CLoadObjData
	{
		public int[] m_aReqs = null;
		public string[] m_aReqTextures = null;

		public void LoadDataFile(StreamReader clFile)
		{
			m_clMesh = Val(clFile);
			LoadValFiles(clFile, out m_aReqs, out m_aReqTextures);
			m_clTransform = CLoadSetupData.LoadStandardTransform(clFile);
		}
	}

	// SegTexture, SegID, Mesh, Reqs (placements left 0-7, symbol texture), transform.
	public class CLoadPlacementReqPieceData : CLoadObjData
	{
		public string m_clSegTexture = null;
		public int m_iSegID;
		public int[] m_aReqs = null;
		public string[] m_aReqTextures = null;

		public void LoadDataFile(StreamReader clFile)
		{
			m_clSegTexture = Val(clFile);
			m_iSegID = IVal(clFile);
			m_clMesh = Val(clFile);
			LoadValFiles(clFile, out m_aReqs, out m_aReqTextures);
			m_clTransform = CLoadSetupData.LoadStandardTransform(clFile);
		}
	}

	// Mesh, Texture, MeltTime, transform.
	public class CLoadAcidItem : CLoadObjData
	{
		public float m_fMeltTime;

		public void LoadDataFile(StreamReader clFile)
		{
			m_clMesh = Val(clFile);
			m_clTexture = Val(clFile);
			m_fMeltTime = FVal(clFile);
			m_clTransform = CLoadSetupData.LoadStandardTransform(clFile);
		}
	}

	// Mesh, Texture, DispPercent, DistDraw (x y z), FuseTime, transform.
	public class CLoadBombItem : CLoadObjData
	{
		public float m_fDispP;
		public Vector3 m_stDistDraw;
		public float m_fFuseTime;

		public void LoadDataFile(StreamReader clFile)
		{
			m_clMesh = Val(clFile);
			m_clTexture = Val(clFile);
			m_fDispP = FVal(clFile);
			// "DistDraw = x y z": the three components are tokens 2 to 4, parsed in the invariant
			// culture.
			string[] aLine = clFile.ReadLine().Split(' ');
			m_stDistDraw = new Vector3((float)Convert.ToDouble(aLine[2], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aLine[3], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aLine[4], CultureInfo.InvariantCulture));
			m_fFuseTime = FVal(clFile);
			m_clTransform = CLoadSetupData.LoadStandardTransform(clFile);
		}
	}

	// Mesh, Texture, DispPercent, BurnTime, transform.
	public class CLoadFireItem : CLoadObjData
	{
		public float m_fDispP;
		public float m_fBurnTime;

		public void LoadDataFile(StreamReader clFile)
		{
			m_clMesh = Val(clFile);
			m_clTexture = Val(clFile);
			m_fDispP = FVal(clFile);
			m_fBurnTime = FVal(clFile);
			m_clTransform = CLoadSetupData.LoadStandardTransform(clFile);
		}
	}

	// One line "TYPE mesh texture" per attack, in CAttackItem.EAttackTypes order (NONE excluded), transform.
	public class CLoadAttackItem : CLoadObjData
	{
		/// <summary>
		/// Both arrays are sized to the integer value of NONE, and each parsed type indexes its own
		/// slot.
		/// </summary>
		public string[] m_aSymbolMeshes = new string[(int)CAttackItem.EAttackTypes.NONE];
		public string[] m_aSymbolTextures = new string[(int)CAttackItem.EAttackTypes.NONE];

		public void LoadDataFile(StreamReader clFile)
		{
			// Reads exactly NONE lines, in any order, because the type name picks the slot. A
			// repeated type overwrites its slot and leaves another slot null. Enum.Parse throws on
			// a name it does not know.
			for (int i = 0; i < m_aSymbolMeshes.Length; ++i)
			{
				string[] aLine = clFile.ReadLine().Split(' ');
				int iAttack = (int)Enum.Parse(typeof(CAttackItem.EAttackTypes), aLine[0]);
				m_aSymbolMeshes[iAttack] = aLine[1];
				m_aSymbolTextures[iAttack] = aLine[2];
			}
			m_clTransform = CLoadSetupData.LoadStandardTransform(clFile);
		}
	}
}
