/*
 * Produces and checks product license keys. A two-digit product code and a local timestamp are
 * signed with HMAC-SHA256 keyed by the configured secret. The key is the first 25 characters of
 * data plus hex signature, grouped in fives. Validate takes the code and timestamp found in a key,
 * rebuilds the same 25 characters and compares them.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Configuration;

namespace LorvaNo.Infrastructure.Services
{
    public class LicenseService
    {
        private string SecretKey;

        public LicenseService(IConfiguration configuration)
        {
            SecretKey = configuration["LicenseSettings:SecretKey"] ?? throw new ArgumentNullException("LicenseSettings:SecretKey");
        }

        /// <summary>
        /// Example: productId 7 gives "07" plus a 14-digit timestamp, which is 16 characters. Nine
        /// hex signature characters then fill it to 25, and it is formatted as five groups of five
        /// joined by dashes.
        /// </summary>
        public string Generate(int productId)
        {
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            string dataToSign = $"{productId:D2}{timestamp}";
            string signature = CreateSignature(dataToSign);
            string rawKey = dataToSign + signature;
            return FormatKey(rawKey.Substring(0, 25));
        }

        private string CreateSignature(string data)
        {
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SecretKey));
            return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(data))).Replace("-", "");
        }

        private string FormatKey(string input)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < input.Length; i++)
            {
                if (i > 0 && i % 5 == 0)
                {
                    sb.Append("-");
                }
                sb.Append(input[i]);
            }
            return sb.ToString();
        }

        public bool Validate(string licenseKey, string expectedProductCode)
        {
            try
            {
                // Dashes are dropped, so grouping doesn't matter. The 16-character minimum covers
                // the code and timestamp substrings. Any shorter key or any thrown exception gives
                // false, and hex case is ignored in the final comparison.
                string cleanKey = licenseKey.Replace("-", "");
                if (cleanKey.Length < 16)
                {
                    return false;
                }

                string productCode = cleanKey.Substring(0, 2);
                string ts = cleanKey.Substring(2, 14);

                if (productCode != expectedProductCode)
                {
                    return false;
                }

                string dataToVerify = productCode + ts;
                string expectedSignature = CreateSignature(dataToVerify);
                string expectedKey = (dataToVerify + expectedSignature).Substring(0, 25);

                return cleanKey.Equals(expectedKey, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
    }
}
