/*
 * Runs a worker thread behind a progress window and polls it from the UI thread. RunInThread shows
 * a ThreadInfo window, then starts a 500 ms WinForms timer and the worker. The worker reports
 * through state, errorCount and items, and each tick refreshes the window text. Once state leaves
 * Doing, the tick closes the window and sets IsReady. The cancel button goes through Interrupt,
 * which marks Break and interrupts the thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections;

public abstract class InThread
{
	protected enum State
	{
		Begin, Doing, Break, Error, Done, Finish
	}
	private string infoText;
	private long readyState;
	protected int errorCount;
	protected System.Windows.Forms.Timer timer;
	protected State state;
	protected ThreadInfo infoForm;
	protected DateTime startTime;
	protected Thread thread;
	/// <summary>
	/// Copied to the window's cancel button on each tick while the run continues, so a subclass can
	/// turn cancelling off mid-run.
	/// </summary>
	protected bool canCancel = true;
	protected ArrayList items = new ArrayList();
	
	protected InThread()
	{
		timer = new System.Windows.Forms.Timer();
		timer.Interval = 500;
		timer.Tick += new EventHandler(Timer_Tick);
	}
	protected void RunInThread(ThreadStart ts, Form owner)
	{
		IsReady = false;
		(infoForm = new ThreadInfo("Info", owner)).CancelClicked += new NamedCallback(Clicked);
		infoForm.Info = Strings.GetForInfo("Doing");
		infoForm.Show();

		startTime = DateTime.Now;
		state = State.Doing;
		timer.Start();
		thread = Threading.RunInThread(ts);
	}
	
	public bool IsReady
	{
		// Kept as a long behind Interlocked so the worker and the UI thread both see a whole
		// value.
		get { return Interlocked.Read(ref readyState) != 0; }
		set { Interlocked.Exchange(ref readyState, value ? 1 : 0); }
	}
	public string InfoText
	{
		get { return infoText; }
		// Writes straight to the window, so RunInThread must have created it first.
		set { infoForm.Info = infoText = value; }
	}
	
	private void Clicked(string name)
	{
		Interrupt();
	}
	public bool AbortTask { get { return state == State.Break; } }
	public void Interrupt()
	{
		if(thread.IsAlive)
		{
			state = State.Break;
			thread.Interrupt();
		}	
	}
	
	private void Timer_Tick(object obj, EventArgs ea)
	{
		// With state Error and errorCount 3, the localized errors text formatted with 3 follows
		// CountText.
		InfoText = Strings.GetForInfo(state.ToString()) + CountText
			+ (state == State.Error ? " - " + string.Format(Strings.GetForInfo("Errors"), errorCount) : null);

		ThreadInfo ig = infoForm;
		// Any state other than Doing ends the run, except Break while the worker is still alive:
		// the window is closed once and the state reset to Begin.
		if(state != State.Doing && !(state == State.Break && thread != null && thread.IsAlive))
		{
			timer.Stop();
			GC.Collect();
			state = State.Begin;
			IsReady = true;
			ig.SetToExit();
		}
		else if(ig.CanCancel != canCancel)
			ig.CanCancel = canCancel;
	}
	public int ItemsCount { get { return items.Count; } }
	public abstract string CountText { get; }
}
