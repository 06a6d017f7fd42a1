/*
 * Keeps two growable arrays of challenges: those flagged AfterLink and those flagged None. It
 * restarts them together and reports whether every one has completed. Both arrays stay null until
 * their first challenge is added, and each method checks for null before use.
 */
using System;

namespace Hexcentric
{
	public class CChallangeManager {

		public enum EUpdateType {AfterLink, None};

        /// <summary>
        /// Challenges added with EUpdateType.AfterLink.
        /// </summary>
        private CBaseChallange[] m_clOnLinkChallanges = null;
        private CBaseChallange[] m_clChallanges = null;

		public CChallangeManager() {
		}

		/// <summary>
		/// Each add allocates an array one longer and copies the old entries, so insertion order is
		/// kept. For example, a third add copies two entries into a new array of three.
		/// </summary>
		public void AddChallange(CBaseChallange clChallange, EUpdateType eType) {
            switch(eType) {
                case EUpdateType.AfterLink:
                    if (null == m_clOnLinkChallanges) {
                        m_clOnLinkChallanges = new CBaseChallange[1];
                    } else {
                        CBaseChallange[] c_clNewArray = new CBaseChallange[m_clOnLinkChallanges.Length + 1];
                        m_clOnLinkChallanges.CopyTo(c_clNewArray, 0);
                        c_clNewArray[c_clNewArray.Length - 1] = clChallange;
                        m_clOnLinkChallanges = c_clNewArray;
                        return;
                    }

                    // Reached only when the array was just created with a single slot.
                    m_clOnLinkChallanges[0] = clChallange;
                    return;

				case EUpdateType.None:
                    if (null == m_clChallanges) {
                        m_clChallanges = new CBaseChallange[1];
                    } else {
                        CBaseChallange[] c_clNewArray = new CBaseChallange[m_clChallanges.Length + 1];
                        m_clChallanges.CopyTo(c_clNewArray, 0);
                        c_clNewArray[c_clNewArray.Length - 1] = clChallange;
                        m_clChallanges = c_clNewArray;
                        return;
                    }

                    m_clChallanges[0] = clChallange;
                    return;
            }

            // Any enum value outside the two cases falls through the switch and throws.
            throw new Exception("Unhandled type.");
        }

        /// <summary>
        /// The setters replace an array outright, and null is allowed.
        /// </summary>
        public CBaseChallange[] GSChallanges {
            get { return m_clChallanges; }
            set { m_clChallanges = value; }
        }

        public CBaseChallange[] GSLinkChallanges {
            get { return m_clOnLinkChallanges; }
            set { m_clOnLinkChallanges = value; }
        }

		static public EUpdateType StringToUpdateType(String clString) {
            switch(clString) {
                case "AfterLink":
                    return EUpdateType.AfterLink;

                case "None":
                    return EUpdateType.None;
            }
            throw new Exception("Unhandled type.  Did you mistype " + clString);
        }

        /// <summary>
        /// Null arrays are skipped, so calling this before any add does nothing.
        /// </summary>
        public void RestartAll() {

            if (null != m_clOnLinkChallanges) {
                for(int c_iInd = 0; c_iInd < m_clOnLinkChallanges.Length; c_iInd++) {
                    m_clOnLinkChallanges[c_iInd].Restart();
                }
            }

            if (null != m_clChallanges) {
                for(int c_iInd = 0; c_iInd < m_clChallanges.Length; c_iInd++) {
                    m_clChallanges[c_iInd].Restart();
                }
            }
        }

        /// <summary>
        /// With no challenges in either array this returns true. Any state other than Completed,
        /// Failed included, returns false at once.
        /// </summary>
        public bool AllComplete() {
            if (null != m_clChallanges) {
                foreach(CBaseChallange c_clChal in m_clChallanges) {
                    if (EChallangeStates.Completed != c_clChal.GState) {
                        return false; 
                    }
                }
            }

            if (null != m_clOnLinkChallanges) {
                foreach(CBaseChallange c_clChal in m_clOnLinkChallanges) {
                    if (EChallangeStates.Completed != c_clChal.GState) {
                        return false; 
                    }
                }
            }
            return true;
        }
	}
}
