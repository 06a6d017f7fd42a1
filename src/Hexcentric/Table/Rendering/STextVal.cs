namespace Hexcentric
{
	/// <summary>
	/// Value type that pairs a single character with a CTexture field.
	/// </summary>
	public struct STextVal
	{
		public char cCharVal;
		public CTexture clTexture;
	}
}
