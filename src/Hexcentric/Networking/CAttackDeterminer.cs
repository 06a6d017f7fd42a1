/*
 * Turns an incoming attack message into the pieces the player receives, scaled by a resistance for
 * each attack type. Resistances start at zero and are set one type at a time with SetResistance.
 */
using System;

namespace Hexcentric.Networking
{
    public class CAttackDeterminer
    {
      
        /// <summary>
        /// Holds one resistance per attack type in five slots, indexed by the integer value of
        /// CAttackItem.EAttackTypes.
        /// </summary>
        private float[] m_aResistance = null;

        public CAttackDeterminer()
        {
            m_aResistance = new float[5];
            m_aResistance.Initialize();
        }

        public CPAttackedMessage GetAttackResult(CPAttacksMessage clAttack)
        {
            CPAttackedMessage clResult = new CPAttackedMessage();

            // With resistance r, fResist is 1 - r and fNonAttackResist is r.
            float fResist = 1 - m_aResistance[(int)clAttack.GSAttackType];
            float fNonAttackResist = m_aResistance[(int)clAttack.GSAttackType];

            switch (clAttack.GSAttackType)
            {
                case CAttackItem.EAttackTypes.NONE:
                    clResult.AddType(EObjectTypes.PLACEMENT_REQ_PIECE, (int)(clAttack.GSNumPieces * fResist));                    
                    break;
                // For the conversion attacks, the share r becomes plain placement pieces and the
                // share 1 - r becomes the special piece. With r = 0.25 and 8 pieces, this gives 2
                // placement pieces and 6 steel pieces. Counts are truncated by the int cast.
                case CAttackItem.EAttackTypes.STEEL_DROP:
                    // If you can't resist the rest, add in the nonresist pieces.
                    if (0 <= fNonAttackResist)
                        clResult.AddType(EObjectTypes.PLACEMENT_REQ_PIECE, (int)(clAttack.GSNumPieces * (1 - fResist)));
                    clResult.AddType(EObjectTypes.STEEL_PIECE, (int)(clAttack.GSNumPieces * fResist));
                    break;
                case CAttackItem.EAttackTypes.CONVERT_PIECES_TO_ACID:
                     // If you can't resist the rest, add in the nonresist pieces.
                    if (0 <= fNonAttackResist)
                        clResult.AddType(EObjectTypes.PLACEMENT_REQ_PIECE, (int)(clAttack.GSNumPieces * (1 - fResist)));
                    clResult.AddType(EObjectTypes.ACID_ITEM, (int)(clAttack.GSNumPieces * fResist));
                    break;
                case CAttackItem.EAttackTypes.CONVERT_PIECES_TO_MYSTERY:
                    // If you can't resist the rest, add in the nonresist pieces.
                    if (0 <= fNonAttackResist)
                        clResult.AddType(EObjectTypes.PLACEMENT_REQ_PIECE, (int)(clAttack.GSNumPieces * (1 - fResist)));
                    clResult.AddType(EObjectTypes.MYSTERY_PIECE, (int)(clAttack.GSNumPieces * fResist));
                    break;
                // Here resistance raises the count: r = 0.5 on 4 pieces gives 6 placement pieces.
                case CAttackItem.EAttackTypes.BLOCKING_MULTIPLIER:
                    clResult.AddType(EObjectTypes.PLACEMENT_REQ_PIECE, (int)(clAttack.GSNumPieces * (1 + m_aResistance[(int)clAttack.GSAttackType])));
                    break;
                default:
                    throw new Exception("Unhandled attack type: " + clAttack.GSAttackType.ToString());
            }


            return clResult;
        }

        public void SetResistance(CAttackItem.EAttackTypes eType, float fResistance)
        {
            // Only the upper bound of 1 is checked.
            if (fResistance > 1.0f)
                throw new Exception("Resistance can't be greater than 1.  You had " + fResistance.ToString());
            m_aResistance[(int)eType] = fResistance;
        }
    }

} // Hexcentric.Networking
