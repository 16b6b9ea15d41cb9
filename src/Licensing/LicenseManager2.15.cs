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
    }
}
