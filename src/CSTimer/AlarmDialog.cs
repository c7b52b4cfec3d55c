/*
 * Shows a topmost alarm window that fades in, animates a scrolling red and yellow band with the
 * word ALARM, plays a sound once or repeatedly and can start a chosen program. The constructor
 * builds the controls and the timers, and InitializeValues must then be called with the settings;
 * it sets the title and check boxes and starts the fade. Three Windows Forms timers drive
 * everything on the UI thread: opaTimer fades the window in, timer1 scrolls the gradient and
 * timer2 schedules sound and launch. The user can change the public settings fields through the
 * controls, and the OK button stops the timers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Diagnostics;

namespace CSTimer
{
public class AlarmDialog : System.Windows.Forms.Form
{
	private System.Windows.Forms.Button button = new Button();
	private System.Windows.Forms.Button sfButton = new Button();
	private System.Windows.Forms.Button lpButton = new Button();
	private System.Windows.Forms.CheckBox checkBox1 = new CheckBox();
	private System.Windows.Forms.CheckBox checkBox2 = new CheckBox();
	private System.Windows.Forms.CheckBox checkBox3 = new CheckBox();
	private System.Windows.Forms.NumericUpDown spinner = new NumericUpDown();
	private System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
	private System.Windows.Forms.Timer timer2 = new System.Windows.Forms.Timer();
	private System.Windows.Forms.Panel panel = new Panel();
	private System.Windows.Forms.ToolTip toolTip = new ToolTip();
	private System.Windows.Forms.Label label1 = new Label();
	private System.Windows.Forms.Timer opaTimer = new System.Windows.Forms.Timer();
	private int seconds;
	private int y1;
	private int y2;
	private int panelHeight;
	private int ticker = 0;
	private int repeatTicker = 0;
	private System.Threading.Thread oThread = null;


	[DllImport("winmm.dll")]
	public static extern bool PlaySound(string lpszName, IntPtr hModule, int dwFlags);


	/// <summary>
	/// Priority of the sound now playing; 3 is the idle level, so any request of priority 3 or
	/// lower is accepted.
	/// </summary>
	private int m_nCurrentPriority = 3;
	private double opa = 0;

	/// <summary>
	/// Thread body; dwFlags 0 makes PlaySound block on this worker thread until the sound ends, and
	/// the priority is then reset to idle.
	/// </summary>
	private void PlayASound()
	{
		PlaySound(this.soundFile, IntPtr.Zero, 0);
		m_nCurrentPriority = 3;
		oThread.Abort();
	}

	/// <summary>
	/// Runs every 25 ms and adds 0.1 to the opacity, so the window is fully shown after about ten
	/// ticks (roughly a quarter second), after which the timer is disposed.
	/// </summary>
	private void OpaTicker(Object sender, System.EventArgs e)
	{
		if(opa < 1)	opa += 0.1;
		Opacity = opa;
		if(opa >= 1) opaTimer.Dispose();
	}

	/// <summary>
	/// Lower numbers mean higher priority; a request is ignored if a higher-priority sound is
	/// playing, otherwise any running sound thread is aborted and replaced.
	/// </summary>
	private void PlaySoundInThread(string wavefile, int priority)
	{
		if (priority <= m_nCurrentPriority)
		{
			m_nCurrentPriority = priority;
			if(oThread != null) oThread.Abort();
			oThread = new Thread(new ThreadStart(PlayASound));
			oThread.Start();
		}
	}

/// <summary>
/// Public settings that the caller can read back after the dialog closes, because the controls
/// write any edits into them.
/// </summary>
public bool sound;
public bool repeat;
public bool launch;
public int repeatSec;
private bool grSwitched, played, playRep, startFirst, firstFocus, launched;
private Rectangle r, r1, r2;
private LinearGradientBrush gradientBrush1, gradientBrush2;
public string soundFile, launchProgram;

public void InitializeValues(int seconds, bool clockMode, bool sound, bool repeat, int repeatSec, string soundFile, 
	bool launch, string launchProgram)
{
	this.seconds = seconds;
	this.sound = sound;
	this.repeat = repeat;
	this.repeatSec = repeatSec;

	this.soundFile = soundFile;
	this.launch = launch;
	this.launchProgram = launchProgram;

	// Splits the total into fields, for example 3725 seconds gives 1 hour, 2 minutes and 5
	// seconds, shown as "01:02:05".
	int hours = (seconds - seconds % 3600) / 3600;
	int minutes = ((seconds - seconds % 60) / 60) % 60;
	int secs = seconds % 60;

	string h = (hours < 10) ? "0" + hours : "" + hours;
	string m = (minutes < 10) ? "0" + minutes : "" + minutes;
	string s = (secs < 10) ? "0" + secs : "" + secs;

	string text = h + ":" + m + ":" + s;

	if(clockMode)
		Text = text + " Alarm";
	else
		Text = text + " Countdown finished!";

	checkBox1.Checked = sound;
	checkBox2.Checked = repeat;
	checkBox3.Checked = launch;

	// Repeat and its interval depend on sound, so they start disabled when sound is off.
	if (!sound)
	{
		checkBox2.Enabled = false;
		spinner.Enabled = false;
	}

	if(!repeat)
	{
		spinner.Enabled = false;
		label1.Enabled = false;
	}

	toolTip.SetToolTip(sfButton, soundFile);
	toolTip.SetToolTip(lpButton, launchProgram);

	spinner.Value = repeatSec;

	launched = false;
	// startFirst lets Ticker play at once in repeat mode; firstFocus makes GradientTicker move
	// focus to OK on its next tick.
	startFirst = true;
	firstFocus = true;
	timer1.Start();
	timer2.Start();

	opaTimer.Interval = 25;
	opaTimer.Tick += new EventHandler(OpaTicker);
	opaTimer.Start();

	button.Focus();

}

   //
   // This is the constructor for the Alarm dialog-window.
   //
   public AlarmDialog()
   {
		MinimizeBox = false;
		MaximizeBox = false;
		ControlBox = false;
		FormBorderStyle = FormBorderStyle.FixedToolWindow;
		ShowInTaskbar = false;
		TopMost = true; //Show over all windows
		Opacity = opa;

		Size = new Size(300, 165);
		CenterToScreen();

		//Attach the onclick handler to the eventhandler of the checkbox
		checkBox1.CheckedChanged += new System.EventHandler(this.OnSoundCheckbox);

		checkBox2.CheckedChanged += new System.EventHandler(this.OnRepeatCheckbox);
	
		checkBox3.CheckedChanged += new System.EventHandler(this.OnLaunchCheckbox);

		spinner.TextChanged += new System.EventHandler(this.OnSpinner);

		//Attach the onclick handler to the eventhandler of the button
		button.Click += new System.EventHandler(this.OkButton_Click);
		sfButton.Click += new System.EventHandler(this.OnSoundfile);
		lpButton.Click += new System.EventHandler(this.OnSetProgram);

		// Loads the OK button image from the assembly's "res" resources.
		System.Resources.ResourceManager rm = new System.Resources.ResourceManager("res", Assembly.GetAssembly(this.GetType()));
		Image img = (Image)rm.GetObject("OK");
	
		// Initialize the button
		button.Image = img;
		button.Text = "OK";
		button.Size = new Size(115, 57);
		button.Location = new Point(170, 95);
		button.FlatStyle = FlatStyle.Flat;
		button.ImageAlign = ContentAlignment.TopCenter;

		sfButton.Location = new Point(75, 95);
		lpButton.Location = new Point(75, 135);
		sfButton.Text = lpButton.Text = "...";
		sfButton.FlatStyle = lpButton.FlatStyle = FlatStyle.Flat;
		sfButton.Size = lpButton.Size = new Size(23, 16);
		Controls.Add(sfButton);
		Controls.Add(lpButton);


		// Initialize the check boxes
		checkBox1.Location = new Point(15, 93);
		checkBox1.Text = "Sound";

		checkBox2.Location = new Point(15, 113);
		checkBox2.Text = "Repeat every";

		checkBox3.Location = new Point(15, 133);
		checkBox3.Text = "Launch";

		checkBox1.Width = checkBox2.Width = checkBox3.Width = 90;

		checkBox1.FlatStyle = checkBox2.FlatStyle = checkBox3.FlatStyle = FlatStyle.Flat;

		panel.Dock = DockStyle.Top;
		panel.Height = 79;
		panel.Width = ClientRectangle.Width;
		panelHeight = panel.ClientRectangle.Height;
		// The band starts one panel height above the panel and scrolls down to 0.
		y1 = -panelHeight;

		//Initialize the spinner
		spinner.Location = new Point(105, 116);
		spinner.Width = 40;
		spinner.Minimum = 1;
		spinner.Maximum = 600;

		label1.Location = new Point(150, 118);
		label1.Text = "s";
		label1.AutoSize = true;
	
		// Add the controls to the form:
		Controls.Add(button);
		Controls.Add(checkBox1);
		Controls.Add(checkBox2);
		Controls.Add(checkBox3);
		Controls.Add(spinner);
		Controls.Add(panel);
		Controls.Add(label1);

		//Set tab order
		button.TabIndex = 0;
		checkBox1.TabIndex = 1;
		sfButton.TabIndex = 2;
		checkBox2.TabIndex = 3;
		spinner.TabIndex = 4;
		checkBox3.TabIndex = 5;
		lpButton.TabIndex = 6;
		
		//
		//This will perform a click on the button if the user presses the ENTER key.
		//Note that it requires that this DialogResult is set for the button.
		//
		button.DialogResult = DialogResult.OK;  
		// Together with the DialogResult above, Enter closes the dialog as OK.
		AcceptButton = button;           

		timer1.Interval = 15;
		timer1.Tick += new EventHandler(GradientTicker);
		timer1.Start();

		// At 100 ms per tick, Ticker counts time in tenths of a second.
		timer2.Interval = 100;
		timer2.Tick += new EventHandler(Ticker);
		timer2.Start();

		SetStyle(ControlStyles.DoubleBuffer, true);
		SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		SetStyle(ControlStyles.ResizeRedraw, true);

		r = panel.ClientRectangle;
		r2 = r1 = r;

		Point p1 = new Point(0, 0);
		Point p2 = new Point(0, 79);

		// The two brushes run the same colors in opposite directions across the panel's 79 pixels.
		gradientBrush1 = new LinearGradientBrush(p1, p2, Color.Yellow, Color.Red);
		gradientBrush2 = new LinearGradientBrush(p1, p2, Color.Red, Color.Yellow);
	}

	/// <summary>
	/// Every 15 ms moves the band down one pixel; at 0 it jumps back to the top and the brush order
	/// swaps, so with a 79-pixel panel a cycle lasts about 1.2 seconds.
	/// </summary>
	private void GradientTicker(Object sender, System.EventArgs e)
	{
		if(y1 == 0)
			grSwitched ^= true;

		if(y1 < 0)
			y1++;
		else
			y1 = -panelHeight;

		y2 = y1 + panelHeight;
		DrawGradient();

		if(firstFocus)
		{
			button.Focus();
			firstFocus = false;
		}
	}

	/// <summary>
	/// ticker runs 1, 2 and then resets, marking 200 ms cycles; repeatTicker counts tenths of a
	/// second since the last play.
	/// </summary>
	private void Ticker(Object sender, System.EventArgs e)
	{
		ticker ++;
		repeatTicker ++;

		if(sound)
		{
			// In repeat mode it plays on the first tick (startFirst) and then after repeatSec*10
			// ticks, for example 50 ticks for 5 seconds; playRep allows one play per cycle.
			// Without repeat it plays once, on the second tick.
			if(repeat && ((repeatTicker >= repeatSec*10 || (startFirst && ticker < 2)) && !playRep)
				|| !repeat && !played && ticker > 1)
			{
				startFirst = false;
				repeatTicker = 0;
				PlaySoundInThread(soundFile, 1);
				if(!repeat) played = true;
				else playRep = true;
			}
		}
		// Clearing playRep at the end of each cycle allows the next repeat; the program is started
		// once, on the first completed cycle.
		if(ticker > 1)
		{
			ticker = 0;
			playRep = false;
			if(launch && !launched && launchProgram.Length > 0)
			{
				launched = true;
				try
				{
					Process.Start(launchProgram);
				}
				catch(Exception)
				{
					// A failed start only shows a warning; launched is already set, so no retry
					// happens.
					MessageBox.Show("The program \"" + launchProgram + "\" could not be started.", "Launch failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}
	}

	/// <summary>
	/// Renders the two gradient bands into an off-screen bitmap twice the panel height and draws it
	/// onto the panel at offset y1.
	/// </summary>
	private void DrawGradient()
	{
		Graphics grfx = panel.CreateGraphics();

		Image i;
		Graphics g;

		int w = r.Width; // max width    
		int h = r.Height * 2; //max height *2      

		i = new Bitmap(w, h); //create new bitmap            
		g = Graphics.FromImage(i);

		r1.Y = y1;
		r2.Y = y2;
		
		g.FillRectangle(grSwitched? gradientBrush2 : gradientBrush1, 0, 0, r.Width, 80);
		g.FillRectangle(grSwitched? gradientBrush1 : gradientBrush2, 0, 80, r.Width, 80);

		Font f = new Font("Arial", 40, FontStyle.Bold);
		SolidBrush b = new SolidBrush(Color.FromArgb(80, 255, 255, 0));
		// The text is drawn at 8 - y1 inside the bitmap, which is placed at y1, so it stays still
		// at y = 8 on the panel while the colors scroll.
		g.DrawString("ALARM", f, b, 42, 8 - y1);
		
		grfx.DrawImage(i, 0, y1);
		// The graphics, bitmap, font and brush are created on every tick, so they are all disposed
		// here.
		f.Dispose(); b.Dispose(); g.Dispose(); i.Dispose(); grfx.Dispose();
	}

   //
   // This method will be triggered when the sound file button in the Alarm dialog is clicked.
   //
   private void OnSoundfile( Object sender, System.EventArgs e )
   {
		OpenFileDialog openFileDialog1 = new OpenFileDialog();

		try 
		{
			// Any exception from setting the start directory is ignored, and the dialog opens
			// without it.
			openFileDialog1.InitialDirectory = System.IO.Path.GetFullPath("SharpTimer.exe");
		} 
		catch(Exception)
		{}

		// The current file is preselected, and the dialog's FileName becomes the new setting and
		// the button's tooltip.
		openFileDialog1.FileName = soundFile;
		openFileDialog1.Filter = "wav files (*.wav)|*.wav|All files (*.*)|*.*";
		openFileDialog1.ShowDialog();
		soundFile = openFileDialog1.FileName;

		toolTip.SetToolTip(sfButton, soundFile);

		openFileDialog1.Dispose();
   }

   private void OnSetProgram( Object sender, System.EventArgs e )
   {
		// Marks the launch as done, so Ticker will not start a program while this dialog stays
		// open.
		launched = true;
		OpenFileDialog openFileDialog1 = new OpenFileDialog();

		openFileDialog1.FileName = launchProgram;
		openFileDialog1.Filter = "Program files (*.exe)|*.exe|All files (*.*)|*.*";
		openFileDialog1.ShowDialog();
		launchProgram = openFileDialog1.FileName;

		toolTip.SetToolTip(lpButton, launchProgram);

		openFileDialog1.Dispose();
   }

   private void OnSoundCheckbox( Object sender, System.EventArgs e )
   {
	   // Turning sound off disables repeat and its interval, and turning it on enables them again.
	   sound = checkBox1.Checked;
	   if(!sound)
	   {
		   checkBox2.Enabled = false;
		   spinner.Enabled = false;
		   return;
	   }
	  else
	  {
		   checkBox2.Enabled = true;
		   spinner.Enabled = true;
	  }
   }

   private void OnRepeatCheckbox( Object sender, System.EventArgs e )
   {
	   repeat = checkBox2.Checked;
	   if(!repeat)
	   {
		   spinner.Enabled = false;
		   label1.Enabled = false;
		   return;
	   }
	   else
	   {
		   spinner.Enabled = true;
		   label1.Enabled = true;
	   }
   }

   private void OnLaunchCheckbox( Object sender, System.EventArgs e )
   {
		// Changing the box also marks the launch as done, so Ticker starts no program afterward.
		launched = true;
		launch = checkBox3.Checked;
   }

   private void OnSpinner( Object sender, System.EventArgs e )
   {
	   // The spinner limits this to 1 to 600 seconds.
	   repeatSec = (int)spinner.Value;
   }

   //
   // This method will be triggered when the button in the Alarm dialog is clicked.
   //
   private void OkButton_Click( Object sender, System.EventArgs e )
   {
		timer1.Stop();
		timer2.Stop();
		// Reads the spinner again so the caller gets its final value.
		repeatSec = (int)spinner.Value;
   }

}
}
