/*
 * Adds and removes subscribers on the shared validatedHandler delegate without a lock. Each method
 * uses a compare-and-swap loop built on the CombineDelegates and RemoveDelegate helpers.
 */
namespace Licensing
{
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddValidatedHandler(ValidatedHandler value)
        {
            // The snapshot is compared by reference, so the update is published only if no other
            // thread replaced the field since it was read.
            var current = validatedHandler;
            var updated = (ValidatedHandler)CombineDelegates(current, value);
            var seen = Interlocked.CompareExchange(ref validatedHandler, updated, current);
            // On a conflict the value CompareExchange found becomes the new base, and the combine
            // is repeated until one exchange succeeds.
            while (seen != current)
            {
                current = seen;
                updated = (ValidatedHandler)CombineDelegates(current, value);
                seen = Interlocked.CompareExchange(ref validatedHandler, updated, current);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveValidatedHandler(ValidatedHandler value)
        {
            var current = validatedHandler;
            // Removing the only subscriber sets the field to null.
            var updated = (ValidatedHandler)RemoveDelegate(current, value);
            var seen = Interlocked.CompareExchange(ref validatedHandler, updated, current);
            while (seen != current)
            {
                current = seen;
                updated = (ValidatedHandler)RemoveDelegate(current, value);
                seen = Interlocked.CompareExchange(ref validatedHandler, updated, current);
            }
        }
    }
}
