// Plain stand-in for Managed DirectX 1.1, written from the game's call sites: it draws and plays nothing.
// This file holds the exception types that the game catches.
using System;

namespace Microsoft.DirectX
{
	/// <summary>Base of the DirectX errors.</summary>
	public class DirectXException : Exception
	{
	}
}

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>A Direct3D error.</summary>
	public class GraphicsException : DirectXException
	{
	}

	/// <summary>The device was lost. The stand-in never loses its device, so it never throws this.</summary>
	public class DeviceLostException : GraphicsException
	{
	}
}
