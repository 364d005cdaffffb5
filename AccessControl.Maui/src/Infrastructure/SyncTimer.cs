/*
 * Wraps a System.Timers.Timer so each Elapsed tick is re-raised as OnTick with this wrapper as
 * sender. Pause and Stop both just stop the timer, so Start resumes from either; Dispose unhooks
 * the handler before stopping.
 */
using AccessControl.ViewModels.Infrastructure;
using System;
using System.Timers;
using ITimer = AccessControl.ViewModels.Infrastructure.ITimer;
using Timer = System.Timers.Timer;

namespace AccessControl.Maui.Infrastructure
{
	internal class SyncTimer : ITimer
	{
		private Timer _timer;
		public event EventHandler? OnTick;

		public SyncTimer(TimeSpan interval)
		{
			_timer = new Timer(interval);
			_timer.Elapsed += OnTickInternal;
		}

		public void Dispose()
		{
			_timer.Elapsed -= OnTickInternal;
			_timer.Stop();
		}

		public void Start()
		{
			_timer.Start();
		}

		public void Stop()
		{
			_timer.Stop();
		}

		public void Pause()
		{
			_timer.Stop();
		}

		private void OnTickInternal(object? sender, EventArgs e)
		{
			OnTick?.Invoke(this, e);
		}
	}
}
