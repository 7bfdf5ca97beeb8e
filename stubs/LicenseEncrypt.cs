namespace MiveDor.License
{
    public class LicenseEncrypt
    {
        public int GenerateHardwareCode(out int code) { throw new System.NotImplementedException(); }
        public bool VerifyUpdateLicenceCode(int serial, int hardware, int updateLicence) { return false; }
    }
}
