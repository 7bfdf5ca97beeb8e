/*
 * Creates a dated XML report file in a per-instrument subfolder under the data dump Reports
 * folder, then appends text to it. CreateReportFile must run first. It picks the subfolder from
 * the serial, creating both folders, and m_ReportPath is set along the way. If a file of that name
 * exists, it asks whether to overwrite or pick another name, then opens the writer that DumpMsg,
 * Terminate and ViewDump rely on. RemoveReportFile deletes the file at the same path afterwards.
 * Deactivate only clears the flag exposed by p_Status.
 */
using System;
using System.Resources;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using MiveDor.Tools;

namespace MiveDor.Base
{
    class FileWriter
    {
        /// <summary>
        /// Full path of the report; set by CreateReportFile and read by RemoveReportFile, ViewDump,
        /// ToString and p_FileName.
        /// </summary>
        private string m_FileName;
        /// <summary>
        /// Set only when a serial is given, so it stays null for the "Unknown" subfolder.
        /// </summary>
        private string m_InstrumentSerial;
        private FileStream m_ReportStream;
        /// <summary>
        /// Null until CreateReportFile opens the file; DumpMsg checks for that, Terminate does not.
        /// </summary>
        private StreamWriter m_ReportWriter;
        /// <summary>
        /// Filled in by CreateSubFolder; the save dialog starts here and a chosen file must stay in
        /// exactly this folder.
        /// </summary>
        private string m_ReportPath = string.Empty;
        // Subfolder of the report folder, created based on the instrument serial
        private string m_SubFolderName = string.Empty;

        // use hard coded string manager 
        ResourceManager hcMessages = new ResourceManager("MiveDor.Strings.HarcodedStrings", Assembly.GetExecutingAssembly());
        
        // Reportfile parameters.
        private string m_ReportFolderName = BLShared._DataDumpFolder + "\\Reports";
        /// <summary>
        /// Starts true; Deactivate sets it false through p_Status.
        /// </summary>
        private bool m_activated = true; 

        public FileWriter()
        {
        }

        /// <summary>
        /// Returns true once the file is open, and false only when the user declines to overwrite
        /// and then cancels the save dialog. It throws when the dialog picks another folder.
        /// </summary>
        public bool CreateReportFile(int? instrumentSerial)
        {
            // default filename : "report <date>".xml
            string newFilenameMask = "report {0}.xml";

            // replace / by - for creation of valid long file name
            string filename = string.Format(newFilenameMask, DateTime.Now.ToString(BLShared.CurrentCulture.DateTimeFormat.ShortDatePattern));
            // A short date pattern such as "M/d/yyyy" produces slashes, which a Windows path would
            // read as folder separators, so they become dashes.
            filename = filename.Replace('/', '-');

            // Generate subfolder name based on the instrument serial
            if (!instrumentSerial.HasValue)
            {
                // With no serial the report goes to Reports\Unknown and m_InstrumentSerial keeps
                // its old value.
                m_SubFolderName = "Unknown";
            }
            else
            {
                // A serial of 1234 gives the subfolder "1234".
                m_SubFolderName = instrumentSerial.ToString();
                m_InstrumentSerial = m_SubFolderName;
            }

            // Create Folder before the FullFileName is generated.
            CreateReportFolder();
            if (m_SubFolderName == string.Empty)
            {
                throw new Exception("No instrument serial number given.");
            }
            // For serial 1234 this yields <dump folder>\Reports\1234\report <date>.xml;
            // CreateSubFolder must follow because it derives m_ReportPath from the same subfolder
            // name.
            m_FileName = m_ReportFolderName + '\\' + m_SubFolderName.Replace('/', '\\') + '\\' + filename;
            // Create sub folder if it does not exist 
            CreateSubFolder();

            // check existence of filename
            if (File.Exists(m_FileName))
            {
                // Both resource texts may hold a literal backslash-n, which is turned into a real
                // line break; answering Yes keeps m_FileName, so FileMode.Create below overwrites
                // the old file.
                DialogResult result = MessageBox.Show(string.Format(hcMessages.GetString("String3", BLShared.CurrentUICulture).Replace("\\n", "\n"), filename), 
                                    hcMessages.GetString("String4", BLShared.CurrentUICulture).Replace("\\n", "\n"),
                                    MessageBoxButtons.YesNo);

                if (result == DialogResult.No)
                {
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                    saveFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                    saveFileDialog1.InitialDirectory = m_ReportPath;

                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        string newFilename = Path.GetFileName(saveFileDialog1.FileName);
                        string newFilePath = Path.GetDirectoryName(saveFileDialog1.FileName);
                        // A plain string comparison, so the directory returned by the dialog must
                        // match m_ReportPath character for character.
                        if (newFilePath != m_ReportPath)
                        {
                            throw new Exception("The report file must remain within the given path for layout reasons.");
                        }

                        //Update filename, ensure new file remains in the right path.
                        m_FileName = m_ReportFolderName + '\\' + m_SubFolderName + '\\' + newFilename;
                    }
                    else
                    {
                        // Nothing is opened, so the writer fields keep whatever they held before.
                        return false;
                    }
                }
            }

            // FileMode.Create truncates an existing file, which is what the Yes answer above
            // relies on.
            m_ReportStream = new FileStream(m_FileName, FileMode.Create);
            m_ReportWriter = new StreamWriter(m_ReportStream);

            return true;
        }
 
        /// <summary>
        /// Creates the whole Reports path if it is missing; any failure from Directory reaches the
        /// caller.
        /// </summary>
        public void CreateReportFolder()
        {
            try
            {
                if (!Directory.Exists(m_ReportFolderName))
                {
                    Directory.CreateDirectory(m_ReportFolderName);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Needs m_SubFolderName set first, since m_ReportPath is built from it; CreateDirectory
        /// also creates missing parent folders.
        /// </summary>
        public void CreateSubFolder()
        {
            try
            {
                // Check / create sub folder
                m_ReportPath = m_ReportFolderName + '\\' + m_SubFolderName;
                if (!Directory.Exists(m_ReportPath))
                {
                    Directory.CreateDirectory(m_ReportPath);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void RemoveReportFile()
        {
            try
            {
                // File.Exists returns false for a null path, so a call before CreateReportFile
                // deletes nothing.
                if (Directory.Exists(m_ReportFolderName) && File.Exists(m_FileName))
                {
                    File.Delete(m_FileName);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Closing the writer also closes m_ReportStream; calling this before CreateReportFile
        /// fails on the null writer.
        /// </summary>
        public void Terminate()
        {
            m_ReportWriter.Close();
        }

        /// <summary>
        /// Writes the text as given, with no line break added, and flushes each time so the file on
        /// disk is current even without Terminate. An IOException is replaced by a plain Exception
        /// carrying only its message.
        /// </summary>
        public void DumpMsg(string logMessage)
        {
            try
            {
                if (m_ReportWriter != null)
                {
                    m_ReportWriter.Write(logMessage);
                    m_ReportWriter.Flush();
                }
            }
            catch (IOException e)
            {
                throw new Exception(e.Message);
            }
        }

        public void Deactivate()
        {
            this.p_Status = false;
        }

        public void ViewDump()
        {
            Process p = new Process();
            p.StartInfo.FileName = "iexplore.exe";
            // The path is quoted because the default file name contains a space.
            p.StartInfo.Arguments = "\"" + m_FileName + "\"";
            p.Start();
        }

        public override string ToString()
        {
            return string.Format("FileWriter object: m_FileName '{0}'", m_FileName);
        }

        public string p_FileName
        {
            get { return this.m_FileName; }
        }
        
        public string p_InstrumentSerial
        {
            get { return this.m_InstrumentSerial; }
        }

        public bool p_Status
        {
            get { return m_activated; }
            set { m_activated = value; }
        }
    }
}
