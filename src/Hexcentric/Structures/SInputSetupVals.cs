/*
 * Holds two DirectX Vector3 fields, named for up-down and left-right world rotation.
 */
using Microsoft.DirectX;

namespace Hexcentric
{
    public struct SInputSetupVals
    {
        public Vector3 stUDWorldRotS;
        public Vector3 stLRWorldRotS;
    }

}
