namespace CyveDex.Controls
{
	/// <summary>
	/// Handles a request for a named object, such as a needle's source channel.
	/// </summary>
	public delegate void ObjectSearchEventHandler(object sender, ObjectSearchEventArgs e);
}
