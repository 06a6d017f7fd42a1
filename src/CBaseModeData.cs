namespace Hexcentric
{
	/// <summary>
	/// Base of the data a mode's level files load into.
	/// </summary>
	public abstract class CBaseModeData
	{
		protected EModeDataType m_eType;
	}
}
