using System;
using System.IO;
using SingletonLogger.Logger;
using MiveDor.Base;
using MiveDor.Tools;

namespace MiveDor.XML
{
    /// <summary>
    /// Reads and writes the application settings (language, time format, date format and unit) in
    /// the settings file of the data folder, creating the folder and the file when missing.
    /// </summary>
    internal class XMLAppConfig : XML
    {
        #region Member variables

        //Member variables for the application settings
        private string m_applicationElement = "ApplicationParameters";

        private string m_language = "Language";
        private string m_timeFormat = "TimeFormat";
        private string m_dateFormat = "DateFormat";
        private string m_unit = "Unit";

        #endregion

        #region Public methods

        public XMLAppConfig()
            : base(BLShared._DataDumpFolder + "\\settings.xml")
        {
            m_additionalNote = "Application settings";
        }

        /// <summary>
        /// The base class creates a missing file but not a missing folder, so the folder is
        /// created first.
        /// </summary>
        public override void OpenDocument()
        {
            if (!Directory.Exists(BLShared._DataDumpFolder))
            {
                Directory.CreateDirectory(BLShared._DataDumpFolder);
            }
            base.OpenDocument();
        }

        #endregion

        #region Application parameters

        /// <summary>
        /// Throws when the file holds no value for one of the settings (a new file holds none), so
        /// that the caller falls back to the defaults.
        /// </summary>
        public void LoadApplicationParameters(ref AppConfig apc)
        {
            OpenDocument();

            apc.p_language = ReadSubElement(m_applicationElement, m_language);
            apc.p_timeFormat = ReadSubElement(m_applicationElement, m_timeFormat);
            apc.p_dateFormat = ReadSubElement(m_applicationElement, m_dateFormat);
            apc.p_unit = ReadSubElement(m_applicationElement, m_unit);

            if (String.IsNullOrEmpty(apc.p_language) || String.IsNullOrEmpty(apc.p_timeFormat) ||
                String.IsNullOrEmpty(apc.p_dateFormat) || String.IsNullOrEmpty(apc.p_unit))
            {
                throw new Exception("Application settings missing in " + p_FileName);
            }

            Log.Instance.LogMsg("Reading: " + ToString(apc), Log.Level.Verbose);
        }

        /// <summary>
        /// Write failures are only logged, like those of the licence file.
        /// </summary>
        public void StoreApplicationParameters(AppConfig apc)
        {
            try
            {
                OpenDocument();

                WriteSubElement(m_applicationElement, m_language, apc.p_language);
                WriteSubElement(m_applicationElement, m_timeFormat, apc.p_timeFormat);
                WriteSubElement(m_applicationElement, m_dateFormat, apc.p_dateFormat);
                WriteSubElement(m_applicationElement, m_unit, apc.p_unit);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("Error writing application parameters: " + e.Message, Log.Level.Error);
            }
            Log.Instance.LogMsg("Writing: " + ToString(apc), Log.Level.Verbose);
        }

        #endregion

        #region Private methods

        private string ToString(AppConfig apc)
        {
            return "XMLAppConfig: Language " + apc.p_language + ", TimeFormat " + apc.p_timeFormat +
                   ", DateFormat " + apc.p_dateFormat + ", Unit " + apc.p_unit;
        }

        #endregion
    }
}
