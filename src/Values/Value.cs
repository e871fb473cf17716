namespace CyveDex.Values
{
	/// <summary>
	/// Abstract base of the value that a channel holds.
	/// </summary>
	public abstract class Value
	{
		/// <summary>
		/// Returns the value as a double.
		/// </summary>
		public abstract double ToDouble();
	}
}
