using System;
using CyveDex.Channels;

namespace SliderExample
{
	/// <summary>
	/// Stands for the host program's data source: one named data point with a range and a
	/// tooltip, handed to the controls when they search for its name.
	/// </summary>
	public class ExampleChannel : INumericChannel
	{
		private string name;
		private string toolTip;
		private double minimum;
		private double maximum;
		private CyveDex.Values.Value value;

		public event EventHandler ValueChanged;

		public ExampleChannel(string name, string toolTip, double minimum, double maximum, double value)
		{
			this.name = name;
			this.toolTip = toolTip;
			this.minimum = minimum;
			this.maximum = maximum;
			this.value = new CyveDex.Values.Double(value);
		}

		public string Name {get {return(name);}}
		public string ToolTip {get {return(toolTip);}}
		public double Minimum {get {return(minimum);}}
		public double Maximum {get {return(maximum);}}

		public CyveDex.Values.Value Value
		{
			get {return(value);}
			set
			{
				this.value = value;
				if(ValueChanged!=null) ValueChanged(this, EventArgs.Empty);
			}
		}
	}
}
