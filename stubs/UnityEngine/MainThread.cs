// Stand-in for Unity's main thread as task continuations and plugin callbacks see it, written for this
// project's callers (the Parse callers' ContinueWith, the social plugins' answers): continuations that
// scripts start on the main thread without naming a scheduler, and callbacks the plugin stand-ins post,
// run on the main thread after the work that started them, before the frame (or the Run) ends; what
// those post in turn runs at the end of the next frame (or Run).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// The frame's work runs as a task on this scheduler (Engine.Step), so TaskScheduler.Current is this
	/// one there and ContinueWith queues its continuation here; Run runs the queue before it returns.
	/// A continuation queued from another thread runs at the next Run.
	/// </summary>
	public sealed class MainThread : TaskScheduler
	{
		static readonly MainThread instance = new MainThread();
		readonly Queue<Task> queue = new Queue<Task>();
		int threadId = -1;

		/// <summary>Runs the action as main-thread work, then every continuation it queued; the action's exception is rethrown.</summary>
		public static void Run(Action action)
		{
			if (TaskScheduler.Current == instance)
			{
				action();
				instance.RunQueued();
				return;
			}
			instance.threadId = Thread.CurrentThread.ManagedThreadId;
			var work = new Task(action);
			work.RunSynchronously(instance);
			instance.RunQueued();
			if (work.IsFaulted) ExceptionDispatchInfo.Capture(work.Exception.InnerException).Throw();
		}

		/// <summary>Runs the action on the main thread after the current work: at the end of the current Run, else in the next frame.</summary>
		public static void Post(Action action)
		{
			new Task(action).Start(instance);
		}

		/// <summary>Drops what is queued, for a fresh start in the same process (Engine.Reset).</summary>
		internal static void Clear()
		{
			lock (instance.queue) instance.queue.Clear();
		}

		void RunQueued()
		{
			// Only what was queued before: what that posts runs at the next Run (frame), as Unity delivers a
			// plugin's messages in a later frame, so a cycle of callbacks never holds a frame.
			int count;
			lock (queue) count = queue.Count;
			while (count-- > 0)
			{
				Task task;
				lock (queue)
				{
					if (queue.Count == 0) return;
					task = queue.Dequeue();
				}
				TryExecuteTask(task);
				// Nobody waits on a continuation's own task, so its fault would pass unseen: print it.
				if (task.IsFaulted) Debug.LogException(task.Exception.InnerException);
			}
		}

		protected override void QueueTask(Task task)
		{
			lock (queue) queue.Enqueue(task);
		}

		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
		{
			return Thread.CurrentThread.ManagedThreadId == threadId && TryExecuteTask(task);
		}

		protected override IEnumerable<Task> GetScheduledTasks()
		{
			lock (queue) return queue.ToArray();
		}
	}
}
