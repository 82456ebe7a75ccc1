/*
 * Decides whether a TLS server certificate is accepted by looking for one of its chain's
 * certificates in a PEM bundle embedded in the assembly. ValidateCertificates rejects a missing
 * chain, a name mismatch or a bad chain signature. It then checks a shared thumbprint cache and
 * only then parses the bundle through EnumerateCertificatesInCaCertPem. A certificate that matches
 * the bundle is added to the cache, so later calls that see the same certificate skip the bundle
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Telranix.SolneVo.Core.Helpers
{
    public static class CertificateValidationHelper
    {
        /// <summary>
        /// Guards every read and write of the cache, because the callback can run for several
        /// connections at once.
        /// </summary>
        static readonly Object _lock = new Object();
        /// <summary>
        /// Maps a thumbprint to the full DER bytes of a certificate that matched the bundle; both
        /// the key and the bytes must match for a cache hit.
        /// </summary>
        private static readonly Dictionary<string, byte[]> _goodCertificateList = new Dictionary<string, byte[]>();

        public static bool ValidateCertificates(
            object sender,
            System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (chain == null)
                return false;

            // A name mismatch is rejected outright, as is a chain whose signatures don't verify.
            // Other policy errors are left to the bundle match below.
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
                return false;

            if (chain.ChainStatus.Any(s => (s.Status & X509ChainStatusFlags.NotSignatureValid) != 0))
                return false;

            foreach (X509Certificate2 certificate2 in chain.ChainElements.Select(e => e.Certificate))
            {
                lock (_lock)
                {
                    // Comparing the raw bytes means a different certificate that shares a cached
                    // thumbprint still misses the cache and goes to the bundle check.
                    if (_goodCertificateList.TryGetValue(certificate2.Thumbprint, out var knownChainRawData) && knownChainRawData.SequenceEqual(certificate2.RawData))
                        return true;
                }
            }

            var currentAssembly = Assembly.GetExecutingAssembly();
            // Single throws unless exactly one embedded resource name ends with "cacert.pem".
            var caCertName = currentAssembly.GetManifestResourceNames().Single(n => n.EndsWith("cacert.pem"));
            using var caCertStream = currentAssembly.GetManifestResourceStream(caCertName);
            // Certificates are decoded one at a time, so the loop stops reading the bundle at the
            // first match.
            foreach (var publicKey in EnumerateCertificatesInCaCertPem(caCertStream))
            {
                // A match needs the bundle entry's bytes to equal an entire chain certificate, not
                // only its key.
                var trustedCert = chain.ChainElements.Select(e => e.Certificate).FirstOrDefault(ec => publicKey.SequenceEqual(ec.RawData));
                if (trustedCert != null)
                {
                    lock (_lock)
                    {
                        _goodCertificateList[trustedCert.Thumbprint] = publicKey;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Yields the DER bytes of each certificate in a PEM stream, in file order; a null stream
        /// yields nothing.
        /// </summary>
        private static IEnumerable<byte[]> EnumerateCertificatesInCaCertPem(Stream certificateContent)
        {
            if (certificateContent == null)
                yield break;

            // see https://stackoverflow.com/questions/54083740/c-sharp-search-for-x509-certificates-by-name-in-certificates-pem-bundle
            string line;
            var started = false;
            using var reader = new StreamReader(certificateContent);

            var sb = new StringBuilder();
            while ((line = reader.ReadLine()) != null)
            {
                // Markers must fill the whole line, so a marker with extra spaces is not seen;
                // text outside a marker pair is ignored.
                if (line == "-----BEGIN CERTIFICATE-----")
                {
                    started = true;
                }
                else if (line == "-----END CERTIFICATE-----")
                {
                    started = false;
                    var c = sb.ToString();
                    sb.Clear();
                    // The base64 lines are joined without separators before decoding; a malformed
                    // block throws FormatException partway through the enumeration.
                    yield return Convert.FromBase64String(c);
                }
                else if (started)
                {
                    sb.Append(line);
                }
            }
        }
    }
}
