using System;
using MiveDor.Tools;
using SingletonLogger.Logger;

namespace MiveDor.Base_Classes.XML
{
    /// <summary>
    /// Reads the device information file the GARRALIA270 keeps at /var/lock/garralia270appInfo.xml
    /// (downloaded to device.xml): serial number and firmware, FPGA and kernel versions as
    /// sub-elements under Device.
    /// </summary>
    class XMLDeviceInfo : XMLReadWrite
    {
        private string m_deviceElement = "Device";
        private string m_deviceSerialNr = "SerialNumber";
        private string m_deviceFirmwareVersion = "FirmwareVersion";
        private string m_deviceFpgaVersion = "FpgaVersion";
        private string m_deviceKernelVersion = "KernelVersion";

        public XMLDeviceInfo() : base(m_FileName)
        {
            m_additionalNote = "Device information file";
        }

        /// <summary>
        /// Reads serial number and versions; a missing value stays null. Errors are logged.
        /// </summary>
        public void LoadDeviceInfo()
        {
            try
            {
                p_SerialNr = ReadSubElement(m_deviceElement, m_deviceSerialNr);
                p_FirmwareVersion = ReadSubElement(m_deviceElement, m_deviceFirmwareVersion);
                p_FpgaVersion = ReadSubElement(m_deviceElement, m_deviceFpgaVersion);
                p_KernelVersion = ReadSubElement(m_deviceElement, m_deviceKernelVersion);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error reading device information: " + e.Message, Log.Level.Error);
            }
        }

        public string p_SerialNr { get; private set; }
        public string p_FirmwareVersion { get; private set; }
        public string p_FpgaVersion { get; private set; }
        public string p_KernelVersion { get; private set; }

        public override string ToString()
        {
            return "XMLDeviceInfo: SerialNr " + p_SerialNr + ", Firmware " + p_FirmwareVersion
                + ", FPGA " + p_FpgaVersion + ", Kernel " + p_KernelVersion;
        }

        /// <summary>
        /// Default location is device.xml under the all-users public folder.
        /// </summary>
        public static string m_FileName = BLShared.GetAllUsersPublicFolder() + "\\Documents\\GARRALIA\\MiveDor\\device.xml";
    }
}
