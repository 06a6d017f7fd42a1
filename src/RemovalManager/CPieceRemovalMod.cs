using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


namespace Hexcentric
{
	public enum ERemovalEventTypes
	{
		Falling,
		Burning,
		Melting
	}
}
