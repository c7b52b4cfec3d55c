/*
 * Runs a small borderless window that shows a count-up timer, a count-down timer or a clock as
 * LED-style digits, with one context menu on the window and another on a tray icon. Every menu
 * choice goes through MenuOptionsClick, including keys 1 to 3 and tray clicks that replay menu
 * items; it looks up the item's caption, changes flags, then copies those flags into checkmarks
 * and window properties. A 100 ms timer rebuilds elapsed or remaining time from the clock, raises
 * alarm dialogs, formats "HH:MM:SS" and repaints, and OnPaint draws that string as digits. A 25 ms
 * timer fades the window in or out. Settings and the trial start are kept in the current user's
 * registry: they are read before the menus are built and written when the window closes.
 */
namespace CSTimer
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using System.Resources;

	internal partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Drives Ticker every 100 ms, so the displayed time and the menu enabled states are
		/// refreshed about ten times a second.
		/// </summary>
		private System.Windows.Forms.Timer timer1=new System.Windows.Forms.Timer();
		/// <summary>
		/// Drives Fader every 25 ms; it does something only while fadeIn or fadeOut is set.
		/// </summary>
		private System.Windows.Forms.Timer timer2=new System.Windows.Forms.Timer();
		/// <summary>
		/// Accepted registration passwords; LoadData and the register dialog compare the entered or
		/// stored password against each entry for an exact match.
		/// </summary>
		private string[] keys = {	"<REGISTRATION_KEY_01>","<REGISTRATION_KEY_02>","<REGISTRATION_KEY_03>", 
									"<REGISTRATION_KEY_04>","<REGISTRATION_KEY_05>","<REGISTRATION_KEY_06>", 
									"<REGISTRATION_KEY_07>","<REGISTRATION_KEY_08>","<REGISTRATION_KEY_09>", 
									"<REGISTRATION_KEY_10>","<REGISTRATION_KEY_11>","<REGISTRATION_KEY_12>",	
									"<REGISTRATION_KEY_13>","<REGISTRATION_KEY_14>","<REGISTRATION_KEY_15>",
									"<REGISTRATION_KEY_16>","<REGISTRATION_KEY_17>","<REGISTRATION_KEY_18>",
									"<REGISTRATION_KEY_19>","<REGISTRATION_KEY_20>"
								};

		/// <summary>
		/// startTime is the moment of the latest Start; the running time is measured from it on
		/// every tick.
		/// </summary>
		private DateTime startTime, stopTime;
		/// <summary>
		/// Elapsed time loaded from the registry; it is added only while counting up and is cleared
		/// on Stop, because savedTimeSpan then already holds it.
		/// </summary>
		private TimeSpan prevTimeSpan;
		/// <summary>
		/// Latest computed elapsed time, or remaining time when counting down; SaveData persists
		/// it.
		/// </summary>
		private TimeSpan tickTimeSpan;
		/// <summary>
		/// Time accumulated before the latest Start, so a Stop followed by another Start continues
		/// instead of restarting.
		/// </summary>
		private TimeSpan savedTimeSpan;
		/// <summary>
		/// Full count-down length that the remaining time is subtracted from.
		/// </summary>
		private TimeSpan countDownTimeSpan;

		private MenuItem countUpItem,countDownItem,clockModeItem,topItem,transparentItem,taskbarItem,flashItem;
		private MenuItem miOptions,startItem,stopItem,resetItem,ti_startItem,ti_stopItem,ti_resetItem,hideItem;
		private MenuItem aboutItem,showItem,pos1Item,pos2Item,pos3Item,pos4Item,pos5Item;
		private NotifyIcon m_notifyicon;
		private Point mouseOffset;
		/// <summary>
		/// Option flags mirrored into the menu checkmarks at the end of MenuOptionsClick; show
		/// tracks whether the window is meant to be visible.
		/// </summary>
		private bool top=true,show=true,flash=true,taskbar,transparent;
		/// <summary>
		/// started becomes true at the first Start and is never cleared here; SaveData uses it to
		/// tell whether this session measured any time.
		/// </summary>
		private bool running,blink,started,countDown;
		private bool sound=true,clockMode,alarmSet,watchAlarm=true,repeat,launch;
		private bool fadeIn,fadeOut,registered;

		private double fader=1;

		private long ticks;
		/// <summary>
		/// ticker, newSec and oldSec drive the dot blinking in OnPaint; daysLeft is the trial count
		/// and falseTry counts wrong passwords.
		/// </summary>
		private byte ticker,newSec,oldSec,daysLeft=30,falseTry;
		/// <summary>
		/// Fields of the displayed time, taken from ticks or from the wall clock in clock mode.
		/// </summary>
		private int hours,minutes,seconds;
		private int position=3,countDownSeconds,alarmSeconds,repeatSec=60;
		/// <summary>
		/// Always two digits per field, because OnPaint reads single characters at fixed offsets
		/// 0,1,3,4,6,7.
		/// </summary>
		private string output="00:00:00";
		private string soundFile="soundfiles\\alarm.wav",launchProgram="";
		private string password="unregistered",aboutItemString;
		private Color color1=Color.DarkRed;
		private Color color2=Color.Crimson;
		private Color color3=Color.Yellow;
		private LED led;

		/// <summary>
		/// The window is kept at 132 by 35 so that the eight 20-pixel digit cells and two dot
		/// columns drawn in OnPaint fill it. LoadData has to run before the menus are built,
		/// because the about caption and the initial checkmarks depend on the loaded flags.
		/// </summary>
		private MainForm()
		{
			Text="SharpTimer";
			Size=new Size(132,35);
			MaximizeBox=false;
			FormBorderStyle=FormBorderStyle.None;
			ShowInTaskbar=false;
			TopMost=true;
			CenterToScreen();
			LoadData();
			if(registered)
				aboutItemString="Info about ...";
			else
				aboutItemString="Register / Info about ...";

			// One handler serves every item. It tells items apart by their caption text, so a
			// renamed caption also needs its entry in the MenuOptionsClick table.
			EventHandler myEventHandler=new EventHandler(MenuOptionsClick);
			MenuItem[] positionItems=
			{new MenuItem("Top Left",myEventHandler),new MenuItem("Top Right",myEventHandler),new MenuItem("Bottom Left",myEventHandler),new MenuItem("Bottom Right",myEventHandler),new MenuItem("Center",myEventHandler)};
			// The indexes in this array are relied on below when single items are fetched from
			// ContextMenu.MenuItems; inserting an item shifts all later indexes.
			MenuItem[] menuItem1=new MenuItem[21];
			menuItem1[0]=new MenuItem("Start\t1",myEventHandler);menuItem1[1]=new MenuItem("Stop\t2",myEventHandler);menuItem1[2]=new MenuItem("Reset\t3",myEventHandler);menuItem1[3]=new MenuItem("-");
			menuItem1[4]=new MenuItem("Count Up",myEventHandler);menuItem1[5]=new MenuItem("Count Down",myEventHandler);menuItem1[6]=new MenuItem("Alarm Clock",myEventHandler);menuItem1[7]=new MenuItem("-");
			menuItem1[8]=new MenuItem("Set Count Down",myEventHandler);menuItem1[9]=new MenuItem("Set Alarm Clock",myEventHandler);menuItem1[10]=new MenuItem("-");
			menuItem1[11]=new MenuItem("Stay On Top",myEventHandler);menuItem1[12]=new MenuItem("Transparent",myEventHandler);menuItem1[13]=new MenuItem("Flashing Dots",myEventHandler);menuItem1[14]=new MenuItem("Show in Taskbar",myEventHandler);
			menuItem1[15]=new MenuItem("Colors",myEventHandler);menuItem1[16]=new MenuItem("Position",positionItems);menuItem1[17]=new MenuItem("-");
			menuItem1[18]=new MenuItem(aboutItemString,myEventHandler);menuItem1[19]=new MenuItem("-");menuItem1[20]=new MenuItem("Exit",myEventHandler);
			MenuItem[] menuItem2=new MenuItem[8];
			menuItem2[0]=new MenuItem("Start\t1",myEventHandler);menuItem2[1]=new MenuItem("Stop\t2",myEventHandler);menuItem2[2]=new MenuItem("Reset\t3",myEventHandler);menuItem2[3]=new MenuItem("-");
			menuItem2[4]=new MenuItem("Show",myEventHandler);menuItem2[5]=new MenuItem("Hide",myEventHandler);menuItem2[6]=new MenuItem("-",myEventHandler);
			menuItem2[7]=new MenuItem("Exit",myEventHandler);

			// Keeps references to the items whose Checked or Enabled state is changed later.
			ContextMenu=new ContextMenu(menuItem1);
			startItem=ContextMenu.MenuItems[0];
			stopItem=ContextMenu.MenuItems[1];
			resetItem=ContextMenu.MenuItems[2];
			countUpItem=ContextMenu.MenuItems[4];
			countDownItem=ContextMenu.MenuItems[5];
			clockModeItem=ContextMenu.MenuItems[6];
			topItem=ContextMenu.MenuItems[11];
			transparentItem=ContextMenu.MenuItems[12];
			flashItem=ContextMenu.MenuItems[13];
			taskbarItem=ContextMenu.MenuItems[14];
			aboutItem=ContextMenu.MenuItems[18];
			TopMost=top;
			topItem.Checked=top;
			flashItem.Checked=flash;
			taskbarItem.Checked=taskbar;
			// Only one mode is checked: clock mode wins over count-down, and count-up is the
			// fallback.
			if(clockMode)
				clockModeItem.Checked=true;
			else if(countDown)
				countDownItem.Checked=true;
			else
				countUpItem.Checked=true;
			if(transparent)
			{
				Opacity=0.5;
				transparentItem.Checked=true;
			}
			if(taskbar)
			{
				ShowInTaskbar=true;
				taskbarItem.Checked=true;
			}
			m_notifyicon=new NotifyIcon();
			m_notifyicon.Visible=true;
			m_notifyicon.Text="SharpTimer";
			m_notifyicon.ContextMenu=new ContextMenu(menuItem2);
			// Loads the icon from the embedded "res" resource; the tray icon gets a 16 by 16 copy
			// of it.
			ResourceManager mgr=new ResourceManager("res",this.GetType().Assembly);
			Icon formIcon=(Icon)mgr.GetObject("Icon");
			m_notifyicon.Icon=new Icon(formIcon,new Size(16,16));
			Icon=formIcon;
			ti_startItem=m_notifyicon.ContextMenu.MenuItems[0];
			ti_stopItem=m_notifyicon.ContextMenu.MenuItems[1];
			ti_resetItem=m_notifyicon.ContextMenu.MenuItems[2];
			showItem=m_notifyicon.ContextMenu.MenuItems[4];
			hideItem=m_notifyicon.ContextMenu.MenuItems[5];
			countUpItem.RadioCheck=true;
			countDownItem.RadioCheck=true;
			clockModeItem.RadioCheck=true;
			showItem.RadioCheck=true;
			hideItem.RadioCheck=true;
			showItem.Checked=true;
			stopItem.Enabled=false;
			ti_stopItem.Enabled=false;
			MenuItem myMenuItem=ContextMenu.MenuItems[16];
			pos1Item=myMenuItem.MenuItems[0];
			pos2Item=myMenuItem.MenuItems[1];
			pos3Item=myMenuItem.MenuItems[2];
			pos4Item=myMenuItem.MenuItems[3];
			pos5Item=myMenuItem.MenuItems[4];
			pos1Item.RadioCheck=true;
			pos2Item.RadioCheck=true;
			pos3Item.RadioCheck=true;
			pos4Item.RadioCheck=true;
			pos5Item.RadioCheck=true;
			// Must come after pos1Item to pos5Item are assigned, because SetPosition sets their
			// checkmarks.
			SetPosition(position);

			// On Load the trial check in ProcessCloseDown runs; on Closed the settings are written
			// back.
			Load+=new EventHandler(ProcessCloseDown);
			Closed+=new EventHandler(SaveData);
			Paint+=new PaintEventHandler(OnPaint);
			MouseMove+=new MouseEventHandler(OnMouseMove);
			MouseDown+=new MouseEventHandler(OnMouseDown);
			KeyDown+=new KeyEventHandler(OnKeyDown);
			m_notifyicon.MouseDown+=new MouseEventHandler(OnIconMouseDown);

			timer1.Interval=100;
			timer1.Tick+=new EventHandler(Ticker);
			timer1.Start();
			timer2.Interval=25;
			timer2.Tick+=new EventHandler(Fader);
			timer2.Start();
			led=new LED();
			led.SetColors(color1,color2,color3);
			// The digits are painted by hand. Double buffering together with painting only in
			// WM_PAINT reduces flicker from the ten repaints per second.
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(ControlStyles.DoubleBuffer,true);
		}

		/// <summary>
		/// Booleans passed to SetValue are stored as text ("True"/"False"), which is why LoadData
		/// reads them back as strings. Any registry failure is ignored, so settings are silently
		/// not saved.
		/// </summary>
		private void SaveData(object sender, EventArgs e)
		{
			try
			{
				RegistryKey regKey=Registry.CurrentUser;
				regKey=regKey.CreateSubKey("Software\\Programming.de\\SharpTimer");
				regKey.SetValue("Color1",color1.ToArgb());
				regKey.SetValue("Color2",color2.ToArgb());
				regKey.SetValue("Color3",color3.ToArgb());
				regKey.SetValue("AlarmSeconds",alarmSeconds);
				regKey.SetValue("RepeatSeconds",repeatSec);
				regKey.SetValue("CountDownSeconds",countDownSeconds);
				regKey.SetValue("CountDown",countDown);
				regKey.SetValue("ClockMode",clockMode);
				regKey.SetValue("Sound",sound);
				regKey.SetValue("Repeat",repeat);
				regKey.SetValue("Launch",launch);
				regKey.SetValue("Top",top);
				regKey.SetValue("Transparent",transparent);
				regKey.SetValue("Flash",flash);
				regKey.SetValue("Taskbar",taskbar);
				regKey.SetValue("AlarmSet",alarmSet);
				regKey.SetValue("SoundFile",soundFile);
				regKey.SetValue("LaunchProgram",launchProgram);
				regKey.SetValue("Position",position);
				// If nothing was started this session, tickTimeSpan was never computed, so the
				// loaded value is written back unchanged.
				if(!started)
					tickTimeSpan=prevTimeSpan;
				// Ticks are stored as a decimal string and parsed back with Convert.ToInt64 in
				// LoadData.
				regKey.SetValue("Ticks",tickTimeSpan.Ticks.ToString());
				regKey.SetValue("UserData",password);
				regKey.Close();
			}
			catch(Exception){}
		}

		/// <summary>
		/// Reads each setting with its current value as the default. All reads share one try block,
		/// so an exception stops the loading and every later field keeps its initializer. The trial
		/// days are computed last.
		/// </summary>
		private void LoadData()
		{
			try
			{
				string data;
				RegistryKey regKey=Registry.CurrentUser;
				regKey=regKey.CreateSubKey("Software\\Programming.de\\SharpTimer");
				color1=Color.FromArgb((int)  regKey.GetValue("Color1",color1.ToArgb()));
				color2=Color.FromArgb((int)  regKey.GetValue("Color2",color2.ToArgb()));
				color3=Color.FromArgb((int)  regKey.GetValue("Color3",color3.ToArgb()));
				alarmSeconds=(int)regKey.GetValue("AlarmSeconds",0);
				// Each flag is changed only away from its initial value: false-by-default flags
				// are set on "true", and true-by-default flags are cleared on "false".
				data=(string)regKey.GetValue("CountDown",countDown.ToString());
				if(data.ToLower()=="true")
					countDown=true;
				data=(string)regKey.GetValue("ClockMode",clockMode.ToString());
				if(data.ToLower()=="true")
					clockMode=true;
				data=(string)regKey.GetValue("Sound",sound.ToString());
				if(data.ToLower()=="false")
					sound=false;
				data=(string)regKey.GetValue("Repeat",repeat.ToString());
				if(data.ToLower()=="true")
					repeat=true;
				data=(string)regKey.GetValue("Launch",launch.ToString());
				if(data.ToLower()=="true")
					launch=true;
				data=(string)regKey.GetValue("Top",top.ToString());
				if(data.ToLower()=="false")
					top=false;
				data=(string)regKey.GetValue("Transparent",transparent.ToString());
				if(data.ToLower()=="true")
					transparent=true;
				data=(string)regKey.GetValue("Flash",flash.ToString());
				if(data.ToLower()=="false")
					flash=false;
				data=(string)regKey.GetValue("Taskbar",taskbar.ToString());
				if(data.ToLower()=="true")
					taskbar=true;
				data=(string)regKey.GetValue("AlarmSet",alarmSet.ToString());
				if(data.ToLower()=="true")
					alarmSet=true;
				
				soundFile=(string)regKey.GetValue("SoundFile",soundFile);
				launchProgram=(string)regKey.GetValue("LaunchProgram",launchProgram);

				position=(int)regKey.GetValue("Position",3);
				countDownSeconds=(int)regKey.GetValue("CountDownSeconds",60);
				repeatSec=(int)regKey.GetValue("RepeatSeconds",repeatSec);
				prevTimeSpan=TimeSpan.FromTicks(Convert.ToInt64((string)regKey.GetValue("Ticks",ticks)));
				// In count-down mode a stored positive value is treated as the remaining time,
				// otherwise the full countDownSeconds; ticks becomes whole seconds, e.g. 45 s
				// stored gives ticks 45.
				if(countDown)
				{
					if(prevTimeSpan.Ticks>0)
						countDownTimeSpan=TimeSpan.FromTicks(prevTimeSpan.Ticks);
					else
						countDownTimeSpan=TimeSpan.FromSeconds(countDownSeconds);
					ticks=countDownTimeSpan.Ticks/TimeSpan.TicksPerSecond;
				}
				else
					ticks=prevTimeSpan.Ticks/TimeSpan.TicksPerSecond;
				password=(string)regKey.GetValue("UserData",password);
				for(int i=0;i<keys.Length;i++)
				{
					if(password==keys[i])
						registered=true;
				}
				// An unregistered password holds the DateTime ticks of the first run, written by
				// ProcessCloseDown. daysLeft is 30 minus the whole days since then, e.g. first run
				// 5 days ago gives 25. A non-numeric value, or a result outside 0 to 30, becomes
				// 0.
				if(!registered)
				{
					DateTime live=DateTime.Now;
					bool error=false;
					try
					{
						DateTime start=new DateTime(Convert.ToInt64(password));
						TimeSpan used=live-start;
						daysLeft=(byte)(30-used.Days);
					}
					catch(Exception)
					{
						error=true;
					}
					if(error || daysLeft<0 || daysLeft>30)
						daysLeft=0;
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// A left click toggles show and replays the matching tray item, so the fade and the
		/// checkmarks go through MenuOptionsClick.
		/// </summary>
		private void OnIconMouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				show^=true;
				if(show)
					showItem.PerformClick();
				else
					hideItem.PerformClick();
			}
		}

		/// <summary>
		/// Stores the negated click point in client coordinates for dragging the borderless window.
		/// </summary>
		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			mouseOffset=new Point(-e.X,-e.Y);
		}

		/// <summary>
		/// Moves the window so the grabbed point stays under the cursor, e.g. a click at (10,5)
		/// with the cursor at screen (500,300) gives Location (490,295).
		/// </summary>
		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if( e.Button == MouseButtons.Left)
			{
				Point mp = Control.MousePosition;
				mp.Offset(mouseOffset.X,mouseOffset.Y);
				Location = mp;
			}
		}

		/// <summary>
		/// Matches key names as strings; the main-row and numeric-keypad digits 1, 2 and 3 replay
		/// Start, Stop and Reset.
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			switch(e.KeyCode.ToString())
			{	
				case "D1":
				case "NumPad1":startItem.PerformClick();break;
				case "D2":
				case "NumPad2":stopItem.PerformClick();break;
				case "D3":
				case "NumPad3":resetItem.PerformClick();break;
				case "F1":
				{
					try
					{
						System.Diagnostics.Process.Start(Application.StartupPath+"\\HELP.HLP");
					}
					catch(Exception)
					{
						MessageBox.Show("The file \"HELP.HLP\" was not found. Please visit www.vendor.example","Helpfile not found",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Time is always derived from DateTime.Now and never summed from tick intervals, so late
		/// timer ticks do not drift. Count-up: now + prev - start + saved. Count-down:
		/// countDownTimeSpan - (now - start + saved); e.g. 60 s set, 15 s since Start, nothing
		/// saved gives 45 s.
		/// </summary>
		private void Ticker(object sender, EventArgs e)
		{
			DateTime now=DateTime.Now;
			if(running)
			{
				if(countDown)
					tickTimeSpan=TimeSpan.FromTicks(countDownTimeSpan.Ticks-(DateTime.Now.Ticks-startTime.Ticks+savedTimeSpan.Ticks));
				else
					tickTimeSpan=TimeSpan.FromTicks(DateTime.Now.Ticks+prevTimeSpan.Ticks-startTime.Ticks+savedTimeSpan.Ticks);
				startItem.Enabled=false;
				stopItem.Enabled=true;
				ti_startItem.Enabled=false;
				ti_stopItem.Enabled=true;
			}
			else
			{
				startItem.Enabled=true;
				stopItem.Enabled=false;
				ti_startItem.Enabled=true;
				ti_stopItem.Enabled=false;
			}
			// Clock mode forces the stopwatch to stay stopped on every tick.
			if(clockMode)
			{
				startItem.Enabled=false;
				ti_startItem.Enabled=false;
				running=false;
			}
			if(started && running && !clockMode)
			{
				// Truncates to whole seconds and clamps at 0, so an overshoot at the end of a
				// count-down never shows a negative value.
				ticks=Math.Max(0,tickTimeSpan.Ticks/TimeSpan.TicksPerSecond);
				// When the count-down reaches zero it stops, shows the alarm dialog modally,
				// copies the alarm options the user may have changed back, and then resets to the
				// full count-down.
				if(countDown && tickTimeSpan.Ticks<1)
				{
					running=false;
					AlarmDialog ad=new AlarmDialog();
					ad.InitializeValues(countDownSeconds,false,sound,repeat,repeatSec,soundFile,launch,launchProgram);
					ad.ShowDialog();
					soundFile=ad.soundFile;sound=ad.sound;repeat=ad.repeat;launch=ad.launch;
					launchProgram=ad.launchProgram;repeatSec=ad.repeatSec;
					ad.Dispose();
					resetItem.PerformClick();
				}
			}
			// The alarm fires when the seconds since midnight equal alarmSeconds, e.g. 07:30:00 is
			// 27000. watchAlarm blocks a nested dialog, since timer ticks keep arriving while the
			// modal dialog runs.
			if(clockMode && alarmSet && watchAlarm)
			{
				int act=now.Hour*3600+now.Minute*60+now.Second;
				if(act==alarmSeconds)
				{
					watchAlarm=false;
					AlarmDialog ad=new AlarmDialog();
					ad.InitializeValues(alarmSeconds,true,sound,repeat,repeatSec,soundFile,launch,launchProgram);
					ad.ShowDialog();
					soundFile=ad.soundFile;sound=ad.sound;repeat=ad.repeat;launch=ad.launch;
					launchProgram=ad.launchProgram;repeatSec=ad.repeatSec;
					watchAlarm=true;
					ad.Dispose();
				}
			}
			// Reset is disabled while the counter is at its starting value: 0 when counting up,
			// countDownSeconds when counting down.
			if((ticks==0 && !countDown) || (ticks==countDownSeconds && countDown))
			{
				resetItem.Enabled=false;
				ti_resetItem.Enabled=false;
			}
			else
			{
				resetItem.Enabled=true;
				ti_resetItem.Enabled=true;
			}
			if(clockMode)
			{
				hours=now.Hour;
				minutes=now.Minute;
				seconds=now.Second;
			}
			else
			{
				// Splits ticks into fields, e.g. 3725 gives 1 h, 62 % 60 = 2 min, 5 s, shown as
				// "01:02:05". Hours wrap modulo 99 so they never exceed two digits.
				hours=(int)(((ticks-(ticks%3600))/3600)%99);
				minutes=(int)((ticks-ticks%60)/60)%60;
				seconds=(int)ticks%60;
			}
			// Single-digit fields get a leading zero so output always has eight characters.
			string sHs="";
			if(hours<10)
				sHs="0";
			string sMs="";
			if(minutes<10)
				sMs="0";
			string sSs="";
			if(seconds<10)
				sSs="0";
			output=sHs+hours+":"+sMs+minutes+":"+sSs+seconds;
			Invalidate();
		}

		/// <summary>
		/// Places the window in a corner of the primary screen's working area, or in the center,
		/// and records pos so it is saved. Exactly one of the five position items ends up checked;
		/// other values of pos change nothing.
		/// </summary>
		private void SetPosition(int pos)
		{
			Screen scr=Screen.PrimaryScreen; //Clientbereich minus der Taskbar
			Rectangle screenArea=scr.WorkingArea;
			position=pos;
			switch(pos)
			{
				case 0:Location=new Point(screenArea.X  ,screenArea.Y);
					pos1Item.Checked=true;pos2Item.Checked=pos3Item.Checked=pos4Item.Checked=pos5Item.Checked=false;
				break;//oben links
				case 1:Location=new Point(screenArea.X+screenArea.Width-Width,screenArea.Y);
					pos2Item.Checked=true;pos1Item.Checked=pos3Item.Checked=pos4Item.Checked=pos5Item.Checked=false;
				break;//oben rechts
				case 2:Location=new Point(screenArea.X  ,screenArea.Y+screenArea.Height-Height);
					pos3Item.Checked=true;pos1Item.Checked=pos2Item.Checked=pos4Item.Checked=pos5Item.Checked=false;
				break;//unten links
				case 3:Location=new Point(screenArea.X+screenArea.Width-Width,screenArea.Y+screenArea.Height-Height);
					pos4Item.Checked=true;pos1Item.Checked=pos2Item.Checked=pos3Item.Checked=pos5Item.Checked=false;
				break;//unten rechts
				case 4:CenterToScreen();
					pos5Item.Checked=true;pos1Item.Checked=pos2Item.Checked=pos3Item.Checked=pos4Item.Checked=false;
				break;
			}
		}

		/// <summary>
		/// The caption-to-case table is built once on first use and kept in SharedState.Entries.
		/// Tray and window items with the same caption map to the same case. A caption missing from
		/// the table, such as a separator, skips the switch, but the flag-to-checkmark sync at the
		/// end still runs.
		/// </summary>
		private void MenuOptionsClick(object obj, EventArgs ea)
		{
			if(SharedState.Entries==null)
			{
				Hashtable swHt=new Hashtable(46, 0.5f);
				swHt.Add("Start\t1",0);
				swHt.Add("Stop\t2",1);
				swHt.Add("Reset\t3",2);
				swHt.Add("Stay On Top",3);
				swHt.Add("Count Up",4);
				swHt.Add("Count Down",5);
				swHt.Add("Alarm Clock",6);
				swHt.Add("Set Count Down",7);
				swHt.Add("Set Alarm Clock",8);
				swHt.Add("Transparent",9);
				swHt.Add("Flashing Dots",10);
				swHt.Add("Show in Taskbar",11);
				swHt.Add("Colors",12);
				swHt.Add("Top Left",13);
				swHt.Add("Top Right",14);
				swHt.Add("Bottom Left",15);
				swHt.Add("Bottom Right",16);
				swHt.Add("Center",17);
				swHt.Add("Info about ...",18);
				swHt.Add("Register / Info about ...",19);
				swHt.Add("Show",20);
				swHt.Add("Hide",21);
				swHt.Add("Exit",22);
				SharedState.Entries=swHt;
			}
			miOptions=(MenuItem)obj;
			string sMenuItemText=miOptions.Text;
			TimerSetDialog tsd;
			AboutDialog ad;
			ColorsDialog cd;
			bool foundKey;
			int i;
			string answer;
			object caseKey=sMenuItemText;
			if(sMenuItemText!=null && (caseKey=SharedState.Entries[caseKey])!=null)
			switch((int)caseKey)
			{
				// startTime is set only when the timer is not already running, so a repeated Start
				// does not lose elapsed time.
				case 0:
					if(!running)
						startTime=DateTime.Now;
					running=started=true;
					break;
				// Stopping moves everything measured into savedTimeSpan and clears prevTimeSpan,
				// which savedTimeSpan now already includes. For count-down the saved part is the
				// used time, e.g. 60 s - 45 s left = 15 s.
				case 1:
					if(!running)
						break;
					running=false;
					prevTimeSpan=TimeSpan.Zero;
					stopTime=DateTime.Now;
					if(countDown)
						savedTimeSpan=countDownTimeSpan-tickTimeSpan;
					else
						savedTimeSpan=tickTimeSpan;
					break;
				// Returns to the starting value of the current mode and clears every accumulated
				// span.
				case 2:
					running=false;
					tickTimeSpan=savedTimeSpan=prevTimeSpan=TimeSpan.Zero;
					countDownTimeSpan=TimeSpan.FromSeconds(countDownSeconds);
					if(countDown)
						ticks=countDownSeconds;
					else
						ticks=0;
					break;
				case 3:
					top^=true;
					break;
				// Reset is replayed after countDown is cleared, so it re-enters this method with
				// count-up semantics and sets ticks to 0.
				case 4:
					clockMode=false;
					countDown=false;
					running=false;
					resetItem.PerformClick();
					break;
				case 5:
					clockMode=false;
					countDown=true;
					running=false;
					tickTimeSpan=savedTimeSpan=prevTimeSpan=TimeSpan.Zero;
					ticks=countDownSeconds;
					countDownTimeSpan=TimeSpan.FromSeconds(ticks);
					break;
				// The reset runs while clockMode is still false, then clock mode takes over the
				// display.
				case 6:
					resetItem.PerformClick();
					clockMode=true;
					break;
				// On OK the new length becomes both the remaining time and countDownSeconds, and
				// the mode switches to count-down.
				case 7:
					tsd=new TimerSetDialog();
					tsd.SetData(countDownSeconds,true,alarmSet);
					tsd.ShowDialog();
					if(tsd.DialogResult==DialogResult.OK)
					{
						countDown=true;running=false;
						tickTimeSpan=savedTimeSpan=prevTimeSpan=TimeSpan.Zero;
						countDownTimeSpan=TimeSpan.FromSeconds(tsd.TotalSeconds);
						ticks=countDownSeconds=tsd.TotalSeconds;
						clockMode=false;
					}
					tsd.Dispose();
					break;
				// Accepting an alarm switches to clock mode first, because the alarm is checked
				// only in clock mode.
				case 8:
					tsd=new TimerSetDialog();
					tsd.SetData(alarmSeconds,false,alarmSet);
					tsd.ShowDialog();
					if(tsd.DialogResult==DialogResult.OK)
					{
						clockModeItem.PerformClick();
						alarmSeconds=tsd.TotalSeconds;
						alarmSet=tsd.AlarmSet;
					}
					tsd.Dispose();
					break;
				case 9:
					transparent^=true;
					break;
				case 10:
					flash^=true;
					break;
				case 11:
					taskbar^=true;
					break;
				case 12:
					cd=new ColorsDialog();
					cd.InitializeValues(color1,color2,color3);
					cd.ShowDialog();
					if(cd.DialogResult==DialogResult.OK)
					{
						color1=cd.color1;color2=cd.color2;color3=cd.color3;
						led.SetColors(color1, color2, color3);
					}
					cd.Dispose();
					break;
				case 13:
					SetPosition(0);
					break;
				case 14:
					SetPosition(1);
					break;
				case 15:
					SetPosition(2);
					break;
				case 16:
					SetPosition(3);
					break;
				case 17:
					SetPosition(4);
					break;
				case 18:
					ad=new AboutDialog(true,daysLeft);
					ad.ShowDialog();ad.Dispose();
					break;
				// A match registers the program and renames the about item, so later clicks reach
				// case 18. Each wrong non-empty entry increments falseTry; on the third one the
				// warning says the program will shut down, and it closes.
				case 19:
					ad=new AboutDialog(false,daysLeft);
					ad.ShowDialog();
					foundKey=false;
					if(!registered && ad.enteredPW!="")
					{
						for(i=0;i<keys.Length;i++)
						{
							if(keys[i]==ad.enteredPW)
							{
								password=ad.enteredPW;
								MessageBox.Show("Thank you for registering!","Password correct",MessageBoxButtons.OK,MessageBoxIcon.Information);
								foundKey=true;
								registered=true;
								aboutItem.Text="Info about ...";
							}
						}
						if(!foundKey)
						{
							if(falseTry==2)
								answer="The password is invalid, shutting down!";
							else
								answer="There seems to be a problem, please verify your password!";
							MessageBox.Show(answer,"Password incorrect",MessageBoxButtons.OK,MessageBoxIcon.Error);
							falseTry++;
						}
						if(falseTry>2)
						{
							Close();
							Application.Exit();
						}
					}
					ad.Dispose();
					break;
				// Only sets the flags; Fader performs the actual fade.
				case 20:
					show=true;
					fadeIn=true;
					break;
				case 21:
					show=false;
					fadeOut=true;
					break;
				case 22:
					Close();
					break;
			}
			// Copies every flag into its checkmark and window property after every click,
			// whichever case ran.
			if(countDown){countDownItem.Checked=true;countUpItem.Checked=false;}else{countDownItem.Checked=false;countUpItem.Checked=true;}
			if(clockMode){clockModeItem.Checked=true;countDownItem.Checked=false;countUpItem.Checked=false;}else clockModeItem.Checked=false;
			if(top){TopMost=true;topItem.Checked=true;}else{TopMost=false;topItem.Checked=false;}
			if(transparent){Opacity=0.5;transparentItem.Checked=true;}else{Opacity=1;transparentItem.Checked=false;}
			if(taskbar){ShowInTaskbar=true;taskbarItem.Checked=true;}else{ShowInTaskbar=false;taskbarItem.Checked=false;}
			if(flash)flashItem.Checked=true;else flashItem.Checked=false;
			if(show){showItem.Checked=true;hideItem.Checked=false;}else{showItem.Checked=false;hideItem.Checked=true;}
		}

		protected void Exit_Click(System.Object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Sets the same flags as the Hide menu case.
		/// </summary>
		protected void Hide_Click(System.Object sender, System.EventArgs e)
		{
			show=false;fadeOut=true;
		}

		protected void Show_Click(System.Object sender, System.EventArgs e)
		{
			show=true;fadeIn=true;
		}

		/// <summary>
		/// Each tick changes opacity by 0.05, so a full fade from 1 to 0 takes 20 ticks, about 0.5
		/// s. Fading out hides the window when it reaches 0; fading in shows it and stops at 0.5
		/// when transparency is on, otherwise at 1.
		/// </summary>
		private void Fader(object sender, EventArgs e)
		{
			if(fadeOut)
			{
				fader-=0.05;
				if(fader<=0)
				{fadeOut=false;Hide();}
				Opacity=fader;
			}
			else
			{
				if(fadeIn)
				{
					double max=transparent?0.5:1;
					Show();
					fader+=0.05;
					if(fader>=max)
						fadeIn=false;
					Opacity=fader;
				}
			}
		}

		/// <summary>
		/// The tray icon is disposed here so that it is removed along with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(m_notifyicon!=null)
					m_notifyicon.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Reads the six digits from fixed positions in output. Each time the last seconds digit
		/// changes, the next five paints keep the dots lit and the sixth turns them off until the
		/// next change. When the timer is stopped and not in clock mode, or flashing is off, the
		/// dots stay lit.
		/// </summary>
		private void OnPaint(object sender, PaintEventArgs e)
		{
			Graphics g=e.Graphics;
			byte h=Convert.ToByte(output.Substring(0,1));
			byte i=Convert.ToByte(output.Substring(1,1));
			byte m=Convert.ToByte(output.Substring(3,1));
			byte n=Convert.ToByte(output.Substring(4,1));
			byte s=Convert.ToByte(output.Substring(6,1));
			byte p=Convert.ToByte(output.Substring(7,1));
			oldSec=p;
			if(newSec!=oldSec)
			{
				ticker++;
				if(ticker<6)
					blink=true;
				else if(running || clockMode)
				{ticker=0;blink=false;newSec=oldSec;}
			}
			if( (!running && !clockMode)||!flash)
				blink=true;
			// Digits sit 20 pixels apart, and each pair of dots takes 5 pixels between the digit
			// pairs.
			led.DrawDigit(g,1,1,h);
			led.DrawDigit(g,21,1,i);
			led.DrawDots(g,41,1,blink);
			led.DrawDigit(g,46,1,m);
			led.DrawDigit(g,66,1,n);
			led.DrawDots(g,86,1,blink);
			led.DrawDigit(g,91,1,s);
			led.DrawDigit(g,111,1,p);
			// Draws a small mark in the top-left corner while an alarm is armed in clock mode.
			if(alarmSet && clockMode)
			{
				Pen p2=new Pen(color3);
				g.DrawRectangle(p2,8,8,2,2);
				g.DrawLine(p2,9,7,9,11);
				g.DrawLine(p2,7,10,11,10);
				p2.Dispose();
			}
			g.DrawRectangle(Pens.Black,0,0,Width-1,Height-1);
		}

		/// <summary>
		/// Runs on Load. On first use the trial start is stored in UserData as the current ticks
		/// and 30 days are granted. An expired trial offers the registration page and closes the
		/// program; fewer than 4 days left shows a warning with the count.
		/// </summary>
		private void ProcessCloseDown(object sender, EventArgs e)
		{
			DateTime now=DateTime.Now;
			if(password=="unregistered")
			{
				password=now.Ticks.ToString();
				daysLeft=30;
			}
			try
			{
				RegistryKey regKey=Registry.CurrentUser;
				regKey=regKey.CreateSubKey("Software\\Programming.de\\SharpTimer");
				regKey.SetValue("UserData",password);
				regKey.Close();
			}
			catch(Exception){}
			if(daysLeft<1 && !registered)
			{
				if(MessageBox.Show("Would you like to register this program now?",
					"Evaluation period expired!",MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1)==DialogResult.Yes)
					System.Diagnostics.Process.Start("IExplore.exe","http://www.vendor.example/sharptimer/");
				Close();
				Application.Exit();
			}
			else if(daysLeft<4 && !registered)
			{
				string days;
				if(daysLeft==1)
					days="Evaluation period expires tomorrow!";
				else
					days="Evaluation period expires in "+daysLeft+" days!";
				if(MessageBox.Show("Would you like to register this program now?",days,
					MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1)==DialogResult.Yes)
					System.Diagnostics.Process.Start("IExplore.exe","http://www.vendor.example/sharptimer/");
			}
		}

		/// <summary>
		/// Creates the form and runs the message loop until the form closes.
		/// </summary>
		static void Main(string[] args) 
		{
			Application.Run(new MainForm());
		}
	}
}
