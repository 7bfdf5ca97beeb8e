using System;
using System.Net;
using System.Text;
using System.Xml;
using MiveDor.Base_Classes.XML;
using SingletonLogger.Logger;

namespace MiveDor.Device.Update
{
    // Request: GET UpdateServerUrl?serial=S&firmware=V&fpga=V&kernel=V
    // Answer:  <Update>
    //            <Ftp><Server>host[:port]</Server><Username/><Password/></Ftp>
    //            <Firmware><Path>folder on the FTP server</Path><Filename/></Firmware>
    //            <Fpga>...</Fpga> <Kernel>...</Kernel>      (each left out when up to date)
    //            <CustomerMessage>text</CustomerMessage>  (optional)
    //          </Update>
    /// <summary>
    /// Asks the update server (setting UpdateServerUrl) which firmware, FPGA bitstream and kernel
    /// releases are newer than the device's, and where the FTP server keeps them.
    /// </summary>
    class WebConnection
    {
        private XMLDeviceInfo m_DeviceInfo;

        public WebConnection(XMLDeviceInfo deviceInfo)
        {
            m_DeviceInfo = deviceInfo;
        }

        /// <summary>
        /// Sends the device's serial number and versions to the update server and keeps its
        /// answer in p_XMLResponse. Errors reach the caller.
        /// </summary>
        public void GetXMLFile()
        {
            string url = string.Format("{0}?serial={1}&firmware={2}&fpga={3}&kernel={4}",
                MiveDor.Properties.Settings.Default.UpdateServerUrl,
                Uri.EscapeDataString(m_DeviceInfo.p_SerialNr ?? string.Empty),
                Uri.EscapeDataString(m_DeviceInfo.p_FirmwareVersion ?? string.Empty),
                Uri.EscapeDataString(m_DeviceInfo.p_FpgaVersion ?? string.Empty),
                Uri.EscapeDataString(m_DeviceInfo.p_KernelVersion ?? string.Empty));
            Log.Instance.LogMsg("Asking update server " + url, Log.Level.Verbose);
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                p_XMLResponse = client.DownloadString(url);
            }
        }

        /// <summary>
        /// Fills the p_ fields from p_XMLResponse; those the answer has none for become null.
        /// </summary>
        public void ParseXMLParameters()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(p_XMLResponse);
            p_Server = ReadValue(doc, "Ftp/Server");
            p_Username = ReadValue(doc, "Ftp/Username");
            p_Password = ReadValue(doc, "Ftp/Password");
            p_FirmwarePath = ReadValue(doc, "Firmware/Path");
            p_FirmwareFilename = ReadValue(doc, "Firmware/Filename");
            p_FpgaPath = ReadValue(doc, "Fpga/Path");
            p_FpgaFilename = ReadValue(doc, "Fpga/Filename");
            p_KernelPath = ReadValue(doc, "Kernel/Path");
            p_KernelFilename = ReadValue(doc, "Kernel/Filename");
            p_customerMsg = ReadValue(doc, "CustomerMessage");
        }

        private static string ReadValue(XmlDocument doc, string path)
        {
            XmlNode node = doc.DocumentElement.SelectSingleNode(path);
            return node == null ? null : node.InnerText;
        }

        public string p_XMLResponse { get; private set; }
        public string p_Server { get; private set; }
        public string p_Username { get; private set; }
        public string p_Password { get; private set; }
        public string p_FirmwareFilename { get; private set; }
        public string p_FirmwarePath { get; private set; }
        public string p_FpgaFilename { get; private set; }
        public string p_FpgaPath { get; private set; }
        public string p_KernelFilename { get; private set; }
        public string p_KernelPath { get; private set; }
        public string p_customerMsg { get; private set; }
    }
}
