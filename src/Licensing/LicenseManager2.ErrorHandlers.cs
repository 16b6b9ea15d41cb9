/*
 * Adds and removes subscribers on the shared errorHandler delegate without locking. Each method
 * runs a compare-and-swap loop, and the delegates are combined or removed through the
 * CombineDelegates and RemoveDelegate helpers.
 */
namespace Licensing
{
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddErrorHandler(ErrorHandler value)
        {
            var current = errorHandler;
            // CombineDelegates works on object values, so its result is cast back to ErrorHandler;
            // a null current field simply yields the new handler.
            var updated = (ErrorHandler)CombineDelegates(current, value);
            var seen = Interlocked.CompareExchange(ref errorHandler, updated, current);
            // A mismatch means another thread published first, so the combine is rebuilt from the
            // value CompareExchange returned.
            while (seen != current)
            {
                current = seen;
                updated = (ErrorHandler)CombineDelegates(current, value);
                seen = Interlocked.CompareExchange(ref errorHandler, updated, current);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveErrorHandler(ErrorHandler value)
        {
            var current = errorHandler;
            // Removing a handler that was never added gives back the same list, so the loop ends
            // after one exchange.
            var updated = (ErrorHandler)RemoveDelegate(current, value);
            var seen = Interlocked.CompareExchange(ref errorHandler, updated, current);
            while (seen != current)
            {
                current = seen;
                updated = (ErrorHandler)RemoveDelegate(current, value);
                seen = Interlocked.CompareExchange(ref errorHandler, updated, current);
            }
        }
    }
}
