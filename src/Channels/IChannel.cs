using System;

namespace CyveDex.Channels
{
	/// <summary>
	/// A data point that the host program owns and hands in by answering an ObjectSearch.
	/// </summary>
	public interface IChannel
	{
		/// <summary>
		/// Gets or sets the channel's value.
		/// </summary>
		CyveDex.Values.Value Value {get; set;}

		/// <summary>
		/// Raised when the channel's value changes.
		/// </summary>
		event EventHandler ValueChanged;
	}
}
