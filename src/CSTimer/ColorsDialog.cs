/*
 * Lets the user pick one of seven colour schemes for the LED digits. Seven sample digits are
 * painted side by side, each in its own scheme, and all show the same digit, which Ticker
 * advances. Pointing at a sample outlines it in yellow, a left click moves trackBar to that
 * sample's index, and OK copies that scheme into color1 to color3. The seventh scheme is the
 * custom one, seeded from the caller's colours and edited with the three colour buttons.
 * InitializeValues must run before painting or clicking, because it fills cs and cs7.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace CSTimer
{
	public class ColorsDialog : Form
	{
		private Button okButton, color1Button, color2Button, color3Button;
		private Label label1, label2, label3, label4, label5;
		private TrackBar trackBar;
		private GroupBox gB1, gB2;
		private System.Windows.Forms.Timer timer1, opaTimer;
		private double opa;
		private byte tick;
		/// <summary>
		/// r holds the hit areas of the samples; index i matches scheme cs[i] and trackBar value i.
		/// </summary>
		private Rectangle[] r;
		/// <summary>
		/// dig holds the hover flags, and OnMouseMove keeps at most one of them true.
		/// </summary>
		private bool[] dig;
		private int top;
		public Color color1, color2, color3;
		
		private Size size;
		private LED led;
		/// <summary>
		/// Each scheme array holds background, unlit and lit colours in that order; cs collects the
		/// seven of them.
		/// </summary>
		private Color[] cs1, cs2, cs3, cs4, cs5, cs6, cs7;
		private Color[][] cs;

		public ColorsDialog()
		{
			Text = "Colors";
			Size = new Size(310, 295);
			MinimizeBox = false;
			MaximizeBox = false;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			TopMost = true;
			KeyPreview = true;
			Opacity = opa;
			CenterToScreen();

			// the six fixed schemes (background, unlit, lit), then the custom one that InitializeValues fills
			cs1 = new Color[] {Color.DarkRed, Color.Crimson, Color.Yellow};
			cs2 = new Color[] {Color.Black, Color.DarkGreen, Color.Lime};
			cs3 = new Color[] {Color.Black, Color.MidnightBlue, Color.DeepSkyBlue};
			cs4 = new Color[] {Color.Black, Color.SaddleBrown, Color.Orange};
			cs5 = new Color[] {Color.DarkSlateGray, Color.DimGray, Color.White};
			cs6 = new Color[] {Color.Navy, Color.RoyalBlue, Color.Cyan};
			cs7 = new Color[3];
			cs = new Color[7][];

			// seven samples side by side, each as large as LED draws a digit
			led = new LED();
			dig = new bool[7];
			r = new Rectangle[7];
			top = 12;
			size = new Size(20, 33);
			for(int i = 0; i < 7; i++)
				r[i] = new Rectangle(new Point(24 + i * 40, top), size);

			gB1 = new GroupBox();
			gB1.Text = "Scheme";
			gB1.Location = new Point(5, 50);
			gB1.Size = new Size(292, 80);
			trackBar = new TrackBar();
			trackBar.Minimum = 0;
			trackBar.Maximum = 6;
			trackBar.LargeChange = 1;
			trackBar.Value = 6;
			trackBar.Location = new Point(16, 15);
			trackBar.Width = 267;
			label4 = new Label();
			label4.Text = "Presets";
			label4.Location = new Point(10, 58);
			label5 = new Label();
			label5.Text = "Custom";
			label5.Location = new Point(240, 58);
			label4.AutoSize = label5.AutoSize = true;
			gB1.Controls.Add(trackBar);
			gB1.Controls.Add(label4);
			gB1.Controls.Add(label5);
			Controls.Add(gB1);

			gB2 = new GroupBox();
			gB2.Text = "Custom";
			gB2.Location = new Point(5, 135);
			gB2.Size = new Size(292, 75);
			label1 = new Label();
			label1.Text = "Background";
			label1.Location = new Point(10, 20);
			label2 = new Label();
			label2.Text = "Unlit";
			label2.Location = new Point(110, 20);
			label3 = new Label();
			label3.Text = "Lit";
			label3.Location = new Point(200, 20);
			label1.AutoSize = label2.AutoSize = label3.AutoSize = true;
			color1Button = new Button();
			color1Button.Location = new Point(10, 40);
			color2Button = new Button();
			color2Button.Location = new Point(110, 40);
			color3Button = new Button();
			color3Button.Location = new Point(200, 40);
			color1Button.Size = color2Button.Size = color3Button.Size = new Size(60, 22);
			color1Button.FlatStyle = color2Button.FlatStyle = color3Button.FlatStyle = FlatStyle.Popup;
			color1Button.Click += new EventHandler(ColorButton_Click);
			color2Button.Click += new EventHandler(ColorButton_Click);
			color3Button.Click += new EventHandler(ColorButton_Click);
			gB2.Controls.Add(label1);
			gB2.Controls.Add(label2);
			gB2.Controls.Add(label3);
			gB2.Controls.Add(color1Button);
			gB2.Controls.Add(color2Button);
			gB2.Controls.Add(color3Button);
			Controls.Add(gB2);

			okButton = new Button();
			okButton.Text = "OK";
			ResourceManager resm = new ResourceManager("res", this.GetType().Assembly);
			okButton.Image = (Image)resm.GetObject("OK");
			okButton.Size = new Size(100, 32);
			okButton.Location = new Point(102, 220);
			okButton.FlatStyle = FlatStyle.Popup;
			okButton.ImageAlign = ContentAlignment.MiddleLeft;
			okButton.Click += new EventHandler(OkButton_Click);
			okButton.DialogResult = DialogResult.OK;
			AcceptButton = okButton;
			Controls.Add(okButton);

			timer1 = new System.Windows.Forms.Timer();
			timer1.Interval = 400;
			timer1.Tick += new EventHandler(Ticker);
			timer1.Start();
			opaTimer = new System.Windows.Forms.Timer();
			opaTimer.Interval = 25;
			opaTimer.Tick += new EventHandler(OpaTicker);
			opaTimer.Start();

			Paint += new PaintEventHandler(OnPaint);
			MouseDown += new MouseEventHandler(OnMouseDown);
			MouseUp += new MouseEventHandler(OnMouseUp);
			MouseMove += new MouseEventHandler(OnMouseMove);
			KeyDown += new KeyEventHandler(OnKeyDown);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
		}
		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			Point p = new Point(e.X, e.Y);
		
			if(e.Button ==  System.Windows.Forms.MouseButtons.Left)
			{
				// The first rectangle that contains the point wins; a click outside all of them
				// leaves trackBar unchanged.
				if(r[0].Contains(p))
					trackBar.Value = 0;
				else if(r[1].Contains(p))
					trackBar.Value = 1;
				else if(r[2].Contains(p))
					trackBar.Value = 2;
				else if(r[3].Contains(p))
					trackBar.Value = 3;
				else if(r[4].Contains(p))
					trackBar.Value = 4;
				else if(r[5].Contains(p))
					trackBar.Value = 5;
				else if(r[6].Contains(p))
					trackBar.Value = 6;
			}
		}
		private void OnMouseUp(object sender, MouseEventArgs e)
		{
            okButton.Focus();
		}
		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			Point p = new Point(e.X, e.Y);
			
			// The flags are cleared first so the outline follows the pointer and disappears when
			// it leaves every sample; Invalidate then repaints.
			Array.Clear(dig, 0, 7);
			if(r[0].Contains(p))
				dig[0] = true;
			else if(r[1].Contains(p))
				dig[1] = true;
			else if(r[2].Contains(p))
				dig[2] = true;
			else if(r[3].Contains(p))
				dig[3] = true;
			else if(r[4].Contains(p))
				dig[4] = true;
			else if(r[5].Contains(p))
				dig[5] = true;
			else if(r[6].Contains(p))
				dig[6] = true;
			Invalidate();
		}
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode.ToString() == "Escape")
				this.Close();
		}

		void Ticker(Object sender, System.EventArgs e)
		{
			// tick goes back to 0 after 9, and each step repaints all samples.
			if(tick >= 9)
				tick = 0;
			else
				tick++;
			Invalidate();
		}

		void OpaTicker(Object sender, System.EventArgs e)
		{
			if(opa < 1)
				opa += 0.1;
			Opacity = opa;
			if(opa >= 1)
				opaTimer.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
				timer1.Dispose();
			base.Dispose(disposing);
		}

		public void InitializeValues(Color c1, Color c2, Color c3)
		{
			// cs7 is the custom slot, seeded with the current colours.
			cs7[0] = color1 = c1;
			cs7[1] = color2 = c2;
			cs7[2] = color3 = c3;

			// cs stores references to the scheme arrays, so later changes to cs7's elements appear
			// in cs[6].
			cs[0] = cs1;
			cs[1] = cs2;
			cs[2] = cs3;
			cs[3] = cs4;
			cs[4] = cs5;
			cs[5] = cs6;
			cs[6] = cs7;

			color1Button.BackColor = color1;
			color2Button.BackColor = color2;
			color3Button.BackColor = color3;
		}

		private void OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// The one LED instance is recoloured before each sample, and every sample is drawn at
			// the same y, top.
			led.SetColors(cs1[0], cs1[1], cs1[2]);
			led.DrawDigit(g, r[0].X, top, tick);
			led.SetColors(cs2[0], cs2[1], cs2[2]);
			led.DrawDigit(g, r[1].X, top, tick);
			led.SetColors(cs3[0], cs3[1], cs3[2]);
			led.DrawDigit(g, r[2].X, top, tick);
			led.SetColors(cs4[0], cs4[1], cs4[2]);
			led.DrawDigit(g, r[3].X, top, tick);
			led.SetColors(cs5[0], cs5[1], cs5[2]);
			led.DrawDigit(g, r[4].X, top, tick);
			led.SetColors(cs6[0], cs6[1], cs6[2]);
			led.DrawDigit(g, r[5].X, top, tick);
			led.SetColors(cs7[0], cs7[1], cs7[2]);
			led.DrawDigit(g, r[6].X, top, tick);
			
			Pen pen = new Pen(Color.Yellow);

			for(int i = 0; i < 7; i++)
			{
				if(dig[i])
					g.DrawRectangle(pen, r[i].X - 1, r[i].Y - 1, r[i].Width + 1, r[i].Height - 10);
			}
			pen.Dispose();
		}

		private void ColorButton_Click(Object sender, System.EventArgs e)
		{
			ColorDialog cd = new ColorDialog();
			cd.FullOpen = true;

			if(sender == color1Button)
				cd.Color = color1;
			else if(sender == color2Button)
				cd.Color = color2;
			else
				cd.Color = color3;
			// The dialog's result is ignored: whatever cd.Color holds afterwards becomes the
			// chosen colour.
			cd.ShowDialog();		
			if(sender == color1Button)
				color1 = cd.Color;
			else if(sender == color2Button)
				color2 = cd.Color;
			else
				color3 = cd.Color;
			// The custom scheme and the button swatches are updated together, so sample 7 shows
			// the edit on the next repaint.
			cs7[0] = color1Button.BackColor = color1;
			cs7[1] = color2Button.BackColor = color2;
			cs7[2] = color3Button.BackColor = color3;
			cd.Dispose();
		}

		private void OkButton_Click(Object sender, System.EventArgs e)
		{
			// The chosen scheme overwrites color1 to color3, which the caller reads; a trackBar
			// value of 6 returns the custom colours.
			this.color1 = cs[trackBar.Value][0];
			this.color2 = cs[trackBar.Value][1];
			this.color3 = cs[trackBar.Value][2];
		}
	}
}
