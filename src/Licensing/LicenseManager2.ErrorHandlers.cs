namespace Licensing
{
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal partial class LicenseManager2
    {
        /// <summary>
        /// Uses the same snapshot, combine and compare-exchange pattern as the other handler lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddErrorHandler(ErrorHandler value)
        {
            var v1 = errorHandler;
            var v2 = (ErrorHandler)CombineDelegates(v1, value);
            var v3 = Interlocked.CompareExchange(ref errorHandler, v2, v1);
            // If another thread replaced the list, the value it stored becomes the new base for
            // the next try.
            while (v3 != v1)
            {
                v1 = v3;
                v2 = (ErrorHandler)CombineDelegates(v1, value);
                v3 = Interlocked.CompareExchange(ref errorHandler, v2, v1);
            }
        }

        /// <summary>
        /// Removes the last occurrence of the given handler; each retry starts again from the
        /// current value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveErrorHandler(ErrorHandler value)
        {
            var v1 = errorHandler;
            var v2 = (ErrorHandler)RemoveDelegate(v1, value);
            var v3 = Interlocked.CompareExchange(ref errorHandler, v2, v1);
            while (v3 != v1)
            {
                v1 = v3;
                v2 = (ErrorHandler)RemoveDelegate(v1, value);
                v3 = Interlocked.CompareExchange(ref errorHandler, v2, v1);
            }
        }
    }
}
