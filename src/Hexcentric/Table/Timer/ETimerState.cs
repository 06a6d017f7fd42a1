/*
 * Timer states; Running is first, so an unset ETimerState reads as Running.
 */
namespace Hexcentric
{
	public enum ETimerState
	{
		Running,
		Paused,
		Stopped,
	};
}
