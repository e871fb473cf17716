using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyveDex.Controls.Tests
{
	/// <summary>
	/// Drives the controls as a program does: hosted on a shown Form that answers their object
	/// searches, drawn to a bitmap, and sent mouse and drag events. Everything runs unlicensed.
	/// </summary>
	public class ControlTests : IDisposable
	{
		private Form form = new Form();
		private TestChannel level = new TestChannel();
		private TestChannel high = new TestChannel();

		public void Dispose()
		{
			form.Dispose();
		}

		#region Helpers

		private void Host(CyveDex.Controls.Control control)
		{
			control.ObjectSearch += new ObjectSearchEventHandler(OnObjectSearch);
			form.ClientSize = control.Size;
			form.Controls.Add(control);
			form.Show();
			Application.DoEvents();
		}

		private void OnObjectSearch(object sender, ObjectSearchEventArgs e)
		{
			if(e.Name=="Tank.Level") e.FoundObject = level;
			else if(e.Name=="Set.High") e.FoundObject = high;
		}

		private static Bitmap Draw(System.Windows.Forms.Control control)
		{
			Bitmap bitmap = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
			return(bitmap);
		}

		/// <summary>
		/// Calls one of the control's protected event methods, such as OnMouseDown, as Windows
		/// Forms does when the event arrives.
		/// </summary>
		private static void Send(System.Windows.Forms.Control control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[]{e});
		}

		private static void Mouse(System.Windows.Forms.Control control, string method, int x, int y)
		{
			Send(control, method, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		private static void Drop(System.Windows.Forms.Control control, string text, int x, int y)
		{
			Point screen = control.PointToScreen(new Point(x, y));
			Send(control, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.Text, text), 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy));
		}

		/// <summary>
		/// Runs the queued repaints, then reads the control back from the screen.
		/// </summary>
		private static Bitmap ReadScreen(System.Windows.Forms.Control control)
		{
			Application.DoEvents();
			Bitmap screen = new Bitmap(control.Width, control.Height);
			Graphics g = Graphics.FromImage(screen);
			g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
			g.Dispose();
			return(screen);
		}

		#endregion

		#region Slider

		/// <summary>
		/// The centre row of the needle drawn in a vertical Slider.
		/// </summary>
		private static int NeedleRow(Slider slider, Bitmap bitmap)
		{
			int top = -1;
			for(int y=0; y<bitmap.Height && top<0; y++)
				if(bitmap.GetPixel(30, y).ToArgb()==slider.Needle.Color.ToArgb()) top = y;
			return(top+slider.Needle.Width/2);
		}

		[Fact]
		public void DrawnNeedleStandsAtItsValue()
		{
			Slider slider = new Slider();
			Host(slider);
			slider.Needle.Value = 75;
			// 75 of 0..100 stands a quarter down the track, which is inset by half a label at each end.
			Assert.InRange(NeedleRow(slider, Draw(slider)), 48, 58);
		}

		/// <summary>
		/// A hosted Slider whose needle is connected to the channel "Tank.Level" (0..200).
		/// </summary>
		private Slider HostOnLevel()
		{
			Slider slider = new Slider();
			Host(slider);
			slider.Needle.Source = "Tank.Level";
			slider.Connect();
			return(slider);
		}

		[Fact]
		public void DragSetsValueAndWritesChannel()
		{
			Slider slider = HostOnLevel();
			Mouse(slider, "OnMouseDown", 40, 100);
			Assert.Equal(100.0, level.Value.ToDouble());
			Mouse(slider, "OnMouseMove", 40, 0);
			Mouse(slider, "OnMouseUp", 40, 0);
			Assert.Equal(200.0, slider.Needle.Value);
			Assert.Equal(200.0, level.Value.ToDouble());
		}

		[Fact]
		public void WithoutUpdateOnDragOnlyTheReleaseCommits()
		{
			Slider slider = HostOnLevel();
			slider.Needle.UpdateOnDrag = false;
			int writes = level.Writes;
			Mouse(slider, "OnMouseDown", 40, 0);
			Mouse(slider, "OnMouseMove", 40, 190);
			Assert.Equal(writes, level.Writes);
			Assert.Equal(0.0, slider.Needle.Value);
			Mouse(slider, "OnMouseUp", 40, 100);
			Assert.Equal(100.0, slider.Needle.Value);
			Assert.Equal(100.0, level.Value.ToDouble());
		}

		[Fact]
		public void ChannelChangeMovesNeedleAndSetsFormat()
		{
			Slider slider = HostOnLevel();
			level.Value = new CyveDex.Values.Double(150);
			Assert.Equal(150.0, slider.Needle.Value);
			// The queued repaint draws the needle on the screen, 150 of 0..200 a quarter down.
			Assert.InRange(NeedleRow(slider, ReadScreen(slider)), 48, 58);
			Assert.Equal("Tank level", slider.ToolTipText);
			Assert.Equal(200.0, slider.Scale.Maximum);
			// A disconnected needle no longer follows its channel.
			slider.Disconnect();
			level.Value = new CyveDex.Values.Double(20);
			Assert.Equal(150.0, slider.Needle.Value);
		}

		[Fact]
		public void FillTakesThresholdColourAboveThreshold()
		{
			Slider slider = new Slider();
			Host(slider);
			slider.Needle.FillEnabled = true;
			slider.Needle.Value = 90;
			Threshold red = new Threshold();
			red.Value = 60;
			Threshold yellow = new Threshold();
			yellow.Value = 30;
			yellow.MarkColor = Color.Yellow;
			// Added out of order, as the fill must still read them from the lowest up.
			slider.Scale.Thresholds.Add(red);
			slider.Scale.Thresholds.Add(yellow);
			Bitmap bitmap = Draw(slider);
			Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(40, 60).ToArgb());
			Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(40, 130).ToArgb());
			Assert.Equal(slider.Needle.FillColor.ToArgb(), bitmap.GetPixel(40, 170).ToArgb());
		}

		[Fact]
		public void DesignerResetPartsAreStillFollowed()
		{
			Slider slider = new Slider();
			Host(slider);
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(slider);
			// A change of the reset scale repaints the control: 150 of 0..200 a quarter down.
			properties["Scale"].ResetValue(slider);
			slider.Needle.Value = 150;
			Application.DoEvents();
			slider.Scale.Maximum = 200;
			Assert.InRange(NeedleRow(slider, ReadScreen(slider)), 48, 58);
			// The reset needle still asks the host for its channel.
			properties["Needle"].ResetValue(slider);
			slider.Needle.Source = "Tank.Level";
			slider.Connect();
			Assert.Same(level, slider.Needle.SourceChannel);

			SliderMultiNeedle multi = new SliderMultiNeedle();
			Host(multi);
			TypeDescriptor.GetProperties(multi)["Needles"].ResetValue(multi);
			multi.Needles[0].Source = "Tank.Level";
			multi.Connect();
			Assert.Same(level, multi.Needles[0].SourceChannel);
		}

		#endregion

		#region SliderMultiNeedle

		/// <summary>
		/// A horizontal SliderMultiNeedle 200 pixels wide: with the 0.05 offset at each end, a
		/// value of 20 stands at x=46 and a value of 80 at x=154.
		/// </summary>
		private SliderMultiNeedle HostMultiNeedle()
		{
			SliderMultiNeedle slider = new SliderMultiNeedle();
			slider.Size = new Size(200, 96);
			slider.Orientation = Orientation.Horizontal;
			slider.Needles.AddNeedle();
			slider.Needles[0].Value = 20;
			slider.Needles[1].Value = 80;
			Host(slider);
			Draw(slider).Dispose();
			return(slider);
		}

		[Fact]
		public void MultiNeedleMovesOnlyTheNeedleUnderThePointer()
		{
			SliderMultiNeedle slider = HostMultiNeedle();
			Mouse(slider, "OnMouseDown", 154, 48);
			Mouse(slider, "OnMouseMove", 100, 48);
			Mouse(slider, "OnMouseUp", 100, 48);
			Assert.Equal(20.0, slider.Needles[0].Value);
			Assert.Equal(50.0, slider.Needles[1].Value);
			// A press away from every needle moves none.
			Mouse(slider, "OnMouseDown", 180, 48);
			Mouse(slider, "OnMouseUp", 180, 48);
			Assert.Equal(20.0, slider.Needles[0].Value);
			Assert.Equal(50.0, slider.Needles[1].Value);
		}

		[Fact]
		public void DroppedTextSetsSource()
		{
			SliderMultiNeedle multi = HostMultiNeedle();
			multi.AllowDrop = true;
			multi.Connect();
			Drop(multi, "Set.High", 154, 48);
			Assert.Equal("", multi.Needles[0].Source);
			Assert.Equal("Set.High", multi.Needles[1].Source);
			high.Value = new CyveDex.Values.Double(70);
			Assert.Equal(70.0, multi.Needles[1].Value);

			Slider slider = new Slider();
			slider.AllowDrop = true;
			Host(slider);
			slider.Connect();
			Drop(slider, "Tank.Level", 40, 40);
			Assert.Same(level, slider.Needle.SourceChannel);
		}

		[Fact]
		public void ConverterInstanceDescriptorRebuildsCollection()
		{
			SliderNeedleCollection needles = new SliderNeedleCollection();
			needles.AddNeedle();
			TypeConverter converter = TypeDescriptor.GetConverter(needles);
			Assert.True(converter.CanConvertTo(typeof(InstanceDescriptor)));
			InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(needles, typeof(InstanceDescriptor));
			SliderNeedleCollection rebuilt = (SliderNeedleCollection)descriptor.Invoke();
			Assert.Equal(2, rebuilt.Count);
			Assert.Same(needles[1], rebuilt[1]);
		}

		[Fact]
		public void OnlyChangedNeedlesAreSerialized()
		{
			SliderNeedleCollection needles = new SliderNeedleCollection();
			Assert.True(needles.IsDefaultState());
			needles[0].Width = 20;
			Assert.False(needles.IsDefaultState());
			needles[0].Width = 12;
			needles.AddNeedle();
			Assert.False(needles.IsDefaultState());
		}

		#endregion

		#region Licence

		[Fact]
		public void UnlicensedRunsInDemoMode()
		{
			Slider slider = new Slider();
			Host(slider);
			Bitmap bitmap = Draw(slider);
			int marked = 0;
			for(int x=30; x<66; x++)
				if(bitmap.GetPixel(x, 100).ToArgb()!=slider.BackColor.ToArgb()) marked++;
			Assert.True(marked>0);
			Assert.Throws<LicenseException>(delegate {new Slider.LicenseProvider().GetLicense(new LicenseContext(), typeof(Slider), null, true);});
			Assert.Throws<LicenseException>(delegate {new SliderMultiNeedle.LicenseProvider().GetLicense(new LicenseContext(), typeof(SliderMultiNeedle), null, true);});
		}

		#endregion
	}
}
