/*
 * A dialog for entering either a countdown length or an alarm time as hours, minutes and seconds;
 * like the about box, it fades in. The caller must call SetData before showing it. SetData picks
 * the mode, title, hour limit and alarm box, and splits the total seconds across the spinners. OK
 * joins them back into TotalSeconds, and in alarm mode only it also reads the checkbox into
 * AlarmSet. Escape closes the dialog and leaves both values as they were passed.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;

namespace CSTimer
{
	public class TimerSetDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// n is the total number of seconds, both on the way in and on the way out.
		/// </summary>
		int n;
		CheckBox checkBox = new CheckBox();
		/// <summary>
		/// countDownMode true means a countdown; false means an alarm time of day, which has an
		/// alarm checkbox.
		/// </summary>
		bool countDownMode, setAlarm;
		Timer opaTimer = new Timer();
		double opa = 0;
		NumericUpDown hourSpinner, minuteSpinner, secondSpinner;

		public int TotalSeconds
		{
			get{return n;}
		}

		public bool AlarmSet
		{
			get{return setAlarm;}
		}

		public void SetData(int n, bool mode, bool setAlarm)
		{
			this.n = n;
			this.countDownMode = mode;
			this.setAlarm = setAlarm;

			if(!countDownMode)
			{
				this.Text = "Set Alarm Time";
				hourSpinner.Maximum = 23;
				checkBox.Visible = true;
				if(setAlarm)
					checkBox.Checked = true;
			}
			else
			{
				this.Text = "Set Count Down";
				hourSpinner.Maximum = 99;
				checkBox.Visible = false;
			}

			int hours;
			int minutes;
			int seconds;
			// For example, n = 3725 gives hours (3725 − 125) / 3600 = 1, minutes (3720 / 60) % 60
			// = 2 and seconds 5, which is 1:02:05.
			hours = (n - (n % 3600)) / 3600;
			minutes = ((n - (n % 60))/60) % 60;
			seconds = n % 60;

			// A value above a spinner's Maximum makes NumericUpDown throw
			// ArgumentOutOfRangeException, so n must stay below 100 hours in countdown mode and
			// below 24 hours in alarm mode.
			hourSpinner.Value = hours;
			minuteSpinner.Value = minutes;
			secondSpinner.Value = seconds;
		}

		public TimerSetDialog()
		{
			Size = new Size(290, 118);
			hourSpinner = new NumericUpDown();
			minuteSpinner = new NumericUpDown();
			secondSpinner = new NumericUpDown();
			MinimizeBox = false;
			MaximizeBox = false;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			TopMost = true;
			// Opacity starts at 0, and OpaTicker raises it by 0.1 every 25 ms.
			Opacity = opa;
			CenterToScreen();

			//add controls 
			Label label = new Label();
			label.Location = new Point(50, 15);
			label.Text = "Hours";
			Controls.Add(label);
			Label label1 = new Label();
			label1.Location = new Point(140, 15);
			label1.Text = "Minutes";
			Controls.Add(label1);
			Label label2 = new Label();
			label2.Location = new Point(230, 15);
			label2.Text = "Seconds";
			Controls.Add(label2);

			// autosize
			label.AutoSize = label1.AutoSize = label2.AutoSize = true;

			Button button = new Button();
			button.TabIndex = 0;
			button.Text = "OK";

			ResourceManager resm = new ResourceManager("res", this.GetType().Assembly);
			Image resbmp = (Image)resm.GetObject("OK");

			button.Image = resbmp;
			button.Size = new Size(100, 32);
			button.Location = new Point(95, 52);
			button.FlatStyle = FlatStyle.Popup;
			button.ImageAlign = ContentAlignment.MiddleLeft;
			Controls.Add(button);
			// DialogResult OK closes the dialog after OkButton_Click has run, and AcceptButton
			// lets Enter do the same.
			button.DialogResult = DialogResult.OK;
			AcceptButton = button;
			
			button.Click += new EventHandler(OkButton_Click);

			Font font = new Font("Arial", 11, FontStyle.Bold);
			hourSpinner.Location = new Point(10, 10);
			minuteSpinner.Location = new Point(100, 10);
			secondSpinner.Location = new Point(190, 10);
			hourSpinner.Width = minuteSpinner.Width = secondSpinner.Width = 40;
			hourSpinner.BackColor = minuteSpinner.BackColor = secondSpinner.BackColor = Color.Firebrick;
			hourSpinner.ForeColor = minuteSpinner.ForeColor = secondSpinner.ForeColor = Color.Yellow;
			checkBox.Location = new Point(10, 67);
			checkBox.Size = new Size(100, 23);
			checkBox.Text = "Alarm";
			checkBox.FlatStyle = FlatStyle.Popup;
			Controls.Add(hourSpinner);
			Controls.Add(minuteSpinner);
			Controls.Add(secondSpinner);
			Controls.Add(checkBox);
			opaTimer.Interval = 25;
			opaTimer.Tick += new EventHandler(OpaTicker);
			opaTimer.Start();

			// Minutes and seconds are capped at 59 here; the hour limit depends on the mode, so
			// SetData sets it.
			minuteSpinner.Maximum = secondSpinner.Maximum = 59;
			hourSpinner.Font = minuteSpinner.Font = secondSpinner.Font = font;
			KeyPreview = true;
			KeyDown += new KeyEventHandler(OnKeyDown);
		}

		void OnKeyDown(Object sender, KeyEventArgs e)
		{
			if(e.KeyCode.ToString() == "Escape")
				this.Close();
		}

		void OpaTicker(Object sender, System.EventArgs e)
		{
			if(opa < 1)
				opa += 0.1;
			Opacity = opa;
			if(opa >= 1)
				opaTimer.Dispose();
		}

		private void OkButton_Click(Object sender, System.EventArgs e)
		{
			// 1:02:05 gives 3600 + 120 + 5 = 3725, which undoes the split in SetData.
			n = (int)hourSpinner.Value * 3600 + (int)minuteSpinner.Value * 60 + (int)secondSpinner.Value;
			// In countdown mode the checkbox is hidden, so setAlarm keeps the value that was
			// passed in.
			if(!countDownMode)
				setAlarm = checkBox.Checked;
		}
	}
}
