using System;
using System.ComponentModel;
using System.Drawing;
using CyveDex.Channels;

namespace CyveDex.Controls
{
	/// <summary>
	/// Base of the needles: the value, its source channel, the fill settings and the scaling of
	/// track fractions to pixels.
	/// </summary>
	public class Needle : SubObject
	{
		protected bool enabled = true;
		protected bool visible = true;
		protected Color color = Color.SteelBlue;
		protected bool fillEnabled = false;
		protected FillStyles fillStyle = FillStyles.Bar;
		protected double fillStart = 0.35;
		protected double fillFinish = 0.65;
		protected Color fillColor = Color.LimeGreen;

		/// <summary>
		/// The needle's value as the channel holds it.
		/// </summary>
		protected CyveDex.Values.Value krtValue = new CyveDex.Values.Double(0.0);
		/// <summary>
		/// A value in scale units, shown while a drag is not yet committed.
		/// </summary>
		protected bool useTempValue = false;
		protected double tempValue = 0.0;

		private double defaultValue = 0.0;
		private bool autoReturn = false;
		private bool updateOnDrag = true;
		private string source = "";
		private IChannel sourceChannel = null;
		/// <summary>
		/// True between Connect and Disconnect: the needle then follows its channel and writes it.
		/// </summary>
		private bool connected = false;

		/// <summary>
		/// The drawing area that SetUpScaling last took; ScaleX and ScaleY turn its fractions to
		/// pixels.
		/// </summary>
		private Point scaleOrigin;
		protected double xScale;
		protected double yScale;

		#region Scaling

		protected void SetUpScaling(Rectangle DrawRect)
		{
			scaleOrigin = DrawRect.Location;
			xScale = DrawRect.Width;
			yScale = DrawRect.Height;
		}

		protected int ScaleX(double fraction)
		{
			return(scaleOrigin.X+(int)(xScale*fraction));
		}

		protected int ScaleY(double fraction)
		{
			return(scaleOrigin.Y+(int)(yScale*fraction));
		}

		protected double ValueToFraction(double value, Scale objScale)
		{
			return(objScale.ValueToFraction(value));
		}

		#endregion

		#region Public Properties

		[DescriptionAttribute("Gets or sets whether the Needle can be moved with the mouse")]
		[DefaultValueAttribute(true)]
		[CategoryAttribute("Needle")]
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

		[DescriptionAttribute("Gets or sets whether the Needle is drawn")]
		[DefaultValueAttribute(true)]
		[CategoryAttribute("Needle")]
		public bool Visible
		{
			get {return(visible);}
			set
			{
				if(visible!=value)
				{
					visible = value;
					OnPropertyChanged("Visible");
				}
			}
		}

		[DescriptionAttribute("Gets or sets the colour of the Needle")]
		[DefaultValueAttribute(typeof(Color), "SteelBlue")]
		[CategoryAttribute("Needle")]
		public Color Color
		{
			get {return(color);}
			set
			{
				if(color!=value)
				{
					color = value;
					OnPropertyChanged("Color");
				}
			}
		}

		[DescriptionAttribute("Gets or sets whether the Fill is drawn")]
		[DefaultValueAttribute(false)]
		[CategoryAttribute("Fill")]
		public bool FillEnabled
		{
			get {return(fillEnabled);}
			set
			{
				if(fillEnabled!=value)
				{
					fillEnabled = value;
					OnPropertyChanged("FillEnabled");
				}
			}
		}

		[DescriptionAttribute("Gets or sets the style of the Fill")]
		[DefaultValueAttribute(FillStyles.Bar)]
		[CategoryAttribute("Fill")]
		public FillStyles FillStyle
		{
			get {return(fillStyle);}
			set
			{
				if(fillStyle!=value)
				{
					fillStyle = value;
					OnPropertyChanged("FillStyle");
				}
			}
		}

		[DescriptionAttribute("Gets or sets the Start point of the Fill, as a proportion of the width of the parent control (0..1)")]
		[DefaultValueAttribute(0.35)]
		[CategoryAttribute("Fill")]
		public double FillStart
		{
			get {return(fillStart);}
			set
			{
				if(fillStart!=value)
				{
					fillStart = value;
					OnPropertyChanged("FillStart");
				}
			}
		}

		[DescriptionAttribute("Gets or sets the Finish point of the Fill, as a proportion of the width of the parent control (0..1)")]
		[DefaultValueAttribute(0.65)]
		[CategoryAttribute("Fill")]
		public double FillFinish
		{
			get {return(fillFinish);}
			set
			{
				if(fillFinish!=value)
				{
					fillFinish = value;
					OnPropertyChanged("FillFinish");
				}
			}
		}

		[DescriptionAttribute("Gets or sets the colour of the Fill below the first threshold")]
		[DefaultValueAttribute(typeof(Color), "LimeGreen")]
		[CategoryAttribute("Fill")]
		public Color FillColor
		{
			get {return(fillColor);}
			set
			{
				if(fillColor!=value)
				{
					fillColor = value;
					OnPropertyChanged("FillColor");
				}
			}
		}

		/// <summary>
		/// Setting the value ends a temporary value and, when connected, writes the channel.
		/// </summary>
		[DescriptionAttribute("Gets or sets the value of the Needle")]
		[DefaultValueAttribute(0.0)]
		[CategoryAttribute("Needle")]
		public double Value
		{
			get {return(krtValue.ToDouble());}
			set
			{
				useTempValue = false;
				krtValue = new CyveDex.Values.Double(value);
				if(connected && sourceChannel!=null) sourceChannel.Value = krtValue;
				OnPropertyChanged("Value");
			}
		}

		[DescriptionAttribute("Gets or sets the value the Needle returns to on release when AutoReturn is on")]
		[DefaultValueAttribute(0.0)]
		[CategoryAttribute("Needle")]
		public double DefaultValue
		{
			get {return(defaultValue);}
			set
			{
				if(defaultValue!=value)
				{
					defaultValue = value;
					OnPropertyChanged("DefaultValue");
				}
			}
		}

		[DescriptionAttribute("Gets or sets whether the Needle returns to DefaultValue when released")]
		[DefaultValueAttribute(false)]
		[CategoryAttribute("Needle")]
		public bool AutoReturn
		{
			get {return(autoReturn);}
			set
			{
				if(autoReturn!=value)
				{
					autoReturn = value;
					OnPropertyChanged("AutoReturn");
				}
			}
		}

		[DescriptionAttribute("Gets or sets whether the value is set while the Needle is dragged, or only when it is released")]
		[DefaultValueAttribute(true)]
		[CategoryAttribute("Needle")]
		public bool UpdateOnDrag
		{
			get {return(updateOnDrag);}
			set
			{
				if(updateOnDrag!=value)
				{
					updateOnDrag = value;
					OnPropertyChanged("UpdateOnDrag");
				}
			}
		}

		/// <summary>
		/// The name of the channel; setting it asks the host for the channel through ObjectSearch.
		/// </summary>
		[DescriptionAttribute("Gets or sets the name of the channel the Needle shows and sets")]
		[DefaultValueAttribute("")]
		[CategoryAttribute("Needle")]
		public string Source
		{
			get {return(source);}
			set
			{
				if(source!=value)
				{
					source = value;
					FindSourceChannel();
					OnPropertyChanged("Source");
				}
			}
		}

		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IChannel SourceChannel {get {return(sourceChannel);}}

		#endregion

		/// <summary>
		/// Converts a track fraction (0..1) to a scale value. It is committed as Value when
		/// UpdateOnDrag is on or the drag is released, and otherwise held as the temporary value.
		/// </summary>
		public void SetValueFromInput(double fraction, bool drag_release, Scale objScale)
		{
			double value = objScale.Minimum+fraction*(objScale.Maximum-objScale.Minimum);
			if(updateOnDrag || drag_release) Value = value;
			else
			{
				tempValue = value;
				useTempValue = true;
				OnPropertyChanged("Value");
			}
		}

		#region Connect/Disconnect

		private void FindSourceChannel()
		{
			ObjectSearchEventArgs e = new ObjectSearchEventArgs(source);
			OnObjectSearch(e);
			IChannel channel = e.FoundObject as IChannel;
			if(channel!=sourceChannel)
			{
				// A connected needle leaves the old channel and follows the new one.
				bool wasConnected = connected;
				Disconnect();
				sourceChannel = channel;
				if(wasConnected) Connect();
				OnPropertyChanged("SourceChannel");
			}
		}

		private void OnSourceValueChanged(object sender, EventArgs e)
		{
			krtValue = sourceChannel.Value;
			OnPropertyChanged("Value");
		}

		/// <summary>
		/// Asks for the channel when none is held yet, since designer code sets Source before the
		/// host answers searches, then follows the channel and takes its value.
		/// </summary>
		public override void Connect()
		{
			if(sourceChannel==null) FindSourceChannel();
			if(sourceChannel!=null && !connected)
			{
				sourceChannel.ValueChanged += new EventHandler(OnSourceValueChanged);
				OnSourceValueChanged(sourceChannel, EventArgs.Empty);
			}
			connected = true;
		}

		public override void Disconnect()
		{
			if(sourceChannel!=null && connected) sourceChannel.ValueChanged -= new EventHandler(OnSourceValueChanged);
			connected = false;
		}

		#endregion
	}
}
