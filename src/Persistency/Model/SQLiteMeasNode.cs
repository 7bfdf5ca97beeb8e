/*
 * Extends the tree node with a soft id and one list per measurement type, and renders the node as
 * XML text. The lists only have getters, so callers fill them in place, and ToXML then reads them.
 */
using System.Collections.Generic;

namespace Persistency.Model
{
    /// <summary>
    /// Measurement node row (node_key 2) with its soft id and the measurements read for it.
    /// </summary>
    internal class SQLiteMeasNode : SQLiteTreeNode
    {
        #region Private members

        private string m_softId = null;
        /// <summary>
        /// Each list is created with the node, so it is never null and starts empty.
        /// </summary>
        private List<USBasicMeas> m_usBasicList = new List<USBasicMeas>();
        private List<USExtendedMeas> m_usExtendedList = new List<USExtendedMeas>();
        private List<RpmMeas> m_RpmList = new List<RpmMeas>();
        private List<TemperatureMeas> m_TempList = new List<TemperatureMeas>();
        private List<MFLMeas> m_MFLList = new List<MFLMeas>();

        #endregion

        #region Public members

        public string p_softId
        {
            get { return m_softId; }
            set { m_softId = value; }
        }

        public List<USBasicMeas> p_usBasicList
        {
            get { return m_usBasicList; }
        }

        public List<USExtendedMeas> p_usExtendedList
        {
            get { return m_usExtendedList; }
        }

        public List<RpmMeas> p_RpmList
        {
            get { return m_RpmList; }
        }

        public List<TemperatureMeas> p_TempList
        {
            get { return m_TempList; }
        }

        public List<MFLMeas> p_MFLList
        {
            get { return m_MFLList; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Writes the node and, in a Measurements element, the XML of its ultrasound and
        /// temperature measurements; these need their p_xmlCulture set.
        /// </summary>
        public override string ToXML()
        {
            // With no arguments, string.Format only returns the text, so this just opens the
            // element.
            string rVal = string.Format("<MeasurementNode>");
            rVal += string.Format("<id>{0}</id>", p_id);
            rVal += string.Format("<name>{0}</name>", p_name);
            rVal += string.Format("<softId>{0}</softId>", m_softId);

            // Measurement XML is appended in a fixed order: basic ultrasound, then extended
            // ultrasound, then temperature.
            string measurements = string.Empty;
            foreach (USBasicMeas meas in m_usBasicList)
            {
                measurements += meas.ToXML();
            }
            foreach (USExtendedMeas meas in m_usExtendedList)
            {
                measurements += meas.ToXML();
            }
            foreach (TemperatureMeas meas in m_TempList)
            {
                measurements += meas.ToXML();
            }
            // The Measurements element is written only if some measurement produced text. For
            // example, a node with one USBasicMeas gives id, name and softId, then CRLF,
            // Measurements, CRLF, that XML, the closing Measurements tag and CRLF, and then the
            // closing MeasurementNode tag.
            if (measurements != string.Empty)
            {
                rVal += string.Format("\r\n<Measurements>\r\n{0}</Measurements>\r\n", measurements);
            }

            rVal += string.Format("</MeasurementNode>\r\n");
            return rVal;
        }

        #endregion
    }
}
