/*
 * Helpers for parallel work: waiting on workers while passing on cancellation, picking a CPU
 * count, and giving each CPU a contiguous index range. GetOptimalCpuCount and GetCpuWorkRange use
 * the same ceiling chunk size, so ranges for indices below the returned count split all items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Solrilor.Utils
{
    public static class WorkerHelper
    {
        /// <summary>
        /// Polls every 50 ms until no worker reports busy, always sleeping at least once. After
        /// cancellation, CancelAsync is sent to every worker on each pass until all stop.
        /// </summary>
        public static void WaitForWorkers(CancellationTokenSource tokenSrc, params IWorker[] workers)
        {
            ConcurrentDictionary<IWorker, bool> busyWorkers = new ConcurrentDictionary<IWorker, bool>();

            foreach (IWorker worker in workers)
            {
                busyWorkers.TryAdd(worker, worker.IsBusy);
            }

            bool anyBusy = false;
            do
            {
                anyBusy = false;

                foreach (IWorker worker in workers)
                {
                    busyWorkers[worker] = worker.IsBusy;
                }

                foreach (IWorker worker in busyWorkers.Keys)
                    anyBusy |= busyWorkers[worker];

                if (tokenSrc != null && tokenSrc.IsCancellationRequested)
                {
                    // cancel all workers
                    foreach (IWorker worker in workers)
                        worker.CancelAsync();
                }

                Thread.Sleep(50);
            } while (anyBusy);
        }

        /// <summary>
        /// This method returns the optimal number of cpus based on the number of work items and the number of available cpu's
        /// </summary>
        public static int GetOptimalCpuCount(int workItems, int cpuCount)
        {
            if (cpuCount <= 0)
                cpuCount = 1;

            if (workItems <= cpuCount)
                return workItems;

            int divisor = (int)Math.Ceiling((workItems / (double)cpuCount));

            int i = 1;
            // Drops CPUs while fewer would still cover every item in chunks of divisor. For
            // example, 9 items on 4 CPUs give divisor 3 and return 3, while 10 items keep 4.
            while ((cpuCount - i) * divisor > (workItems - 1))
                i++;

            if (i > 1)
                return cpuCount - (i - 1);
            else
                return cpuCount;
        }

        /// <summary>
        /// This method returns the start and end indeces to split the work on several cpu's
        /// </summary>
        public static void GetCpuWorkRange(int workItems, int cpuCount, int cpuIdx, out int startIdx, out int endIdx)
        {
            // Each CPU handles only the item at its own index.
            if (workItems <= cpuCount)
            {
                startIdx = cpuIdx;
                endIdx  = cpuIdx;
                return;
            }

            double divisor = Math.Ceiling((workItems / (double)cpuCount));

            startIdx = (int)(cpuIdx * divisor);
            // The last chunk is clipped to the final item: 10 items on 4 CPUs give 0-2, 3-5, 6-8
            // and 9-9.
            endIdx = (int)Math.Min((startIdx + divisor - 1), (workItems - 1));
        }
    }
}
