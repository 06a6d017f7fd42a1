/*
 * A challenge that counts links removed across updates and ends once the count reaches GSLinkReq,
 * completing or failing by m_bSuccessOnEnd. Update casts the first list entry to CRemovalEvents
 * and adds its m_iNumLinks.
 */
using System;
using System.Collections;

namespace Hexcentric {
    public class RemoveLinkCount : CBaseChallange
    {
        private Int32 m_iLinksToRemove;

        private Int32 m_iLinksRemoved;

        /// <summary>
        /// Set true in the constructor and not changed here, so reaching the target marks the
        /// challenge Completed.
        /// </summary>
        private bool m_bSuccessOnEnd;

        public RemoveLinkCount() {
            m_iLinksToRemove = 0;
            m_iLinksRemoved = 0;
            m_bSuccessOnEnd = true;

            // One requirement slot, holding the enum's default value until a loader sets it.
            m_aObjReqs = new EObjReqs[1];
            m_eState = EChallangeStates.InProgress;
        }

        public override void Restart()
        {
            m_iLinksRemoved = 0;
            m_eState = EChallangeStates.InProgress;
        }

        public override void Update(ArrayList clObjs)
        {
            // The count grows on every call, even after the state is decided. For example, target
            // 5 with 3 removed plus an event of 2 gives 5 ≥ 5 and ends the challenge; a target of
            // 0 ends it on the first Update.
            if (m_iLinksToRemove <= (m_iLinksRemoved += ((CRemovalEvents)clObjs[0]).m_iNumLinks)) {
                if (true == m_bSuccessOnEnd) {
                    m_eState = EChallangeStates.Completed;
                } else {
                    m_eState = EChallangeStates.Failed;
                }
            }
        }

        public Int32 GSLinkReq {
            get { return m_iLinksToRemove; }
            set { m_iLinksToRemove = value;}
        }

        public override String GChallangeLeft {
            get {
                if (EChallangeStates.Completed == m_eState) {
                    return "0";
                }
                // Completed always shows "0"; otherwise the shown difference can go negative once
                // removals pass the target.
                return ((m_iLinksToRemove - m_iLinksRemoved)).ToString();
            }
        }
    }
}
