/*
 * Maps board input events and piece-removal events to sound IDs and plays the matching sound
 * through a CSoundManager. Each mapping is stored as a DictionaryEntry in a list and found by
 * linear search, so for a repeated key the first entry added is the one played. LoadSounds fills
 * both lists from a text file. For every file it names, it registers the file with the sound
 * manager and then asks for the ID to store.
 */
using System;
using System.IO;
using System.Collections;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CBoardSounds.
	/// </summary>
	public class CBoardSounds
	{
        /// <summary>
        /// The lists hold key/ID pairs instead of a hashtable, so duplicate keys are allowed, but
        /// later duplicates are never reached by PlaySound.
        /// </summary>
        private ArrayList m_clInputSounds = null;
        private ArrayList m_clRemovalSounds = null;

		public CBoardSounds()
		{
            m_clInputSounds = new ArrayList();
            m_clRemovalSounds = new ArrayList();
		}

        public void PlaySound(EInputTypes eType, CSoundManager clSoundM)
        {
            // When no entry matches, the method returns without playing anything.
            foreach (DictionaryEntry clEntry in m_clInputSounds)
            {
                if (((EInputTypes)(clEntry.Key)) == eType)
                {
                    // Input sounds pass false as the flag that the three-argument overload calls
                    // bStartOnly.
                    clSoundM.PlaySound((int)clEntry.Value, false);
                    return;
                }
            }
        }

        public void PlaySound(ERemTypes eType, CSoundManager clSoundM)
        {
            foreach (DictionaryEntry clEntry in m_clRemovalSounds)
            {
                if (((ERemTypes)(clEntry.Key)) == eType)
                {
                    // Removal sounds pass true for the same flag; use the three-argument overload
                    // to choose it.
                    clSoundM.PlaySound((int)clEntry.Value, true);
                    return;
                }
            }
        }

        public void PlaySound(ERemTypes eType, CSoundManager clSoundM, bool bStartOnly)
        {
            foreach (DictionaryEntry clEntry in m_clRemovalSounds)
            {
                if (((ERemTypes)(clEntry.Key)) == eType)
                {
                    clSoundM.PlaySound((int)clEntry.Value, bStartOnly);
                    return;
                }
            }
        }

        public void AddSound(ERemTypes eKey, int iSoundID)
        {
            m_clRemovalSounds.Add(new DictionaryEntry(eKey, iSoundID));
        }
        public void AddSound(EInputTypes eKey, int iSoundID)
        {
            m_clInputSounds.Add(new DictionaryEntry(eKey, iSoundID));
        }

        /// <summary>
        /// The file format is a first line with the number of sections, then that many sections.
        /// Each section starts with a line reading EInputTypes or ERemTypes, followed by lines of
        /// the form "NAME soundfile". An EInputTypes section is exactly three lines. An ERemTypes
        /// section is one or more lines ended by a line whose first word is "&amp;". For example:
        /// "2", "EInputTypes", three entry lines, "ERemTypes", "REM_START_FALLING fall.wav",
        /// "&amp;".
        /// </summary>
        public void LoadSounds(string clFileName, CSoundManager clSoundM)
        {
            // The using block closes the file even when a bad line throws partway through.
            using (StreamReader clStream = new StreamReader(clFileName))
            {
                // Convert.ToInt32 throws if the first line is not a number; a count of zero or
                // less reads no sections.
                int iNumSectionsWhich = Convert.ToInt32(clStream.ReadLine());
                while (iNumSectionsWhich-- > 0)
                {
                    string clTypesWhich = clStream.ReadLine();
                    // A section header that matches neither type is skipped by itself, and its
                    // entry lines are then read as if they were further headers.
                    if ("EInputTypes" == clTypesWhich)
                    {
                        string[] aWords;
                        // Exactly three lines are read with no terminator, so this section must
                        // list three input entries.
                        for (int i = 0; 3 > i; ++i)
                        {
                            aWords = clStream.ReadLine().Split(' ');
                            // The file is registered before GetSoundID is called, so the ID lookup
                            // below can succeed.
                            clSoundM.AddSound(aWords[1]);
                            if ("MOVE_HEX_RIGHT" == aWords[0])
                            {
                                AddSound(EInputTypes.MOVE_HEX_RIGHT, clSoundM.GetSoundID(aWords[1]));
                            }
                            else if ("ROT_HEX_RIGHT" == aWords[0])
                            {
                                AddSound(EInputTypes.ROT_HEX_RIGHT, clSoundM.GetSoundID(aWords[1]));
                            }
                            else if ("SET_HEX_PIECE" == aWords[0])
                            {
                                AddSound(EInputTypes.SET_HEX_PIECE, clSoundM.GetSoundID(aWords[1]));
                            }
                            else 
                            {
                                // An unrecognised name aborts loading; sounds already registered
                                // stay in both lists.
                                throw (new Exception("Type " + aWords[0] + "not handled, did you mistype?"));
                            }

                        }
                    }
                    else if ("ERemTypes" == clTypesWhich)
                    {
                        // The first entry is read before the loop, so the section must contain at
                        // least one entry before the "&" line.
                        string[] aWords = clStream.ReadLine().Split(' ');
                        bool bBreak = false;
                        do
                        {
                            clSoundM.AddSound(aWords[1]);
                            if ("REM_START_BURNING" == aWords[0])
                            {
                                AddSound(ERemTypes.REM_START_BURNING, clSoundM.GetSoundID(aWords[1]));
                            }
                            else if ("REM_START_EXPLODE" == aWords[0])
                            {
                                AddSound(ERemTypes.REM_START_EXPLODE, clSoundM.GetSoundID(aWords[1]));
                            }
                            else if ("REM_START_FALLING" == aWords[0])
                            {
                                AddSound(ERemTypes.REM_START_FALLING, clSoundM.GetSoundID(aWords[1]));
                            }
                            else
                            {
                                throw (new Exception("Type " + aWords[0] + "not handled, did you mistype?"));
                            }

                            // The "&" line is consumed here and ends the section. If the file ends
                            // first, ReadLine returns null and Split throws.
                            aWords = clStream.ReadLine().Split(' ');
                            bBreak = ("&" == aWords[0]);
                        } while (!bBreak);
                    }
                }
            }
        }
	}
}
