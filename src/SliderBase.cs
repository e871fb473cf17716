using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CyveDex.Controls
{
	/// <summary>
	/// Shared base for the slider controls. It holds the scale, the orientation, the cached
	/// background bitmap and the handlers that child objects raise their events through.
	/// </summary>
	public class SliderBase : Control
	{
		protected Bitmap bmpBackground = null;
		protected double offset = 0;
		/// <summary>
		/// These two handlers are created once, so the same instances can be attached and later
		/// detached from the scale and from each needle or collection.
		/// </summary>
		protected PropertyChangedEventHandler propertyHdlr;
		protected ObjectSearchEventHandler searchHdlr;

		protected Scale scale;
		protected ScaleOrientations orientation = ScaleOrientations.Vertical;
		protected bool useSourceFormat = true;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Constructor / Destructor / InitializeComponent

		public SliderBase()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The handlers must exist before any child subscribes, because derived constructors
			// attach their needles to these same instances.
			propertyHdlr = new PropertyChangedEventHandler(OnChildPropertyChanged);
			searchHdlr	 = new ObjectSearchEventHandler(OnObjectSearch);

			scale					= new Scale();
			scale.PropertyChanged	+= propertyHdlr;
			scale.ObjectSearch		+= searchHdlr;
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(bmpBackground!=null) bmpBackground.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// SliderBase
			// 
			this.Name = "SliderBase";
			this.Size = new System.Drawing.Size(96, 200);
		}
		#endregion

		#endregion

		/// <summary>
		/// Calculates the size of the scale offset required.
		/// </summary>
		protected double GetOffsetRatio(Graphics g)
		{
			double ratio;
			// Vertical scales reserve half a label height at each end so the end labels are not
			// clipped. For example, a 14 px label on a 200 px display height gives 0.5*14/200 =
			// 0.035.
			if(orientation==ScaleOrientations.Vertical)
			{
				SizeF labelsize = g.MeasureString("A", Font);
				ratio = 0.5*labelsize.Height/DisplayRectangle.Height;
			}			
			else ratio = 0.05;
			return(ratio);
		}

		#region Public Properties

		#region Scale
		[Category("Slider"),
		Description("Gets the control's Scale object"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Scale Scale	{get {return(scale);}}

		/// <summary>
		/// The scale is always written by the designer, because its content is serialized in place.
		/// </summary>
		private bool ShouldSerializeScale()	{return(true);}
		public void ResetScale()
		{
			scale.PropertyChanged	-= propertyHdlr;
			scale.ObjectSearch		-= searchHdlr;
			scale					= new Scale();
			scale.PropertyChanged	+= propertyHdlr;
			scale.ObjectSearch		+= searchHdlr;
			AddToQueue(true);
		}
		#endregion

		#region Orientation
		[Description("Gets or sets the Orientation of the Slider"),
		DefaultValue(Orientation.Vertical),
		Category("Slider")]
		public Orientation Orientation
		{
			get
			{
				if(orientation==ScaleOrientations.Horizontal) return(Orientation.Horizontal);
				else return(Orientation.Vertical);
			}
			set
			{
				ScaleOrientations newOrientation;
				if(value==Orientation.Horizontal) newOrientation = ScaleOrientations.Horizontal;
				else newOrientation = ScaleOrientations.Vertical;
				if(orientation!=newOrientation)
				{
					orientation = newOrientation;
					// Orientation changes the whole layout, so a full redraw is queued. Other
					// property changes queue a partial one.
					AddToQueue(true);
					this.OnPropertyChanged("Orientation");
				}
			}
		}
		#endregion

		#region UseSourceFormat
		/// <summary>
		/// If true, the Slider gets its ToolTip, Minimum and Maximum from the Source
		/// of the first Needle in the collection
		/// </summary>
		[Description("Gets or sets whether the Slider gets its ToolTip, Minimum and Maximum from the Source of it's primary Needle"),
		Category("Slider"),
		DefaultValue(true)]
		virtual public bool UseSourceFormat
		{
			get {return(useSourceFormat);}
			set
			{
				if(useSourceFormat!=value)
				{
					useSourceFormat=value;
					AddToQueue(false);
					OnPropertyChanged("UseSourceFormat");
				}	
			}
		}
		#endregion

		#endregion

		#region Helper methods

		/// <summary>
		/// Converts a pair of screen coordinates to a fractional scale value
		/// </summary>
		protected double PositionToFraction(int XPos, int YPos)
		{
			double DrawPos;
			Rectangle drawrect = DisplayRectangle;
			// Screen Y grows downward, so on a vertical scale the value is inverted unless the
			// scale is AntiClockwise. On a horizontal scale the inversion happens only when it is
			// AntiClockwise.
			if(orientation==ScaleOrientations.Vertical)
			{
				if(!scale.AntiClockwise) DrawPos = 1-(double)(YPos)/drawrect.Height;
				else DrawPos = (double)(YPos)/drawrect.Height;
			}
			else
			{
				if(scale.AntiClockwise) DrawPos = 1-((double)XPos)/drawrect.Width;
				else DrawPos = ((double)XPos)/drawrect.Width;
			}
			// The fraction is clamped to the offset margins, then rescaled so the usable track
			// maps onto 0..1. For example, with offset 0.05 on a 200 px height, YPos 20 gives 0.9,
			// which becomes (0.9-0.05)/0.9 ≈ 0.944. Any point inside the bottom margin gives 0.
			if(DrawPos>1-offset) DrawPos = 1-offset;
			else if(DrawPos<offset) DrawPos = offset;
			DrawPos = (DrawPos-offset)/(1-2*offset);
			return(DrawPos);		
		}

		/// <summary>
		/// Retrieves formatting information from the Needle's source.
		/// Sets the scale Minimum and Maximum.
		/// </summary>
		protected void SetFormat(SliderNeedle Needle)
		{
			// This does nothing when UseSourceFormat is off, or when the source is not an info
			// channel. Minimum and Maximum are copied only from numeric channels. A null tooltip
			// becomes an empty string.
			if(useSourceFormat)
			{
				CyveDex.Channels.IInfoChannel ch = Needle.SourceChannel as CyveDex.Channels.IInfoChannel;
				if(ch!=null)
				{
					ToolTipText = (ch.ToolTip!=null ? ch.ToolTip : "");
					CyveDex.Channels.INumericChannel numch = ch as CyveDex.Channels.INumericChannel;
					if(numch!=null)
					{
						scale.Minimum = numch.Minimum;
						scale.Maximum = numch.Maximum;
					}					
				}
			}
		}

		#endregion

		#region Connect/Disconnect

		public override void Connect()
		{
			if(scale!=null) scale.Connect();
		}

		public override void Disconnect()
		{
			if(scale!=null) scale.Disconnect();
		}

		#endregion
	}
}
