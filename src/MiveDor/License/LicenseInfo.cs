namespace MiveDor.License
{
    public class LicenseInfo
    {
        public string p_SerialNr { get; set; }
        public string p_HardwareCode { get; set; }
        public string p_UpdateLicenseNr { get; set; }
        public string p_Username { get; set; }
        public string p_Company { get; set; }
    }
}
