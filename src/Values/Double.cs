namespace CyveDex.Values
{
	/// <summary>
	/// A channel value that holds a double.
	/// </summary>
	public class Double : Value
	{
		private double value;

		public Double(double value)
		{
			this.value = value;
		}

		public override double ToDouble()
		{
			return(value);
		}
	}
}
