/*
 * Tests drive the timer program's main form and its dialogs through reflection: they read and
 * write private fields, invoke private handlers and click context menu items by their text. Tick
 * calls the form's tick handler directly and returns the output field, so elapsed time is faked by
 * moving startTime back rather than by waiting. OnDialog must be scheduled before the click that
 * opens a dialog, because its timer is what acts on that dialog while it is open. NewMain clears
 * the program's registry key first unless a test wants to see values kept from an earlier form.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using CSTimer;
using Xunit;

// The test run keeps its registry apart from the user's: tests.runsettings points HOME into the build folder.
public class MainFormTests
{
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	static object Get(object o, string name)
	{
		return o.GetType().GetField(name, All).GetValue(o);
	}

	static void Set(object o, string name, object v)
	{
		o.GetType().GetField(name, All).SetValue(o, v);
	}

	static void Call(object o, string name, params object[] args)
	{
		// DeclaredOnly limits the lookup to the runtime type itself, so a two-argument handler
		// such as the dialog's OnMouseDown is not made ambiguous by Control's protected
		// OnMouseDown of the same name.
		o.GetType().GetMethod(name, All | BindingFlags.DeclaredOnly).Invoke(o, args);
	}

	// The form as Main would show it; by default on a first run, with no values under the program's key.
	static Form NewMain(bool firstRun = true)
	{
		if(firstRun)
			Registry.CurrentUser.DeleteSubKeyTree("Software\\Programming.de\\SharpTimer", false);
		// The true argument lets Activator use a non-public constructor of MainForm.
		Form f = (Form)Activator.CreateInstance(typeof(LED).Assembly.GetType("CSTimer.MainForm"), true);
		f.Show();
		return f;
	}

	static void Click(Form f, string text)
	{
		// Menu texts include the tab and shortcut digit, so they must match exactly; First throws
		// if no item matches.
		f.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Text == text).PerformClick();
	}

	static string Tick(Form f)
	{
		Call(f, "Ticker", null, EventArgs.Empty);
		return (string)Get(f, "output");
	}

	// Acts on the dialog of type T (and title, if given) once the form under test has opened it.
	static void OnDialog<T>(Action<T> act, string title = null) where T : Form
	{
		Timer t = new Timer();
		t.Interval = 50;
		t.Tick += (s, e) =>
		{
			// Only visible dialogs count, and the title filter tells a message box apart from
			// other open forms.
			T d = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && (title == null || x.Text == title));
			if(d != null)
			{
				// The timer is disposed before act runs, so act runs once even if it blocks or
				// opens another dialog.
				t.Dispose();
				act(d);
			}
		};
		t.Start();
	}

	// A key as the window system hands it to the focused control c.
	static void Key(Control c, Keys k)
	{
		// 0x100 is WM_KEYDOWN; routing it through ProcessKeyMessage lets the dialog's own key
		// preprocessing see the key, unlike calling a handler.
		typeof(Control).GetMethod("ProcessKeyMessage", All).Invoke(c, new object[] {Message.Create(c.Handle, 0x100, (IntPtr)k, IntPtr.Zero)});
	}

	[Fact]
	public void StopwatchCountsUpStopsAndResets()
	{
		Form f = NewMain();
		Assert.Equal("00:00:00", Tick(f));
		Click(f, "Start\t1");
		Set(f, "startTime", DateTime.Now.AddSeconds(-5));
		Assert.Equal("00:00:05", Tick(f));
		Click(f, "Stop\t2");
		// After Stop, moving startTime a further 60 s back must not change the display.
		Set(f, "startTime", DateTime.Now.AddSeconds(-60));
		Assert.Equal("00:00:05", Tick(f));
		Click(f, "Reset\t3");
		Assert.Equal("00:00:00", Tick(f));
		f.Dispose();
	}

	[Fact]
	public void SetAlarmClockTakesTheDialogsTimeAndMark()
	{
		Form f = NewMain();
		OnDialog<TimerSetDialog>(d =>
		{
			((NumericUpDown)Get(d, "hourSpinner")).Value = 7;
			((NumericUpDown)Get(d, "minuteSpinner")).Value = 30;
			((CheckBox)Get(d, "checkBox")).Checked = true;
			((Button)d.AcceptButton).PerformClick();
		});
		Click(f, "Set Alarm Clock");
		// 7 h 30 min is 27000 seconds.
		Assert.Equal(7 * 3600 + 30 * 60, Get(f, "alarmSeconds"));
		Assert.Equal(true, Get(f, "alarmSet"));
		Assert.Equal(true, Get(f, "clockMode"));
		f.Dispose();
	}

	[Fact]
	public void FirstRunCountsDownFromAMinuteAndKeepsIt()
	{
		Form f = NewMain();
		Click(f, "Count Down");
		Assert.Equal("00:01:00", Tick(f));
		Click(f, "Start\t1");
		// 60 − 14.5 leaves 45.5 s, shown as 00:00:45, so the display drops the fraction.
		Set(f, "startTime", DateTime.Now.AddSeconds(-14.5));
		Assert.Equal("00:00:45", Tick(f));
		Click(f, "Reset\t3");
		f.Close();
		// Reopening without clearing the key must still count down from 60 s, so the setting was
		// stored.
		f = NewMain(false);
		Assert.Equal("00:01:00", Tick(f));
		f.Dispose();
	}

	[Fact]
	public void ColorsOkTakesTheClickedSchemeAndEscapeKeepsTheColors()
	{
		Form f = NewMain();
		Color[] chosen = null;
		OnDialog<ColorsDialog>(d =>
		{
			Rectangle r = ((Rectangle[])Get(d, "r"))[1];
			// The click lands 5 px inside the second rectangle of r.
			Call(d, "OnMouseDown", d, new MouseEventArgs(MouseButtons.Left, 1, r.X + 5, r.Y + 5, 0));
			chosen = (Color[])Get(d, "cs2");
			((Button)d.AcceptButton).PerformClick();
		});
		Click(f, "Colors");
		Assert.Equal(chosen, new[] {(Color)Get(f, "color1"), (Color)Get(f, "color2"), (Color)Get(f, "color3")});
		OnDialog<ColorsDialog>(d =>
		{
			Rectangle r = ((Rectangle[])Get(d, "r"))[3];
			Call(d, "OnMouseDown", d, new MouseEventArgs(MouseButtons.Left, 1, r.X + 5, r.Y + 5, 0));
			// Escape after picking another rectangle must leave the form's colours as the first
			// dialog set them.
			Call(d, "OnKeyDown", d, new KeyEventArgs(Keys.Escape));
		});
		Click(f, "Colors");
		Assert.Equal(chosen, new[] {(Color)Get(f, "color1"), (Color)Get(f, "color2"), (Color)Get(f, "color3")});
		f.Dispose();
	}

	[Fact]
	public void SetCountDownRunsDownToTheAlarmWhichKeepsItsChoices()
	{
		Form f = NewMain();
		bool escaped = false;
		OnDialog<TimerSetDialog>(d =>
		{
			((NumericUpDown)Get(d, "secondSpinner")).Value = 9;
			Key((Control)d.AcceptButton, Keys.Escape);
			escaped = !d.Visible;
			// Closing here lets Click return, so a failed Escape ends in a failed assertion
			// instead of a hang.
			if(!escaped)
				d.Close();
		});
		Click(f, "Set Count Down");
		Assert.True(escaped);
		Assert.Equal(60, Get(f, "countDownSeconds"));
		OnDialog<TimerSetDialog>(d =>
		{
			((NumericUpDown)Get(d, "minuteSpinner")).Value = 0;
			((NumericUpDown)Get(d, "secondSpinner")).Value = 5;
			((Button)d.AcceptButton).PerformClick();
		});
		Click(f, "Set Count Down");
		Assert.Equal(5, Get(f, "countDownSeconds"));
		Assert.Equal("00:00:05", Tick(f));
		string title = null, shown = null;
		OnDialog<AlarmDialog>(d =>
		{
			title = d.Text;
			shown = Tick(f);
			((CheckBox)Get(d, "checkBox2")).Checked = true;
			((NumericUpDown)Get(d, "spinner")).Value = 7;
			((Button)d.AcceptButton).PerformClick();
		});
		// paused once on the way, which must not shorten the next run
		Click(f, "Start\t1");
		Set(f, "startTime", DateTime.Now.AddSeconds(-2));
		Tick(f);
		Click(f, "Stop\t2");
		Click(f, "Start\t1");
		Set(f, "startTime", DateTime.Now.AddSeconds(-4));
		// Runs of 2 s and 4 s add up to 6 s, past the 5 s count, so the alarm dialog opens during
		// this tick.
		Tick(f);
		Assert.Equal("00:00:05 Countdown finished!", title);
		Assert.Equal("00:00:00", shown);
		Assert.Equal(true, Get(f, "repeat"));
		Assert.Equal(7, Get(f, "repeatSec"));
		Assert.Equal("00:00:05", Tick(f));
		Click(f, "Start\t1");
		// 5 − 1.5 leaves 3.5 s, shown as 00:00:03, which shows the earlier pause was not carried
		// over.
		Set(f, "startTime", DateTime.Now.AddSeconds(-1.5));
		Assert.Equal("00:00:03", Tick(f));
		f.Dispose();
	}

	[Fact]
	public void AlarmRepeatsOnceTheRepeatTimeDropsBelowTheTimeGoneAndReportsAMissingProgram()
	{
		AlarmDialog d = new AlarmDialog();
		d.InitializeValues(5, false, true, true, 7, "alarm.wav", true, "/nonexistent/program");
		d.Show();
		string shown = null;
		OnDialog<Form>(m => { shown = m.Text; m.Close(); }, "Launch failed");
		// Thirty direct ticks give the dialog room to try the program and open its failure box.
		for(int i = 0; i < 30; i++)
			Call(d, "Ticker", null, EventArgs.Empty);
		Assert.Equal("Launch failed", shown);
		object played = Get(d, "oThread");
		((NumericUpDown)Get(d, "spinner")).Value = 2;
		Call(d, "Ticker", null, EventArgs.Empty);
		Call(d, "Ticker", null, EventArgs.Empty);
		// A different oThread object after lowering the spinner shows that the repeat started
		// anew.
		Assert.NotSame(played, Get(d, "oThread"));
		((Button)d.AcceptButton).PerformClick();
		d.Dispose();
	}
}
