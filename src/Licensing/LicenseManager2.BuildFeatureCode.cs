/*
 * Produces a feature code string by handing the four flags to BuildFeatures in a different order
 * and casting the result.
 */
namespace Licensing
{
    using System;
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BuildFeatureCode(Boolean flagA,
				Boolean flagB,
				Boolean flagC,
				Boolean flagD)
        {
            // The flags are reordered: for (A, B, C, D) the call passes B, D, A, C as the first
            // through fourth arguments.
            return (string)BuildFeatures(flagB, flagD, flagA, flagC);
        }
    }
}
