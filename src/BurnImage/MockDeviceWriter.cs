/*
 * Stands in for a disc writer without real hardware. Every write call logs its arguments and
 * starts a one-second countdown timer. The timer raises Update on each tick and ExportEnded with
 * success once the countdown runs out. The _timer and _timerLeft fields are shared between
 * StartBurning, the tick handler and Dispose. While _timer is non-null, a new burn is refused and
 * only logged. Whether media is mounted is decided by asking the user in a message box.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Braveren.NGStudio.EditorComponents.Export.Tools;
using Braveren.PinnacleServices;
using System.Windows;

namespace Braveren.NGStudio.EditorComponents.Export.BurnImage
{
	class MockDeviceWriter : IExportDeviceWriter
	{
		#region IDeviceWriter Members

		/// <summary>
		/// Fixed identifier; every instance reports 1.
		/// </summary>
		public long GetId()
		{
			return 1;
		}

		public string GetName()
		{
			ExportDebug.Write(ExportDebugLevel.Trace, "Mock: asking name");
			return "Mock";
		}

		public string GetPath()
		{
			ExportDebug.Write(ExportDebugLevel.Trace, "Mock: asking path");
			return "No path";
		}

		public bool Eject()
		{
			ExportDebug.Write(ExportDebugLevel.Trace, "Mock: ejecting");
			return true;
		}

		public bool Load()
		{
			ExportDebug.Write(ExportDebugLevel.Trace, "Mock: loading");
			return true;
		}

		#endregion

		#region IExportDeviceWriter Members

		/// <summary>
		/// The eject flag is ignored; the method only logs and starts the simulated burn.
		/// </summary>
		public bool WriteImage(string imageFile, bool eject)
		{
			ExportDebug.Write(ExportDebugLevel.Trace, "Mock: writing imageFile - " + imageFile);
			StartBurning();
			return true;
		}

		/// <summary>
		/// Defines the maximum amount of timer's tick before burning is ended
		/// </summary>
		private const int TimerLeftMax = 10;

		/// <summary>
		/// This timer is used in the mechanism of imitation of burning
		/// </summary>
		private System.Timers.Timer _timer;

		/// <summary>
		/// The value defines the number amount of timer's ticks before stopping timer and burning
		/// </summary>
		private int _timerLeft;

		/// <summary>
		/// This method is used to start the mechanism of imitation burning
		/// </summary>
		private void StartBurning()
		{
			if(this._timer != null)
			{
				// Mock is busy
				ExportDebug.Write(ExportDebugLevel.Error, "Mock is busy");
				return;//We can not burn, because we are busy
			}

			// Interval is 1000 ms. System.Timers.Timer raises Elapsed on a thread-pool thread, so
			// Update and ExportEnded handlers run off the UI thread.
			this._timer = new System.Timers.Timer(1000); //Step per 1 second
			this._timer.Elapsed += this._timer_Elapsed;

			// With a start of 10, ticks 1 to 10 raise Update and tick 11 ends the burn, so a run
			// lasts about eleven seconds.
			this._timerLeft = TimerLeftMax;

			this._timer.Start();
		}

		private void _timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Ignores ticks from any timer other than the current one, such as a late tick after
			// Dispose has cleared the field.
			if(!ReferenceEquals(this._timer, sender))
			{
				ExportDebug.Write(ExportDebugLevel.Fatal, "Mock: timer logic is crashed");
				return;// Timer logic is crashed
			}

			if(this._timerLeft == 0)
			{
				// The timer is stopped and cleared before ExportEnded is raised, so a handler that
				// starts another write passes the busy check in StartBurning.
				this._timer.Stop();
				this._timer = null;

				if(this.ExportEnded != null)
				{
					ExportEnded(this, new ExportEndedEventArgs(true) /* Event is successfully ended */);
				}
				return;
			}

			if (this.Update != null)
			{
				// The progress values are derived from the countdown. On the first tick _timerLeft
				// is 10, giving 0 and 0 of 10 with 10 left. On the tenth tick _timerLeft is 1,
				// giving 900 and 9 of 10 with 1 left.
				Update(this, new UpdateEventArgs(UpdateEventArgs.UpdateEventArgsStage.UpdateEventStageBurningStarted,
						"some text",
						(uint)(100 * (TimerLeftMax - this._timerLeft)),
						(uint)(TimerLeftMax - this._timerLeft),
						(uint)TimerLeftMax,
						(uint)this._timerLeft, string.Empty));
			}

			this._timerLeft--;
		}

		public bool WriteFolder(string location, string discName, bool eject)
		{
			ExportDebug.Write(ExportDebugLevel.Trace, string.Format("Mock: writing folder (location: {0}, discName: {1})", location, discName));
			StartBurning();
			return true;
		}

		public bool WriteData(IList<string> locations, string discName, bool eject)
		{
			ExportDebug.Write(ExportDebugLevel.Trace, string.Format("Mock: writing data (discName: {0})", discName));
			if(locations != null)
			{
				int i = 0;
				foreach(String location in locations)
				{
					ExportDebug.Write(ExportDebugLevel.Trace, string.Format("Mock: writing data (location{0}: {1})", i, location));
					i++;
				}
				
			}
			StartBurning();
			return true;
		}

		public void EraseMedia(bool fastErase)
		{
			ExportDebug.Write(ExportDebugLevel.Trace, string.Format("Mock: erasing media (fastErase: {0})", fastErase));
		}

		public bool IsMediaMounted()
		{
			bool result = true;
			// Shows a blocking Yes/No box with Yes as the default button; any answer other than
			// Yes counts as not mounted.
			MessageBoxResult boxResult = MessageBox.Show("Is mock mounted?", "Burn DVD - Mock",
				MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
			result = boxResult == MessageBoxResult.Yes;
			ExportDebug.Write(ExportDebugLevel.Trace, string.Format("Mock: is media mounted - {0}", result));
			return result;
		}

		public event EventHandler<UpdateEventArgs> Update;

		public event EventHandler<DisplayErrorEventArgs> DisplayError;

		public event EventHandler<ExportEndedEventArgs> ExportEnded;

		public event EventHandler StateChanged;

		#endregion

		public void OnStateChanged()
		{

		}

		#region IDisposable Members

		/// <summary>
		/// Stops and releases an active simulated burn, so ExportEnded is not raised for it
		/// afterwards.
		/// </summary>
		public void Dispose()
		{
			ExportDebug.Write(ExportDebugLevel.Trace, "Mock: disosing");
			if(this._timer != null)
			{
				this._timer.Stop();
				this._timer.Dispose();
				this._timer = null;
			}
		}

		#endregion






		#region IExportDeviceWriter Members


		public Braveren.PinnacleServices.DriveMediaInfo GetMediaInfo()
		{
			// Returns a freshly constructed DriveMediaInfo with its default values.
			return new Braveren.PinnacleServices.DriveMediaInfo();
		}

		#endregion
	}
}
