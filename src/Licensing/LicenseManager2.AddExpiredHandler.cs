/*
 * Adds a handler to the shared static expiredHandler list without taking a lock, by combining onto
 * a snapshot and publishing the result with a compare-exchange.
 */
namespace Licensing
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal partial class LicenseManager2
    {
        /// <summary>
        /// Compare-and-swap subscribe; the loop retries until no other thread has replaced the list
        /// in between.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddExpiredHandler(ExpiredHandler value)
        {
            var current = expiredHandler;
            var updated = (ExpiredHandler)Delegate.Combine(current, value);
            // CompareExchange returns the field's earlier value, which equals current only when
            // updated was actually stored.
            var seen = Interlocked.CompareExchange(ref expiredHandler, updated, current);
            while (seen != current)
            {
                // The loop rebuilds on the value that the other thread stored, so that thread's
                // change to the list is kept.
                current = seen;
                updated = (ExpiredHandler)Delegate.Combine(current, value);
                seen = Interlocked.CompareExchange(ref expiredHandler, updated, current);
            }
        }
    }
}
