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
            var v1 = expiredHandler;
            var v2 = (ExpiredHandler)Delegate.Combine(v1, value);
            var v3 = Interlocked.CompareExchange(ref expiredHandler, v2, v1);
            while (v3 != v1)
            {
                v1 = v3;
                v2 = (ExpiredHandler)Delegate.Combine(v1, value);
                v3 = Interlocked.CompareExchange(ref expiredHandler, v2, v1);
            }
        }
    }
}
