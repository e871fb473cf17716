namespace CyveDex.Controls
{
	/// <summary>
	/// Types of available Needle Style
	/// </summary>
	public enum SliderNeedleStyles
	{
		Handle = 0,
		Arrow = 1,
		/// <summary>
		/// Drawn like Arrow, but with the tip at the start end.
		/// </summary>
		ReverseArrow = 2,
		Line = 3
	}
}
