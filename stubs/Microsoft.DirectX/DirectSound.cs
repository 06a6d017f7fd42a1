// Plain stand-in for Managed DirectX 1.1, written from the game's call sites: it draws and plays nothing.
// This file holds DirectSound: a device and sound buffers that play nothing. A buffer's file must exist;
// Play marks it as playing until Stop (there is no sound, so it never ends by itself).
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
	public enum CooperativeLevel
	{
		Priority = 2
	}

	[Flags]
	public enum BufferPlayFlags
	{
	}

	/// <summary>The sound device.</summary>
	public class Device : IDisposable
	{
		public Device()
		{
		}

		public void SetCooperativeLevel( Control clOwner , CooperativeLevel eLevel )
		{
		}

		public void Dispose()
		{
		}
	}

	/// <summary>How a buffer is made.</summary>
	public class BufferDescription
	{
		private bool m_bControlEffects;

		public BufferDescription()
		{
		}

		public bool ControlEffects
		{
			get { return m_bControlEffects; }
			set { m_bControlEffects = value; }
		}
	}

	/// <summary>A buffer's state.</summary>
	public struct BufferStatus
	{
		private bool m_bPlaying;

		internal BufferStatus( bool bPlaying )
		{
			m_bPlaying = bPlaying;
		}

		public bool Playing
		{
			get { return m_bPlaying; }
		}
	}

	/// <summary>A sound loaded from a file.</summary>
	public class SecondaryBuffer : IDisposable
	{
		private bool m_bPlaying;

		/// <summary>The file must exist; its contents are not read.</summary>
		public SecondaryBuffer( string clFileName , BufferDescription clDesc , Device clParent )
		{
			if( !File.Exists( clFileName ) ) {
				throw new FileNotFoundException( "Sound file not found: " + clFileName , clFileName );
			}
		}

		public BufferStatus Status
		{
			get { return new BufferStatus( m_bPlaying ); }
		}

		public void SetCurrentPosition( int iNewPosition )
		{
		}

		public void Play( int iPriority , BufferPlayFlags eFlags )
		{
			m_bPlaying = true;
		}

		public void Stop()
		{
			m_bPlaying = false;
		}

		public void Dispose()
		{
			m_bPlaying = false;
		}
	}
}
