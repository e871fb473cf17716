using System;

namespace CyveDex.Controls
{
	/// <summary>
	/// The name searched for, and the object that a handler found for it.
	/// </summary>
	public class ObjectSearchEventArgs : EventArgs
	{
		private string name;
		private object foundObject = null;

		public ObjectSearchEventArgs(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Gets the name searched for.
		/// </summary>
		public string Name {get {return(name);}}

		/// <summary>
		/// Gets or sets the object found; null until a handler sets it.
		/// </summary>
		public object FoundObject
		{
			get {return(foundObject);}
			set {foundObject = value;}
		}
	}
}
