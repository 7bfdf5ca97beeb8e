/*
 * Holds one extended measurement record: ids, sensor and instrument serials, calibration times,
 * rms and peak levels, resonant, filter, mixer and sensitivity settings, and a manual flag.
 * ToXMLExtended writes most fields as an XML fragment, ToXML writes a short subset, and ToString
 * builds a log line. Both XML methods format the main timestamp with the class-wide p_xmlCulture,
 * which must be set before either is called.
 */
using System;
using System.Globalization;

namespace Persistency.Model
{
    class USExtendedMeas
    {

        #region Private members

        private int? m_id = null;
        private int? m_nodeId = null;	
        private int? m_sensorSerial = null;
        private int? m_instrumentSerial =  null;
        /// <summary>
        /// A plain DateTime, so it starts as DateTime.MinValue rather than null when never set.
        /// </summary>
        private DateTime m_instrumentCalibTimestamp;	
        private DateTime m_sensorCalibTimestamp;
        private float? m_rms = null;	
        private float? m_peak = null;	
        private int? m_resonant = null;	
        private int? m_filter = null;	
        private int? m_mixer = null;	
        private int? m_sensitivity = null;
        private DateTime m_timestamp = new DateTime(); // attribute for the time and date that should be displayed.
        private bool m_isManual;
        private string m_softId;
        private int? m_avgrpm = null;

        /// <summary>
        /// Static, so one culture setting applies to every instance. It is null until p_xmlCulture
        /// is assigned.
        /// </summary>
        private static CultureInfo m_xmlCulture;

        #endregion

        #region Public members

        public static string className 
        {
            get { return "USExtendedMeas"; }
        }
        public int? p_id
        {
            get { return m_id;}
            set { m_id = value; }
        }

        public int? p_nodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }

        public DateTime p_timestamp
        {
            get { return m_timestamp; }
            set { m_timestamp = value; }
        }

        public int? p_sensorSerial
        {
            get { return m_sensorSerial;}
            set { m_sensorSerial = value; }
        }

        public int? p_instrumentSerial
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
            get { return m_instrumentCalibTimestamp;}
            set { m_instrumentCalibTimestamp = value; }
        }

        public float? p_rms
        {
            get { return m_rms; }
            set { m_rms = value; }
        }

        public float? p_peak
        {
            get { return m_peak; }
            set { m_peak = value; }
        }

        public int? p_resonant
        {
            get { return m_resonant; }
            set { m_resonant = value; }
        }

        public int? p_mixer
        {
            get { return m_mixer; }
            set { m_mixer = value; }
        }

        public int? p_filter
        {
            get { return m_filter; }
            set { m_filter = value; }
        }

        public int? p_sensitivity
        {
            get { return m_sensitivity; }
            set { m_sensitivity = value; }
        }

        public bool p_isManual
        {
            set { m_isManual = value; }
            get { return m_isManual; }
        }

        public string p_softId
        {
            set { m_softId = value; }
            get { return m_softId; }
        }

        public int? p_avgrpm
        {
            get { return m_avgrpm; }
            set { m_avgrpm = value; }
        }

         public static CultureInfo p_xmlCulture
        {
            get { return USExtendedMeas.m_xmlCulture; }
            set { USExtendedMeas.m_xmlCulture = value; }
        }

        public string ToXMLExtended()
        {
            // The time comes before the date: with en-US, a 14:05 timestamp starts with "2:05 PM "
            // and is followed by the short date. A null m_xmlCulture throws NullReferenceException
            // here.
            string date = m_timestamp.ToString(USExtendedMeas.m_xmlCulture.DateTimeFormat.ShortTimePattern) + " ";
            date += m_timestamp.ToString(USExtendedMeas.m_xmlCulture.DateTimeFormat.ShortDatePattern);
                        
            string rVal = string.Format("<USExtendedMeasurement>");
            rVal += string.Format("<id>{0}</id>", m_id);
            rVal += string.Format("<nodeId>{0}</nodeId>", m_nodeId);
            // Null values print as empty elements. rms and peak use the thread's current culture,
            // so the decimal separator can be a comma.
            rVal += string.Format("<rms>{0}</rms>", m_rms);
            rVal += string.Format("<peak>{0}</peak>", m_peak);
            rVal += string.Format("<resonant>{0}</resonant>", m_resonant);
            rVal += string.Format("<filter>{0}</filter>", m_filter);
            rVal += string.Format("<mixer>{0}</mixer>", m_mixer);
            // m_sensitivity is written under the amplification tag, the same label that ToString
            // uses.
            rVal += string.Format("<amplification>{0}</amplification>", m_sensitivity);
            rVal += string.Format("<avgrpm>{0}</avgrpm>", m_avgrpm);
            rVal += string.Format("<timestamp>{0}</timestamp>", date);
            rVal += string.Format("<isManual>{0}</isManual>", m_isManual);
            rVal += string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial);
            rVal += string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial);
            // Calibration times use default DateTime formatting in the current culture, not
            // p_xmlCulture.
            rVal += string.Format("<instrumentCalibration>{0}</instrumentCalibration>", m_instrumentCalibTimestamp);
            rVal += string.Format("<sensorCalibration>{0}</sensorCalibration>", m_sensorCalibTimestamp);

            rVal += string.Format("</USExtendedMeasurement>\r\n");
            return rVal;
        }

        /// <summary>
        /// Formats the timestamp the same way as ToXMLExtended, but writes only the id, rms, peak,
        /// timestamp and the two serials.
        /// </summary>
        public string ToXML() 
        {
            string date = m_timestamp.ToString(USExtendedMeas.m_xmlCulture.DateTimeFormat.ShortTimePattern) + " ";
            date += m_timestamp.ToString(USExtendedMeas.m_xmlCulture.DateTimeFormat.ShortDatePattern);
                        
            string rVal = string.Format("<USExtendedMeasurement>");
            rVal += string.Format("<id>{0}</id>", m_id);
            rVal += string.Format("<rms>{0}</rms>", m_rms);
            rVal += string.Format("<peak>{0}</peak>", m_peak);
            rVal += string.Format("<timestamp>{0}</timestamp>", date);
            rVal += string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial);
            rVal += string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial);
            rVal += string.Format("</USExtendedMeasurement>\r\n");
            return rVal;
        }

        public override string ToString()
        {
            // Null fields appear as blank text, e.g. "rms , peak".
            string rVal = string.Format("USExtendedMeas: id {0}, nodeId {1}, rms {2}, peak {3}, resonant {4}, filter {5}, mixer {6}, amplification {7}, ",
                                        m_id, m_nodeId, m_rms, m_peak, 
                                        m_resonant, m_filter, m_mixer, m_sensitivity);
            rVal += string.Format("timestamp {0}, ", m_timestamp);
            rVal += string.Format("isManual {0}, instSerial {1}, senSerial {2}, instCalib {3}, senCalib {4}", 
                                  m_isManual, m_instrumentSerial, m_sensorSerial, 
                                  m_instrumentCalibTimestamp, m_sensorCalibTimestamp);
            return rVal;
        }

        #endregion
    }
}
