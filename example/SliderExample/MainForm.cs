/*
 * Builds a demo window with three channels, a vertical Slider, a horizontal two-needle
 * SliderMultiNeedle, one label per channel and a list of channel names. Both controls raise
 * ObjectSearch when a needle's Source is set, and OnObjectSearch answers it from the channel array
 * by name. Connect, called last, makes the needles follow their channels. Each channel change then
 * rewrites every label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CyveDex.Controls;

namespace SliderExample
{
	/// <summary>
	/// Does the host program's part: owns the channels, answers the controls' searches for them
	/// by name and shows their values. Drag a name from the list onto the Slider or onto one
	/// needle of the SliderMultiNeedle to change its source.
	/// </summary>
	public class MainForm : Form
	{
		private ExampleChannel[] channels = new ExampleChannel[]
		{
			new ExampleChannel("Tank.Level", "Tank level in litres", 0, 200, 120),
			new ExampleChannel("Set.Low", "Low set point in %", 0, 100, 20),
			new ExampleChannel("Set.High", "High set point in %", 0, 100, 80)
		};
		/// <summary>
		/// One label per channel, so this length must match that of channels.
		/// </summary>
		private Label[] labels = new Label[3];
		private ListBox names = new ListBox();

		[STAThread]
		public static void Main()
		{
			Application.Run(new MainForm());
		}

		public MainForm()
		{
			Slider slider = new Slider();
			slider.ObjectSearch += new ObjectSearchEventHandler(OnObjectSearch);
			slider.SetBounds(10, 10, 110, 240);
			slider.AllowDrop = true;
			slider.Needle.FillEnabled = true;
			// On the 0..200 tank scale, a threshold at 150 marks the upper part in its colour; the
			// start value of 120 lies below it.
			Threshold threshold = new Threshold();
			threshold.Value = 150;
			slider.Scale.Thresholds.Add(threshold);
			slider.Needle.Source = "Tank.Level";

			SliderMultiNeedle multi = new SliderMultiNeedle();
			multi.ObjectSearch += new ObjectSearchEventHandler(OnObjectSearch);
			multi.SetBounds(130, 10, 300, 70);
			multi.Orientation = Orientation.Horizontal;
			multi.AllowDrop = true;
			// Needles[0] and Needles[1] are used below, so the collection must hold two needles
			// after this call.
			multi.Needles.AddNeedle();
			multi.Needles[0].Source = "Set.Low";
			multi.Needles[1].Source = "Set.High";
			multi.Needles[1].Color = Color.IndianRed;

			for(int i=0; i<channels.Length; i++)
			{
				labels[i] = new Label();
				labels[i].SetBounds(130, 100+25*i, 300, 20);
				channels[i].ValueChanged += new EventHandler(OnChannelValueChanged);
				names.Items.Add(channels[i].Name);
				Controls.Add(labels[i]);
			}
			// Called once by hand so the labels show the start values before any channel changes,
			// e.g. "Tank.Level: 120".
			OnChannelValueChanged(this, EventArgs.Empty);
			names.SetBounds(130, 180, 150, 70);
			names.MouseDown += new MouseEventHandler(OnNamesMouseDown);

			Text = "CyveDex.Controls example";
			ClientSize = new Size(440, 260);
			Controls.Add(slider);
			Controls.Add(multi);
			Controls.Add(names);
			slider.Connect();
			multi.Connect();
		}

		private void OnObjectSearch(object sender, ObjectSearchEventArgs e)
		{
			// There is no break, so with duplicate names the last match wins. An unknown name
			// leaves FoundObject null, and the needle then holds no channel.
			foreach(ExampleChannel channel in channels)
				if(channel.Name==e.Name) e.FoundObject = channel;
		}

		private void OnChannelValueChanged(object sender, EventArgs e)
		{
			for(int i=0; i<channels.Length; i++)
				labels[i].Text = channels[i].Name+": "+channels[i].Value.ToDouble().ToString("0.#");
		}

		private void OnNamesMouseDown(object sender, MouseEventArgs e)
		{
			// IndexFromPoint gives a negative index when no item lies under the mouse, so no drag
			// starts then.
			int index = names.IndexFromPoint(e.Location);
			if(index>=0) names.DoDragDrop(names.Items[index].ToString(), DragDropEffects.Copy);
		}
	}
}
