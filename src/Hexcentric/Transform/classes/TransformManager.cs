namespace Hexcentric.Transform
{
	/// <summary>
	/// Summary description for TransformManager.
	/// </summary>
	public class TransformManager
	{
		public TransformManager()
		{
		}
	}
}
