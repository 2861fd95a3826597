/*
 * Try-variants of the TaskCompletionSource setters that report through a bool whether they
 * completed the task. Each one calls the throwing setter. It turns the InvalidOperationException
 * raised for an already completed task into false.
 */
using System.Collections.Generic;

namespace System.Threading.Tasks
{
	public static class TaskCompletionSourceExtensions
	{
		public static bool TrySetResult<TResult>(this TaskCompletionSource<TResult> self, TResult result)
		{
			try
			{
				self.SetResult(result);
				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		public static bool TrySetCanceled<TResult>(this TaskCompletionSource<TResult> self)
		{
			try
			{
				self.SetCanceled();
				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		/// <summary>
		/// An ArgumentNullException for a null exception is not caught, so it propagates to the
		/// caller.
		/// </summary>
		public static bool TrySetException<TResult>(this TaskCompletionSource<TResult> self, Exception exception)
		{
			try
			{
				self.SetException(exception);
				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		public static bool TrySetException<TResult>(this TaskCompletionSource<TResult> self, IEnumerable<Exception> exceptions)
		{
			try
			{
				self.SetException(exceptions);
				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}
	}
}
