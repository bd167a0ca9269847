using System;
using System.Threading.Tasks;

namespace com.lanvoto.app
{
	public static class TaskHelpers
	{
		static readonly Task _completedTask = Task.FromResult<object>(null);

		public static Task CompletedTask
		{
			get { return _completedTask; }
		}

		public static Task Run(Action action)
		{
			return Task.Run(action);
		}
	}

	public static class TaskExtensions
	{
		/// <summary>
		/// Runs next once task has completed successfully; a fault or cancellation of task passes on to the result.
		/// </summary>
		public static async Task Then(this Task task, Action next)
		{
			await task.ConfigureAwait(false);
			next();
		}

		public static async Task Then(this Task task, Func<Task> next)
		{
			await task.ConfigureAwait(false);
			await next().ConfigureAwait(false);
		}

		public static async Task<TResult> Then<TResult>(this Task task, Func<Task<TResult>> next)
		{
			await task.ConfigureAwait(false);
			return await next().ConfigureAwait(false);
		}

		public static async Task Then<T>(this Task<T> task, Action<T> next)
		{
			var result = await task.ConfigureAwait(false);
			next(result);
		}

		public static async Task Then<T>(this Task<T> task, Func<T, Task> next)
		{
			var result = await task.ConfigureAwait(false);
			await next(result).ConfigureAwait(false);
		}

		public static async Task<TResult> Then<T, TResult>(this Task<T> task, Func<T, Task<TResult>> next)
		{
			var result = await task.ConfigureAwait(false);
			return await next(result).ConfigureAwait(false);
		}

		/// <summary>
		/// Blocks until task completes and returns its result; a fault throws the task's own exception.
		/// </summary>
		public static T WaitForResult<T>(this Task<T> task)
		{
			return task.GetAwaiter().GetResult();
		}

		/// <summary>
		/// Blocks until task completes; when it faults, throws its exception if throwOnError is set
		/// (the single inner exception if unwrapAggregate is set, else the AggregateException).
		/// </summary>
		public static void Wait(this Task task, bool throwOnError, bool unwrapAggregate)
		{
			try
			{
				task.Wait();
			}
			catch (AggregateException ex)
			{
				if (!throwOnError)
					return;
				var flat = ex.Flatten();
				if (unwrapAggregate && flat.InnerExceptions.Count == 1)
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(flat.InnerException).Throw();
				throw;
			}
		}
	}
}
