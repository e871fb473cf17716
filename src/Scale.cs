using System.ComponentModel;
using System.Drawing;

namespace CyveDex.Controls
{
	/// <summary>
	/// The scale of a slider: its range, its direction and its thresholds, drawn as tick marks
	/// with value labels beside the needle's band.
	/// </summary>
	public class Scale : SubObject
	{
		/// <summary>
		/// The number of steps between the tick marks from Minimum to Maximum.
		/// </summary>
		private const int Divisions = 10;

		private double minimum = 0.0;
		private double maximum = 100.0;
		private bool antiClockwise = false;
		private ThresholdCollection thresholds = new ThresholdCollection();

		public Scale()
		{
			thresholds.PropertyChanged += new PropertyChangedEventHandler(OnThresholdsChanged);
		}

		private void OnThresholdsChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Thresholds");
		}

		#region Public Properties

		[Category("Scale"),
		Description("Gets or sets the value at the start of the scale"),
		DefaultValue(0.0)]
		public double Minimum
		{
			get {return(minimum);}
			set
			{
				if(minimum!=value)
				{
					minimum = value;
					OnPropertyChanged("Minimum");
				}
			}
		}

		[Category("Scale"),
		Description("Gets or sets the value at the end of the scale"),
		DefaultValue(100.0)]
		public double Maximum
		{
			get {return(maximum);}
			set
			{
				if(maximum!=value)
				{
					maximum = value;
					OnPropertyChanged("Maximum");
				}
			}
		}

		/// <summary>
		/// Off, the minimum is at the bottom of a vertical scale and at the left of a horizontal
		/// one; on, at the top or at the right.
		/// </summary>
		[Category("Scale"),
		Description("Gets or sets whether the scale runs the other way"),
		DefaultValue(false)]
		public bool AntiClockwise
		{
			get {return(antiClockwise);}
			set
			{
				if(antiClockwise!=value)
				{
					antiClockwise = value;
					OnPropertyChanged("AntiClockwise");
				}
			}
		}

		[Category("Scale"),
		Description("Gets the thresholds of the scale"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ThresholdCollection Thresholds {get {return(thresholds);}}

		#endregion

		/// <summary>
		/// Converts a scale value to a fraction of the scale, 0 at Minimum and 1 at Maximum.
		/// </summary>
		public double ValueToFraction(double value)
		{
			return((value-minimum)/(maximum-minimum));
		}

		/// <summary>
		/// Draws the tick marks and their labels over Offset..1-Offset of the track, just past the
		/// needle's default band (0.25..0.75 across the track).
		/// </summary>
		public void Draw(Graphics g, Rectangle DrawRect, ScaleOrientations Orientation, Font font, double Offset)
		{
			Pen pen = new Pen(Color.Black);
			SolidBrush brush = new SolidBrush(Color.Black);
			StringFormat format = new StringFormat();
			if(Orientation==ScaleOrientations.Vertical) format.LineAlignment = StringAlignment.Center;
			else format.Alignment = StringAlignment.Center;
			for(int i=0; i<=Divisions; i++)
			{
				double fraction = (double)i/Divisions;
				double position = Offset+(1-2*Offset)*fraction;
				string label = (minimum+(maximum-minimum)*fraction).ToString("0.##");
				if(Orientation==ScaleOrientations.Vertical)
				{
					if(!antiClockwise) position = 1-position;
					int y = DrawRect.Y+(int)(DrawRect.Height*position);
					g.DrawLine(pen, DrawRect.X+(int)(DrawRect.Width*0.75), y, DrawRect.X+(int)(DrawRect.Width*0.82), y);
					g.DrawString(label, font, brush, DrawRect.X+(float)(DrawRect.Width*0.82), y, format);
				}
				else
				{
					if(antiClockwise) position = 1-position;
					int x = DrawRect.X+(int)(DrawRect.Width*position);
					g.DrawLine(pen, x, DrawRect.Y+(int)(DrawRect.Height*0.75), x, DrawRect.Y+(int)(DrawRect.Height*0.82));
					g.DrawString(label, font, brush, x, DrawRect.Y+(float)(DrawRect.Height*0.82), format);
				}
			}
			format.Dispose();
			brush.Dispose();
			pen.Dispose();
		}
	}
}
