/*
 * Draws a needle and its fill bar for a linear slider scale, and hit-tests the needle.
 * CalculatePosition turns the current value into a fraction of the scale and reports whether the
 * needle moved far enough to need a repaint. Draw and DrawFill then place the needle and the fill
 * from that fraction. Each needle routine stores the needle's on-screen coordinate in
 * _currentPixel, which CheckForCapture later compares with a mouse position, and Draw copies the
 * current fraction into _lastFraction so the next redraw test measures movement since the last
 * visible paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace CyveDex.Controls
{
	public class SliderNeedle : Needle
	{
		/// <summary>
		/// Scale fraction set by CalculatePosition. In range it is the fraction itself. Values
		/// below 0 become -0.03 and values above 1 become 1.03, so drawing can park the needle just
		/// past an end. A value of -1 means the value is not a Double.
		/// </summary>
		private double _currentFraction = 0.0;
		/// <summary>
		/// Fraction at the last visible Draw. Starting at -1 puts it outside 0..1, so the first
		/// CalculatePosition always asks for a redraw.
		/// </summary>
		private double _lastFraction = -1.0;
		/// <summary>
		/// Coordinate along the scale axis of the handle centre, arrow tip or line from the most
		/// recent draw. CheckForCapture hit-tests against it, so it only reflects what was last
		/// painted.
		/// </summary>
		private int _currentPixel = 0;

		/// <summary>
		/// When true, DrawFill paints between CentrePoint and the value instead of from the scale
		/// minimum.
		/// </summary>
		private bool _centred = true;
		/// <summary>
		/// Sets whether or not Centred Fill is active
		/// </summary>
		[DescriptionAttribute("Gets or sets whether Fill starts from the minimum value, or the CentrePoint value")]
		[DefaultValueAttribute(true)]
		[CategoryAttribute("Needle")]
		public bool Centred
		{
			get
			{
				return _centred;
			}
			set
			{
				// Each setter here raises OnPropertyChanged only when the new value differs, so
				// assigning the same value sends no notification.
				if (_centred != value)
				{
					_centred = value;
					OnPropertyChanged("Centred");
				}
			}
		}

		private double _centrePoint = 0.0;
		[DefaultValueAttribute(0.0)]
		[DescriptionAttribute("Gets or sets the Value around which Centred Fill is drawn")]
		[CategoryAttribute("Needle")]
		public double CentrePoint
		{
			get
			{
				return _centrePoint;
			}
			set
			{
				if (_centrePoint != value)
				{
					_centrePoint = value;
					OnPropertyChanged("CentrePoint");
				}
			}
		}


		private SliderNeedleStyles _style;
		[DescriptionAttribute("Gets or sets the style of the Needle")]
		[CategoryAttribute("Needle")]
		[DefaultValueAttribute(SliderNeedleStyles.Handle)]
		public SliderNeedleStyles Style
		{
			get
			{
				return _style;
			}
			set
			{
				if (_style != value)
				{
					_style = value;
					OnPropertyChanged("Style");
				}
			}
		}
		
		/// <summary>
		/// Thickness of the needle along the scale axis in pixels. It sets the handle height, the
		/// arrowhead span and the line pen width, and, with a floor of 8, the hit-test band.
		/// </summary>
		private int _width = 12;
		[DefaultValueAttribute(12)]
		[CategoryAttribute("Needle")]
		[DescriptionAttribute("Gets or sets the width of the Needle in pixels")]
		public int Width
		{
			get
			{
				return _width;
			}
			set
			{
				if (_width != value)
				{
					_width = value;
					OnPropertyChanged("Width");
				}
			}
		}

		/// <summary>
		/// Start and Finish are fractions across the control. Draw swaps them when Start is larger,
		/// so either order draws the same needle.
		/// </summary>
		private double _start = 0.25;
		[DescriptionAttribute("Gets or sets the Start point of the Needle, as a proportion of the width of the parent control (0..1)")]
		[DefaultValueAttribute(0.25)]
		[CategoryAttribute("Needle")]
		public double Start
		{
			get
			{
				return _start;
			}
			set
			{
				if (_start != value)
				{
					_start = value;
					OnPropertyChanged("Start");
				}
			}
		}
		private double _finish = 0.75;
		[DescriptionAttribute("Gets or sets the Finish point of the Needle, as a proportion of the width of the parent control (0..1)")]
		[DefaultValueAttribute(0.75)]
		[CategoryAttribute("Needle")]
		public double Finish
		{
			get
			{
				return _finish;
			}
			set
			{
				if (_finish != value)
				{
					_finish = value;
					OnPropertyChanged("Finish");
				}
			}
		}
		public SliderNeedle()
		{
			// Matches the DefaultValue attribute on Style.
			_style = SliderNeedleStyles.Handle;
		}

		/// <summary>
		/// Returns true for any position while useTempValue is set. Otherwise only a Double value
		/// can be captured. The test compares the coordinate along the scale axis (Y when vertical,
		/// X when horizontal) with a band around _currentPixel.
		/// </summary>
		public bool CheckForCapture(int XPos, int YPos, ScaleOrientations Orientation)
		{
			if (!enabled) return false;
			if (!useTempValue)
			{
				if (krtValue is CyveDex.Values.Double)
				{
					// The band is the needle width but never under 8 pixels, centred on
					// _currentPixel. With width 12 and the needle at 100, positions 94 to 106
					// inclusive capture; with width 4 the band is 96 to 104.
					int hitMargin = _width > 8 ? _width : 8;
					int startPixel = this._currentPixel - hitMargin / 2;
					int finishPixel = this._currentPixel + hitMargin / 2;
					if (Orientation == ScaleOrientations.Vertical)
					{
						if ((YPos >= startPixel) && (YPos <= finishPixel))
							return true;
					}
					else
					{
						if ((XPos >= startPixel) && (XPos <= finishPixel))
							return true;
					}
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns true when the needle should be repainted. The temporary value takes precedence
		/// over the bound value. A non-Double bound value sets the fraction to -1 and always
		/// requests a redraw.
		/// </summary>
		public bool CalculatePosition(Rectangle DrawRect, Scale objScale, ScaleOrientations Orientation)
		{
			double value;
			double fraction;
			bool RequestRedraw = false;
			if (useTempValue)
				value = tempValue;
			else
			{
				if (krtValue is CyveDex.Values.Double)
					value = krtValue.ToDouble();
				else
				{
					_currentFraction = -1.0;
					return true;
				}
			}
			fraction = ValueToFraction(value, objScale);
			if (fraction > 1.0)
				_currentFraction = 1.03;
			else if (fraction < 0.0)
				_currentFraction = -0.03;
			else
				_currentFraction = fraction;
			// An unchanged fraction leaves RequestRedraw false.
			if (this._lastFraction != this._currentFraction)
			{
				// A previous position outside 0..1, including the initial -1 or a pinned end,
				// always forces a redraw. Otherwise the move must exceed one pixel. On a
				// 200-pixel-wide horizontal rect, going from 0.5 to 0.504 moves 0.8 pixels and is
				// ignored, while going to 0.51 moves 2 pixels and redraws.
				if ((this._lastFraction > 1.0) || (this._lastFraction < 0.0))
					RequestRedraw = true;
				else
				{
					double pixelA, pixelB;
					if (Orientation == ScaleOrientations.Horizontal)
					{
						pixelA = DrawRect.Width * this._currentFraction;
						pixelB = DrawRect.Width * this._lastFraction;
					}
					else
					{
						pixelA = DrawRect.Height * this._currentFraction;
						pixelB = DrawRect.Height * this._lastFraction;
					}
					double pixels = Math.Abs(pixelA - pixelB);
					if (pixels > 1.0)
						RequestRedraw = true;
				}
			}
			return RequestRedraw;
		}
		/// <summary>
		/// SetUpScaling runs before the visibility check. The needle is then drawn only for a
		/// Double value, in the shape chosen by Style. Arrow and ReverseArrow share one routine,
		/// which checks the style itself.
		/// </summary>
		public void Draw(Graphics g, Rectangle DrawRect, Scale objScale, ScaleOrientations Orientation, double Offset)
		{
			SetUpScaling(DrawRect);
			if (visible)
			{
				double start = this._start;
				double finish = this._finish;
				if (this._start > this._finish)
				{
					start = this._finish;
					finish = this._start;
				}
				if (krtValue is CyveDex.Values.Double)
				{
					switch (_style)
					{
						case SliderNeedleStyles.Handle:
							DrawNeedleHandle(g, start, finish, objScale, Orientation, Offset);
							break;
						case SliderNeedleStyles.Arrow:
						case SliderNeedleStyles.ReverseArrow:
							DrawNeedleArrow(g, start, finish, objScale, Orientation, Offset);
							break;
						case SliderNeedleStyles.Line:
							DrawNeedleLine(g, start, finish, objScale, Orientation, Offset);
							break;
					}
				}
				// Updated whenever the needle is visible, even if no shape was drawn. While
				// hidden, CalculatePosition keeps comparing against the last visible position.
				_lastFraction = _currentFraction;
			}
		}
		/// <summary>
		/// Draws a filled bar spanning start..finish across the scale, centred on the value along
		/// it, with a dark and a light 2-pixel strip through its middle.
		/// </summary>
		void DrawNeedleHandle(Graphics g, double start, double finish, Scale objScale, ScaleOrientations Orientation, double Offset)
		{
			Rectangle outerRect = new Rectangle();
			Rectangle innerRect;
			Rectangle subtractRect;
			SolidBrush brush = new SolidBrush(color);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			if (Orientation == ScaleOrientations.Vertical)
			{
				outerRect.X = ScaleX(start);
				outerRect.Width = (int)(xScale * (finish - start));
				outerRect.Height = _width;
				// Vertically, fractions map into the part of the height between Offset and 1 -
				// Offset. Normally 0 is at the bottom, and AntiClockwise puts it at the top. With
				// Offset 0.1 and fraction 0.25, the normal centre is ScaleY(1 - 0.1 - 0.8 * 0.25)
				// = ScaleY(0.7). Pinned out-of-range fractions sit 8 pixels beyond the matching
				// end.
				if (objScale.AntiClockwise)
				{
					if (_currentFraction < 0.0)
						outerRect.Y = ScaleY(Offset) - 8 - _width / 2;
					else if (_currentFraction > 1.0)
						outerRect.Y = ScaleY(1.0 - Offset) + 8 - _width / 2;
					else
						outerRect.Y = ScaleY(Offset + (1 - 2 * Offset) * _currentFraction) - _width / 2;
				}
				else
				{
					if (_currentFraction < 0.0)
						outerRect.Y = ScaleY(1.0 - Offset) + 8 - _width / 2;
					else if (_currentFraction > 1.0)
						outerRect.Y = ScaleY(Offset) - 8 - _width / 2;
					else
						outerRect.Y = ScaleY(1.0 - Offset - (1 - 2 * Offset) * _currentFraction) - _width / 2;
				}
				_currentPixel = outerRect.Y + _width / 2;
			}
			else
			{
				outerRect.Y = ScaleY(start);
				outerRect.Height = (int)(yScale * (finish - start));
				outerRect.Width = _width;
				// Horizontally there is no separate out-of-range case. The pinned -0.03 or 1.03
				// goes straight into the formula and lands slightly past the end. Normally 0 is at
				// the left, and AntiClockwise puts it at the right.
				if (objScale.AntiClockwise)
					outerRect.X = ScaleX(1 - Offset - (1 - 2 * Offset) * _currentFraction) - _width / 2;
				else
					outerRect.X = ScaleX(Offset + (1 - 2 * Offset) * _currentFraction) - _width / 2;
				_currentPixel = outerRect.X + _width / 2;
			}
			g.FillRectangle(brush, outerRect);
			Control.DrawSquareBorder(g, outerRect, BorderStyles.Solid, color, 2);
			innerRect = outerRect;
			subtractRect = outerRect;
			// The dark strip covers the two pixels just before the centre and the light strip the
			// two after. Width 12 and centre 100 give outer Y 94, dark rows 98..99 and light rows
			// 100..101.
			if (Orientation == ScaleOrientations.Vertical)
			{
				innerRect.Height = subtractRect.Height = 2;
				subtractRect.Y = outerRect.Y - 2 + _width / 2;
				innerRect.Y = subtractRect.Y + 2;
			}
			else
			{
				innerRect.Width = subtractRect.Width = 2;
				subtractRect.X = outerRect.X - 2 + _width / 2;
				innerRect.X = subtractRect.X + 2;
			}
			brush.Color = System.Windows.Forms.ControlPaint.Light(color);
			g.FillRectangle(brush, innerRect);
			brush.Color = System.Windows.Forms.ControlPaint.Dark(color);
			g.FillRectangle(brush, subtractRect);
			brush.Dispose();
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
		}

		/// <summary>
		/// Builds a seven-point arrow. Points 0 and 6 form the tail at one end of start..finish,
		/// and point 3 is the tip at the other end. Points 1, 2, 4 and 5 sit where the head begins,
		/// 0.06 of the control in from the tip. Arrow points toward finish, ReverseArrow toward
		/// start.
		/// </summary>
		void DrawNeedleArrow(Graphics g, double start, double finish, Scale objScale, ScaleOrientations Orientation, double Offset)
		{
			Point[] needlePoints = new Point[7];
			Brush brush = new SolidBrush(color);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			if (Orientation == ScaleOrientations.Vertical)
			{
				if (this._style == SliderNeedleStyles.Arrow)
				{
					needlePoints[0].X = needlePoints[6].X = ScaleX(start);
					needlePoints[1].X = needlePoints[2].X = needlePoints[4].X = needlePoints[5].X = ScaleX(finish - 0.06d);
					needlePoints[3].X = ScaleX(finish);
				}
				else
				{
					needlePoints[0].X = needlePoints[6].X = ScaleX(finish);
					needlePoints[1].X = needlePoints[2].X = needlePoints[4].X = needlePoints[5].X = ScaleX(start + 0.06d);
					needlePoints[3].X = ScaleX(start);
				}
				if (!objScale.AntiClockwise)
				{
					if (_currentFraction < 0.0)
						needlePoints[3].Y = ScaleY(1.0 - Offset) + 8;
					else if (_currentFraction > 1.0)
						needlePoints[3].Y = ScaleY(Offset) - 8;
					else
						needlePoints[3].Y = ScaleY((1.0 - Offset) - (1 - 2 * Offset) * _currentFraction);
				}
				else
				{
					if (_currentFraction < 0.0)
						needlePoints[3].Y = ScaleY(Offset) - 8;
					else if (_currentFraction > 1.0)
						needlePoints[3].Y = ScaleY(1.0 - Offset) + 8;
					else
						needlePoints[3].Y = ScaleY(Offset + (1 - 2 * Offset) * _currentFraction);
				}
				// The shaft points sit width/4 either side of the tip and the head barbs width/2,
				// using integer division. A width of 12 gives a 6-pixel shaft and a 12-pixel head.
				needlePoints[0].Y = needlePoints[1].Y = needlePoints[3].Y - _width / 4;
				needlePoints[5].Y = needlePoints[6].Y = needlePoints[3].Y + _width / 4;
				needlePoints[2].Y = needlePoints[3].Y - _width / 2;
				needlePoints[4].Y = needlePoints[3].Y + _width / 2;
				// The tip marks the value, so its coordinate is what CheckForCapture tests.
				_currentPixel = needlePoints[3].Y;
			}
			else
			{
				if (this._style == SliderNeedleStyles.Arrow)
				{
					needlePoints[0].Y = needlePoints[6].Y = ScaleY(start);
					needlePoints[1].Y = needlePoints[2].Y = needlePoints[4].Y = needlePoints[5].Y = ScaleY(finish - 0.06d);
					needlePoints[3].Y = ScaleY(finish);
				}
				else
				{
					needlePoints[0].Y = needlePoints[6].Y = ScaleY(finish);
					needlePoints[1].Y = needlePoints[2].Y = needlePoints[4].Y = needlePoints[5].Y = ScaleY(start + 0.06d);
					needlePoints[3].Y = ScaleY(start);
				}
				// As with the handle, the horizontal path has no 8-pixel out-of-range offset.
				if (objScale.AntiClockwise)
					needlePoints[3].X = ScaleX(1d - Offset - (1d - 2d * Offset) * _currentFraction);
				else
					needlePoints[3].X = ScaleX(Offset + (1d - 2d * Offset) * _currentFraction);
				needlePoints[0].X = needlePoints[1].X = needlePoints[3].X - _width / 4;
				needlePoints[5].X = needlePoints[6].X = needlePoints[3].X + _width / 4;
				needlePoints[2].X = needlePoints[3].X - _width / 2;
				needlePoints[4].X = needlePoints[3].X + _width / 2;
				_currentPixel = needlePoints[3].X;
			}
			g.FillPolygon(brush, needlePoints);
			brush.Dispose();
			Pen pen = new Pen(color);
			g.DrawPolygon(pen, needlePoints);
			pen.Dispose();
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
		}

		/// <summary>
		/// Draws a straight line across the scale from start to finish at the value's position,
		/// with a pen as thick as Width. It uses the same position mapping as the handle and sets
		/// no smoothing mode.
		/// </summary>
		void DrawNeedleLine(Graphics g, double start, double finish, Scale objScale, ScaleOrientations Orientation, double Offset)
		{
			Point p1 = new Point();
			Point p2 = new Point();
			if (Orientation == ScaleOrientations.Vertical)
			{
				p1.X = ScaleX(start);
				p2.X = ScaleX(finish);
				if (objScale.AntiClockwise)
				{
					if (_currentFraction < 0.0)
						p1.Y = ScaleY(Offset) - 8;
					else if (_currentFraction > 1.0)
						p1.Y = ScaleY(1d - Offset) + 8;
					else
						p1.Y = ScaleY(Offset + (1 - 2 * Offset) * _currentFraction);
				}
				else
				{
					if (_currentFraction < 0.0)
						p1.Y = ScaleY(1d - Offset) + 8;
					else if (_currentFraction > 1.0)
						p1.Y = ScaleY(Offset) - 8;
					else
						p1.Y = ScaleY(1d - Offset - (1 - 2 * Offset) * _currentFraction);
				}
				p2.Y = p1.Y;
				_currentPixel = p2.Y;
			}
			else
			{
				p1.Y = ScaleY(start);
				p2.Y = ScaleY(finish) + 1;
				if (objScale.AntiClockwise)
					p1.X = ScaleX(1d - Offset - (1d - 2d * Offset) * _currentFraction);
				else
					p1.X = ScaleX(Offset + (1d - 2d * Offset) * _currentFraction);
				p2.X = p1.X;
				_currentPixel = p2.X;
			}
			Pen pen = new Pen(color, _width);
			g.DrawLine(pen, p1, p2);
			pen.Dispose();
		}


		/// <summary>
		/// Paints the fill bar within the fill's own across-axis span, fillStart..fillFinish,
		/// swapped if reversed. It first picks the range drawfrom..drawtill as fractions, then
		/// paints that range in bands coloured by the scale's thresholds, working from the top band
		/// down.
		/// </summary>
		public void DrawFill(Graphics g, Rectangle DrawRect, Scale objScale, ScaleOrientations Orientation, double Offset)
		{
			SetUpScaling(DrawRect);
			if (this.fillEnabled)
			{
				double drawtill, drawfrom,  MarkColorStart;
				int markCount,  i;
				double start = this.fillStart;
				double finish = this.fillFinish;
				if (this.fillStart > this.fillFinish)
				{
					start = this.fillFinish;
					finish = this.fillStart;
				}
				ThresholdCollection markColorsToUse;
				double fraction;
				Threshold nextMarkColor = null;
				Rectangle paintRect = new Rectangle();
				SolidBrush fillBrush = new SolidBrush(fillColor);
				// UpdateOnly fills the whole scale regardless of value. Otherwise the range ends
				// at the current fraction and starts at 0, or at CentrePoint when Centred, swapped
				// so drawfrom is the lower. For example, CentrePoint at 0.5 and a value at 0.3
				// fill 0.3..0.5.
				if (this.fillStyle != FillStyles.UpdateOnly)
				{
					if (this._centred)
					{
						drawfrom = objScale.ValueToFraction(_centrePoint);
						if (_currentFraction >= drawfrom)
							drawtill = _currentFraction;
						else
						{
							drawtill = drawfrom;
							drawfrom = _currentFraction;
						}
					}
					else
					{
						drawfrom = 0.0;
						drawtill = _currentFraction;
					}
				}
				else
				{
					drawtill = 1.0;
					drawfrom = 0.0;
				}
				// Thresholds are visited from last to first, with i = 0 standing for the base
				// fillColor band from 0. Each band runs from its threshold up to where the
				// previously painted band began, so bands tile the range when the collection is in
				// ascending value order. Example: with thresholds at 0.5 and 0.8 and a range of
				// 0..0.9, the loop paints 0.8..0.9, then 0.5..0.8, then 0..0.5 in fillColor, and
				// stops.
				markColorsToUse = objScale.Thresholds;
				markCount = markColorsToUse.Count;
				if (Orientation == ScaleOrientations.Vertical)
				{
					paintRect.X = ScaleX(start);
					paintRect.Width = (int)(DrawRect.Width * (finish - start));
				}
				else
				{
					paintRect.Y = ScaleY(start);
					paintRect.Height = (int)(DrawRect.Height * (finish - start));
				}

				// Step through the mark colours in reverse order
				for (i = markCount; i >= 0; i--)
				{
					// Pick up the MarkColor. If there is none, assume that we've reached the end of the array
					// and force MarkStart to the 'min' end of the scale. 
					if (i > 0)
					{
						nextMarkColor = markColorsToUse[i - 1];
						// Solid style skips every threshold, so only the base band paints, in
						// fillColor. Disabled thresholds and those whose value lies outside the
						// scale are skipped too.
						if ((this.fillStyle == FillStyles.Solid) || (!nextMarkColor.Enabled))
							continue;
						fraction = objScale.ValueToFraction(nextMarkColor.Value);
						if (fraction > 1.0)
							continue;
						if (fraction < 0.0)
							continue;
						MarkColorStart = fraction;
					}
					else
						MarkColorStart = 0.0;
					// Only draw if the mark area is less than the value area
					if ((i <= 0) || (!(MarkColorStart > drawtill)))
					{
						// Bands are never painted below drawfrom. With drawtill 0.6 in the example
						// above, the 0.8 threshold is passed over and the 0.5 one paints 0.5..0.6.
						if (MarkColorStart < drawfrom)
							MarkColorStart = drawfrom;
						if (Orientation == ScaleOrientations.Vertical)
						{
							// Vertically, the rectangle's top is drawtill normally, since values
							// rise upward, and MarkColorStart when AntiClockwise. The length is
							// the band's share of the usable span between the Offsets, plus one
							// pixel to cover what truncating to int drops.
							if (!objScale.AntiClockwise)
								paintRect.Y = ScaleY(1d - Offset - (1d - 2d * Offset) * drawtill);
							else
								paintRect.Y = ScaleY(Offset + (1d - 2d * Offset) * MarkColorStart);
							paintRect.Height = (int)(DrawRect.Height * (1d - 2d * Offset) * (drawtill - MarkColorStart)) + 1;
						}
						else
						{
							if (objScale.AntiClockwise)
								paintRect.X = ScaleX(1d - Offset - (1d - 2d * Offset) * drawtill);
							else
								paintRect.X = ScaleX(Offset + (1d - 2d * Offset) * MarkColorStart);
							paintRect.Width = (int)(DrawRect.Width * (1d - 2d * Offset) * (drawtill - MarkColorStart)) + 1;
						}
						
						// Get the right colour
						if (i > 0)
							fillBrush.Color = nextMarkColor.MarkColor;
						else
							fillBrush.Color = this.fillColor;
						g.FillRectangle(fillBrush, paintRect);
						// Lowering drawtill to this band's start makes it the top of the next
						// band. Once it reaches drawfrom the range is covered and the loop ends.
						drawtill = MarkColorStart;
						// If we've drawn the *whole range* of what we need to fill, we can stop here
						if (drawtill <= drawfrom)
							break;
					}
				}
				fillBrush.Dispose();
			}
		}
	}
}
