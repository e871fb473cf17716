namespace CyveDex.Controls
{
	/// <summary>
	/// Styles of a border
	/// </summary>
	public enum BorderStyles
	{
		Solid
	}
}
