using System;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Cytefen.MagicMirror
{
	[PublicAPI]
	public static class TaskReflectionTools
	{
		[NotNull]
		private static readonly Type TaskType = typeof(Task<>);

		/// <summary>
		/// Awaits any task and returns its Result via reflection, since the result type is only
		/// known at run time.
		/// </summary>
		[Pure]
		public static async Task<object> UnwrapTaskAsync([NotNull] object taskObject)
		{
			var task = ValueConverter.ConvertValue<Task>(taskObject);
			if (task == null) throw new ArgumentNullException(nameof(taskObject));

			// Faults and cancellation surface here before Result is read.
			await task.ConfigureAwait(false);
			var taskType = task.GetType();

			// Find the TResult of Task<TResult> (where TResult is the type of object that this task returns):
			var taskReturnType = taskType.GenericTypeArguments.FirstOrDefault();
			// A non-generic Task has no type arguments, or carries the internal VoidTaskResult placeholder; both yield null.
			if (taskReturnType != null && taskReturnType.FullName != "System.Threading.Tasks.VoidTaskResult")
			{
				var taskResultProperty = TaskType.MakeGenericType(taskReturnType).GetProperty(nameof(Task<object>.Result));
				var value = taskResultProperty.GetValue(task);
				return value;
			}

			// ReSharper disable once RedundantJumpStatement
			return null;
		}

		[Pure]
		public static async Task<T> UnwrapTaskAsync<T>([NotNull] object taskObject)
		{
			var rawValue = await UnwrapTaskAsync(taskObject).ConfigureAwait(false);
			var convertedValue = ValueConverter.ConvertValue<T>(rawValue);
			return convertedValue;
		}
	}
}
