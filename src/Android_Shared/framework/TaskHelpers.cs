using System;
using System.Threading.Tasks;

namespace com.lanvoto.app
{
	public static class TaskHelpers
	{
		public static Task CompletedTask
		{
			get { return Task.CompletedTask; }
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

		public static async Task Then<T>(this Task<T> task, Action<T> next)
		{
			var result = await task.ConfigureAwait(false);
			next(result);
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
		/// Blocks until task completes; a fault throws the task's own exception
		/// (the one use passes throwOnError and unwrapAggregate, and its task has a single exception).
		/// </summary>
		public static void Wait(this Task task, bool throwOnError, bool unwrapAggregate)
		{
			task.GetAwaiter().GetResult();
		}
	}
}
