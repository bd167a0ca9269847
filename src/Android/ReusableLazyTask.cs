using System;
using System.Threading.Tasks;

namespace com.lanvoto.app
{
	/// <summary>
	/// Holds one task at a time, created from the factory on first use and reused until Reset
	/// clears or replaces it.
	/// </summary>
	public class ReusableLazyTask {
		readonly object _locker = new object();
		readonly string DebugName;
		readonly bool _enableLogging;
		readonly Func<Task> _taskFactory;
		Task _currentTask;

		/// <param name="init">Whether to create and run the task now</param>
		/// <param name="name">The task's name in the log</param>
		/// <param name="forceAsync">Has no effect: the task factory always runs on the thread pool</param>
		public ReusableLazyTask(Func<Task> taskFactory, bool init = false, string name = null, bool enableLogging = false, bool forceAsync = true) {
			_enableLogging = enableLogging;
			DebugName = name ?? typeof(ReusableLazyTask).Name;
			_taskFactory = taskFactory;
			if(init) {
				if(_enableLogging)
					Logger.LogVerbose("{0} is creating and running task on construction", DebugName);
				_currentTask = TaskHelpers.Run(() => { _taskFactory().Wait(); });
				if(_currentTask == null)
					throw new ArgumentException("taskFactory must not return a null task", "taskFactory");
			}
		}

		public Task Task {
			get {
				lock(_locker) {
					if(_currentTask == null) {
						if(_enableLogging)
							Logger.LogVerbose("{0} is creating and running task on demand", DebugName);
						// Created under the lock so concurrent readers of Task share one run of
						// the factory.
						_currentTask = TaskHelpers.Run(() => { _taskFactory().Wait(); });
						if(_enableLogging)
							Logger.LogVerbose("{0} has created and set task", DebugName);
						if(_currentTask == null)
							throw new InvalidOperationException("Task factory (taskFactory parameter for constructor) returned a null task - this is not allowed");
					}
					return _currentTask;
				}
			}
		}

		/// <summary>
		/// Ensures the task has been run 
		/// If the task was faulted or cancelled you have a chance to handle that
		/// If you care about this, you'll want to await against this class in your use case
		/// If not, I suggest just using Task
		/// </summary>
		/// <remarks>
		/// Sometimes this can be relevant if you don't want an exception to break your program
		/// For instance, if you are doing something in the background and it doesn't matter if it fails
		/// </remarks>
		public TaskStatus EnsureHasRun() {
			// Reading Task starts the work if nothing is cached; the status comes back without
			// waiting, so it may still be in progress.
			return Task.Status;
		}

		public void Reset(bool runImmediately = false) {
			lock(_locker) {
				// A task still in progress is left alone, so Reset has no effect until it
				// finishes, faults or is cancelled.
				if(_currentTask == null || _currentTask.IsCanceled || _currentTask.IsCompleted || _currentTask.IsFaulted) {
					if(_enableLogging)
						Logger.LogVerbose("{0} is being reset.  RunImmediately is {1}", DebugName, runImmediately);
					if(runImmediately) {
						if(_enableLogging)
							Logger.LogVerbose("{0} is creating and running task in Reset method", DebugName);
						_currentTask = TaskHelpers.Run(() => { _taskFactory().Wait(); });
					} else {
						if(_enableLogging)
							Logger.LogVerbose("{0} is setting task to null in Reset method", DebugName);
						_currentTask = null;
					}
				}
			}
		}
	}
}
