/*
 * Keeps one XmlDocument in memory for a configuration file and lets subclasses read and write its
 * elements by name. OpenDocument must run first. It loads the file, or, on FileNotFoundException,
 * builds a new document through the virtual CreateNewXML and saves it. Reads walk either the
 * root's direct children (ReadElement) or one level deeper into a named section (ReadSubElement).
 * Writes update or append the element and then save the whole document to disk. Each helper logs a
 * failure and rethrows it as a plain Exception that holds only the message.
 */
using System;
using System.IO;
using System.Xml;
using SingletonLogger.Logger;

namespace MiveDor.XML
{
    //Special class for reading configuration values from config file

    internal class XML
    {
        #region Member variables

        /// <summary>
        /// Path passed to Load and Save. The parameterless constructor keeps this relative name, so
        /// it resolves against the process's current directory.
        /// </summary>
        private string m_configFileName = "default.xml";    //Configuration file name
        /// <summary>
        /// CreateNewXML creates the root with this name, and the write methods use it in XPath to
        /// find the root, so it must match the loaded file's root.
        /// </summary>
        protected string m_rootElement = "GARRALIA270DataCollectorConfiguration";    //Name used for root XML element
        protected string m_serialNr = "1234567890";
        /// <summary>
        /// The license subclass writes this text into the Note element of a new file.
        /// </summary>
        protected string m_additionalNote = "Global configuration parameters";
        /// <summary>
        /// Every read and write helper uses this document, and OpenDocument may replace it with a
        /// new instance.
        /// </summary>
        protected XmlDocument m_xmlDoc = new XmlDocument();
        
        #endregion
  
        #region Public methods
        
        public XML()
        {
        }


        /// <summary>
        /// Constructor, takes configuration file name (including path) as parameter.
        /// </summary>
        public XML(string filename)
        {
            m_configFileName = filename;
            m_additionalNote = "XML Object created to read parameters.";
        }

        /// <summary>
        /// Of the three constructors, only this one changes the root name; the other two keep the
        /// default.
        /// </summary>
        public XML(string filename, string root)
        {
            m_configFileName = filename;
            m_rootElement = root;
        }

        /// <summary>
        /// Opens and reads configuration parameters in XML file, 
        /// if no file exists, a new empty file is created.
        /// </summary>
        public virtual void OpenDocument()
        {
            try
            {
                // A null resolver stops Load from fetching external DTDs or entities that the file
                // refers to.
                m_xmlDoc.XmlResolver = null;
                m_xmlDoc.Load(m_configFileName);
                Log.Instance.LogMsg("Opening XML config file " + m_configFileName, Log.Level.Verbose);

            }
            catch (FileNotFoundException)
            {
                // Only a missing file is handled here. A missing folder or malformed XML
                // propagates to the caller.
                Log.Instance.LogMsg("XML config file " + m_configFileName + "not found, creating new file", Log.Level.Warning);
                // A fresh document gives CreateNewXML an empty tree to which it appends the
                // declaration and the root.
                m_xmlDoc = new XmlDocument();
                CreateNewXML();
            }
        }
        #endregion 

        #region Property methods

        /// <summary>
        /// Property for file name.
        /// </summary>
        public string p_FileName
        {
            get { return m_configFileName; }
            set { m_configFileName = value; }
        }
        #endregion

        #region Private methods

        //Method for reading elements in XML file
        private string ReadInElement(XmlNode xmlNode, string name)
        {
            
            // Children with another name, and nodes that are not elements, are skipped. If several
            // children match, the last one's InnerXml wins, and null means none matched.
            string rVal = null;
            try
            {
                foreach ( XmlNode node in xmlNode)
                {
                    if (node.NodeType == XmlNodeType.Element && node.LocalName.Equals(name))
                    {
                        // InnerXml keeps markup and escapes, so <Name>a&amp;b</Name> returns
                        // "a&amp;b", not "a&b".
                        rVal = node.InnerXml;
                    }
                }
            }

            catch (Exception e)
            {
                Log.Instance.LogMsg("Error in ReadInElement: " + e.Message, Log.Level.Error);
                // The new Exception carries only the message; the original exception type and
                // stack trace are not kept.
                throw new System.Exception(e.Message); 
            }

            return rVal;
        }

        //Method for reading subelements in XML file
        protected string ReadSubElement(string element, string name)
        {
            // Assumes OpenDocument has loaded or created the document. With no root element, the
            // foreach below throws.
            XmlElement xmlRoot = m_xmlDoc.DocumentElement;
            string rVal = null;
            try
            {
                foreach ( XmlNode node in xmlRoot)
                {
                    if (node.LocalName.Equals(element))
                    {
                        // Each section with the requested name overwrites rVal. With two <Section>
                        // elements the value comes from the second, and the result is null if that
                        // second section lacks the field.
                        rVal = ReadInElement(node, name);
                    }
                }
            }

            catch (Exception e)
            {
                Log.Instance.LogMsg("Error in ReadSubElement: " + e.Message, Log.Level.Error);
                throw new System.Exception(e.Message); 
            }

            return rVal;
        }


        protected string ReadElement(string element)
        {
            XmlElement xmlRoot = m_xmlDoc.DocumentElement;
            string rVal = null;
            try
            {
                foreach (XmlNode node in xmlRoot)
                {
                    if (node.LocalName.Equals(element))
                    {
                        // Matching uses LocalName only, so a namespace prefix on the element is
                        // ignored.
                        rVal = node.InnerXml;
                    }
                }
            }

            catch (Exception e)
            {
                Log.Instance.LogMsg("Error in ReadElement: " + e.Message, Log.Level.Error);
                throw new System.Exception(e.Message);
            }

            return rVal;
        }


        //Method for writing elements in XML file
        private void WriteInElement(XmlNode xmlNode, string name, string value)
        {
            // Records whether any existing child was updated. Every matching child gets the value,
            // not just the first one.
            bool writtenFlag = false;

            try
            {
                foreach (XmlNode node in xmlNode)
                {
                    if (node.NodeType == XmlNodeType.Element && node.LocalName.Equals(name))
                    {
                        // Setting InnerXml parses value as an XML fragment, so text such as "a<b"
                        // throws and is rethrown below.
                        node.InnerXml = value;
                        writtenFlag = true;
                    }
                }
                if (!writtenFlag)
                {
                    XmlElement element = m_xmlDoc.CreateElement(name);
                    element.InnerXml = value;
                    // When no child matches, the new element is appended as the section's last
                    // child.
                    xmlNode.InsertAfter(element, xmlNode.LastChild);
                }

                // Each write saves the whole document, so N writes in a row mean N file saves.
                m_xmlDoc.Save(m_configFileName);
            }

            catch (Exception e)
            {
                Log.Instance.LogMsg("Error in WriteInElement: " + e.Message, Log.Level.Error);
                throw new System.Exception(e.Message); 
            }
        }

        protected void WriteSubElement(string elementName, string name, string value)
        {
            try
            {
                XmlElement xmlRoot = m_xmlDoc.DocumentElement;
                // This XPath, run from the document, finds the root only when the root's name
                // equals m_rootElement. Otherwise node is null and the next line throws.
                XmlNode node = m_xmlDoc.SelectSingleNode(m_rootElement);
                XmlNode subElement = node.SelectSingleNode(elementName);

                if (subElement == null)    //if the subelement doesn't exist, create it
                {
                    XmlElement newNode = m_xmlDoc.CreateElement(elementName);
                    // The new section is appended at the end of the root. The re-select below then
                    // finds it, because no section of that name existed before.
                    xmlRoot.InsertAfter(newNode, xmlRoot.LastChild);
                }

                subElement = node.SelectSingleNode(elementName);
                // Saving happens inside WriteInElement, so a newly created section reaches disk
                // together with its value.
                WriteInElement(subElement, name, value);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error in WriteSubElement: " + e.Message, Log.Level.Error);
                throw new System.Exception(e.Message); 
            }
        }

        /// <summary>
        /// Sets the inner XML of the root's child elementName, which is created when missing.
        /// </summary>
        protected void WriteElement(string elementName, string value)
        {
            try
            {
                XmlElement xmlRoot = m_xmlDoc.DocumentElement;
                // The path is root/elementName, so it finds only a direct child of a root named
                // m_rootElement. Under any other root name, a new child is appended each time.
                XmlNode element = m_xmlDoc.SelectSingleNode(m_rootElement + "/" + elementName);

                if (element == null)    //if the subelement doesn't exist, create it
                {
                    XmlElement newNode = m_xmlDoc.CreateElement(elementName);
                    xmlRoot.InsertAfter(newNode, xmlRoot.LastChild);
                    element = newNode;
                }

                // The parsed value replaces all existing content of the element.
                element.InnerXml = value;

                m_xmlDoc.Save(m_configFileName);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error in WriteSubElement: " + e.Message, Log.Level.Error);
                throw new System.Exception(e.Message); 
            }
        }

        /// <summary>
        /// Creates empty new configuration file located in the application folder
        /// </summary>
        protected virtual void CreateNewXML()
        {
            // This text is logged at Warning level after a successful save, and is included in the
            // error message on failure.
            string errorInfo = "new XML header: ";
            try
            {
                //Add XML header
                XmlDeclaration xmlHeader = m_xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                m_xmlDoc.AppendChild(xmlHeader);

                // The root starts empty; the write methods add sections and fields later.
                m_xmlDoc.AppendChild(m_xmlDoc.CreateElement(m_rootElement));
              
                // No folder is created here, so Save throws when the file's directory is missing.
                m_xmlDoc.Save(m_configFileName);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error in CreateNewXML (" + errorInfo + "): " + e.Message, Log.Level.Error);
                throw new System.Exception(e.Message); 
            }
            Log.Instance.LogMsg(errorInfo, Log.Level.Warning);
        }
        #endregion

    }
}
