/*
 * Runs the startup call App.Bootstrap.Startup.iPS5RTozSWisc, which the private constructor makes
 * before GenerateProjectKeys.
 */
namespace Licensing {
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeProtection()
        {
            App.Bootstrap.Startup.iPS5RTozSWisc();
        }
    }
}
