using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace Tasks.Automation.Common.Licensing
{
    public enum LicenseType
    {
        Trial = 1,
        Standard = 2
    }

    /// <summary>
    /// A failed licence check.
    /// </summary>
    public class LicenseValidationFailure
    {
        public string Message { get; set; }

        public string HowToResolve { get; set; }
    }

    /// <summary>
    /// Named features of a licence, such as the hardware identifier it is bound to.
    /// </summary>
    public class LicenseAttributes
    {
        private readonly XElement element;

        /// <summary>
        /// A null element (no ProductFeatures) makes Contains return false and Get return null.
        /// </summary>
        internal LicenseAttributes(XElement element)
        {
            this.element = element;
        }

        public bool Contains(string key)
        {
            return element != null && element.Elements("Feature").Any(e => (string)e.Attribute("name") == key);
        }

        public string Get(string key)
        {
            // With repeated feature names, the first one wins.
            return element?.Elements("Feature").Where(e => (string)e.Attribute("name") == key).Select(e => e.Value).FirstOrDefault();
        }
    }

    /// <summary>
    /// A licence file: XML whose Signature element holds an ECDSA (P-256, SHA-256) signature over the rest of the licence.
    /// </summary>
    public class License
    {
        private readonly XElement xml;

        private License(XElement xml)
        {
            this.xml = xml;
        }

        public static License Load(Stream stream)
        {
            return new License(XElement.Load(stream, LoadOptions.None));
        }

        public LicenseType Type
        {
            // A missing Type counts as Trial. Names match case-insensitively, an unknown name
            // throws ArgumentException, and a numeric string yields that number even if no member
            // has it.
            get { return (LicenseType)Enum.Parse(typeof(LicenseType), (string)xml.Element("Type") ?? "Trial", true); }
        }

        public DateTime Expiration
        {
            get
            {
                string text = (string)xml.Element("Expiration");
                // A missing or empty Expiration means MaxValue, so the licence never expires. The
                // text is parsed with invariant culture and converted to UTC.
                return string.IsNullOrEmpty(text) ? DateTime.MaxValue : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            }
        }

        public LicenseAttributes ProductFeatures
        {
            get { return new LicenseAttributes(xml.Element("ProductFeatures")); }
        }

        public LicenseValidationChain Validate()
        {
            return new LicenseValidationChain(this);
        }

        internal bool VerifySignature(string publicKey)
        {
            string signature = (string)xml.Element("Signature");
            if (string.IsNullOrEmpty(signature))
            {
                return false;
            }
            // Verification runs over a copy without the Signature element, serialised without
            // formatting. The signer must have produced exactly these bytes, so any whitespace or
            // attribute change fails the check.
            XElement signed = new XElement(xml);
            signed.Element("Signature").Remove();
            byte[] data = Encoding.UTF8.GetBytes(signed.ToString(SaveOptions.DisableFormatting));
            try
            {
                ISigner signer = SignerUtilities.GetSigner("SHA256withECDSA");
                // The key is Base64 of the DER public key structure that PublicKeyFactory reads.
                signer.Init(false, PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey)));
                signer.BlockUpdate(data, 0, data.Length);
                return signer.VerifySignature(Convert.FromBase64String(signature));
            }
            catch (Exception)
            {
                // Bad Base64, a malformed key or a malformed signature all count as a failed check
                // instead of throwing.
                return false;
            }
        }
    }

    /// <summary>
    /// The checks a licence must pass.
    /// </summary>
    public class LicenseValidationChain
    {
        private readonly License license;
        /// <summary>
        /// Checks are deferred: they run only when AssertValidLicense is called, and again on every
        /// call.
        /// </summary>
        private readonly List<Func<LicenseValidationFailure>> checks = new List<Func<LicenseValidationFailure>>();

        internal LicenseValidationChain(License license)
        {
            this.license = license;
        }

        public LicenseValidationChain Signature(string publicKey)
        {
            checks.Add(() => license.VerifySignature(publicKey) ? null : new LicenseValidationFailure
            {
                Message = "License signature validation error!",
                HowToResolve = "The license signature and data does not match. This usually happens when a license file is corrupted or has been altered."
            });
            return this;
        }

        public IEnumerable<LicenseValidationFailure> AssertValidLicense()
        {
            // An empty list means every check passed, which is also the result when no check was
            // added.
            return checks.Select(check => check()).Where(failure => failure != null).ToList();
        }
    }
}
