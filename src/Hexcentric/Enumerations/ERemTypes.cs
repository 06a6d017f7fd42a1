/*
 * Two enumerations about removing pieces. ERemTypes pairs start and ongoing steps for melting,
 * burning, falling, exploding and shading, and adds remove and update steps. ERemovalEventTypes
 * names three removal kinds.
 */
namespace Hexcentric
{
    public enum ERemTypes
    {
        /// <summary>
        /// REM_NONE comes first, so it is the zero value that an unset ERemTypes field holds.
        /// </summary>
        REM_NONE,
        REM_START_MELTING,
        REM_MELTING,
        REM_START_BURNING,
        REM_BURNING,
        REM_START_FALLING,
        REM_FALLING,
        REM_START_EXPLODE,
        REM_EXPLODING,
        REM_REMOVE,
        REM_UPDATE,
		REM_UPDATE_MOVE,
		REM_START_SHADING,
		REM_UPDATE_SHADING,		
    }

    public enum ERemovalEventTypes
    {
        Falling,
        Burning,
        Melting,
    }
}
