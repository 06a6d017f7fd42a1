/*
 * Plain value type that holds two floats, a distance and a time.
 */
namespace Hexcentric
{
    public struct SInsertData
    {
        public float fDist, fTime;
	}
}
