/*
 * Holds one threshold of a scale: whether it is used, its starting value and its colour. Each
 * setter raises PropertyChanged only on a real change. Scale passes that change on as Thresholds,
 * which leads the control to a full redraw.
 */
using System.ComponentModel;
using System.Drawing;

namespace CyveDex.Controls
{
	/// <summary>
	/// A value on the scale above which a fill takes the threshold's colour.
	/// </summary>
	public class Threshold : SubObject
	{
		private bool enabled = true;
		private double thresholdValue = 0.0;
		private Color markColor = Color.Red;

		#region Public Properties

		[Category("Threshold"),
		Description("Gets or sets whether the threshold is used"),
		DefaultValue(true)]
		public bool Enabled
		{
			get {return(enabled);}
			set
			{
				if(enabled!=value)
				{
					enabled = value;
					OnPropertyChanged("Enabled");
				}
			}
		}

		[Category("Threshold"),
		Description("Gets or sets the scale value where the threshold starts"),
		DefaultValue(0.0)]
		public double Value
		{
			get {return(thresholdValue);}
			set
			{
				// Setting the same value again raises no event, so it queues no redraw.
				if(thresholdValue!=value)
				{
					thresholdValue = value;
					OnPropertyChanged("Value");
				}
			}
		}

		[Category("Threshold"),
		Description("Gets or sets the colour of the fill above the threshold"),
		DefaultValue(typeof(Color), "Red")]
		public Color MarkColor
		{
			get {return(markColor);}
			set
			{
				if(markColor!=value)
				{
					markColor = value;
					OnPropertyChanged("MarkColor");
				}
			}
		}

		#endregion
	}
}
