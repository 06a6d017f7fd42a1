/*
 * Abstract base for a challenge goal. Subclasses override Start, Restart, Update and
 * GChallangeLeft; the base versions do nothing, and GChallangeLeft returns null. The base holds
 * the state, object requirements, success flag and ordering value that subclasses and loaders set.
 * Static helpers turn set-up text into enum values and throw on any string they do not recognise.
 */
using System;
using System.Collections;

namespace Hexcentric
{
	public abstract class CBaseChallange {

        public enum EReqType {Equal, GreaterThanOrEqual, LessThanOrEqual};

        protected EChallangeStates m_eState;
        protected EObjReqs[] m_aObjReqs = null;
        /// <summary>
        /// Defaults to true; subclasses may keep their own flag instead of reading this one.
        /// </summary>
        protected bool m_bSuccess = true;
        protected Int32 m_iOrder;

        protected CBaseChallange() { 
        }
		
		virtual public void Start() {
		}
        virtual public void Restart() {
        }
        /// <summary>
        /// What the list holds is decided by each subclass; RemoveLinkCount reads a CRemovalEvents
        /// from index 0.
        /// </summary>
        virtual public void Update(ArrayList clObjs) {
        }

        virtual public String GChallangeLeft {
            get {
                return null;
            }
        }
        public EObjReqs[] GObjReqs {
            get { return m_aObjReqs; }
        }
        public EChallangeStates GState {
            get {return m_eState;}
        }

        public bool GSSuccessType {
            get { return m_bSuccess; }
            set { m_bSuccess = value; }
        }

        public Int32 GSOrder {
            get { return m_iOrder; }
            set { m_iOrder = value; }
        }

        /// <summary>
        /// Only the exact, case-sensitive text "LinkRemEvents" is mapped; anything else throws with
        /// the text in the message.
        /// </summary>
        static public EObjReqs StringToEObjReqs(String clString) {
            switch(clString) {
                
                case "LinkRemEvents":
                    return EObjReqs.LinkRemEvents;
            }

            throw new System.Exception("Unhandled type.  Did you mistype " + clString);
        }

        /// <summary>
        /// Matching is exact and case-sensitive; the five recognised names map one-to-one to enum
        /// members.
        /// </summary>
        static public EChallangeType StringToEChallangeType(String clString) {
            switch(clString) {
                case "RemovePieceCount":
                    return EChallangeType.RemovePieceCount;

                case "EllapsedTime":
                    return EChallangeType.EllapsedTime;

                case "RemoveTypeCount":
                    return EChallangeType.RemoveTypeCount;

                case "RemoveLinkSize":
                    return EChallangeType.RemoveLinkSize;

                case "RemoveLinkCount":
                    return EChallangeType.RemoveLinkCount;
            }

            throw new System.Exception("Unhandled type.  Did you mistype " + clString);
        }

        static public EReqType StringToReqType(String clString) {
            switch(clString) {
                case "Equal":
                    return EReqType.Equal;

                case "GreaterThanOrEqual":
                    return EReqType.GreaterThanOrEqual;

                case "LessThanOrEqual":
                    return EReqType.LessThanOrEqual;
            }

            throw new System.Exception("Unhandled type.  Did you mistype " + clString);
        }
	}
}
