using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CD3DUtility.
	/// </summary>
	public class CD3DUtility
	{
		public CD3DUtility()
		{
		}
	}
}
