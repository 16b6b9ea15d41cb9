/*
 * Exposes the stored hardware id as a read-write static property that has no validation.
 */
namespace Licensing
{

    internal partial class LicenseManager2
    {
        public static string License_HardwareID
        {
            get => licenseHardwareId;
            set => licenseHardwareId = value;
        }
    }
}
