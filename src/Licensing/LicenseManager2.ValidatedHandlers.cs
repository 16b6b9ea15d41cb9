namespace Licensing
{
    using System.Runtime.CompilerServices;
    using System.Threading;

    internal partial class LicenseManager2
    {
        /// <summary>
        /// Same compare-and-swap loop as the activated handler, here through the object-typed
        /// helper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddValidatedHandler(ValidatedHandler value)
        {
            var v1 = validatedHandler;
            var v2 = (ValidatedHandler)CombineDelegates(v1, value);
            var v3 = Interlocked.CompareExchange(ref validatedHandler, v2, v1);
            // Repeats until the swap succeeds against the value it was built from, so concurrent
            // subscriptions are all kept.
            while (v3 != v1)
            {
                v1 = v3;
                v2 = (ValidatedHandler)CombineDelegates(v1, value);
                v3 = Interlocked.CompareExchange(ref validatedHandler, v2, v1);
            }
        }

        /// <summary>
        /// Removal retries the same way; a null or missing handler leaves the list as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveValidatedHandler(ValidatedHandler value)
        {
            var v1 = validatedHandler;
            var v2 = (ValidatedHandler)RemoveDelegate(v1, value);
            var v3 = Interlocked.CompareExchange(ref validatedHandler, v2, v1);
            while (v3 != v1)
            {
                v1 = v3;
                v2 = (ValidatedHandler)RemoveDelegate(v1, value);
                v3 = Interlocked.CompareExchange(ref validatedHandler, v2, v1);
            }
        }
    }
}
