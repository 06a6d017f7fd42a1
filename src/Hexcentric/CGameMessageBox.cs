/*
 * Shows one menu screen from a settings file as a message box. SetPath must come first:
 * LoadMessageBox reads the file for the sprite strip, font and sound, then finds the named menu,
 * loads it and sets the update and render delegates. After that, Update forwards queued keys to
 * that menu and returns the finished flag. Render draws sprites and then, if the menu uses it, the
 * font text. Resize rescales the menu and rebuilds its font strings.
 */
namespace Hexcentric
{
	using Hexcentric.MiscAppObjs; 

	public class CGameMessageBox : Menus.CBaseMenu, System.IDisposable
	{
		CAppValues m_clAppVals;

		#region variables
		string m_clMessage;
		#endregion
	   
		#region Functions

		public CGameMessageBox()
		{
			m_bMenuFinished = false;
		}

		public bool Update()
		{
			// m_dlUpdate is set to RunCurrentMenu by a successful LoadMessageBox.
			m_dlUpdate();
  
			return m_bMenuFinished;
		}	
		
		#region Menu Update Functions
		void RunCurrentMenu()
		{   
			// The menu gets input only when at least one key is queued.
			if (m_clInput.InputStored())
			{
				m_clCurrMenu.HandleInput(m_clInput ,m_clSoundM);
			}
		}
		#endregion

		#region properties
		
		public Hexcentric.MiscAppObjs.CAppValues SAppValues
		{
			set
			{ 	m_clAppVals = value;	}
		}
		
		public CInputObject GSInput
		{
			get { return m_clInput; }
			set { m_clInput = value; }
		}
		#endregion


		#region input functions
		public void StoreInput(System.Windows.Forms.Keys eInput)
		{
			// Keys are dropped while no input object has been set.
			if (m_clInput != null)
			{
				m_clInput.AddInput(eInput);
			}
		}

		#endregion

		#region rendering functions
		public void LoadMessageBox(Microsoft.DirectX.Direct3D.Device clD3D, CTextureManager clTexM, CGameApp.DInterfaceFunc dlButtonInterface, string clMessageBox, string clMessage)
		{
			m_bMenuFinished = false;

			m_clMessage = (string)clMessage.Clone();
			
			m_clTexM = clTexM;

			using (System.IO.StreamReader clFile = new System.IO.StreamReader(m_clPath))
			{
			
				m_clStrips = new CSpriteStripData[1];
				m_clStrips[0] = new CSpriteStripData();

				m_clStrips[0].m_clStrip = new CSpriteStrip();
				m_clStrips[0].m_clStrip.LoadFromFile(clFile, m_clTexM, clD3D);

				m_clScaleDims = new CScaleDim();
				m_clScaleDims.m_stDim = m_clStrips[0].m_clStrip.GDims;

				#region load fonts
				// A header line is skipped, then each of the next two lines gives its third
				// space-separated token; for "Name = arial", Split(' ')[2] is "arial".
				clFile.ReadLine();
			
				string clString;
				clString = clFile.ReadLine();
				// The second argument reads the following line when it is evaluated, so the two
				// font lines are read in order.
				m_clFont = new Quad.CImageFont(clString.Split(' ')[2], (clString = clFile.ReadLine()).Split(' ')[2]);
				m_clFont.OnCreateDevice(clD3D, clTexM);
				#endregion

				#region load sound
				clFile.ReadLine();
				string clSoundName;

				clString = clFile.ReadLine();
				m_clSoundM.AddSound(clSoundName = clString.Split(' ')[2]);
				m_iSelectChangeSoundID = m_clSoundM.GetSoundID(clSoundName);
				#endregion

				#region move the file pointer to the menu's position
				// For clMessageBox "Quit", only a line that is exactly "MenuType = Quit" matches;
				// extra spaces prevent the match.
				clFile.ReadLine();

				string clSearchString;
				clSearchString = "MenuType = ";
				clSearchString = clSearchString.Insert(clSearchString.Length, clMessageBox);
			
				while ((clString = clFile.ReadLine()) != null)
				{
					if (clSearchString == clString)
					{
						m_clCurrMenu = new Hexcentric.Menus.CMenuScreen();
						// LoadMenu continues reading from just after the matched line.
						LoadMenu(clD3D, dlButtonInterface, clFile);

						clFile.Close();
						m_clSoundM.EndAll();

						m_dlUpdate = new Hexcentric.Menus.CBaseMenu.DUpdateFunction(RunCurrentMenu);
						m_dlRender = new Hexcentric.Menus.CBaseMenu.DRenderFunction(RenderCurrentMenu);
					
						m_clCurrMenu.m_dlFontSetup();

						// Selection restarts at the first item, and keys queued before the box
						// opened are cleared.
						m_clCurrMenu.m_stSelections.SSelected = 0;

						m_clInput.ClearStoredInputs();
						
						return;
					}
				}
				#endregion

			}

			// This is reached only if the file ends with no matching menu line.
			throw (new System.Exception("Coudn't find message box: " + clMessageBox));
		}

		public void Render(CSpriteManager clSpriteM, Microsoft.DirectX.Direct3D.Device clD3D)
		{
			#region sprite rendering
			clSpriteM.Begin();

			m_dlRender(clSpriteM.GSprite);

			clSpriteM.End();
			#endregion

			if (m_clCurrMenu != null)
			{
				if (m_clCurrMenu.m_bUsesFont)
				{
					m_clFont.Render(clD3D);
				}
			}
		}

		void RenderCurrentMenu(Microsoft.DirectX.Direct3D.Sprite clD3DSprite)
		{
			m_clCurrMenu.Render(clD3DSprite);
		}

		void SetupFont()
		{
			m_clFont.ClearStrings();

			Hexcentric.Quad.CStringBlock clString = null;

			// The message is centred in red at size 32, in a 430 by 250 box at the menu's first
			// extra position, then scaled by the current scale.
			clString = new Hexcentric.Quad.CStringBlock(m_clMessage, new System.Drawing.RectangleF(m_clCurrMenu.m_aExtraPos[0].X, m_clCurrMenu.m_aExtraPos[0].Y, 430 , 250 ), Hexcentric.Quad.CImageFont.EAlign.Center, 32 , new Microsoft.DirectX.Direct3D.ColorValue( 1.0f , 0.0f, 0.0f) ,true).GetAdjusted(m_clScaleDims.m_fScale);
			m_clFont.AddString(clString, true);
		}
		#endregion

		public void SetPath(string clPath)
		{
			m_clPath = clPath;
		}

		public void Resize(Microsoft.DirectX.Vector2 stDims)
		{
			System.Drawing.Size stSize;
			// Fractional dimensions are truncated, so 800.7 becomes 800.
			stSize = new System.Drawing.Size((int)stDims.X ,(int)stDims.Y);

			m_clScaleDims.CalcNewScale(ref stSize);

			if (m_clCurrMenu != null)
			{
				if (m_clCurrMenu.m_bUsesFont)
				{
					// Strings are rebuilt after the scale changes so the text matches the new
					// size.
					m_clCurrMenu.m_dlFontSetup ();
				}
				m_clCurrMenu.Resize(stDims);
			}
		}

		#region IDisposable Members

		/// <summary>
		/// This disposes the current menu and the texture and sound managers, and drops the
		/// references held here.
		/// </summary>
		public void Dispose()
		{
			m_dlUpdate = null;
			m_dlRender = null;
			m_clPath = null;
			m_clInput = null;

			if (m_clCurrMenu != null)
			{
				m_clCurrMenu.Dispose();
			}

			if (m_clTexM != null)
			{
				m_clTexM.Dispose();
			}
			m_clTexM = null;

			if (m_clSoundM != null)
			{
				m_clSoundM.Dispose();
			}
			m_clSoundM = null;

		}

		#endregion
	}

	#endregion
}
