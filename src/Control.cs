using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CyveDex.Controls
{
	/// <summary>
	/// Base of the CyveDex controls: paints through Repaint, queues repaints on the UI thread and
	/// passes the property changes and object searches of its child objects on.
	/// </summary>
	public class Control : System.Windows.Forms.Control
	{
		/// <summary>
		/// True at first and after every resize; the derived Repaint rebuilds its background
		/// bitmap then and clears it.
		/// </summary>
		protected bool resized = true;
		private Rectangle displayRectangle;
		private System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();
		private string toolTipText = "";
		/// <summary>
		/// A queued repaint, and whether it is to be a full one. Requests made before it runs
		/// merge into it.
		/// </summary>
		private bool queued = false;
		private bool queuedFullRedraw = false;
		private object queueLock = new object();

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raised when a child object asks for a named object; the host program answers it.
		/// </summary>
		public event ObjectSearchEventHandler ObjectSearch;

		protected override void Dispose(bool disposing)
		{
			if(disposing) toolTip.Dispose();
			base.Dispose(disposing);
		}

		#region Painting

		/// <summary>
		/// The base drawing: the background in BackColor.
		/// </summary>
		protected virtual void Repaint(bool FullRedraw, Graphics g)
		{
			SolidBrush brush = new SolidBrush(BackColor);
			g.FillRectangle(brush, ClientRectangle);
			brush.Dispose();
		}

		/// <summary>
		/// Repaint covers the client area, so the background is not erased first.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Repaint(true, e.Graphics);
			base.OnPaint(e);
		}

		protected override void OnResize(System.EventArgs e)
		{
			resized = true;
			CalculateDisplayRectangle();
			Invalidate();
			base.OnResize(e);
		}

		/// <summary>
		/// Queues one repaint on the UI thread. Before the handle exists there is nothing to paint.
		/// </summary>
		protected void AddToQueue(bool FullRedraw)
		{
			if(!IsHandleCreated) return;
			lock(queueLock)
			{
				queuedFullRedraw = queuedFullRedraw || FullRedraw;
				if(queued) return;
				queued = true;
			}
			BeginInvoke(new MethodInvoker(RunQueue));
		}

		private void RunQueue()
		{
			bool fullRedraw;
			lock(queueLock)
			{
				fullRedraw = queuedFullRedraw;
				queued = queuedFullRedraw = false;
			}
			Graphics g = CreateGraphics();
			Repaint(fullRedraw, g);
			g.Dispose();
		}

		/// <summary>
		/// Sets the drawing area, the client rectangle.
		/// </summary>
		protected void CalculateDisplayRectangle()
		{
			displayRectangle = ClientRectangle;
		}

		public override Rectangle DisplayRectangle {get {return(displayRectangle);}}

		/// <summary>
		/// Clips g to the drawing area.
		/// </summary>
		protected void SetDisplayRegion(Graphics g)
		{
			g.SetClip(DisplayRectangle);
		}

		/// <summary>
		/// Marks a control in demo mode with the word "Demo" across rect.
		/// </summary>
		protected void DrawDemoText(Graphics g, Rectangle rect, Color backColor)
		{
			Color textColor = (backColor.GetBrightness()>0.5 ? Color.DarkRed : Color.Yellow);
			Font font = new Font(FontFamily.GenericSansSerif, System.Math.Min(rect.Width, rect.Height)/5+1, FontStyle.Bold, GraphicsUnit.Pixel);
			SolidBrush brush = new SolidBrush(textColor);
			StringFormat format = new StringFormat();
			format.Alignment = format.LineAlignment = StringAlignment.Center;
			g.DrawString("Demo", font, brush, rect, format);
			format.Dispose();
			brush.Dispose();
			font.Dispose();
		}

		/// <summary>
		/// Draws a border of the given width inside rect.
		/// </summary>
		public static void DrawSquareBorder(Graphics g, Rectangle rect, BorderStyles style, Color color, int width)
		{
			Pen pen = new Pen(color, width);
			pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
			g.DrawRectangle(pen, rect);
			pen.Dispose();
		}

		#endregion

		#region Public Properties

		[Category("Appearance"),
		Description("Gets or sets the control's tooltip"),
		DefaultValue("")]
		public string ToolTipText
		{
			get {return(toolTipText);}
			set
			{
				toolTipText = value;
				toolTip.SetToolTip(this, value);
			}
		}

		#endregion

		#region Events

		protected void OnPropertyChanged(string name)
		{
			if(PropertyChanged!=null) PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// The background holds the scale and the fill, so any change of a child object queues a
		/// full redraw.
		/// </summary>
		protected virtual void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			AddToQueue(true);
		}

		protected virtual void OnObjectSearch(object sender, ObjectSearchEventArgs e)
		{
			if(ObjectSearch!=null) ObjectSearch(this, e);
		}

		#endregion

		#region Connect/Disconnect

		public virtual void Connect()
		{
		}

		public virtual void Disconnect()
		{
		}

		#endregion
	}
}
