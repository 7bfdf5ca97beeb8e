using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace MiveDor.License
{
    /// <summary>
    /// Stand-in for the maker's LicenseEncrypt. The maker's licence-code algorithm can't be had and
    /// is not invented here: the hardware code is derived from this machine, and every update
    /// licence code is refused, so the update licence check never passes.
    /// </summary>
    public class LicenseEncrypt
    {
        /// <summary>
        /// Gives a stable nine-digit code (LicenseLogic wants 6 to 9 digits) hashed from the machine
        /// name and the lowest network hardware address. Returns 0 (no error).
        /// </summary>
        public int GenerateHardwareCode(out int code)
        {
            string mac = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(a => a.Length > 0)
                .OrderBy(a => a, StringComparer.Ordinal)
                .FirstOrDefault();

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + mac));
                code = 100000000 + (int)(BitConverter.ToUInt32(hash, 0) % 900000000);
            }
            return 0;
        }

        /// <summary>
        /// Always refuses: the real check is the maker's and is not available.
        /// </summary>
        public bool VerifyUpdateLicenceCode(int serial, int hardware, int updateLicence)
        {
            return false;
        }
    }
}
