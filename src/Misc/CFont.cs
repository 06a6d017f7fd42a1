using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;
using Device = Microsoft.DirectX.Direct3D.Device;
using System.IO;
using Microsoft.Win32;
namespace Hexcentric
{
	
	/// <summary>
	/// This class deals with a font.  This lets you put different letters into
	/// a 2d texture and tell how many characters are in a row.
	/// </summary>
	public class CFont
	{
		private int			m_iWidth;
		private int			m_iHeight;

		private char[]		m_aChars = null;
		private CTexture	m_clFontStrip = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public CFont()
		{
			m_iHeight = 0;
			m_iWidth = 0;
		}	//END public CFont()

		/// <summary>
		/// Loads in the font
		/// </summary>
		/// <param name="clFileName">The name of the file to beginn the load from</param>
		/// <param name="clTexM">The texture manager to store it in</param>
		/// <param name="clD3D">The Direct3d context to use</param>
		public void Load(string clFileName, CTextureManager clTexM, Device clD3D)
		{
			// Cleared first, so a load that throws before the count line leaves no character list.
			m_aChars = null;
			using (StreamReader clFile = new StreamReader(clFileName))
			{
				// File layout: texture file name, width, height, character count, then one
				// character per line.
				string clTexFN = clFile.ReadLine();
				m_iWidth = Convert.ToInt32(clFile.ReadLine());
				m_iHeight = Convert.ToInt32(clFile.ReadLine());
				//create enough space
				m_aChars = new char[Convert.ToInt32(clFile.ReadLine())];
				//read in the characters on rows
				for(int i = 0; i < m_aChars.Length; i++)
					m_aChars[i] = clFile.ReadLine()[0];

				//load in the texture
				clTexM.AddTexture(clTexFN, clD3D, true);
				m_clFontStrip = clTexM.GetTexture(clTexFN);
			}
		}	//END public void Load(string clFileName, CTextureManager clTexM, Device clD3D)


		/// <summary>
		/// Accessor for the width of the characters
		/// </summary>
		public int GWidth {get {return m_iWidth;}}
	}	//END public class CFont


	/// <summary>
	/// This class implements the tex file and the corresponding
	/// character the values between the space are a pairing
	/// i.e. a 101 b 102 are to characters with their texture values
	/// 101 and 102 respectively.  There is only one space between
	/// characters.
	/// </summary>
	public class CFontObj
	{
		private ArrayList	m_clVals = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public CFontObj()
		{
			m_clVals = new ArrayList();
		}	//END public CFontObj()

		/// <summary>
		/// Loads in the texture
		/// </summary>
		/// <param name="clFileName">The name of the fonts file</param>
		/// <param name="clTexM">The texture manager to store textures in</param>
		/// <param name="clD3D">The context to use for loading</param>
		public void Load(string clFileName, CTextureManager clTexM, Device clD3D)
		{
			// A reload replaces the previous pairs instead of adding to them.
			m_clVals.Clear();
			using (StreamReader	clFile = new StreamReader(clFileName))
			{
				// Each line holds one pair: the character, one space, the texture file name.
				string			clOneLine = clFile.ReadLine();
				string[]		clStrVals;
				STextVal		sTemp;

				while(null != clOneLine)
				{
					sTemp = new STextVal();
					//split the string
					clStrVals = clOneLine.Split(' ');
					//add the rest of the values
					sTemp.cCharVal = Convert.ToChar(clStrVals[0]);
					clTexM.AddTexture(clStrVals[1], clD3D, true);
					sTemp.clTexture = clTexM.GetTexture(clStrVals[1]);
					//no texture id because they will be stored in the texture manager

					m_clVals.Add(sTemp);
					clOneLine = clFile.ReadLine();
				}	//END while(null != clOneLine)
			}
		}	//END public void Load(string clFileName, CTextureManager clTexM, Device clD3D)

		/// <summary>
		/// Gets the texture that corrusponds to the characters
		/// </summary>
		public bool GetTexID(char cCharVal, ref CTexture rTex)
		{
			// Linear search; for a character listed twice, the first pair wins.
			foreach(STextVal sVal in m_clVals)
			{
				if(sVal.cCharVal == cCharVal)
				{
					rTex = sVal.clTexture;
					return true;
				}	//END if(sVal.cCharVal)
			}	//END foreach(STextVal sVal in m_clVals)
			// rTex is left unchanged when the character is not found.
			return false;
		}	//END public bool GetTexID(char cCharVal, ref CTexture rTex)

		/// <summary>
		/// Gets the texture
		/// </summary>
		public CTexture GetTexture(char cCharVal)
		{
			foreach(STextVal sVal in m_clVals)
			{
				if(sVal.cCharVal == cCharVal)
					return sVal.clTexture;
			}	//END foreach(STextVal sVal in m_clVals)
			// Null for a character not in the file.
			return null;
		}	//END public CTexture GetTexture(char cCharVal)
	}	// END public class CFontObj
}	// END namespace Hexcentric
