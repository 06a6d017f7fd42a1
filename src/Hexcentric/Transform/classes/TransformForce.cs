using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CTransformForce.
	/// </summary>
	public class CTransformForce
	{
		public CTransformForce()
		{
		}
	}
}
