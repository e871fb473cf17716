namespace CyveDex.Controls
{
	/// <summary>
	/// Styles of a needle's fill
	/// </summary>
	public enum FillStyles
	{
		/// <summary>
		/// Filled up to the value, in the colours of the thresholds below it.
		/// </summary>
		Bar,
		/// <summary>
		/// Filled up to the value, in FillColor only.
		/// </summary>
		Solid,
		/// <summary>
		/// The whole range filled in the thresholds' colours, whatever the value.
		/// </summary>
		UpdateOnly
	}
}
