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
            var v1 = expiredHandler;
            var v2 = (ExpiredHandler)RemoveDelegate(v1, value);
            var v3 = Interlocked.CompareExchange(ref expiredHandler, v2, v1);
            while (v3 != v1)
            {
                v1 = v3;
                v2 = (ExpiredHandler)RemoveDelegate(v1, value);
                v3 = Interlocked.CompareExchange(ref expiredHandler, v2, v1);
            }
        }
    }
}
