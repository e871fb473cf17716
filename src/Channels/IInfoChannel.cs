namespace CyveDex.Channels
{
	/// <summary>
	/// A channel that also describes itself.
	/// </summary>
	public interface IInfoChannel : IChannel
	{
		/// <summary>
		/// Gets the text a control shows as its tooltip.
		/// </summary>
		string ToolTip {get;}
	}
}
