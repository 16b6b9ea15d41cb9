namespace Licensing
{
    using System.Runtime.CompilerServices;

    internal partial class LicenseManager2
    {
        /// <summary>
        /// The private constructor keeps instances internal; protection starts before the project
        /// keys are generated for this instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private LicenseManager2()
        {
            InitializeProtection();
            GenerateProjectKeys(this);
        }

        /// <summary>
        /// The project keys belong to the key provider of the protection runtime; this instance
        /// keeps none of its own, so no key is made here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateProjectKeys(LicenseManager2 instance)
        {
        }
    }
}
