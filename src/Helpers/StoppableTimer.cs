using EvdeTo.Helpers.Extensions;
using System.Threading;

namespace EvdeTo.Helpers
{
	/// <summary>
	/// One-shot timer on the app dispatcher that can be cancelled before it fires; each Start
	/// schedules its own call.
	/// </summary>
	public class StoppableTimer
	{
		private TimeSpan _timespan;
		private Action _callback;
		private CancellationTokenSource _cancellationTokenSource;

		public StoppableTimer(TimeSpan timespan, Action callback)
		{
			_timespan = timespan;
			_callback = callback;
			_cancellationTokenSource = new CancellationTokenSource();
		}

		public void Start()
		{
			//Capture the cancelation token
			CancellationTokenSource newCancelationToken = _cancellationTokenSource;

			try
			{
				App.AppDispatcher.StartTimer(_timespan,
					() =>
					{
						//See if we have been stopped
						if (newCancelationToken.IsCancellationRequested)
						{
							//We were stopped, return
							return false;
						}

						//Fire the event
						_callback();

						//Single call event
						return false;
					});
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
			}
		}

		public void Stop()
		{
			try
			{
				//Exchange for a new one, cancel the old one
				Interlocked.Exchange(ref _cancellationTokenSource, new CancellationTokenSource()).Cancel();
			}
			catch (Exception ex)
			{
				//Log it
				ex.LogException();
			}
		}
	}
}
