using System;
using System.Xml;
using System.IO;


/// <summary>
/// <para>Every class in which one wants to incorporate a read or write from 
/// an xmlfile, this class should be inherited. It stores all data internally, 
/// thus the read and write should be called after the data analysis finished.</para> 
/// 
/// 
/// <para>Another note: This object is only to generate an config file for an 
/// application!! So if you use a string, you use it only for import. exporting and 
/// storing in/out the database, as the class does not know when you enter/read a value, 
/// so it might have been initiated also with a '0'/'30'/'false'</para> 
/// </summary>


///simple to use initiation;
///XMLReadWrite.SetParameter("COMMENT", "no_comment");  //SetCOMMENT("no_comment");

///simple to use grab;
///m_comments = XMLReadWrite.GetParameter("COMMENT"); //GetCOMMENT();

namespace MiveDor.Base_Classes.XML
{
    /// <summary>
    /// Base for config classes that keep an XML document in memory. OpenDocument must run before
    /// any Read or Write, since those use DocumentElement. Every write saves the whole file.
    /// </summary>
    class XMLReadWrite
    {
        private string          m_configFileName = ("default.xml");  // storage of the config file, overwritten in contructor
        protected string        m_serialNr = ("1234567890"); // identifier of am board, can be overwritten
        protected string        m_rootElement = ("UltraWaveAnalysisConfiguration"); // root name an essential part of the xml
        protected string        m_additionalNote = ("Global configuration parameters"); // just a comment
        protected XmlDocument   m_xmlDoc = new XmlDocument(); // internal xml document

        // constructors
        public XMLReadWrite()
        { }
        /// <summary>
        /// Keeps the default root name; WriteSubElement fails when the file's root differs from
        /// m_rootElement.
        /// </summary>
        public XMLReadWrite(string filename)
        {
            m_configFileName = filename;
            m_additionalNote = ("XML Object created to read parameters.");
        }
        public XMLReadWrite(string filename, string root)
        {
            m_configFileName = filename;
            m_rootElement = root;
        }

        // open xml document
        public virtual void OpenDocument()         
        {
            try                                   
            {
                // Other load failures, such as malformed XML, are not caught and reach the caller.
                m_xmlDoc.Load(m_configFileName);        // open the file containing the config
                SingletonLogger.Logger.Log.Instance.LogMsg("Opening XML config file " + m_configFileName, SingletonLogger.Logger.Log.Level.Verbose); // log
            }
            // if directory not found
            catch (System.IO.DirectoryNotFoundException e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("XML config file " + m_configFileName + "not found, creating new file\n" + e.Message, SingletonLogger.Logger.Log.Level.Warning); // log
                // Replaced so CreateNewXML starts from an empty document; it appends a declaration
                // and a root, which a document may hold only once.
                m_xmlDoc = new XmlDocument(); 
                CreateNewXML();  // create 
            }
            // if not file not found (fileLoad exception)
            catch (System.IO.FileNotFoundException)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("XML config file " + m_configFileName + "not found, creating new file", SingletonLogger.Logger.Log.Level.Warning); // log
                m_xmlDoc = new XmlDocument(); 
                CreateNewXML(); // create
            }
        }

        /// <summary>
        /// Changing the name does not reload; the next write saves the current document under the
        /// new name.
        /// </summary>
        public string p_FileName 
        {
            get { return m_configFileName; }
            set { m_configFileName = value;}
        }

        // read xml an return element
        private string ReadInElement(XmlNode xmlNode, string name)
        {
            string sValue = null;
            try
            {
                // Only direct children are searched. With duplicates the last match wins, and null
                // means no match.
                foreach (XmlNode s in xmlNode)
                {
                    if ((s.NodeType == XmlNodeType.Element) && (s.LocalName.Equals(name)))
                    {
                        // InnerXml returns markup, so escaped characters stay escaped; a stored
                        // a&b comes back as a&amp;b.
                        sValue = s.InnerXml;
                    }
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error in ReadInElement: " + e.Message, SingletonLogger.Logger.Log.Level.Error); // log
                throw new Exception(e.Message);
            }
            return sValue;
        }
        protected string ReadSubElement(string element, string name)
        {
            XmlElement rootNode = m_xmlDoc.DocumentElement;
            string value=null;
            try
            {

                foreach (XmlNode n in rootNode)
                {                   
                    // LocalName ignores any namespace prefix; matching is case-sensitive.
                    if (n.LocalName.Equals(element))
                    {                        
                        value=ReadInElement(n, name);                         
                    }
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error in ReadSubElement: " + e.Message, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception(e.Message);
            }
            return value;
        }
        protected string ReadElement(string element)
        {

            XmlElement rootNode = m_xmlDoc.DocumentElement;
            string value=null;
            try
            {

                foreach (XmlNode n in rootNode)
                {
                    if (n.LocalName.Equals(element))
                    {                        
                        value =  n.InnerXml; 
                    }
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error in ReadElement: " + e.Message, SingletonLogger.Logger.Log.Level.Error); // log
                throw new Exception(e.Message);
            }
            return  value;
        } 

        // write to xml
        private void WriteInElement(XmlNode xmlNode, string name, string value)
        {
            bool written = false;
            try
            {
                foreach (XmlNode n in xmlNode)
                {
                    if ((n.NodeType == XmlNodeType.Element) && (n.LocalName.Equals(name)))
                    {
                    // Every matching child is overwritten, while reads return only the last one.
                    n.InnerXml = value;
                    written = true;
                    }
                }

                if (!written)
                {
                    XmlElement newElem = m_xmlDoc.CreateElement(name);
                    // Setting InnerXml parses value as XML, so text containing < or & must be
                    // well-formed markup or this throws.
                    newElem.InnerXml = value;
                    xmlNode.InsertAfter(newElem, xmlNode.LastChild);
                }

                // Each write saves the whole document to m_configFileName.
                m_xmlDoc.Save(m_configFileName);
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error in WriteInElement: " + e.Message, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception(e.Message);
            }
        }
        protected void WriteSubElement(string elementName, string name, string value)
        {
            //run through the nodes of the xml
            try
            {
                XmlElement rootNode = m_xmlDoc.DocumentElement;
                // XPath from the document node: the root must be named exactly m_rootElement, or
                // targetNode is null and the write throws.
                XmlNode targetNode = m_xmlDoc.SelectSingleNode(m_rootElement);
                // First match here, whereas ReadSubElement takes the last.
                XmlNode targetSubNode = targetNode.SelectSingleNode(elementName);
                if (targetSubNode == null)
                {
                    XmlElement newElem = m_xmlDoc.CreateElement(elementName);
                    rootNode.InsertAfter(newElem, rootNode.LastChild);
                }
                // Queried again so a just-created element is found.
                targetSubNode = targetNode.SelectSingleNode(elementName);
                WriteInElement(targetSubNode, name, value);
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error in WriteSubElement: " + e.Message, SingletonLogger.Logger.Log.Level.Error); // log
                throw new Exception(e.Message);
            }
        }
        protected void WriteElement(string elementName, string value)
        {
            //run through the nodes of the xml
            try
            {
                XmlElement rootNode = m_xmlDoc.DocumentElement;
                // The element is a direct child of the root, as ReadElement reads it.
                XmlNode targetNode = m_xmlDoc.SelectSingleNode(m_rootElement + "/" + elementName);
                if (targetNode == null)
                {
                    XmlElement newElem = m_xmlDoc.CreateElement(elementName);
                    rootNode.InsertAfter(newElem, rootNode.LastChild);
                    targetNode = newElem;
                }
               
                targetNode.InnerXml = value;

                m_xmlDoc.Save(m_configFileName);
            }

            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error in WriteSubElement: " + e.Message, SingletonLogger.Logger.Log.Level.Error); // log
                throw new Exception(e.Message);
            }
        }

        // these things needed for any xml
        protected virtual void CreateNewXML()
        {
            string s = ("new XML header: ");
            try
            {
                // Called on an empty document; overrides must keep a single declaration and root.
                XmlDeclaration xmlDec = m_xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                m_xmlDoc.AppendChild(xmlDec);

                XmlElement rootNode;
                rootNode = m_xmlDoc.CreateElement(m_rootElement);
                m_xmlDoc.AppendChild(rootNode);

                //at runtime this overwrites the file.
                string directory = Path.GetDirectoryName(m_configFileName);
                // An empty directory means a bare file name in the current directory, which needs
                // no creation.
                if (!String.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                // Overwrites any file at that path.
                m_xmlDoc.Save(m_configFileName);          
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error in CreateNewXML (" + s + "): " + e.Message, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception(e.Message);
            }
            SingletonLogger.Logger.Log.Instance.LogMsg(s, SingletonLogger.Logger.Log.Level.Warning);
        }  

    }
}
