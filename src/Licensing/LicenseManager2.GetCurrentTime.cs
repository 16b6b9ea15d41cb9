/*
 * Supplies the current local time, which the static constructor stores as the install date.
 */
namespace Licensing
{
    using System;
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }
    }
}
