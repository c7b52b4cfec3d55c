/*
 * Shows an about box that fades in and, for an unregistered copy, offers a way to enter a
 * password. Two timers run on the form: one at 15 ms makes the register button blink and grows the
 * window, the other at 25 ms raises the opacity. Clicking the blinking button makes the window
 * grow downward to show the password row. Typing into the password box makes Enter go to the
 * register button instead of OK. The caller reads enteredPW and okHidden after the dialog closes.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Resources;

namespace CSTimer
{
	public class AboutDialog : Form
	{
		Timer timer1 = new Timer(), opaTimer = new Timer();
		Button button = new Button(), registerButton = new Button(), urlButton = new Button();
		TextBox textBox = new TextBox();
		Label label1 = new Label(), label2 = new Label(), label3 = new Label(), label4 = new Label();
		/// <summary>
		/// buttonState is the blink phase and enlarge starts the growth; ticker and dlgY are the
		/// counters that Ticker drives.
		/// </summary>
		bool registered, buttonState, enlarge;
		public bool okHidden;
		int daysLeft;
		byte ticker, dlgY = 140;
		double opa = 0;
		public string enteredPW = "";
		/// <summary>
		/// registered decides the title and whether the register button is added; daysLeft only
		/// shapes the title, with its own wording for exactly one day.
		/// </summary>
		public AboutDialog(bool registered, int daysLeft)
		{
			this.registered = registered;
			this.daysLeft = daysLeft;

			timer1.Interval = 15;
			timer1.Tick += new EventHandler(Ticker);
			timer1.Start();
			opaTimer.Interval = 25;
			opaTimer.Tick += new EventHandler(OpaTicker);
			opaTimer.Start();
			
			if(registered)
				this.Text = "Info about ...";
			else
				this.Text = daysLeft == 1 ? "Unregistered Shareware - only 1 day evaluation period left" :
					"Unregistered Shareware - " + daysLeft + " days evaluation period left";

			// The starting height of 140 leaves the password row at y 135 to 155 out of view until
			// Ticker grows the form.
			Size = new Size(300, 140);
			MinimizeBox = false;
			MaximizeBox = false;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			TopMost = true;
			// opa starts at 0, so the form is invisible until OpaTicker has raised it.
			Opacity = opa;
			CenterToScreen();
			KeyPreview = true;
			KeyDown += new KeyEventHandler(OnKeyDown);


			// add controls 

			label1.Location = new Point(263, 5);
			label1.Text = "v1.1";
			Controls.Add(label1);
			label2.Location = new Point(122, 55);
			label2.Text = "© 2005 by Johannes Ralvarix";
			Controls.Add(label2);
			label3.Location = new Point(10, 135);
			label3.Text = "Enter your password here:";
			Controls.Add(label3);
			label4.Location = new Point(160, 135);
			label4.Text = "Don't have a password?";
			Controls.Add(label4);

			LinkLabel l = new LinkLabel();
			string linkURL = "www.shareware-site.example";
			l.Text = linkURL;
			l.Links.Add(0, l.Text.Length, linkURL);
			l.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkClicked);
			l.Location = new Point(5, 85);
			l.TabIndex = 1;

			//set colors
			label1.AutoSize = label2.AutoSize = label3.AutoSize = label4.AutoSize = l.AutoSize = true;
			label1.ForeColor = label2.ForeColor = Color.White;
			label3.ForeColor = label4.ForeColor = Color.Black;
			Controls.Add(l);
			button.TabIndex = 0;
			button.Text = "OK";
			registerButton.Text = "Please register!";
			registerButton.ForeColor = Color.Yellow;
			registerButton.Size = new Size(93, 22);
			registerButton.Location = new Point(6, 5);
			registerButton.Click += new EventHandler(RegButton_Click);
			urlButton.Text = "Register now!";
			urlButton.ForeColor = Color.Yellow;
			urlButton.Size = new Size(110, 22);
			urlButton.Location = new Point(165, 155);
			urlButton.Click += new EventHandler(UrlButton_Click);
			Controls.Add(urlButton);
			textBox.Size = new Size(128, 20);
			textBox.Location = new Point(12, 155);
			textBox.TextChanged += new EventHandler(Text_Changed);
			Controls.Add(textBox);

			// initially transparent
			label1.BackColor = label2.BackColor = label3.BackColor = label4.BackColor = l.BackColor = button.BackColor = registerButton.BackColor = urlButton.BackColor = Color.FromArgb(0, 0, 0, 0);
			
			//get images

			ResourceManager resm = new ResourceManager("res", this.GetType().Assembly);
			Image resbmp = (Image)resm.GetObject("OK");
			BackgroundImage = (Image)resm.GetObject("BG");

			button.Image = resbmp;
			button.Size = new Size(120, 28);
			button.Location = new Point(137, 78);
			button.FlatStyle = registerButton.FlatStyle = FlatStyle.Popup;
			button.ImageAlign = ContentAlignment.MiddleLeft;
			Controls.Add(button);
			// A DialogResult of OK closes the modal dialog when the button is clicked, and
			// AcceptButton makes Enter press it.
			button.DialogResult = DialogResult.OK;
			this.AcceptButton = button;

			if(!registered)
				Controls.Add(registerButton);
		}
		void Ticker(Object sender, System.EventArgs e)
		{
			// ticker is a byte that resets after 26 ticks of 15 ms, so the register button changes
			// colour about every 0.39 s.
			ticker++;
			if(ticker > 25)
			{
				ticker = 0;
				buttonState ^= true;
				if(buttonState)
					registerButton.BackColor = Color.Red;
				else
					registerButton.BackColor = Color.FromArgb(0, 0, 0, 0);
			}
			// Once enlarge is set, dlgY grows one pixel per tick from 140 to 211, which takes
			// about 71 ticks or roughly one second; the limit keeps it well inside the byte range.
			if(enlarge && dlgY <= 210)
			{
				dlgY++;
				this.Height = dlgY;
			}
		}

		void Text_Changed(Object sender, System.EventArgs e)
		{
			// With an empty box, OK is back and Enter closes with OK. With text, OK is hidden and
			// urlButton gets DialogResult OK, so Enter or a click closes the dialog after
			// UrlButton_Click has stored the text.
			if(textBox.Text == "")
			{
				button.Show();
				label4.Show();
				button.DialogResult = DialogResult.OK;
				urlButton.DialogResult = DialogResult.None;
				this.AcceptButton = button;
			}
			else
			{
				button.Hide();
				label4.Hide();
				urlButton.DialogResult = DialogResult.OK;
				this.AcceptButton = urlButton;
			}
		}
		void RegButton_Click(Object sender, System.EventArgs e)
		{
			enlarge = true;
			registerButton.Hide();
			textBox.Focus();
			okHidden = true;
		}

		/// <summary>
		/// Stores whatever was typed for the caller; if the box is empty, the purchase page opens
		/// in Internet Explorer instead.
		/// </summary>
		void UrlButton_Click(Object sender, System.EventArgs e)
		{
			enteredPW = textBox.Text;
			if(textBox.Text == "")
				Process.Start("IExplore.exe", "http://www.shareware-site.example/sharptimer/");
		}

		void OpaTicker(Object sender, System.EventArgs e)
		{
			// Each tick adds 0.1, so the fade takes about ten ticks; once opa reaches 1 the timer
			// is disposed and the ticks stop.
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

		void OnKeyDown(Object sender, KeyEventArgs e)
		{
			// Closing with Escape leaves DialogResult as Cancel, so the caller can tell it apart
			// from OK.
			if(e.KeyCode.ToString() == "Escape")
				this.Close();
		}

		private void LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("IExplore.exe", "http://www.shareware-site.example/");
		}
	}
}
