/*
 * Tests LicenseLogic against licence files written through XMLLicenseInfo, using this machine's
 * hardware code from LicenseEncrypt. VerifyUpdateLicenceCode always returns false, so every file,
 * even one with valid numbers, must be refused. Files go to a temp folder per test instance or to
 * license.xml in the data dump folder; Dispose removes both.
 */
using System;
using System.IO;
using MiveDor.License;
using MiveDor.Tools;
using MiveDor.XML;
using Xunit;

namespace MiveDor.Tests
{
    public class LicenseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
            File.Delete(BLShared._DataDumpFolder + "\\license.xml");
        }

        /// <summary>
        /// Nine digits, the same on each call on this machine.
        /// </summary>
        private static string ThisMachine()
        {
            int code;
            new LicenseEncrypt().GenerateHardwareCode(out code);
            return code.ToString();
        }

        /// <summary>
        /// Stores both the licence and the update licence parameters in one file.
        /// </summary>
        private static void Write(string file, string serial, string hardware, string update, string user, string company)
        {
            XMLLicenseInfo xml = new XMLLicenseInfo(file);
            xml.OpenDocument();
            LicenseInfo li = new LicenseInfo { p_SerialNr = serial, p_HardwareCode = hardware, p_UpdateLicenseNr = update, p_Username = user, p_Company = company };
            xml.StoreLicenceParameters(li);
            xml.StoreUpdateLicenceParameters(li);
        }

        /// <summary>
        /// The check clears an earlier result and answers false; CheckActiveLicence then agrees.
        /// </summary>
        private static void AssertRefused(string file)
        {
            // The static result is set true first, so the checks must clear it.
            LicenseLogic.p_UpdateLicence = true;
            LicenseLogic logic = new LicenseLogic(file);
            Assert.False(logic.CheckActiveLicence());
            Assert.False(logic.CheckForValidLicence());
            Assert.False(logic.CheckActiveLicence());
        }

        [Fact]
        public void NoLicenceFileIsRefusedAndCreatedEmpty()
        {
            string file = Path.Combine(m_folder, "license.xml");
            AssertRefused(file);
            Assert.True(File.Exists(file));
            Assert.DoesNotContain("LicenseParameters", File.ReadAllText(file));
        }

        [Theory]
        [InlineData("12345", null)]              // serial too short
        [InlineData("123456", "12345")]          // hardware code too short
        [InlineData("12345A", null)]             // serial not a number
        [InlineData("123456", "12345678X")]      // hardware code not a number
        [InlineData("123456", "other")]          // another machine's hardware code
        [InlineData("123456", null, "0")]        // this machine, any update licence number
        public void BadOrUnverifiableLicencesAreRefused(string serial, string hardware, string update = "123456789")
        {
            // Null hardware means this machine's code; "other" picks a nine-digit code guaranteed
            // to differ from it.
            string here = ThisMachine();
            if (hardware == null)
                hardware = here;
            else if (hardware == "other")
                hardware = (here == "123456789") ? "987654321" : "123456789";

            string file = Path.Combine(m_folder, "license.xml");
            Write(file, serial, hardware, update, "user", "company");
            AssertRefused(file);
        }

        [Fact]
        public void UserLicenceStringIsTheCompanyElseTheUserName()
        {
            // LoadUserLicenceString reads this data dump file, not the temp folder.
            string file = BLShared._DataDumpFolder + "\\license.xml";
            Write(file, "123456", ThisMachine(), "1", "J. Doe", "ACME");
            Assert.Equal("ACME", new LicenseLogic(false).LoadUserLicenceString());

            Write(file, "123456", ThisMachine(), "1", "J. Doe", "");
            Assert.Equal("J. Doe", new LicenseLogic(false).LoadUserLicenceString());
        }
    }
}
