/*
 * Keeps the board's world matrix. Assigning STransform copies the given transform and prepends a
 * rotation by m_stOrient about the point m_stCenter.
 */
using Microsoft.DirectX;

namespace Hexcentric {
    public class CBoardTransformManager {

        protected Matrix m_clMatrix;
        protected CTransform m_clTransform = new CTransform();

        public Vector3 m_stOrient = new Vector3();

        /// <summary>
        /// m_stCenter and m_stOrient are read only when STransform is assigned; changing them later
        /// has no effect until the next assignment.
        /// </summary>
        public Vector3 m_stCenter = new Vector3();

        public CBoardTransformManager() {
            m_clMatrix = m_clTransform.Transform;
        }

        public Matrix GMatrix {
            get { return m_clMatrix; }
        }

        public CTransform STransform {
            get { return m_clTransform; }
            set {
                m_clTransform.Copy(value);
                m_clMatrix = m_clTransform.Transform;

                Matrix c_clMove = new Matrix();
                Matrix c_clOrient = new Matrix();
                Matrix c_clRestorePos = new Matrix();

                c_clMove.Translate(-m_stCenter.X, -m_stCenter.Y, -m_stCenter.Z);
                // Orient X, Y and Z are passed as yaw, pitch and roll in that order.
                c_clOrient.RotateYawPitchRoll(m_stOrient.X, m_stOrient.Y, m_stOrient.Z);
                c_clRestorePos.Translate(m_stCenter.X, m_stCenter.Y, m_stCenter.Z);

                // DirectX multiplies row vectors, so points move to the origin, rotate, move back
                // to the centre and only then get the copied transform.
                m_clMatrix = c_clMove * c_clOrient * c_clRestorePos * m_clMatrix;
            }
        }
    }
}
