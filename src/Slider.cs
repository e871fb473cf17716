/*
 * A single-needle slider control that draws one needle over a cached background bitmap holding the
 * base drawing, the needle fill and the scale, and turns mouse presses and drags into needle
 * values. A nested licence provider reads a registry value at design time, shows a licence form
 * when it isn't accepted, and saves a normalised key into the licence context. The constructor
 * asks LicenseManager for a licence and switches to demo mode, which overlays demo text on each
 * repaint, unless the licence key is "Run". Whenever the needle is created or replaced, its
 * PropertyChanged and ObjectSearch events are wired to the base-class handlers, so a new source
 * channel reaches OnChildPropertyChanged and updates the scale format.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CyveDex.Controls
{
	/// <summary>
	/// This attribute makes LicenseManager use the nested provider below when the constructor
	/// validates this type.
	/// </summary>
	[LicenseProvider(typeof(Slider.LicenseProvider))]
	[DefaultProperty("Needle")]
	[ToolboxBitmap(typeof(Slider))]
	public class Slider : SliderBase
	{
		private SliderNeedle needle;

		#region Licence Control

		/// <summary>
		/// True when no "Run" licence was granted; Repaint then draws demo text over the needle.
		/// </summary>
		bool demoMode = false;
		private License license = null;

		public class LicenseProvider : System.ComponentModel.LicenseProvider
		{
			/// <summary>
			/// A null context returns null. Only the single saved key yields a "Run" licence; a
			/// runtime call with allowExceptions throws LicenseException, and every other failing
			/// case returns a "None" licence.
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
						// Only these two registry values count as accepted; anything else,
						// including a missing subkey or value, brings up the form.
						if(!((key!=null) && (key=="C80BDC9BEFEB" || key == "4CD0571EE68D")))
						{
							LicenceForm licform = new LicenceForm(type.FullName);
							licform.ShowDialog();
							// The registry is read again after the modal dialog closes, because
							// the form may have written the value.
							keyC = Registry.LocalMachine.OpenSubKey("SOFTWARE\\RHS Dordano\\"+type.FullName);
							if(keyC!=null) key = keyC.GetValue("RegKey") as string;
						}
						if(key!=null)
						{
							if(key=="C80BDC9BEFEB" || key == "4CD0571EE68D") key="{C80BDC9B-EFEB-4b37-ABC1-9213AF9D37E7}";
						}
						// The key is saved even when it is null or not accepted, so a design-time
						// check always overwrites the context entry.
						context.SetSavedLicenseKey(typeof(Slider), key);
					}
					// At runtime the registry is never read; the key comes only from what the
					// context saved at design time.
					if(key==null) key = context.GetSavedLicenseKey(typeof(Slider), null);
					if(key=="{C80BDC9B-EFEB-4b37-ABC1-9213AF9D37E7}") lic = new License("Run");
					else
					{
						// Design time never throws, so a designer still gets a "None" licence and
						// the control runs in demo mode.
						if(allowExceptions && context.UsageMode != LicenseUsageMode.Designtime)
							throw new LicenseException(type, instance, type.FullName+": Invalid Licence Key - Please contact www.support.example");
						lic = new License("None");
					}
				}
				return (lic);
			}

			/// <summary>
			/// Minimal licence that carries only the "Run" or "None" string; Dispose has nothing to
			/// release.
			/// </summary>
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

		private System.ComponentModel.Container components = null;

		#region Constructor / Destructor / InitializeComponent

		public Slider()
		{
			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Short-circuit evaluation reads LicenseKey only after IsValid succeeds; a granted
			// "None" licence also selects demo mode.
			demoMode = !LicenseManager.IsValid(GetType(), this, out license) || license.LicenseKey!="Run";
			
			needle					= new SliderNeedle();
			// Needle property changes go to OnChildPropertyChanged and object searches to the
			// handler created in SliderBase.
			needle.PropertyChanged	+= propertyHdlr;
			needle.ObjectSearch		+= searchHdlr;
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The licence is released whether or not disposing is true, then nulled so a second
			// Dispose call skips it.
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
			// Slider
			// 
			this.Name = "Slider";
			this.Size = new System.Drawing.Size(96, 200);
		}
		#endregion

		#endregion

		#region Overridden methods/properties

		protected override void Repaint(bool FullRedraw, Graphics g)
		{
			CalculateDisplayRectangle();
			Rectangle drawrect = DisplayRectangle; 
			// CalculatePosition is the first operand, so it always runs and updates the needle
			// position even on a forced redraw or resize.
			if(needle.CalculatePosition(drawrect, scale, orientation) || FullRedraw || resized)
			{
				Graphics bg;
				// With fill enabled and a style other than Bar, the background is rebuilt on every
				// repaint that passes the check above, since DrawFill paints into the background
				// bitmap.
				if(FullRedraw || (resized || (needle.FillEnabled && needle.FillStyle!=FillStyles.Bar)))
				{
					if(resized)
					{
						// On resize the cached bitmap is replaced with one matching the new client
						// size, and the flag is cleared so later repaints reuse it.
						if(bmpBackground!=null) bmpBackground.Dispose();
						bmpBackground = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
						resized = false;
					}
					bg = Graphics.FromImage(bmpBackground);
					base.Repaint(true, bg);				//Base class repaint first
					SetDisplayRegion(bg);
					// The offset stored here is also what PositionToFraction uses, so mouse
					// mapping follows the margin from the latest background rebuild.
					offset = GetOffsetRatio(bg);
					needle.DrawFill(bg, drawrect, scale, orientation, offset);
					scale.Draw(bg, drawrect, orientation, Font, offset);
					bg.Dispose();
				}

				// The needle is drawn on a copy so the cached background stays free of it for the
				// next repaint.
				Bitmap fullImage = (Bitmap)bmpBackground.Clone();
				Graphics fg = Graphics.FromImage(fullImage);
				SetDisplayRegion(fg);
				needle.Draw(fg, drawrect, scale, orientation, offset);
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
		Description("Gets or sets the control's Needle object"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SliderNeedle Needle
		{
			get	{ return(needle); }
			// The old needle is unsubscribed before the swap so it no longer raises events into
			// this control.
			set
			{
				if(needle!=null)
				{
					needle.PropertyChanged	-= propertyHdlr;
					needle.ObjectSearch		-= searchHdlr;
				}
				needle=value;
				if(needle!=null)
				{
					needle.PropertyChanged	+= propertyHdlr;
					needle.ObjectSearch		+= searchHdlr;
				}
				this.OnPropertyChanged("Needle");
			}
		}

		/// <summary>
		/// Together with Visible serialization, the designer writes the needle only when it differs
		/// from its default state.
		/// </summary>
		private bool ShouldSerializeNeedle(){if(needle.IsDefaultState()) return(false); else return(true);}
		/// <summary>
		/// Goes through the setter so the fresh needle gets subscribed and a "Needle" change is
		/// raised.
		/// </summary>
		public void ResetNeedle()			{Needle = new SliderNeedle();}
		#endregion

		#region UseSourceFormat
		/// <summary>
		/// If true, the Slider gets its ToolTip, Minimum and Maximum from the Source
		/// of its Needle
		/// </summary>
		[Category("Slider"),
		Description("Gets or sets whether the Slider gets its ToolTip, Minimum and Maximum from the Source of its Needle"),
		DefaultValue(true)]
		override public bool UseSourceFormat
		{
			set
			{
				if(useSourceFormat!=value)
				{
					useSourceFormat=value;
					// Turning the option on pulls tooltip, minimum and maximum from the needle's
					// source at once; turning it off keeps the current values.
					if(useSourceFormat) SetFormat(needle);
					AddToQueue(false);
					OnPropertyChanged("UseSourceFormat");
				}
			}
		}
		#endregion

		#endregion

		#region Mouse & input control

		/// <summary>
		/// Calculate the Slider value from screen coordinates
		/// </summary>
		private void SetValueFromInput(int XPos, int YPos, bool drag_release)
		{
			// Example: vertical, not anticlockwise, Y=50 in a rectangle 200 high with offset 0.1
			// gives 1-50/200=0.75, inside [0.1,0.9], then (0.75-0.1)/0.8=0.8125.
			double DrawPos = PositionToFraction(XPos, YPos);
			needle.SetValueFromInput(DrawPos, drag_release, scale);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(Enabled && needle.Enabled)
			{
				// Capturing the mouse keeps move and up events coming here while the pointer is
				// dragged outside the control.
				Capture=true;
				SetValueFromInput(e.X, e.Y, false);
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(Enabled && Capture && needle.Enabled)
			{
				SetValueFromInput(e.X, e.Y, false);
			}
			base.OnMouseMove (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(Enabled && Capture && needle.Enabled)
			{
				// With UpdateOnDrag false the value is committed on release with drag_release
				// true; AutoReturn then puts the value back to DefaultValue.
				if(!needle.UpdateOnDrag) SetValueFromInput(e.X, e.Y, true);
				if(needle.AutoReturn) needle.Value = needle.DefaultValue;
			}
			// Capture is released even when the control or needle became disabled during the drag.
			if(Capture) Capture = false;
			base.OnMouseUp (e);
		}

		#endregion

		#region Drag & Drop

		protected override void OnDragEnter(DragEventArgs e)
		{
			// Only text data is accepted; a drop assigns that text as the needle's Source.
			if(AllowDrop && e.Data.GetDataPresent(DataFormats.Text))
				e.Effect = DragDropEffects.Copy;
			else e.Effect = DragDropEffects.None;
			base.OnDragEnter (e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			if(AllowDrop && e.Data.GetDataPresent(DataFormats.Text))
				needle.Source = e.Data.GetData(DataFormats.Text).ToString();
			base.OnDragDrop (e);
		}

		#endregion

		protected override void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A SourceChannel change reloads tooltip and scale limits from the needle; SetFormat
			// does nothing while UseSourceFormat is off.
			if(e.PropertyName=="SourceChannel") SetFormat(needle);
			base.OnChildPropertyChanged (sender, e);
		}

		#region Connect/Disconnect

		public override void Connect()
		{
			// The needle connects before the scale does, and disconnects before it too.
			if(needle!=null) needle.Connect();
			base.Connect();
		}

		public override void Disconnect()
		{
			if(needle!=null) needle.Disconnect();
			base.Disconnect();
		}

		#endregion
	}
}
