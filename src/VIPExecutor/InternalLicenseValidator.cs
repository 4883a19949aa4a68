using Tasks.Automation.Common.Licensing;
using System.Linq;
using Tasks.Automation.Common;

namespace Tasks.Automation
{
    internal class InternalLicenseValidator
    {
        private const string PUBLIC_KEY = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE9ogN+9fPOov6RQNwTh+8oVg8V1bNheAkeaH/k/1KH2TnXmg8yWzzhqR+VKnxzPqqxMIxLlrh9+TTurYV41T9lw==";


        internal static License CurrentLicense { get; private set; }
        internal static bool ValidateLicense(License license, out string licenseMessage)
        {
            // Cleared first so that a null or failed check never leaves an earlier license in
            // CurrentLicense.
            CurrentLicense = null;
            if (license == null)
            {
                licenseMessage = "Invalid license object. Most probably application is open and license has expired.";
                return false;
            }
            // Each check below adds its own line to the message instead of returning early, so one
            // call reports every reason at once.
            var validationFailures = license
                .Validate()
                .Signature(PUBLIC_KEY)
                .AssertValidLicense();

            bool isValidLicense = true;
            licenseMessage = string.Empty;

            if (validationFailures.Count() > 0)
            {
                isValidLicense = false;
                foreach (var f in validationFailures)
                {
                    licenseMessage += f.Message + System.Environment.NewLine;
                }
            }

            // Compared against local time, so expiry follows the machine clock.
            if (license.Expiration < System.DateTime.Now)
            {
                licenseMessage += "License key expired" + System.Environment.NewLine;
                isValidLicense = false;
            }


            if (!license.ProductFeatures.Contains("Hw Identifier"))
            {
                licenseMessage += "Missing identifiers" + System.Environment.NewLine;
                isValidLicense = false;
            }
            else
            {
                var identifier = license.ProductFeatures.Get("Hw Identifier");
                if (!string.IsNullOrEmpty(identifier))
                {
                    var licesneIdentifier = EncryptDecryptString.Decrypt(identifier, "HW_IDENTIFIER_KEY_PLACEHOLDER");
                    // The decrypted feature must match the CPU ID followed by the motherboard ID;
                    // string.CompareTo uses the current culture's rules.
                    var machineIdentifier = HelperFunctions.GetCPUID() + HelperFunctions.GetMotherBoardID();

                    if (licesneIdentifier.CompareTo(machineIdentifier) != 0)
                    {
                        isValidLicense = false;
                        licenseMessage += "License invalid for this machine" + System.Environment.NewLine;
                    }
                }
            }


            if (isValidLicense)
                CurrentLicense = license;
            return isValidLicense;
        }

    }
}
