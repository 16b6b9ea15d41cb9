namespace Licensing
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal partial class LicenseManager2
    {
        /// <summary>
        /// Lock-free subscribe: the combined list is built from a snapshot and published only if no
        /// other thread changed the field meanwhile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddActivatedHandler(ActivatedHandler value)
        {
            var v1 = activatedHandler;
            var v2 = (ActivatedHandler)Delegate.Combine(v1, value);
            var v3 = Interlocked.CompareExchange(ref activatedHandler, v2, v1);
            // A different value back means another thread won the race; the list is rebuilt from
            // that newer value and tried again.
            while (v3 != v1)
            {
                v1 = v3;
                v2 = (ActivatedHandler)Delegate.Combine(v1, value);
                v3 = Interlocked.CompareExchange(ref activatedHandler, v2, v1);
            }
        }

        /// <summary>
        /// Same retry loop as subscribing; removing a handler that is not in the list leaves the
        /// list unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveActivatedHandler(ActivatedHandler value)
        {
            var v1 = activatedHandler;
            var v2 = (ActivatedHandler)Delegate.Remove(v1, value);
            var v3 = Interlocked.CompareExchange(ref activatedHandler, v2, v1);
            while (v3 != v1)
            {
                v1 = v3;
                v2 = (ActivatedHandler)Delegate.Remove(v1, value);
                v3 = Interlocked.CompareExchange(ref activatedHandler, v2, v1);
            }
        }
    }
}
