/*
 * Invokes every subscriber of a delegate one at a time. Raise runs them synchronously in order,
 * while RaiseAsync queues each one separately through delegate BeginInvoke without waiting for any
 * result.
 */
using System;

namespace Solrilor.Utils
{
    public static class EventHelper
    {
        private delegate void AsyncFire(Delegate del, object[] args);

        public static void Raise(Delegate del, params object[] args)
        {
            if (del == null)
                return;
            // Each handler is invoked on its own, and its exceptions are discarded, so later
            // handlers still run.
            foreach (Delegate d in del.GetInvocationList())
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (Exception)
                {
                }
        }

        public static void RaiseAsync(Delegate del, params object[] args)
        {
            if (del == null)
                return;
            foreach (Delegate d in del.GetInvocationList())
                new AsyncFire(InvokeDeleagte).BeginInvoke(d, args, null, null);
        }

        [System.Runtime.Remoting.Messaging.OneWay]
        private static void InvokeDeleagte(Delegate del, object[] args)
        {
            del.DynamicInvoke(args);
        }
    }
}
