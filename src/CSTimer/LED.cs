/*
 * Draws one seven-segment digit or a pair of colon dots, 33 pixels tall, in three colours:
 * background, unlit segment and lit segment. SetColors must run before drawing because it builds
 * the brush and pens. A single instance can paint differently coloured digits if SetColors is
 * called again between draws. The segment flags are fields and are set again on every DrawDigit
 * call.
 */
using System.Drawing;

namespace CSTimer
{
	public class LED
	{
		/// <summary>
		/// c1 fills the background, c2 draws unlit segments and c3 draws lit ones.
		/// </summary>
		Color c1, c2, c3;
		/// <summary>
		/// s1 is the top segment, s2 upper left, s3 upper right, s4 middle, s5 lower left, s6
		/// lower right and s7 the bottom.
		/// </summary>
		bool s1, s2, s3, s4, s5, s6, s7;
		int height = 33, width;
		SolidBrush bgBrush;
		Pen aPen, aPen1, pPen, pPen1;

	
		public void SetColors(Color c1, Color c2, Color c3)
		{
			this.c1 = c1;
			this.c2 = c2;
			this.c3 = c3;

			// precalc values, releasing the previous ones
			if(bgBrush != null)
			{
				bgBrush.Dispose(); pPen.Dispose(); aPen.Dispose(); pPen1.Dispose(); aPen1.Dispose();
			}
			bgBrush = new SolidBrush(c1);
			pPen = new Pen(c2, 3);
			aPen = new Pen(c3, 3);
			pPen1 = new Pen(c2);
			aPen1 = new Pen(c3);
		}

		/// <summary>
		/// Fills a 5-pixel-wide column, then draws both dots lit when blink is true and unlit
		/// otherwise.
		/// </summary>
		public void DrawDots(Graphics g, int x, int y, bool blink)
		{
			width = 5;
			g.FillRectangle(bgBrush, x, y, width, height);
			g.DrawLine(blink ? aPen : pPen, x + 2, y + 11, x + 2, y + 14);
			g.DrawLine(blink ? aPen : pPen, x + 2, y + 19, x + 2, y + 22);
		}

		public void DrawDigit(Graphics g, int x, int y, byte digit)
		{
			width = 20;
			g.FillRectangle(bgBrush, x, y, width, height);
            
			// A value outside 0 to 9 matches no case, so the flags keep the previous digit's
			// pattern; for example, 4 lights s2, s3, s4 and s6.
			switch(digit)
			{
				case 0:
					s1 = s2 = s3 =s5 = s6 = s7 = true; s4 = false;
					break;
				case 1:
					s3 = s6 = true; s1 = s2 = s4 = s5 = s7 = false;
					break;
				case 2:
					s1 = s3 = s4 = s5 = s7 = true; s2 = s6 = false;
					break;
				case 3:
					s1 = s3 = s4 = s6 = s7 = true; s2 = s5 = false;
					break;
				case 4:
					s2 = s3 = s4 = s6 = true; s1 = s5 = s7 = false;
					break;
				case 5:
					s1 = s2 = s4 = s6 = s7 = true; s3 = s5 = false;
					break;
				case 6:
					s1 = s2 = s4 = s5 = s6 = s7 = true; s3 = false;
					break;
				case 7:
					s1 = s3 = s6 = true; s2 = s4 = s5 = s7 = false;
					break;
				case 8:
					s1 = s2 = s3 = s4 = s5 = s6 = s7 = true;
					break;
				case 9:
					s1 = s2 = s3 = s4 = s6 = s7 = true; s5 = false;
					break;
			}			
			
			// Each segment gets a 3-pixel stroke plus a 1-pixel line that starts one pixel further
			// toward its start; both use the lit or unlit colour.
			g.DrawLine(s1 ? aPen : pPen, x + 4, y + 2, x + 16, y+ 2);
			g.DrawLine(s1 ? aPen1 : pPen1, x + 3, y + 2, x + 16, y + 2);
			g.DrawLine(s2 ? aPen : pPen, x + 2, y + 4, x + 2, y + 15);
			g.DrawLine(s2 ? aPen1 : pPen1, x + 2, y + 3, x + 2, y + 15);
			g.DrawLine(s3 ? aPen : pPen, x + 17, y + 4, x + 17, y + 15);
			g.DrawLine(s3 ? aPen1 : pPen1, x + 17, y + 3, x + 17, y + 15);
			g.DrawLine(s4 ? aPen : pPen, x + 4, y + 16, x + 16, y + 16);
			g.DrawLine(s4 ? aPen1 : pPen1, x + 3, y + 16, x + 16, y + 16);
			g.DrawLine(s5 ? aPen : pPen, x + 2, y + 18, x + 2, y + 29);
			g.DrawLine(s5 ? aPen1 : pPen1, x + 2, y + 17, x + 2, y + 29);
			g.DrawLine(s6 ? aPen : pPen, x + 17, y + 18, x + 17, y + 29);
			g.DrawLine(s6 ? aPen1 : pPen1, x + 17, y + 17, x + 17, y + 29);
			g.DrawLine(s7 ? aPen : pPen, x + 4, y + 30, x + 16, y + 30);
			g.DrawLine(s7 ? aPen1 : pPen1, x + 3, y + 30, x + 16, y + 30);
		}
	}
}
