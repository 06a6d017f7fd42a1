namespace Hexcentric
{
	/// <summary>
	/// Numbers of the game that are not level data.
	/// </summary>
	public static class CHexcentricConstants
	{
		/// <summary> Sides of a hex. </summary>
		public const int C_FULL_AROUND_HEX = 6;
	}
}
