/*
 * Schedules tasks onto one background thread that the constructor starts at the given priority.
 * QueueTask adds each task to a blocking queue, and that thread takes tasks off the queue in
 * arrival order, running them one at a time.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using solbeRel;

namespace zenteNix.Droid.Helpers
{
	/// <summary>
	/// Runs its tasks one after another on a background thread of the given priority.
	/// </summary>
	public class PriorityScheduler : PortableScheduler
	{
		private readonly BlockingCollection<Task> _Tasks = new BlockingCollection<Task>();

		public PriorityScheduler(zenteNix.ThreadPriority priority)
		{
			var thread = new Thread(() =>
			{
				foreach (var task in _Tasks.GetConsumingEnumerable())
					TryExecuteTask(task);
			});
			thread.IsBackground = true;
			thread.Priority = (System.Threading.ThreadPriority)priority;
			thread.Start();
		}

		public override int MaximumConcurrencyLevel => 1;

		protected override void QueueTask(Task task)
		{
			_Tasks.Add(task);
		}

		/// <summary>
		/// Refusing inline execution keeps every task on the dedicated thread, even when a caller
		/// waits for it elsewhere.
		/// </summary>
		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
		{
			return false;
		}

		protected override IEnumerable<Task> GetScheduledTasks()
		{
			return _Tasks.ToArray();
		}
	}
}
