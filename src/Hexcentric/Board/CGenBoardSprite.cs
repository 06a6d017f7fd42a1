/*
 * Draws a small overhead view of the board into an offscreen texture and returns a sprite that
 * shows that texture. Setup reads the sprite placement and the board transform from a text file,
 * then creates the render-target texture. GenBoardSprite makes that texture the device's render
 * target, clears it and draws one blank or steel hex per board cell. It then puts the back buffer
 * back as the render target. Textures in the default pool must be rebuilt after a device reset,
 * which DeviceReset and CreateTexture do. Setup must run first, because every other method uses
 * the sprite it creates.
 */
using System;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Globalization;


namespace Hexcentric.Board
{
	public class CGenBoardSprite {

		/// <summary>
		/// Sprite handed back to callers; its static texture is the render target that the board is
		/// drawn into.
		/// </summary>
		private CBaseSprite m_clMiniBoard = null;
		/// <summary>
		/// Board transform read from the set-up file and passed as the parent matrix for every hex
		/// rendered.
		/// </summary>
		private CTransform m_clTransform = null;

		private Size m_stRenderTargetSize;

		private string m_clBoardDesc = null;

		public CGenBoardSprite() {

		}

		/// <summary>
		/// Reads the mini board set-up file and creates its render target:
		///   TargetSize = 256 256      render target width height
		///   Position = 760 20         sprite top-left x y in design pixels
		///   Scale = 1 1               sprite x y scale at the design size
		///   Dims = 1024 768           design width height
		///   then the board transform for the render: 3 lines "x y z" (position, rotation, scale)
		/// </summary>
		public void Setup(Device clD3D, string clFile) {
			// Each line is split on single spaces and tokens 2 and 3 are read, so "TargetSize =
			// 256 256" gives "TargetSize", "=", "256", "256". An extra space would shift the
			// indexes and break parsing.
			using (StreamReader c_clFile = new StreamReader(clFile)) {
				string[] c_aSize = c_clFile.ReadLine().Split(' ');
				m_stRenderTargetSize = new Size(Convert.ToInt32(c_aSize[2]), Convert.ToInt32(c_aSize[3]));

				string[] c_aPos = c_clFile.ReadLine().Split(' ');
				string[] c_aScale = c_clFile.ReadLine().Split(' ');
				string[] c_aDims = c_clFile.ReadLine().Split(' ');
				m_clMiniBoard = new CBaseSprite();
				// Floats are parsed with the invariant culture so a decimal point in the file
				// reads the same under any locale; rotation is zero and z scale is 1.
				m_clMiniBoard.GSTransform.SetTransform(Convert.ToSingle(c_aPos[2], CultureInfo.InvariantCulture), Convert.ToSingle(c_aPos[3], CultureInfo.InvariantCulture), 0, 0, 0, 0,
					Convert.ToSingle(c_aScale[2], CultureInfo.InvariantCulture), Convert.ToSingle(c_aScale[3], CultureInfo.InvariantCulture), 1);
				m_clMiniBoard.GSTransform.GSDim = new Vector2(Convert.ToSingle(c_aDims[2], CultureInfo.InvariantCulture), Convert.ToSingle(c_aDims[3], CultureInfo.InvariantCulture));

				// The remaining lines are read from the same reader, so the four header lines must
				// come first and in this order.
				m_clTransform = CLoadSetupData.LoadStandardTransform(c_clFile);
			}

			// The texture can only be created once the target size has been read.
			CreateTexture(clD3D);
		}

		public CBaseSprite GenBoardSprite(CBaseBoard clDataBoard, String clBoardDispData, Device clD3D, CPieceGenerator clPieceGen, CObjectManager clObjM) {
            m_clBoardDesc = clBoardDispData;

            // The current back buffer is kept so it can be restored as render target 0 after the
            // mini board is drawn.
            Surface c_clBackBuffer = clD3D.GetBackBuffer(0, 0, BackBufferType.Mono);

            // The texture is null here when DeviceReset disposed it and CreateTexture then failed,
            // so creating it is tried again.
            if (null == ((CStaticTexture)(m_clMiniBoard.GSTexture)).m_clTexture.GTexture) {
                CreateTexture(clD3D);
            }

            // Level 0 is the only level, since the texture is created with one mip level.
            Surface c_clSurface = ((CStaticTexture)(m_clMiniBoard.GSTexture)).m_clTexture.GTexture.GetSurfaceLevel(0);

            clD3D.SetRenderTarget(0, c_clSurface);

            // Cleared to fully transparent black, so the parts outside the hexes stay see-through
            // when the sprite is drawn.
            clD3D.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.FromArgb(0, 0, 0, 0), 1.0f, 0);

            RenderBoard(clDataBoard, clBoardDispData, clD3D, clPieceGen, clObjM);

			// The back buffer is restored before both surface references are disposed; the texture
			// itself stays alive in the sprite.
			clD3D.SetRenderTarget(0, c_clBackBuffer);
			c_clSurface.Dispose();
			c_clBackBuffer.Dispose();

			return m_clMiniBoard;
		}

		private void RenderBoard(CBaseBoard clDataBoard, String clBoardDispData, Device clD3D, CPieceGenerator clPieceGen, CObjectManager clObjM) {

			// One blank and one steel hex are taken from the object manager and reused for every
			// cell, each moved by AbsTrans just before it renders. Both are handed back by
			// Reinsert at the end.
			CBaseHex c_clBlankHex = clPieceGen.GenerateBlankHex(clObjM);
            CBaseHex c_clSteelHex = clPieceGen.GenerateSteelHex(clObjM);

			Matrix c_clMatrix = this.m_clTransform.Transform;

            Int32 c_iInd = 0;

            for (Int32 c_iR = 0; c_iR < clDataBoard.NumRows; c_iR++) {
                for (Int32 c_iC = 0; c_iC < clDataBoard.NumCols; c_iC++) {

                    Vector3 c_stPos = clDataBoard.GetWorldPos(c_iC, c_iR);

                    // The display string is read one character per cell in row-major order. With 5
                    // columns, row 2 column 3 is index 13. '0' draws a blank hex and '1' a steel
                    // hex. Any other character draws nothing but still advances the index. The
                    // string must hold at least NumRows × NumCols characters.
                    if ('0' == clBoardDispData[c_iInd]) {
                        c_clBlankHex.GetBaseTransform().AbsTrans(c_stPos.X, c_stPos.Y, c_stPos.Z);
                        c_clBlankHex.Render(ref c_clMatrix, clD3D);
                    } else if ('1' == clBoardDispData[c_iInd]) {
                        c_clSteelHex.GetBaseTransform().AbsTrans(c_stPos.X, c_stPos.Y, c_stPos.Z);
                        c_clSteelHex.Render(ref c_clMatrix, clD3D);
                    }

                    c_iInd++;
                }
            }

            c_clSteelHex.Reinsert(clObjM);
            c_clBlankHex.Reinsert(clObjM);
		}

		public void Resize(Size stDim) {
			m_clMiniBoard.SetDim(new Vector2(stDim.Width, stDim.Height));
		}

		public void DeviceReset(Device clD3D) {
            // Only an existing texture is rebuilt; a null texture is left for GenBoardSprite to
            // recreate.
            if (null != ((CStaticTexture)(m_clMiniBoard.GSTexture)).m_clTexture.GTexture) {
                ((CStaticTexture)(m_clMiniBoard.GSTexture)).m_clTexture.GTexture.Dispose();
                ((CStaticTexture)(m_clMiniBoard.GSTexture)).m_clTexture.GTexture = null;
                CreateTexture(clD3D);
            }
		}

		public void CreateTexture(Device clD3D) {
			try {
				// One mip level with RenderTarget usage, in the default pool as Direct3D requires
				// for render targets; A8R8G8B8 keeps the alpha channel that the transparent clear
				// relies on.
				Texture c_clTexture = new Texture (clD3D, m_stRenderTargetSize.Width, m_stRenderTargetSize.Height, 1, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default);

				CTexture c_clTex = new CTexture();
				c_clTex.GTexture = c_clTexture;

				CStaticTexture c_clSTex = new CStaticTexture();

                c_clSTex.m_bUseRect = false;

				c_clSTex.m_clTexture = c_clTex;

				m_clMiniBoard.GSTexture = c_clSTex;
			}
			catch(DirectXException ex) {
				// Failures are shown in a message box and swallowed, so the sprite keeps its
				// previous texture object.
				System.Windows.Forms.MessageBox.Show(ex.ToString(), "Error");
			}
		}
	}
}
