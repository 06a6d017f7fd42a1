/*
 * Small enums for mode data, merge methods, challenge states and types, and objective
 * requirements; every member takes its declaration-order value, starting at zero.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	public enum EModeDataType
	{
		ScoreMode
	}
	public enum EAddMethod
	{
		Add_To_Existing,
		Overwrite_Existing,
		KeepLargest
	};
	public enum EChallangeStates
	{
		NotStarted,
		InProgress,
		Completed,
		Failed
	}
	public enum EChallangeType
	{
		RemovePieceCount,
		EllapsedTime,
		RemoveTypeCount,
		RemoveLinkSize,
		RemoveLinkCount
	}
	public enum EObjReqs
	{
		LinkRemEvents,
		TimeEllapsed
	}
}
