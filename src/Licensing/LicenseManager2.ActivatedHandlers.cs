/*
 * Adds and removes subscribers on the shared activatedHandler delegate without taking a lock. Each
 * method runs a compare-and-swap loop, so concurrent calls never lose one another's changes.
 */
namespace Licensing
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddActivatedHandler(ActivatedHandler value)
        {
            // Read a snapshot, build the combined delegate from it, then publish it only if the
            // field still holds that snapshot. Delegates are immutable, so the snapshot is never
            // changed by the combine.
            var current = activatedHandler;
            var updated = (ActivatedHandler)Delegate.Combine(current, value);
            var seen = Interlocked.CompareExchange(ref activatedHandler, updated, current);
            // CompareExchange returns the value it found; if another thread changed the field in
            // the meantime, that value becomes the new snapshot and the combine is retried.
            while (seen != current)
            {
                current = seen;
                updated = (ActivatedHandler)Delegate.Combine(current, value);
                seen = Interlocked.CompareExchange(ref activatedHandler, updated, current);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveActivatedHandler(ActivatedHandler value)
        {
            // Delegate.Remove leaves the list unchanged when the handler is absent, and yields
            // null once the last handler is removed.
            var current = activatedHandler;
            var updated = (ActivatedHandler)Delegate.Remove(current, value);
            var seen = Interlocked.CompareExchange(ref activatedHandler, updated, current);
            while (seen != current)
            {
                current = seen;
                updated = (ActivatedHandler)Delegate.Remove(current, value);
                seen = Interlocked.CompareExchange(ref activatedHandler, updated, current);
            }
        }
    }
}
