/*
 * Holds five license strings as a plain property bag. Each property reads and writes its own
 * backing field with no check or conversion. A value is therefore null until it is set, and any
 * string, empty included, is kept exactly as given.
 */
namespace MiveDor.License
{
    /// <summary>
    /// The values of license.xml that XMLLicenseInfo reads and writes.
    /// </summary>
    public class LicenseInfo
    {
        #region members

        /// <summary>
        /// These backing fields change only through the matching property setters below, since no
        /// other member of the class touches them.
        /// </summary>
        private string m_serialNr;
        private string m_hardwareCode;
        private string m_updateLicenseNr;
        private string m_username;
        private string m_company;

        #endregion

        #region Properties

        public string p_SerialNr
        {
            get { return m_serialNr; }
            set { m_serialNr = value; }
        }

        public string p_HardwareCode
        {
            get { return m_hardwareCode; }
            set { m_hardwareCode = value; }
        }

        public string p_UpdateLicenseNr
        {
            get { return m_updateLicenseNr; }
            set { m_updateLicenseNr = value; }
        }

        public string p_Username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        public string p_Company
        {
            get { return m_company; }
            set { m_company = value; }
        }

        #endregion
    }
}
