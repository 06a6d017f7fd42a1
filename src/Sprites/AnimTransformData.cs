/*
 * Declares a class with no fields, whose constructor does nothing.
 */
using Microsoft.DirectX;

namespace Hexcentric
{
	public class CAnimTransformData
	{
		public CAnimTransformData()
		{
		 
		}
	}
}
