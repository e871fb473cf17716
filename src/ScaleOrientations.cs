namespace CyveDex.Controls
{
	/// <summary>
	/// Orientations of a scale
	/// </summary>
	public enum ScaleOrientations
	{
		Horizontal,
		Vertical
	}
}
