/*
 * Stores license data in an XML file with two sections: one for the main license fields and one
 * for an update license number. Load methods copy ReadSubElement results into a LicenseInfo. Store
 * methods write each field through WriteSubElement, which saves the file after every field.
 * OpenDocument must be called first. When the file or its folder is missing, CreateNewDocument
 * builds a new file whose root holds a creation time and a note. The Load and Store methods log
 * errors instead of throwing them.
 */
using System;
using SingletonLogger.Logger;
using System.Xml;
using MiveDor.Business;
using System.IO;

namespace MiveDor.XML
{
    internal class XMLLicenseInfo : XML
    {
        /// <summary>
        /// Static initialization runs before any constructor, so the default path can be built
        /// inside the base constructor call.
        /// </summary>
        private static string m_AllUsersPublicFolder = BusinessLogic.GetAllUsersPublicFolder();
        
        #region Member variables
        
        //Member variables for license information
        private string m_licenseElement = "LicenseParameters";
        /// <summary>
        /// These are section names under the root; the field names below are child elements inside
        /// these sections.
        /// </summary>
        private string m_licenseUpdateElement = "UpdateLicenseParameters";
        
        private string m_licenseSerialNr = "Serial";
        private string m_licenseHwCode = "HardwareCode";
        private string m_licenseUpdateLicenseNr = "UpdateLicense";
        private string m_licenseUsername = "Username";
        private string m_licenseCompanyName = "Company";

        #endregion

        #region Public methods

        /// <summary>
        /// The default location is a fixed subfolder of the all-users public folder. The root name
        /// stays the base default because only a file name is passed to the base.
        /// </summary>
        public XMLLicenseInfo()
            :base(m_AllUsersPublicFolder + "\\Documents\\GARRALIA\\MiveDor\\license.xml")
        {
            m_additionalNote = "Licence information";
        }

        /// <summary>
        /// Constructor with filename.
        /// </summary>
        public XMLLicenseInfo(string fullFileName)
            : base(fullFileName)
        {
            m_additionalNote = "Licence information";
        }


        public override void OpenDocument()
        {
            try
            {
                m_xmlDoc.XmlResolver = null;
                m_xmlDoc.Load(p_FileName);
                Log.Instance.LogMsg("Opening XML file " + p_FileName, Log.Level.Verbose);
            }
            catch (DirectoryNotFoundException dirEx)
            {
                //file not found, create new
                Log.Instance.LogMsg("XML file " + p_FileName + "not found", Log.Level.Warning);
                // If creating the new file also fails, the caller gets the original load message,
                // not the creation error.
                try
                {
                    CreateNewDocument();
                }
                catch
                {
                    throw new Exception(dirEx.Message); 
                }
            }
            catch (FileNotFoundException fileEx)
            {
                Log.Instance.LogMsg("XML file " + p_FileName + "not found", Log.Level.Warning);
                try
                {
                    CreateNewDocument();
                }
                catch
                {
                    throw new Exception(fileEx.Message); 
                }
            }
        }

        public void CreateNewDocument()
        {
            Log.Instance.LogMsg("Creating new XML file " + p_FileName, Log.Level.Warning);
            // Discards whatever was loaded. The call below runs this class's CreateNewXML
            // override, which adds the Time and Note elements.
            m_xmlDoc = new XmlDocument();
            CreateNewXML();

        }
        #endregion


        #region License parameters

        public void LoadUpdateLicenceParameters(ref MiveDor.License.LicenseInfo li)
        {
            try
            {
                // A missing section or field leaves p_UpdateLicenseNr null.
                li.p_UpdateLicenseNr = ReadSubElement(m_licenseUpdateElement, m_licenseUpdateLicenseNr);

            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error reading update license parameters: " + e.Message, Log.Level.Error);
            }

            // ToString reports the configured element names, not the values just read.
            Log.Instance.LogMsg("Reading: " + ToString(), Log.Level.Verbose);
        }

        public void LoadLicenceParameters(ref MiveDor.License.LicenseInfo li) {
            try {
                // If one read throws, the fields after it keep their previous values and the error
                // is only logged.
                li.p_Company = ReadSubElement(m_licenseElement, m_licenseCompanyName);
                li.p_Username = ReadSubElement(m_licenseElement, m_licenseUsername);
                li.p_HardwareCode = ReadSubElement(m_licenseElement, m_licenseHwCode);
                li.p_SerialNr = ReadSubElement(m_licenseElement, m_licenseSerialNr);

            }
            catch (Exception e) {
                Log.Instance.LogMsg("Error reading update license parameters: " + e.Message, Log.Level.Error);
            }

            Log.Instance.LogMsg("Reading: " + ToString(), Log.Level.Verbose);
        }

        public void StoreUpdateLicenceParameters(MiveDor.License.LicenseInfo li)
        {
            try
            {
                WriteSubElement(m_licenseUpdateElement, m_licenseUpdateLicenseNr, li.p_UpdateLicenseNr);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error writing update license parameters: " + e.Message, Log.Level.Error);
            }
            Log.Instance.LogMsg("Writing: " + ToString(), Log.Level.Verbose);
        }

        public void StoreLicenceParameters(MiveDor.License.LicenseInfo li)
        {
            try
            {
                // These are four separate saves. If one write fails, the earlier fields are
                // already on disk and the later ones are skipped.
                WriteSubElement(m_licenseElement, m_licenseSerialNr, li.p_SerialNr);
                WriteSubElement(m_licenseElement, m_licenseHwCode, li.p_HardwareCode);
                WriteSubElement(m_licenseElement, m_licenseUsername, li.p_Username);
                WriteSubElement(m_licenseElement, m_licenseCompanyName, li.p_Company);
                
            }
            catch(Exception e){
                Log.Instance.LogMsg("Error writing analysis license parameters: " + e.Message, Log.Level.Error);
            }
            Log.Instance.LogMsg("Writing: " + ToString(), Log.Level.Verbose);
        }


        protected override void CreateNewXML()
        {
            string errorInfo = "new XML header: " ;
            XmlElement xmlRoot;

            try
            {
                //Add XML header
                XmlDeclaration xmlHeader = m_xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                m_xmlDoc.AppendChild(xmlHeader);

                xmlRoot = m_xmlDoc.CreateElement(m_rootElement);
                XmlElement timeStamp = m_xmlDoc.CreateElement("Time");
                // DateTime.Now is formatted with the current culture.
                timeStamp.InnerText = System.DateTime.Now.ToString();
                xmlRoot.InsertAfter(timeStamp, xmlRoot.LastChild);
                errorInfo = errorInfo + "Time " + timeStamp.InnerText; 
                
                timeStamp = m_xmlDoc.CreateElement("Note");
                timeStamp.InnerText = m_additionalNote;
                xmlRoot.InsertAfter(timeStamp, xmlRoot.LastChild);
                errorInfo = errorInfo + "Note " + timeStamp.InnerText; 

                // The root is attached only after its Time and Note children are in place, and it
                // follows the declaration as the document element.
                m_xmlDoc.AppendChild(xmlRoot);

                //Create an empty xml file if it does not exist.
                //1.  Get the node by the root element name
                xmlRoot = m_xmlDoc.DocumentElement;

                //2.  Make sure the folder of the file exists, then save the file.
                if (!Directory.Exists(p_FileName))
                {
                    // Creates the folder that holds the file so that Save can succeed when the
                    // folder is missing. CreateDirectory does nothing for an existing folder.
                    Directory.CreateDirectory(Path.GetDirectoryName(p_FileName));
                }
                m_xmlDoc.Save(p_FileName);
            }
            catch (Exception e) 
            {
                Log.Instance.LogMsg("Error in CreateNewXML (" + errorInfo + "): " + e.Message, Log.Level.Error);
                throw new System.Exception(e.Message); 
            }
            // On success errorInfo holds the time and the note, e.g. "new XML header: Time ...
            // Note Licence information".
            Log.Instance.LogMsg(errorInfo, Log.Level.Warning);
        }

        public override string ToString()
        {
            // The fields hold element names, so the result reads "XMLAppConfig: UpdateLicenceNr
            // UpdateLicense, SerialNr Serial, HardwareCode HardwareCode, ...".
            string rVal = "XMLAppConfig: ";

            //Licence related
            rVal = rVal + "UpdateLicenceNr " + m_licenseUpdateLicenseNr;
            rVal = rVal + ", SerialNr " + m_licenseSerialNr;
            rVal = rVal + ", HardwareCode " + m_licenseHwCode;
            rVal = rVal + ", Username " + m_licenseUsername;
            rVal = rVal + ", Company " + m_licenseCompanyName;
        

            return rVal;
        }

        #endregion
    }
}
