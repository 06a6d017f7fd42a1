/*
 * Loads a skybox from a setup file whose first line selects the setup kind, and animates it by
 * rotation. Only "Rotate" is accepted. It loads a mesh and texture, an initial transform and a
 * timed rotation target, and marks the skybox as non-static. Each Update advances the timer and
 * sets the absolute rotation to the target scaled by the elapsed fraction. Render draws with
 * lighting switched off.
 */
using System;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Globalization;



namespace Hexcentric
{
	public class CSkybox
	{
		private struct STimedTransform
		{
			public float fTimePassed;
			public float fTimeTakes;
			public Vector3 stFinalTrans;
			public bool bRepeat;

			public Vector3 GCurrentTrans
			{
				// Linear, unclamped fraction of stFinalTrans: with fTimeTakes 10 and 5 elapsed it
				// gives half the target, and past 10 it keeps growing.
				get { return stFinalTrans * (fTimePassed / fTimeTakes); }
			}
			public void Update(float fEllapsed)
			{
				fTimePassed += fEllapsed;
			}
			public void Set(float fTimeFin, bool bRep, Vector3 stTrans)
			{
				fTimePassed = 0;
				fTimeTakes = fTimeFin;
				bRepeat = bRep;
				stFinalTrans = stTrans;
			}
		}

		private STimedTransform m_stTimedTrans;
		private bool m_bStatic;
		private CDisplayObj m_clDispObj = null;
		private CDisplayObj m_clBPlane = null;

		public CSkybox()
		{
			m_bStatic = true;
		}
		/*
		 * Load a skybox from the file*/
		public void LoadSkybox(string clPathFile,
			Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			using (StreamReader clFile = new StreamReader(clPathFile))
			{
				string clSetupName = clFile.ReadLine();

				if ("Rotate" == clSetupName)
					LoadRotatingSkybox(clFile, clD3D, clMeshM, clTexM);
				else
					throw new Exception("Setup type not handled.");

			}
		}
		/*
		 * load rotating skybox*/
		private void LoadRotatingSkybox(StreamReader clFile,
			Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			// Expects lines in this order: mesh file, texture file, a skipped line, the transform
			// block, a skipped line, the duration, a repeat flag ("1" means true), and three
			// space-separated floats. The numbers are parsed with the invariant culture, so '.' is
			// the decimal separator whatever the locale.
			m_clDispObj = LoadDisplayObj(clFile, clD3D, clMeshM, clTexM);
			clFile.ReadLine();

			m_clDispObj.Transform = CLoadSetupData.LoadStandardTransform(clFile);
			m_bStatic = false;

			clFile.ReadLine();
			float fTimeToAlign = (float)Convert.ToDouble(clFile.ReadLine(), CultureInfo.InvariantCulture);
			bool bRepeat = ("1" == clFile.ReadLine());
			string[] clSVal = clFile.ReadLine().Split(' ');
			m_stTimedTrans.Set(fTimeToAlign, bRepeat,
				new Vector3((float)Convert.ToDouble(clSVal[0], CultureInfo.InvariantCulture),
					(float)Convert.ToDouble(clSVal[1], CultureInfo.InvariantCulture), (float)Convert.ToDouble(clSVal[2], CultureInfo.InvariantCulture)));
		}
		public void Render(Matrix clMat, Device clD3D)
		{
			clD3D.RenderState.Lighting = false;
			m_clDispObj.Render(clMat, clD3D);
			// Lighting is set back to true whatever its state was before Render.
			clD3D.RenderState.Lighting = true;
		}
		private CDisplayObj LoadDisplayObj(StreamReader clFile, Device clD3D, CMeshManager clMeshM, CTextureManager clTexM)
		{
			string clMeshFile = clFile.ReadLine();
			string clTexFile = clFile.ReadLine();
			// Mesh and texture are registered before the mesh ID is looked up by the same file
			// name, and the lookup depends on that order.
			clMeshM.AddStaticXMesh(clMeshFile, clD3D, clTexM);
			clTexM.AddTexture(clTexFile, clD3D, true);

			CDisplayObj clDispObj = new CDisplayObj();
			SMeshID stID = new SMeshID();
			clMeshM.GetMeshID(clMeshFile, out stID);
			clDispObj.SetMesh(clMeshM.GetMesh(ref stID));
			clDispObj.SetTexture(0, clTexM.GetTexture(clTexFile));
			return clDispObj;
		}
		public void Update(float fEllapsed)
		{
			if (!m_bStatic)
			{
				m_stTimedTrans.Update(fEllapsed);
				m_clDispObj.Transform.AbsRot(m_stTimedTrans.GCurrentTrans.X,
					m_stTimedTrans.GCurrentTrans.Y, m_stTimedTrans.GCurrentTrans.Z);
			}
		}
	}
}
