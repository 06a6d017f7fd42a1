using Microsoft.DirectX;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CBaseTransformMod.
	/// </summary>
	public class CBaseTransformMod
	{
		public virtual void Update ( CTransform clTransform, float fTimePassed )
		{
		}

		public CBaseTransformMod ()
		{
		}
	}
}
