using System;
using System.Collections;

namespace Hexcentric
{

	/// <summary>
	/// Runs the update states of a single game board: creation, reset and the magic piece.
	/// </summary>
	public partial class CBoardHandler : IDisposable
	{
		/// <summary>
		/// Create the handler with no board, no input pending and no current piece.
		/// The board, timer, removal events, light pillar and the rest are handed in by the set-up.
		/// </summary>
		public CBoardHandler()
		{
			m_eStoredInput = EInputTypes.NO_INPUT;
			// (-1, -1) marks "no current piece"; ResetHandler sets the same value back.
			m_stCurrPiece = new SBoardLoc( -1, -1 );

			m_clUpdateStates = new Stack();
			m_clPieceSpawnings = new ArrayList();
			m_clSpawnSetupFuncs = new ArrayList();
			m_clSpawnUpdateFuncs = new ArrayList();

			m_clMoveChecker = new CMoveChecker();
			m_clLinkFinder = new CLinkFinder();

			// Each piece of a removal pass shades 0.1 s after the one before it and darkens by half.
			m_clRunPieceRemShading = new CRunPieceRemShading();
			m_clRunPieceRemShading.Set( 0.1f, 0.5f );
		}

		/// <summary>
		/// Drop every running state: no states stored, no spawns running, no input, no current piece.
		/// </summary>
		private void ResetHandler()
		{
			m_clUpdateStates.Clear();
			// Only running spawns are dropped; the spawn set-up and update function lists stay as
			// they are.
			m_clPieceSpawnings.Clear();

			m_eStoredInput = EInputTypes.NO_INPUT;
			m_stCurrPiece = new SBoardLoc( -1, -1 );

			// The light pillar is handed in by the set-up, so a reset can run before it exists.
			if ( null != m_clLightPiller )
			{
				m_clLightPiller.End();
			}
		}

		/// <summary>
		/// A magic piece set into the board takes on, side by side, the colour of the neighbour touching it.
		/// Sides without a neighbouring piece (or facing a piece colour that is not a hex colour) stay magic.
		/// </summary>
		/// <param name="stLoc"> Location of the magic piece. </param>
		/// <param name="clPiece"> The magic piece. </param>
		private void SetMagicPiece( SBoardLoc stLoc, CBaseHex clPiece )
		{
			// Back to the unrotated mesh so side i shows on the mesh part SetSeg gives it (all sides were alike).
			clPiece.GetBaseTransform().RotY = ((CBaseHexData)m_clPieceGen.GetDataType( EObjectTypes.GAME_PIECE )).m_clTransform.RotY;

			for ( int i = 0; i < CHexcentricConstants.C_FULL_AROUND_HEX; i++ )
			{
				int iSegVal = -1;
				// iSegVal is only read when a touching segment is found; otherwise that side stays
				// magic.
				if ( m_clLinkFinder.GetTouchingSegVal( i, ref stLoc, m_clBoard, ref iSegVal ) )
				{
					CTexture clTex = m_clPieceGen.GetSegTexture( iSegVal );
					// A segment value with no texture leaves that side magic as well.
					if ( null != clTex )
					{
						clPiece.SetSeg( i, clTex, iSegVal );
					}
				}
			}
		}
	}
}
