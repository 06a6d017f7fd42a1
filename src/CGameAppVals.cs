/*
 * Builds the application's settings object: it fixes the folder paths, then reads the options
 * file, the three key-binding files and the high scores in a set order. Each options line is split
 * on single spaces, and its value starts at the third token.
 */
using System.Drawing;
using System.IO;
using Hexcentric.MiscAppObjs;

namespace Hexcentric {
	public partial class CGameApp
	{
		// Sets the paths and reads the options, the three key sets and the high scores, relative to the working folder.
		private void LoadAppVals( ) {
			m_clAppVals = new CAppValues( );
			m_clAppVals.m_clOptionPath = "Options/";
			m_clAppVals.m_clKeyPath = "Options/Keys.txt";
			m_clAppVals.m_clScoreModePath = "ScoreMode/";
			m_clAppVals.m_clChallengeModePath = "ChallengeMode/";
			m_clAppVals.m_clProgressModePath = "ProgressMode/";
			m_clAppVals.m_clNetworkModePath = "NetworkMode/";
			m_clAppVals.m_clSoundPath = "Sounds/";
			m_clAppVals.m_clMenuPath = "Menu/";
			m_clAppVals.m_clMenuTexturePath = "Menu/Textures/";

			StreamReader clFile = new StreamReader( m_clAppVals.m_clOptionPath + "InitValues.txt" );
			// A line such as "Res = 800 600" yields tokens [2] = "800" and [3] = "600", so the
			// width and height must be the third and fourth words.
			string[ ] aVals = clFile.ReadLine( ).Split( ' ' );
			m_clAppVals.m_stWindowedRes = new Size( int.Parse( aVals[ 2 ] ) , int.Parse( aVals[ 3 ] ) );
			aVals = clFile.ReadLine( ).Split( ' ' );
			m_clAppVals.m_stFullScreenRes = new Size( int.Parse( aVals[ 2 ] ) , int.Parse( aVals[ 3 ] ) );
			// Only the exact token "1" turns the flag on; "true" or "01" read as off.
			m_clAppVals.m_bStartFullscreen = ( "1" == clFile.ReadLine( ).Split( ' ' )[ 2 ] );
			m_clAppVals.m_bDisplayMovementArrows = ( "1" == clFile.ReadLine( ).Split( ' ' )[ 2 ] );
			// The five reads are positional, so the options file's line order must match this
			// sequence.
			m_clAppVals.m_iDifficultyLevel = int.Parse( clFile.ReadLine( ).Split( ' ' )[ 2 ] );
			clFile.Close( );

			m_clAppVals.m_clInput = LoadKeys( m_clAppVals.m_clKeyPath );
			m_clAppVals.m_clFactoryInput = LoadKeys( m_clAppVals.m_clOptionPath + "FactoryKeys.txt" );
			m_clAppVals.m_clMenuInput = LoadKeys( m_clAppVals.m_clOptionPath + "MenuKeys.txt" );

			m_clAppVals.LoadHighScores( );
			m_clAppVals.m_clMachineIP = GetIP( );
			m_clAppVals.m_dlDevice = new CAppValues.DDevice( this.GetDevice );
		}

		/// <summary>
		/// Shared by all three key sets; the file is closed only after CAppValues.LoadInputVals has
		/// parsed it.
		/// </summary>
		private static CInputValues LoadKeys( string clPath ) {
			StreamReader clFile = new StreamReader( clPath );
			CInputValues clKeys = CAppValues.LoadInputVals( clFile );
			clFile.Close( );
			return clKeys;
		}
	}
}
