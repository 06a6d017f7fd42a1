using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Matrix = Microsoft.DirectX.Matrix;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;
using Device = Microsoft.DirectX.Direct3D.Device;
using Microsoft.Win32;
namespace Hexcentric
{
	
	/// <summary>
	/// This class is used to write a string out to the screen a letter at a time.
	/// This deals with objects and their textures.
	/// </summary>
	public class CDisplayText
	{
		private CTransform		m_clTrans = null;
		private CDisplayObj[]	m_clText = null;
		private CTextureManager	m_clTexM = null;
		private CMeshManager	m_clMeshM = null;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public CDisplayText()
		{
			m_clTrans = new CTransform();
		}	//END public CDisplayText()

		/// <summary>
		/// Sets the text up for future rendering
		/// </summary>
		/// <param name="clTrans">The translation of the first character of the text</param>
		/// <param name="clText">The text to render</param>
		/// <param name="clFont">The font object to use</param>
		/// <param name="clMeshM">The mesh manager to get the character borders from</param>
		/// <param name="clTexM">The texture manager to use</param>
		/// <param name="rMeshID">The mesh to use for rendering the textures onto.  Should be the plane mesh</param>
		/// <param name="rWidth">The width of a character (can be optimized).</param>
		public void SetText(CTransform clTrans, string clText, 
							CFontObj clFont, CMeshManager clMeshM, CTextureManager clTexM,
							ref SMeshID rMeshID, ref Vector3 rWidth)
		{
			CTransform clRelTrans = new CTransform();
			clRelTrans.Copy(clTrans);

			//setup for a rendering call
			m_clMeshM = clMeshM;
			m_clTexM = clTexM;

			// One display object per character, all on the same mesh, each with its character's
			// texture.
			m_clText = new CDisplayObj[clText.Length];
			for(int i = 0; i < clText.Length; i++)
			{
				//create display objects
				m_clText[i] = new CDisplayObj();
				m_clText[i].SetMesh(m_clMeshM.GetMesh(ref rMeshID));
				//get the texture off the font
				CTexture clTex = clFont.GetTexture(clText[i]);
				// Every character of the text must be listed in the font file, or SetText throws.
				if(null == clTex)
					throw new Exception("Character's texture is not stored.");
				m_clText[i].SetTexture(0, clTex);
				// Each character takes the running transform, which then moves by rWidth, so
				// character i sits at the start plus i times rWidth.
				m_clText[i].Transform.Copy(clRelTrans);
				clRelTrans.RelTrans(rWidth.X, rWidth.Y, rWidth.Z);
			}	//END for(i = 0 to m_clText.Length)
		}	//END public void SetText(CTransform clTrans, ...)

		/// <summary>
		/// Renders the object to the screen in the right places
		/// </summary>
		public void Render(Device clD3D)
		{
			//get the matrix once since we want the orientation to be equal
			//across the entire text string
			Matrix clMat = m_clTrans.Transform;
			// SetText must have run first, since m_clText is null until then.
			for(int i = 0; i < m_clText.Length; i++)
				m_clText[i].Render(clMat, clD3D);
		}	//END public void Render(Device clD3D)


		/// <summary>
		/// Renders the object but the parent is different.
		/// </summary>
		public void Render(Matrix clAfterMat, Device clD3D)
		{
			// The text's own transform is applied first, then the parent matrix clAfterMat.
			Matrix clMat = m_clTrans.Transform * clAfterMat;
			for(int i = 0; i < m_clText.Length; i++)
				m_clText[i].Render(clMat, clD3D);
		}	//END public void Render(Matrix clAfterMat, Device clD3D)
	}	// END public class CDisplayText
}	// END namespace Hexcentric
