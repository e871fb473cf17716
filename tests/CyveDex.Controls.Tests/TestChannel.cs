using System;
using CyveDex.Channels;

namespace CyveDex.Controls.Tests
{
	/// <summary>
	/// A numeric channel as a host program hands one in; it counts the writes to its value.
	/// </summary>
	public class TestChannel : INumericChannel
	{
		private CyveDex.Values.Value value = new CyveDex.Values.Double(0.0);
		public int Writes = 0;

		public event EventHandler ValueChanged;

		public CyveDex.Values.Value Value
		{
			get {return(value);}
			set
			{
				this.value = value;
				Writes++;
				if(ValueChanged!=null) ValueChanged(this, EventArgs.Empty);
			}
		}

		public string ToolTip {get {return("Tank level");}}
		public double Minimum {get {return(0.0);}}
		public double Maximum {get {return(200.0);}}
	}
}
