using System;

namespace Hexcentric
{
	public class CSoundManager : IDisposable
	{
		private int m_iNewSoundID = 0;
		private string m_clPath = null;
		private System.Collections.ArrayList m_clSounds = new System.Collections.ArrayList();
		private CSoundDeviceManager m_clSoundDeviceM = null;

		// base sound class
		private class CSound : IDisposable
		{
			public int iID;

			// this is the direct x sound object
			public Microsoft.DirectX.DirectSound.SecondaryBuffer clSound;
			public string clFile;

			#region IDisposable Members

			public void Dispose()
			{
				if (null != clSound)
				{
					clSound.Dispose();
					clSound = null;
				}

				clFile = null;
			}

			#endregion
		}
		
        /// <summary>
        /// The class container for a sound
        /// </summary>
		public CSoundManager()
		{
		}

		/// <summary>
        /// Returns the ID of the called file
		/// </summary>
        /// <param name="clFile">The file name to get ID from</param>
		/// <returns></returns>
		public int GetSoundID(string clFile)
		{
			for (int i = 0; i < m_clSounds.Count; i++)
			{
				CSound clCurr = (CSound)m_clSounds[i];

				if (clCurr.clFile == clFile)
				{
					return clCurr.iID;
				}
			}

			return -1;
		}
		
        /// <summary>
        /// Plays the filename by the passed id
        /// </summary>
        /// <param name="iID">The id to play the sound by</param>
        /// <param name="bStartOnly">True to make it so that the sound does not replay if it is already playing</param>
		public void PlaySound(int iID, bool bStartOnly)
		{
			int iInd = GetInd(iID);

			if (-1 == iInd)
			{
				// we do not have the sound loaded
				return;
			}
			
			if(bStartOnly)
			{
				// make sure that the sound is not too
				if (true == ((CSound)m_clSounds[iInd]).clSound.Status.Playing)
				{
					// already playing, nothing else needs to be done
					return;
				}
			}

			// sound has been read, play it
			try
			{
				if (((CSound)m_clSounds[iInd]).clSound.Status.Playing)
				{
					((CSound)m_clSounds[iInd]).clSound.SetCurrentPosition(0);
				}
			}
			catch { }

			((CSound)m_clSounds[iInd]).clSound.Play(0, 0);
		}

		/// <summary>
        /// Adds the filename to the list
		/// </summary>
        /// <param name="clFileName">The file to load</param>
		public void AddSound(string clFileName)
		{
			Microsoft.DirectX.DirectSound.BufferDescription clBufDesc =
				new Microsoft.DirectX.DirectSound.BufferDescription();

			// NOTE: need this to load it
			clBufDesc.ControlEffects = false;
			CSound clNew = new CSound();

			clNew.clSound = new Microsoft.DirectX.DirectSound.SecondaryBuffer(m_clPath + clFileName,
				clBufDesc, m_clSoundDeviceM.GDevice);

			clNew.iID = m_iNewSoundID++;
			clNew.clFile = clFileName;
			
			m_clSounds.Add(clNew);
		}

		/// <summary>
        /// Sets the file path to structure from, modes have different paths
		/// </summary>
		public string GSFilePath
		{
			get
			{
				return m_clPath;
			}
			set
			{
				m_clPath = value;
			}
		}
		
        /// <summary>
        /// Set the sound device manager
        /// </summary>
		public CSoundDeviceManager SSoundDeviceManager
		{
			set
			{
				m_clSoundDeviceM = value;
			}
		}
		
        /// <summary>
        /// Helper function that gets the index of the given ID
        /// </summary>
        /// <param name="iID">The id to get index from</param>
        /// <returns></returns>
        private int GetInd(int iID)
        {
            for (int i = 0; i < m_clSounds.Count; i++)
            {
                if (((CSound)m_clSounds[i]).iID == iID)
                {
                    return i;
                }
            }

            return -1;
        }

		
        /// <summary>
        /// Ends the playback of all sounds
        /// </summary>
		public void EndAll()
		{
			for (int i = 0; i < m_clSounds.Count;i++)
			{
				((CSound)m_clSounds[i]).clSound.Stop();
			}
		}
		
        /// <summary>
        /// Ends the passed sounds
        /// </summary>
        /// <param name="iID">The sound to end</param>
		public void EndSound(int iID)
		{
			int iInd = GetInd(iID);

			if (-1 == iInd)
			{
				return;
			}

			((CSound)m_clSounds[iInd]).clSound.Stop();
		}

		#region IDisposable Members

		public void Dispose()
		{
			foreach (CSound clCurr in m_clSounds)
			{
				clCurr.Dispose();
			}

			m_clSounds.Clear();
		}

		#endregion
	}
}
