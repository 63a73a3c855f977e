using System;
using System.Windows.Forms;

namespace PrineNex.Common.Threading
{
	/// <summary>
	/// Allows to delay the execution of an action.
	/// </summary>
	public class ActionDelayer
	{
		private readonly Timer _timer;
		private Action _currentAction;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActionDelayer"/> class.
		/// </summary>
		public ActionDelayer()
		{
			_timer = new Timer();
			_timer.Tick += (sender, e) => Execute();
		}

		/// <summary>
		/// Executes the specified action.
		/// </summary>
		/// <param name="action">The action.</param>
		/// <param name="delay">The delay.</param>
		public void ExecuteDelayed(Action action, TimeSpan delay)
		{
			// A new call replaces any pending action and restarts the countdown, so only the last
			// action in a burst runs.
			_currentAction = action;
			// The cast truncates. A zero delay makes the WinForms Timer throw, so delays must be
			// at least one millisecond.
			_timer.Interval = (int)delay.TotalMilliseconds;
			_timer.Stop();
			_timer.Start();
		}

		/// <summary>
		/// Cancels the currently delayed action and executes the action now.
		/// </summary>
		public void Execute()
		{
			_timer.Stop();
			if (_currentAction != null)
			{
				var action = _currentAction;
				// Cleared before running, so a later tick or a manual Execute does nothing until a
				// new action is queued.
				_currentAction = null;
				action.Invoke();
			}
		}
	}
}
