/*
 * Runs queued tasks in order on one dedicated thread, started by each Start. The state goes from
 * Idle to Running on Start and from Running to Stopping on Stop. The worker moves from Stopping to
 * Idle only once the queue is empty, so tasks queued before Stop still run. AddTask accepts tasks
 * only while the state is Running. The worker wakes on each Pulse, or every 100 ms to check the
 * state.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ECR_API
{
    public sealed class TaskExecutor
    {
        internal enum ExecutorState
        {
            Running,
            Stopping,
            Idle
        }

        private Queue<Task> taskQueue = new Queue<Task>();
        private volatile ExecutorState state = ExecutorState.Idle;

        internal ExecutorState State
        {
            get { return state; }
        }

        internal TaskExecutor()
        {
        }

        /// <summary>
        /// The state is checked outside the lock, so a Stop that happens at the same moment can
        /// still let one last task in. The worker drains that task before it goes Idle.
        /// </summary>
        internal void AddTask(Task task)
        {
            if (state == ExecutorState.Running)
            {
                lock (taskQueue)
                {
                    taskQueue.Enqueue(task);
                    Monitor.Pulse(taskQueue);
                }
            }
            else
            {
                throw new InvalidOperationException("Task cannot be added when executor is stopped!");
            }
        }

        /// <summary>
        /// Throws while the state is Stopping too, so a Start right after Stop fails until the
        /// worker has drained the queue and set Idle.
        /// </summary>
        internal void Start()
        {
            if (state != ExecutorState.Idle)
            {
                throw new InvalidOperationException(
                    String.Format(
                    "Executor is not in {0} state! It can not be started in {1} state!",
                    ExecutorState.Idle.ToString(), State.ToString()));
            }
            state = ExecutorState.Running;

            // new Thread is a foreground thread by default, so it keeps the process alive until
            // the state reaches Idle.
            Thread thread = new Thread(() =>
            {
                while (state != ExecutorState.Idle)
                {
                    Task task = null;
                    lock (taskQueue)
                    {
                        if (taskQueue.Count != 0)
                        {
                            task = taskQueue.Dequeue();
                        }
                        else if (state == ExecutorState.Stopping)
                        {
                            state = ExecutorState.Idle;
                        }
                        else
                        {
                            // The timed wait matters because Stop does not pulse. Without a
                            // timeout, an empty queue would never notice Stopping.
                            Monitor.Wait(taskQueue, 100);
                        }
                    }
                    if (task != null)
                    {
                        try
                        {
                            // Runs outside the lock, so a slow handler does not block AddTask
                            // callers on other threads.
                            task.Run();
                        }
                        catch (Exception)
                        {
                            // A failing task must not end the loop; later queued tasks still run.
                        }
                    }
                }
            });

            thread.Start();
        }

        /// <summary>
        /// Returns without waiting for the worker. Calling it while Idle or Stopping does nothing.
        /// </summary>
        internal void Stop()
        {
            if (state == ExecutorState.Running)
            {
                state = ExecutorState.Stopping;
            }
        }
    }
}
