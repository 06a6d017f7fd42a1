// Plain stand-in for Managed DirectX 1.1, written from the game's call sites: it draws and plays nothing.
// This file holds the exception types that the game catches. DirectXException sits in Microsoft.DirectX.Direct3D
// with the others: Hexcentric/Main/classes/D3DWrapper.cs catches it with only `using Microsoft.DirectX.Direct3D;`,
// and Hexcentric/Board/CGenBoardSprite.cs, the other catcher, imports both namespaces.
using System;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>Base of the DirectX errors.</summary>
	public class DirectXException : Exception
	{
	}

	/// <summary>A Direct3D error.</summary>
	public class GraphicsException : DirectXException
	{
	}

	/// <summary>The device was lost. The stand-in never loses its device, so it never throws this.</summary>
	public class DeviceLostException : GraphicsException
	{
	}
}
