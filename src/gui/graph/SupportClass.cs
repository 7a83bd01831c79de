using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace drarono.gui.graph
{
	/// <summary>
	/// Static drawing helpers. State such as pen, brush, font and colors is kept per Graphics
	/// object in GraphicsManager.manager rather than on the Graphics itself.
	/// </summary>
	public class SupportClass
	{
		/// <summary>
		/// Creates an array of points for facility with .NET
		/// </summary>
		/// <param name="xPoints">x points coordinates</param>
		/// <param name="yPoints">y points coordinates</param>
		/// <param name="nPoints">length of the arrays</param>
		/// <returns></returns>
		public static System.Drawing.Point[] GetPoints(int[] xPoints, int[] yPoints, int nPoints)
		{
			// nPoints must not exceed the length of either array, or the loop throws
			// IndexOutOfRangeException. A negative nPoints throws when the array is created.
			// Longer arrays are read only up to nPoints.
			System.Drawing.Point[] points = new Point[nPoints];
			
			for (int i = 0; i < nPoints; i++)
				points[i] = new System.Drawing.Point(xPoints[i], yPoints[i]);
			
			return points;
		}
		
		/// <summary>
		/// This class encapsulates most of the methods that 
		/// create and perform operations with Graphics objects.
		/// </summary>
		public class GraphicsManager
		{
			/// <summary>
			/// Keys are Graphics instances compared by reference, so each new Graphics, even one
			/// for the same control, starts from the defaults until something is set on it.
			/// </summary>
			public static GraphicsHashTable manager = new GraphicsHashTable();
			const int LINE_POINTS_PER_CURVE = 15;
			/// <summary>
			/// 1/15, the parameter step for LINE_POINTS_PER_CURVE segments. DrawBezier fills
			/// indices 1..14 in its loop and writes index 15 itself, so 1/PARAM_CURVE_STEP must
			/// stay equal to LINE_POINTS_PER_CURVE.
			/// </summary>
			const float PARAM_CURVE_STEP = 0.06666667F;
			/// <summary>
			/// Create a graphics object
			/// </summary>
			/// <param name="oldGraphics">old graphics object</param>
			/// <returns>A graphics object</returns>
			public static Graphics CreateGraphics(Graphics oldGraphics)
			{
				Graphics newGraphic;
				// Between GetHdc and ReleaseHdc the old Graphics cannot be drawn on. The new
				// Graphics is a separate key in manager, so it carries none of the old one's
				// stored settings.
				IntPtr hdc = oldGraphics.GetHdc();
				newGraphic = Graphics.FromHdc(hdc);
				oldGraphics.ReleaseHdc(hdc);
				return newGraphic;
			}
			
			
			/// <summary>
			/// Draws a bezier curve
			/// </summary>
			/// <param name="graphics">The current graphics object</param>
			/// <param name="array">List of points</param>
			public static void Bezier(Graphics graphics, int[] array){
				// With no entry for graphics this is a fresh black pen.
				Pen pen = manager.GetPen(graphics);
				try
				{
					// array must hold at least 8 ints as x,y pairs: start point, first control
					// point, second control point, end point.
					DrawBezier(graphics, pen, array[0], array[1], array[2], array[3], array[4], array[5], array[6], array[7]);
				}
				catch (System.IndexOutOfRangeException e)
				{
					// Rethrows the same exception type, with the original exception's text, stack
					// trace included, as its message.
					throw new System.IndexOutOfRangeException(e.ToString());
				}

			}

			/// <summary>
			/// Draws a cubic Bezier as 15 straight segments through 16 computed points, using
			/// linePen.
			/// </summary>
			private static void DrawBezier(Graphics grfx, Pen linePen, int ptB0x, int ptB0y, int ptB1x, int ptB1y, int ptB2x, int ptB2y, int ptB3x, int ptB3y)
			{
System.Drawing.Point[] linePts;
int i;
float t, t2, t3, omt, omt2, omt3;
float fX, fY;

linePts = new System.Drawing.Point[LINE_POINTS_PER_CURVE + 1];

// Index 0 is the start point exactly.
linePts[0] = new Point(Convert.ToInt32(ptB0x), Convert.ToInt32(ptB0y));

i = 1;

for (t = PARAM_CURVE_STEP; t < 1; t += PARAM_CURVE_STEP)
	{
	 omt = 1 - t; 
	omt2 = omt * omt; 
	omt3 = omt * omt * omt; 
	t2 = t * t; 
	t3 = t * t * t; 
	// Bernstein form: (1-t)^3*P0 + 3(1-t)^2*t*P1 + 3(1-t)*t^2*P2 + t^3*P3. At t = 0.5 the weights
	// are 0.125, 0.375, 0.375 and 0.125, so x values 0, 0, 100, 100 give 50.
	fX = omt3 * ptB0x + 3 * omt2 * t * ptB1x + 3 * omt * t2 * ptB2x + t3 * ptB3x; 
	fY = omt3 * ptB0y + 3 * omt2 * t * ptB1y + 3 * omt * t2 * ptB2y + t3 * ptB3y;
	// Convert.ToInt32 rounds to the nearest integer with ties to even, so 12.5 gives 12 and 13.5
	// gives 14.
	linePts[i] = new Point(Convert.ToInt32(fX), Convert.ToInt32(fY));
	i++;
	}
// The end point is set exactly, so float drift in t cannot move the last point off P3.
linePts[LINE_POINTS_PER_CURVE] = new Point(Convert.ToInt32(ptB3x), Convert.ToInt32(ptB3y));
grfx.DrawLines(linePen, linePts);
			}
			
			/// <summary>
			/// Gets the text size
			/// </summary>
			/// <param name="graphics">The current graphics object </param>
			/// <param name="graphicsFont">Font to be used</param>
			/// <param name="text">Text that will be used</param>
			/// <returns></returns>
			public static System.Drawing.Point GetTextSize(Graphics graphics, Font graphicsFont, string text)
			{
				System.Drawing.Point point = new System.Drawing.Point();
				SizeF sizef = graphics.MeasureString(text, graphicsFont);
				// Truncates toward zero, so a measured 42.9 x 13.6 becomes 42 x 13. X carries the
				// width and Y the height.
				point.X = (int) sizef.Width;
				point.Y = (int) sizef.Height;
				return point;
			}

			/// <summary>
			/// Gets the text size
			/// </summary>
			/// <param name="graphics">The current graphics object </param>
			/// <param name="graphicsFont">Font to be used</param>
			/// <param name="text">Text that will be used</param>
			/// <param name="width">Width that will be based the text</param>
			/// <param name="format">Format that will be apllied to the text</param>
			/// <returns></returns>
			public static System.Drawing.Point GetTextSize(Graphics graphics, Font graphicsFont, string text, int width, StringFormat format)
			{
				System.Drawing.Point point = new System.Drawing.Point();
				// Text wraps at width, so Y grows with the number of wrapped lines.
				System.Drawing.SizeF sizef = graphics.MeasureString(text, graphicsFont, width, format);
				point.X = (int) sizef.Width;
				point.Y = (int) sizef.Height;
				return point;
			}
			
			
			/// <summary>
			/// Handle the properties of each graphics object
			/// in a hashtable like a band aid. All the methods
			/// for the graphics object are confuncionals for
			/// derived components that are hidden
			/// </summary>
			public class GraphicsHashTable: System.Collections.Hashtable
			{
				/// <summary>
				/// Gets a graphics object for a .NET control
				/// </summary>
				/// <param name="control">The control </param>
				/// <returns></returns>
				public Graphics GetGraphics(System.Windows.Forms.Control control)
				{
					Graphics graphics;
					// An invisible control gives null, so callers must check before drawing.
					if (control.Visible) 
					{
						graphics = control.CreateGraphics();
						// Each call creates a new Graphics, and so a new entry seeded with the
						// control's ForeColor and Font.
						SetColor(graphics, control.ForeColor);
						SetFont(graphics, control.Font);
					}
					else
					{
						graphics = null;
					}
					return graphics;
				}
				
				
				/// <summary>
				/// Handles the background color of a given control
				/// </summary>
				/// <param name="graphic">The graphics object</param>
				/// <param name="color">The new color</param>
				public void SetBackColor(Graphics graphic, Color color)
				{
					// Hashtable's indexer gives null for a missing key. This check is what keeps
					// the Add below from throwing on a duplicate key.
					if (this[graphic] != null)
						((GraphicsProperties) this[graphic]).BackColor = color;
					else
					{
						GraphicsProperties properties = new GraphicsProperties();
						properties.BackColor = color;
						this.Add(graphic, properties);
					}	
				}
				
				/// <summary>
				/// Gets the background color
				/// </summary>
				/// <param name="graphic"></param>
				/// <returns></returns>
				public Color GetBackColor(Graphics graphic)
				{
					if (this[graphic] == null)
						return System.Drawing.Color.White;
					else
						return ((GraphicsProperties) this[graphic]).BackColor;
				}
				
				
				/// <summary>
				/// Handles the text color of a given graphics object
				/// </summary>
				/// <param name="graphic">The graphics object</param>
				/// <param name="color">The new color</param>
				public void SetTextColor(Graphics graphic, Color color)
				{
					if (this[graphic] != null )
						((GraphicsProperties) this[graphic]).TextColor = color;
					else
					{
						GraphicsProperties properties = new GraphicsProperties();
						properties.TextColor = color;
						this.Add(graphic, properties);
					}
				}
				
				/// <summary>
				/// Gets the color of the text that is being draw by
				/// a given graphics object
				/// </summary>
				/// <param name="graphic">The graphic object</param>
				/// <returns></returns>
				public Color GetTextColor(Graphics graphic)
				{
					if (this[graphic] == null)
						return System.Drawing.Color.White;
					else
						return ((GraphicsProperties) this[graphic]).TextColor;
				}
				
				
				/// <summary>
				/// Handles the brush property of a given graphics object
				/// </summary>
				/// <param name="graphic">The grphic object</param>
				/// <param name="brush">The new brush</param>
				public void SetBrush(Graphics graphic, SolidBrush brush)
				{
					if (this[graphic] != null)
						((GraphicsProperties) this[graphic]).GraphicBrush = brush;
					else
					{
						GraphicsProperties properties = new GraphicsProperties();
						properties.GraphicBrush = brush;
						this.Add(graphic, properties);
					}
				}
				
				/// <summary>
				/// Handles the paint property of a given graphics object
				/// </summary>
				/// <param name="graphic">a graphics object</param>
				/// <param name="brush"></param>
				public void SetPaint(Graphics graphic, Brush brush)
				{
					if (this[graphic] != null)
						((GraphicsProperties) this[graphic]).PaintBrush = brush;
					else
					{
						GraphicsProperties properties = new GraphicsProperties();
						properties.PaintBrush = brush;
						this.Add(graphic, properties);
					}
				}
				
				/// <summary>
				/// Handles the paint property of a graphic object using a color
				/// </summary>
				/// <param name="graphic">A graphic object</param>
				/// <param name="color">The color to added to paint property</param>
				public void SetPaint(Graphics graphic, Color color)
				{
					// Every call makes a new SolidBrush, which replaces any brush stored before.
					Brush brush =  new SolidBrush(color);
					if (this[graphic] != null)
						((GraphicsProperties) this[graphic]).PaintBrush = brush;
					else
					{
						GraphicsProperties properties = new GraphicsProperties();
						properties.PaintBrush = brush;
						this.Add(graphic, properties);
					}
				}
				
				
				/// <summary>
				/// Gets the brush of a given graphics object
				/// </summary>
				/// <param name="graphic">The graphics object</param>
				/// <returns></returns>
				public Brush GetBrush(Graphics graphic)
				{
					if (this[graphic] == null)
						return new SolidBrush(System.Drawing.Color.Black);
					else
						return new SolidBrush(((GraphicsProperties) this[graphic]).GraphicBrush.Color);
				}
				
				
				/// <summary>
				/// Gets the paint of a given graphics object
				/// </summary>
				/// <param name="graphic"></param>
				/// <returns></returns>
				public Brush GetPaint(Graphics graphic)
				{
					if (this[graphic] == null)
						return new SolidBrush(System.Drawing.Color.Black);
					else
						return ((GraphicsProperties) this[graphic]).PaintBrush;
				}
				
				
				/// <summary>
				/// Handles the pen properties of a given graphics object
				/// </summary>
				/// <param name="graphic">The graphics object</param>
				/// <param name="pen">The new pen</param>
				public void SetPen(Graphics graphic, Pen pen)
				{
					if (this[graphic] != null)
						((GraphicsProperties) this[graphic]).GraphicPen = pen;
					else
					{
						GraphicsProperties properties = new GraphicsProperties();
						properties.GraphicPen = pen;
						this.Add(graphic, properties);
					}
				}
				
				
				/// <summary>
				/// Gets the pen of a given graphic object
				/// </summary>
				/// <param name="graphic"> The graphics object</param>
				/// <returns></returns>
				public Pen GetPen(Graphics graphic)
				{
					if (this[graphic] == null)
						return new Pen(System.Drawing.Color.Black);
					else
						return ((GraphicsProperties) this[graphic]).GraphicPen;
				}
				
				
				/// <summary>
				/// Handles the font of a given graphics object
				/// </summary>
				/// <param name="graphic">A graphics object</param>
				/// <param name="font">The font</param>
				public void SetFont(Graphics graphic, Font font)
				{
					if (this[graphic] != null)
						((GraphicsProperties) this[graphic]).GraphicFont = font;
					else
					{
						GraphicsProperties properties = new GraphicsProperties();
						properties.GraphicFont = font;
						this.Add(graphic, properties);
					}
				}
				
				
				/// <summary>
				/// Gets the font of a given graphics object
				/// </summary>
				/// <param name="graphic">A graphics object</param>
				/// <returns>Font</returns>
				public Font GetFont(Graphics graphic)
				{
					// With no entry, each call builds a new default Font.
					if (this[graphic] == null)
						return new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
					else
						return ((GraphicsProperties) this[graphic]).GraphicFont;
				}
				
				
				/// <summary>
				/// Handles the color of all others properties 
				/// of a given graphics object
				/// </summary>
				/// <param name="graphic">The graphics object</param>
				/// <param name="color">The color to be added to the following properties (Brush, Pen, color)</param> 
				public void SetColor(Graphics graphic, Color color)
				{
					if (this[graphic] != null)
					{
						((GraphicsProperties) this[graphic]).GraphicPen.Color  = color;
						((GraphicsProperties) this[graphic]).GraphicBrush.Color = color;
						((GraphicsProperties) this[graphic]).color = color;
					}
					else
					{
						GraphicsProperties properties = new GraphicsProperties();
						properties.GraphicPen.Color  = color;
						properties.GraphicBrush.Color = color;
						properties.color = color;
						this.Add(graphic, properties);
					}
				}
				
				
				/// <summary>
				/// Gets the color of a given graphics object
				/// </summary>
				/// <param name="graphic">A graphics object</param>
				/// <returns>graphics color</returns>
				public Color GetColor(Graphics graphic)
				{
					if (this[graphic] == null)
						return System.Drawing.Color.Black;
					else
						return ((GraphicsProperties) this[graphic]).color;
				}
				
				
				/// <summary>
				/// Gets the background text color
				/// </summary>
				/// <param name="graphic">A grahics object</param>
				/// <returns>Background text color</returns>
				public Color GetTextBackgroundColor(Graphics graphic)
				{
					if (this[graphic] == null)
						return System.Drawing.Color.Black;
					else
					{
						return ((GraphicsProperties) this[graphic]).TextBackgroundColor;
					}
				}
				
				
				/// <summary>
				/// Handles the background color of a text
				/// </summary>
				/// <param name="graphic">The graphics object</param>
				/// <param name="color">The background text color</param>
				public void SetTextBackgroundColor(Graphics graphic, Color color)
				{
					if (this[graphic] != null)
					{
						((GraphicsProperties) this[graphic]).TextBackgroundColor = color;
					}
					else
					{
						GraphicsProperties properties = new GraphicsProperties();
						properties.TextBackgroundColor = color;
						this.Add(graphic, properties);
					}
				}	
				
				/// <summary>
				/// Handle the graphics properties 
				/// to assciate to a graphics object
				/// Properties:
				/// 	- Font
				/// 	- Graphics Color
				/// 	- Text Color
				/// 	- Brush
				/// 	- Paint
				/// 	- Pen
				/// 	- Background Color
				/// 	
				/// </summary>
				private class GraphicsProperties
				{
					/// <summary>
					/// Each instance owns its own brush, pen and font, so recoloring one entry
					/// never affects another.
					/// </summary>
					public Color TextBackgroundColor = System.Drawing.Color.Black;
					public Color color = System.Drawing.Color.Black;
					public Color BackColor = System.Drawing.Color.White;
					public Color TextColor = System.Drawing.Color.Black;
					public SolidBrush GraphicBrush = new SolidBrush(System.Drawing.Color.Black);
					public Brush PaintBrush = new SolidBrush(System.Drawing.Color.Black);
					public Pen GraphicPen = new Pen(System.Drawing.Color.Black);
					public Font GraphicFont = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
				}

			}
		}
	}
}
