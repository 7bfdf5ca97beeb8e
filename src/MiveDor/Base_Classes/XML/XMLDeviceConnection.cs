/*
 * Loads and stores two instrument connection settings, an IP address and a COM port, as
 * sub-elements of DeviceConnections in an XML file. By default that file is deviceConnection.xml
 * under the public Documents folder. Every load or store first calls the base OpenDocument, then
 * reads or writes one sub-element. Failures there are only logged, with loads returning false and
 * stores returning nothing. CreateNewXML builds a fresh document with a declaration, the root
 * element, and Time and Note children, and saves it to p_FileName.
 */
using System;
using System.Xml;
using System.IO;
using MiveDor.Tools;
using SingletonLogger.Logger;

namespace MiveDor.Base_Classes.XML
{
    /// <summary>
    /// Reads and writes instrument connection settings (the GARRALIA270 IP address and the
    /// GARRALIA170 COM port) as sub-elements under DeviceConnections.
    /// </summary>
    class XMLDeviceConnection : XMLReadWrite
    #region Brief class description
    //This class describes the XML linked to GARRALIA270 device connection parameters
    #endregion
    {
        /// <summary>
        /// Parent element shared by both settings; the next two names are its children.
        /// </summary>
        private string m_devConElement = "DeviceConnections";
        private string m_devConGARRALIA270_IPAddress = "GARRALIA270IP";
        private string m_devConGARRALIA170_ComPort = "GARRALIA170ComPort";

        /// <summary>
        /// Uses the static default path; static field initialisers run before any instance is
        /// built, so m_FileName is already set here.
        /// </summary>
        public XMLDeviceConnection() : base(m_FileName)
        {
            // This text becomes the Note element when CreateNewXML builds a new file.
            m_additionalNote = "Device connectivity parameter file";
        }
        public XMLDeviceConnection(string filename)
            : base(filename)
        {
            m_additionalNote = "Device connectivity parameter file";
        }
        
        /// <summary>
        /// ip is left unchanged when opening or reading throws; true means both calls completed.
        /// </summary>
        public bool LoadGARRALIA270IP(ref string ip)
        {
            try
            {
                OpenDocument();
                ip = ReadSubElement(m_devConElement, m_devConGARRALIA270_IPAddress);

                Log.Instance.LogMsg("Reading GARRALIA270 IP address: " + ip, Log.Level.Verbose);

                return true;
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error reading GARRALIA270 IP address: " + e.Message, Log.Level.Error);
            }

            return false;
        }

        /// <summary>
        /// Returns nothing, so a caller cannot tell a failed store from a successful one except
        /// through the log.
        /// </summary>
        public void StoreGARRALIA270IP(string ip)
        {
            try
            {
                OpenDocument();
                WriteSubElement(m_devConElement, m_devConGARRALIA270_IPAddress, ip);

                Log.Instance.LogMsg("Reading GARRALIA270 IP address: " + ip, Log.Level.Verbose);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error reading GARRALIA270 IP address: " + e.Message, Log.Level.Error);
            }
        }

        /// <summary>
        /// Same pattern as LoadGARRALIA270IP, using the COM port sub-element.
        /// </summary>
        public bool LoadGARRALIA170ComPort(ref string comPort)
        {
            try
            {
                OpenDocument();
                comPort = ReadSubElement(m_devConElement, m_devConGARRALIA170_ComPort);

                Log.Instance.LogMsg("Reading GARRALIA170 Com port: " + comPort, Log.Level.Verbose);
 
                return true;
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error reading GARRALIA170 Com port: " + e.Message, Log.Level.Error);
            }

            return false;
        }

        public void StoreGARRALIA170ComPort(string comPort)
        {
            try
            {
                OpenDocument();
                WriteSubElement(m_devConElement, m_devConGARRALIA170_ComPort, comPort);

                Log.Instance.LogMsg("Reading GARRALIA170 Com port: " + comPort, Log.Level.Verbose);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error reading GARRALIA170 Com port: " + e.Message, Log.Level.Error);
            }
        }

        /// <summary>
        /// Any failure is logged with the part of the header built so far and rethrown with only
        /// its message.
        /// </summary>
        protected override void CreateNewXML()
        {
            string logmsg = "new XML header: ";
            try
            {
                // initialize XML
                XmlDeclaration decl = m_xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                m_xmlDoc.AppendChild(decl);
                // create root element
                XmlElement root = m_xmlDoc.CreateElement(m_rootElement);
                // create and add time subelement
                XmlElement element = m_xmlDoc.CreateElement("Time");
                // DateTime.Now.ToString() uses the current culture, so the stored time format
                // depends on the machine settings.
                element.InnerText = DateTime.Now.ToString();
                // On the empty root LastChild is null, and InsertAfter with a null reference node
                // inserts at the start; the Note insert then lands after Time.
                root.InsertAfter(element, root.LastChild);
                logmsg += "Time " + element.InnerText;
                // create and add notes subelement
                element = m_xmlDoc.CreateElement("Note");
                element.InnerText = m_additionalNote;
                root.InsertAfter(element, root.LastChild);
                logmsg += "Note " + element.InnerText;
                // attach new root element to XML document
                m_xmlDoc.AppendChild(root);
                root = m_xmlDoc.DocumentElement;

                // if directory does not exist yet, create full path
                if (!Directory.Exists(p_FileName))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(p_FileName));
                }
                // save XML
                m_xmlDoc.Save(p_FileName);

            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error in CreateNewXML (" + logmsg + "): " + e.Message, Log.Level.Error);
                throw new Exception(e.Message);
            }
            // A successful new file is logged at Warning level.
            Log.Instance.LogMsg(logmsg, Log.Level.Warning);
        }

        /// <summary>
        /// Default file location, under the folder returned by BLShared.GetAllUsersPublicFolder.
        /// </summary>
        public static string m_FileName = BLShared.GetAllUsersPublicFolder() + "\\Documents\\GARRALIA\\UAS\\deviceConnection.xml";
    }
}
