/*
 * A slider control with several needles held in a SliderNeedleCollection, sharing one scale and
 * the same cached-background repaint scheme as the single-needle slider. The licence check follows
 * the same flow as Slider's, but with its own accepted codes and saved key. A left press picks the
 * needle under the cursor through CheckForCapture and stores its index in captureIndex; move and
 * release events then change only that needle until release resets the index to -1. Drag-and-drop
 * likewise sets the Source of the needle under the drop point. Source formatting comes only from
 * the first needle, and the collection's type converter lets the designer serialize it as a
 * constructor call taking a needle array.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CyveDex.Controls
{
	[LicenseProvider(typeof(SliderMultiNeedle.LicenseProvider))]
	[DefaultProperty("Needles")]
	[ToolboxBitmap(typeof(SliderMultiNeedle))]
	public class SliderMultiNeedle : SliderBase
	{
		#region Licence Control

		/// <summary>
		/// True when no "Run" licence was granted; Repaint then draws demo text over the needles.
		/// </summary>
		bool demoMode = false;
		private License license = null;

		public class LicenseProvider : System.ComponentModel.LicenseProvider
		{
			/// <summary>
			/// Same flow as Slider's provider: registry lookup and form at design time, saved key
			/// at runtime, a throw only at runtime with allowExceptions, and a null result for a
			/// null context.
			/// </summary>
			public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
			{
				License lic = null;
				if(context!=null)
				{
					string key = null;
					if(context.UsageMode == LicenseUsageMode.Designtime)
					{
						RegistryKey keyC = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RHS Dordano\\"+type.FullName);
						if(keyC!=null) key = keyC.GetValue("RegKey") as string;
						// These two values are accepted here; one of them is also accepted by
						// Slider's provider, but the saved key differs.
						if(!((key!=null) && (key=="55CCE43132F0" || key == "4CD0571EE68D")))
						{
							LicenceForm licform = new LicenceForm(type.FullName);
							licform.ShowDialog();
							keyC = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RHS Dordano\\"+type.FullName);
							if(keyC!=null) key = keyC.GetValue("RegKey") as string;
						}
						if(key!=null)
						{
							if(key=="55CCE43132F0" || key == "4CD0571EE68D") key="{55CCE431-32F0-4f1d-B93C-F3F4DFC5A544}";
						}
						// The key is stored under this type, so a key saved for Slider does not
						// satisfy this check.
						context.SetSavedLicenseKey(typeof(SliderMultiNeedle), key);
					}
					// At runtime the key comes only from the context's saved entry.
					if(key==null) key = context.GetSavedLicenseKey(typeof(SliderMultiNeedle), null);
					if(key=="{55CCE431-32F0-4f1d-B93C-F3F4DFC5A544}") lic = new License("Run");
					else
					{
						if(allowExceptions && context.UsageMode != LicenseUsageMode.Designtime)
							throw new LicenseException(type, instance, type.FullName+": Invalid Licence Key - Please contact www.support.example");
						lic = new License("None");
					}
				}
				return (lic);
			}

			private class License : System.ComponentModel.License
			{
				private string key = null;

				public License(string key)
				{
					this.key = key;
				}

				public override string LicenseKey {get {return (key);}}

				public override void Dispose()
				{
				}
			}

		}
		#endregion

		/// <summary>
		/// Index of the needle being dragged, or -1 when no drag is in progress; set on mouse down
		/// and reset on every mouse up.
		/// </summary>
		private int captureIndex = -1;
		/// <summary>
		/// The parameterless collection constructor already adds one needle, so a new control has
		/// one to draw.
		/// </summary>
		private SliderNeedleCollection needles;
		private System.ComponentModel.Container components = null;

		#region Constructor / Destructor / InitializeComponent

		public SliderMultiNeedle()
		{
			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// A failed IsValid or any key other than "Run" selects demo mode; LicenseKey is read
			// only after success.
			demoMode = !LicenseManager.IsValid(GetType(), this, out license) || license.LicenseKey!="Run";
			
			needles = new SliderNeedleCollection();
			needles.PropertyChanged	+= propertyHdlr;
			needles.ObjectSearch	+= searchHdlr;
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The licence is released whatever disposing is, and nulled so it is released once.
			if(license!=null)
			{
				license.Dispose();
				license = null;
			}
			if( disposing && components != null) components.Dispose();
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
			// SliderMultiNeedle
			// 
			this.Name = "SliderMultiNeedle";
			this.Size = new System.Drawing.Size(96, 200);
		}
		#endregion

		#endregion

		#region Overridden methods/properties

		/// <summary>
		/// Same scheme as Slider.Repaint, except the collection reports whether any needle moved
		/// and, through Redrawall, whether any needle's fill forces a background rebuild.
		/// </summary>
		protected override void Repaint(bool FullRedraw, Graphics g)
		{
			CalculateDisplayRectangle();
			Rectangle drawrect = DisplayRectangle;
			bool Redrawall;
			// The collection call comes first, so every needle's position is recalculated even on
			// a forced redraw.
			if(needles.CalculatePosition(drawrect, scale, orientation, out Redrawall) || FullRedraw || resized)
			{
				Graphics bg;
				if(FullRedraw || (resized || Redrawall))
				{
					if(resized)
					{
						if(bmpBackground!=null) bmpBackground.Dispose();
						bmpBackground = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
						resized = false;
					}
					bg = Graphics.FromImage(bmpBackground);
					base.Repaint(true, bg);				//Base class repaint first
					SetDisplayRegion(bg);
					offset = GetOffsetRatio(bg);
					needles.DrawFill(bg, drawrect, scale, orientation, offset);
					scale.Draw(bg, drawrect, orientation, Font, offset);
					bg.Dispose();
				}

				// Needles are drawn on a copy so the cached background stays needle-free for the
				// next repaint.
				Bitmap fullImage = (Bitmap)bmpBackground.Clone();
				Graphics fg = Graphics.FromImage(fullImage);
				SetDisplayRegion(fg);
				needles.Draw(fg, drawrect, scale, orientation, offset);
				if(demoMode) DrawDemoText(fg, drawrect, BackColor);
				fg.Dispose();

				g.DrawImage(fullImage, 0, 0);
				fullImage.Dispose();
				g.Flush();
			}
		}
		#endregion

		#region Public Properties

		#region Needle
		[Category("Slider"),
		Description("Gets or sets the Collection of Needle objects"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SliderNeedleCollection Needles
		{
			get	{ return(needles); }
			set
			{
				// The old collection is unsubscribed before replacement so its events stop
				// reaching this control.
				if(needles!=null)
				{
					needles.PropertyChanged	-= propertyHdlr;
					needles.ObjectSearch	-= searchHdlr;
				}
				needles=value;
				if(needles!=null)
				{
					needles.PropertyChanged	+= propertyHdlr;
					needles.ObjectSearch	+= searchHdlr;
				}
				this.OnPropertyChanged("Needles");
			}
		}

		/// <summary>
		/// With Visible serialization, the designer writes the collection only when it differs from
		/// its default state.
		/// </summary>
		private bool ShouldSerializeNeedles(){if(needles.IsDefaultState()) return(false); else return(true);}
		/// <summary>
		/// Goes through the setter, so the new one-needle collection is subscribed and "Needles" is
		/// raised.
		/// </summary>
		public void ResetNeedles()			{Needles = new SliderNeedleCollection();}
		#endregion

		#region UseSourceFormat
		/// <summary>
		/// If true, the Slider gets its ToolTip, Minimum and Maximum from the Source
		/// of the first Needle in the collection
		/// </summary>
		[Category("Slider"),
		Description("If true, the Slider gets its ToolTip, Minimum and Maximum from the Source of the first Needle in the collection"),
		DefaultValue(true)]
		override public bool UseSourceFormat
		{
			set
			{
				if(useSourceFormat!=value)
				{
					useSourceFormat=value;
					// Only the first needle's source is read; with an empty collection the format
					// is left unchanged.
					if(useSourceFormat && needles.Count>0) SetFormat(needles[0]);
					AddToQueue(false);
					OnPropertyChanged("UseSourceFormat");
				}	
			}
		}
		#endregion

		#endregion

		#region Mouse & input control

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A drag starts only on a left press over a needle; if needles overlap, the last
			// matching index wins, e.g. hits at 0 and 2 give captureIndex 2.
			if(Enabled && e.Button==MouseButtons.Left && needles.CheckForCapture(e.X, e.Y, orientation, out captureIndex))
			{
				double DrawPos =PositionToFraction(e.X, e.Y);
				Capture = true;
				needles[captureIndex].SetValueFromInput(DrawPos, false, scale);
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// The index check skips moves while the mouse is captured but no needle was hit.
			if(Enabled && Capture && captureIndex>=0)
			{
				double DrawPos =PositionToFraction(e.X, e.Y);
				needles[captureIndex].SetValueFromInput(DrawPos, false, scale);
			}
			base.OnMouseMove (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(Enabled && Capture && captureIndex>=0)
			{
				double DrawPos =PositionToFraction(e.X, e.Y);
				// The captured needle commits on release only when it does not update during the
				// drag; AutoReturn then restores its DefaultValue.
				if(!needles[captureIndex].UpdateOnDrag) needles[captureIndex].SetValueFromInput(DrawPos, true, scale);
				if(needles[captureIndex].AutoReturn) needles[captureIndex].Value = needles[captureIndex].DefaultValue;
			}
			if(Capture) Capture = false;
			// The reset happens unconditionally, so a move after release changes no needle until a
			// new press hits one.
			captureIndex = -1;
			base.OnMouseUp (e);
		}

		#endregion

		#region Drag & Drop

		protected override void OnDragOver(DragEventArgs e)
		{
			int SelectedNeedle;
			// Drag event coordinates are in screen space, so they are converted to client
			// coordinates before hit-testing.
			Point pt = PointToClient(new Point(e.X, e.Y));
			// Copy is offered only while the pointer is over a needle and the data is text.
			if(AllowDrop && e.Data.GetDataPresent(DataFormats.Text) && needles.CheckForCapture(pt.X, pt.Y, orientation, out SelectedNeedle))
				e.Effect = DragDropEffects.Copy;
			else e.Effect = DragDropEffects.None;
			base.OnDragOver (e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			int SelectedNeedle;
			Point pt = PointToClient(new Point(e.X, e.Y));
			// The dropped text becomes the Source of the topmost needle under the drop point.
			if(AllowDrop && e.Data.GetDataPresent(DataFormats.Text) && needles.CheckForCapture(pt.X, pt.Y, orientation, out SelectedNeedle))
				needles[SelectedNeedle].Source = e.Data.GetData(DataFormats.Text).ToString();
			base.OnDragDrop (e);
		}

		#endregion

		protected override void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A SourceChannel change on any child reloads the format from needle 0, even when
			// another needle changed.
			if(e.PropertyName=="SourceChannel" && needles.Count>0) SetFormat(needles[0]);
			base.OnChildPropertyChanged (sender, e);
		}

		#region Connect/Disconnect

		public override void Connect()
		{
			// Needles connect before the scale, and disconnect before it too.
			if(needles!=null) needles.Connect();
			base.Connect();
		}

		public override void Disconnect()
		{
			if(needles!=null) needles.Disconnect();
			base.Disconnect();
		}

		#endregion
	}

	/// <summary>
	/// The converter lets the designer rebuild the collection from a needle array.
	/// </summary>
	[TypeConverter(typeof(SliderNeedleCollection.NeedleCollConverter))]
	public class SliderNeedleCollection : SubObjectCollection
	{
		/// <summary>
		/// A new collection starts with one default needle.
		/// </summary>
		public SliderNeedleCollection()
		{
			AddNeedle();
		}

		/// <summary>
		/// This is the constructor the converter's InstanceDescriptor targets; it adds the given
		/// needles in order, without a default one.
		/// </summary>
		public SliderNeedleCollection(SliderNeedle[] needles)
		{
			AddRange(needles);
		}

		#region Public properties & indexer

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SliderNeedle this[int Index]
		{
			get {return((SliderNeedle)List[Index]);}
			set
			{
				// Assigning the same reference again is skipped; any other value replaces the
				// entry.
				if(value!=List[Index])List[Index] = value;
			}
		}
		#endregion

		public void AddNeedle()
		{
			List.Add(new SliderNeedle());
		}

		public void AddRange(SliderNeedle[] newNeedles)
		{
			for( int i = 0; i < newNeedles.Length; i++ )
				List.Add(newNeedles[i] );
		}

		/// <summary>
		/// Needles are drawn in collection order, so later needles paint over earlier ones.
		/// </summary>
		public void Draw(Graphics g, Rectangle DrawRect, Scale Scale, ScaleOrientations Orientation, double Offset)
		{
			foreach(SliderNeedle needle in this)
				needle.Draw(g, DrawRect, Scale, Orientation, Offset);
		}

		public void DrawFill(Graphics g, Rectangle DrawRect, Scale Scale, ScaleOrientations Orientation, double Offset)
		{
			foreach(SliderNeedle needle in this)
				needle.DrawFill(g, DrawRect, Scale, Orientation, Offset);
		}
		/// <summary>
		/// Each needle is hit-tested and the last hit is kept, so among overlapping needles the one
		/// drawn on top wins; an empty collection or no hit gives false and -1.
		/// </summary>
		public bool CheckForCapture(int XPos, int YPos, ScaleOrientations Orientation, out int CaptureIndex)
		{
			int Index = 0;
			CaptureIndex = -1;
			foreach(SliderNeedle needle in this)
			{
				if(needle.CheckForCapture(XPos, YPos, Orientation)) CaptureIndex = Index;
				Index ++;
			}
			if(CaptureIndex == -1) return(false);
			return(true);
		}

		/// <summary>
		/// There is no early exit, so every needle's position is updated each repaint; the result
		/// is true if any moved, and DrawAll is true if any has a non-Bar fill enabled.
		/// </summary>
		public bool CalculatePosition(Rectangle DrawRect, Scale Scale, ScaleOrientations Orientation, out bool DrawAll)
		{
			bool RequestRedraw = false;
			DrawAll = false;
			foreach(SliderNeedle needle in this)
			{
				if(needle.CalculatePosition(DrawRect, Scale, Orientation)) RequestRedraw = true;
				if(needle.FillEnabled && needle.FillStyle!=FillStyles.Bar) DrawAll = true;
			}
			return(RequestRedraw);
		}

		#region ConverterClass
		internal class NeedleCollConverter : ObjectTypeConverter
		{
			/// <summary>
			/// For InstanceDescriptor, the needles are copied into an array and paired with the
			/// array constructor; any other target type goes to the base converter.
			/// </summary>
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) 
			{
				if (destinationType == typeof(InstanceDescriptor)) 
				{
					SliderNeedleCollection nc = (SliderNeedleCollection)value;
					SliderNeedle[] needles = new SliderNeedle[nc.Count];
					ConstructorInfo ctor = typeof(SliderNeedleCollection).GetConstructor(new Type[]{typeof(SliderNeedle[])});
					for(int i=0; i<nc.Count; i++) needles[i]=nc[i];
					return (new InstanceDescriptor(ctor, new Object[]{needles}));
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
		#endregion
	}
}
