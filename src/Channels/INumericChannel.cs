namespace CyveDex.Channels
{
	/// <summary>
	/// An info channel with a numeric range.
	/// </summary>
	public interface INumericChannel : IInfoChannel
	{
		/// <summary>
		/// Gets the lowest value of the channel's range.
		/// </summary>
		double Minimum {get;}

		/// <summary>
		/// Gets the highest value of the channel's range.
		/// </summary>
		double Maximum {get;}
	}
}
