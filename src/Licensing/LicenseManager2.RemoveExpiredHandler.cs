/*
 * Unsubscribes a handler from the static expired-handler list by building the list without it and
 * swapping that in only if the field still holds the list it was built from.
 */
namespace Licensing
{
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal partial class LicenseManager2
    {
        /// <summary>
        /// Lock-free unsubscribe that retries on contention, just as the add method does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveExpiredHandler(ExpiredHandler value)
        {
            var current = expiredHandler;
            var updated = (ExpiredHandler)RemoveDelegate(current, value);
            var seen = Interlocked.CompareExchange(ref expiredHandler, updated, current);
            // A returned value other than current means another thread changed the field first, so
            // the removal is redone on that newer list.
            while (seen != current)
            {
                current = seen;
                updated = (ExpiredHandler)RemoveDelegate(current, value);
                seen = Interlocked.CompareExchange(ref expiredHandler, updated, current);
            }
        }
    }
}
