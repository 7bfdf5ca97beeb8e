/*
 * Holds one temperature measurement: ids, sensor and instrument serials with their calibration
 * times, rms value, timestamp, manual flag and soft id. It can render itself as an XML fragment in
 * a long or short form, or as a text line. Both XML methods read the static p_xmlCulture, so it
 * must be set before either is called. The measurement timestamp is written time first, then date.
 */
using System;
using System.Globalization;

namespace Persistency.Model
{
    class TemperatureMeas
    {
        // static items
        private static CultureInfo m_xmlCulture;

        // general container elements
        private Nullable<int> m_id;
        private Nullable<int> m_nodeId;
        private Nullable<int> m_sensorSerial;
        private Nullable<int> m_instrumentSerial;
        /// <summary>
        /// DateTime fields are not nullable, so an unset calibration time holds DateTime.MinValue.
        /// </summary>
        private DateTime m_instrumentCalibTimestamp;
        private DateTime m_sensorCalibTimestamp;
 
        /// <summary>
        /// A null rms is written by string.Format as an empty string, giving
        /// &lt;rms&gt;&lt;/rms&gt;.
        /// </summary>
        private Nullable<float> m_rms;
        private DateTime m_timestamp;
        private bool m_isManual;
 
        private string m_softId;

        // used for PersistencyFacade
        public static string className
        {
            get { return "TemperatureMeas"; }
        }

        public Nullable<int> p_id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public Nullable<int> p_nodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }

        public DateTime p_timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }

        public Nullable<int> p_sensorSerial
        {
            get { return m_sensorSerial; }
            set { m_sensorSerial = value; }
        }

        public Nullable<int> p_instrumentSerial
        {
            get { return m_instrumentSerial; }
            set { m_instrumentSerial = value; }
        }

        public DateTime p_sensorCalibTimestamp
        {
            get { return m_sensorCalibTimestamp; }
            set { m_sensorCalibTimestamp = value; }
        }

        public DateTime p_instrumentCalibTimestamp
        {
            get { return m_instrumentCalibTimestamp; }
            set { m_instrumentCalibTimestamp = value; }
        }

        public Nullable<float> p_rms
        {
            get { return m_rms; }
            set { m_rms = value; }
        }

        public bool p_isManual
        {
            get { return m_isManual; }
            set { m_isManual = value; }
        }

        public string p_softId
        {
            get { return m_softId; }
            set { m_softId = value; }
        }

        /// <summary>
        /// Shared by all instances; one assignment changes the XML format for every measurement.
        /// </summary>
        public static CultureInfo p_xmlCulture
        {
            get { return m_xmlCulture; }
            set { m_xmlCulture = value; }
        }

        /// <summary>
        /// The long form adds nodeId, isManual and both calibration timestamps to what ToXML
        /// writes.
        /// </summary>
        public string ToXMLExtended()
        {
            // With a short time pattern "HH:mm" the text starts with e.g. "14:05 ", then the short
            // date follows.
            string date = m_timestamp.ToString(m_xmlCulture.DateTimeFormat.ShortTimePattern) + " ";
            date += m_timestamp.ToString(m_xmlCulture.DateTimeFormat.ShortDatePattern);

            string result = string.Format("<TemperatureMeasurement>");
            result += string.Format("<id>{0}</id>", m_id);
            result += string.Format("<nodeId>{0}</nodeId>", m_nodeId);
            result += string.Format("<rms>{0}</rms>", m_rms);
            result += string.Format("<timestamp>{0}</timestamp>", date);
            result += string.Format("<isManual>{0}</isManual>", m_isManual);
            result += string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial);
            result += string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial);
            // Calibration timestamps use DateTime's default ToString, i.e. the current thread
            // culture, not m_xmlCulture.
            result += string.Format("<instrumentCalibration>{0}</instrumentCalibration>", m_instrumentCalibTimestamp);
            result += string.Format("<sensorCalibration>{0}</sensorCalibration>", m_sensorCalibTimestamp);
            // CRLF ends each element so concatenated measurements come out one per line.
            result += string.Format("</TemperatureMeasurement>\r\n");
             
            return result;
        }

        public string ToXML()
        {
            string date = m_timestamp.ToString(m_xmlCulture.DateTimeFormat.ShortTimePattern) + " ";
            date += m_timestamp.ToString(m_xmlCulture.DateTimeFormat.ShortDatePattern);

            string result = string.Format("<TemperatureMeasurement>");
            result += string.Format("<id>{0}</id>", m_id);
            result += string.Format("<rms>{0}</rms>", m_rms);
            result += string.Format("<timestamp>{0}</timestamp>", date);
            result += string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial);
            result += string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial);
            result += string.Format("</TemperatureMeasurement>\r\n");
               
            return result;
        }

        /// <summary>
        /// All values here are formatted with the current culture; null values appear as empty
        /// text.
        /// </summary>
        public override string ToString()
        {
            string content = string.Format("TemperatureMeas: id {0}, nodeId {1}, rms {2}, ", m_id, m_nodeId, m_rms);
            content += string.Format("timestamp {0}, ", m_timestamp);
            content += string.Format("isManual {0}, instSerial {1}, senSerial {2}, instCalib {3}, senCalib {4}", m_isManual, m_instrumentSerial, m_sensorSerial, m_instrumentCalibTimestamp, m_sensorCalibTimestamp);

            return content;
        }
    }
}
