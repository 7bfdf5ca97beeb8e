/*
 * Holds one ultrasound measurement and renders it as an XML fragment, in a full or a reduced form,
 * or as a log line. Both XML forms format the timestamp through the static culture shared by every
 * instance. BLShared.SetUICulture assigns that culture, so it must run before either XML method is
 * called.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.Windows.Forms;



namespace Persistency.Model
{
	/// <summary>
	/// PK : id.
	/// </summary>
	internal class USBasicMeas
	{
		#region Attributes

		private int? m_id = null;
		private int? m_nodeId = null;
		private int? m_sensorSerial = null;
		private int? m_instrumentSerial = null;
		private DateTime m_instrumentCalibTimestamp;
		private DateTime m_sensorCalibTimestamp;
		private float? m_rms = null;
		private float? m_peak = null;
		private int? m_resonant = null;
		private int? m_filter = null;
		private int? m_mixer = null;
		private int? m_sensitivity = null;
		private DateTime m_timestamp;
		private bool m_isManual = false;
		private string m_softId;

		/// <summary>
		/// Static, so one assignment applies to every instance; it stays null until set, and both
		/// XML methods dereference it.
		/// </summary>
		private static CultureInfo m_xmlCulture = null;
		#endregion


		#region Accessors

		public static String className
		{
			get { return "USBasicMeas"; }
		}

		public int? p_id
		{
			get { return m_id; }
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
			get { return m_sensorSerial; }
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
			get { return m_instrumentCalibTimestamp; }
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
			get { return m_isManual; }
			set { m_isManual = value; }
		}

		public string p_softId
		{
			get { return m_softId; }
			set { m_softId = value; }
		}


/// <summary>
/// Assigned from BLShared.CurrentCulture, whose getter first rewrites the short time pattern, so
/// these measures see the configured or derived short time format.
/// </summary>
public static CultureInfo p_xmlCulture
{
	get { return m_xmlCulture; }
	set { m_xmlCulture = value; }
}

		#endregion

		#region Methods

		/// <summary>
		/// Return the XML representation of the us measure.
		/// </summary>
		/// <returns> xml string </returns>
		public string ToXMLExtended()
		{
			//On recupere la date au bon format pour le fichier xml
			String date = m_timestamp.ToString(m_xmlCulture.DateTimeFormat.ShortTimePattern) + " ";
			// The result is time first, then a space, then the date; with patterns "HH:mm" and
			// "dd/MM/yyyy" it reads like "14:05 03/03/2024" in that order.
			date += m_timestamp.ToString(m_xmlCulture.DateTimeFormat.ShortDatePattern);

			//on mets les measures au format XML
			string rVal = string.Format("<USBasicMeasurement>");
			// Nullable fields that are null format as empty text, giving elements such as
			// "<id></id>" rather than a missing tag.
			rVal += string.Format("<id>{0}</id>", m_id);
			rVal += string.Format("<nodeId>{0}</nodeId>", m_nodeId);
			// string.Format is called without a format provider, so floats use the thread's
			// current culture, not m_xmlCulture; under a culture with a decimal comma, 1.5 is
			// written as "1,5".
			rVal += string.Format("<rms>{0}</rms>", m_rms);
			rVal += string.Format("<peak>{0}</peak>", m_peak);
			rVal += string.Format("<resonant>{0}</resonant>", m_resonant);
			rVal += string.Format("<filter>{0}</filter>", m_filter);
			rVal += string.Format("<mixer>{0}</mixer>", m_mixer);
			rVal += string.Format("<amplification>{0}</amplification>", m_sensitivity); // Sensitivity or Amplification
			rVal += string.Format("<timestamp>{0}</timestamp>", date);
			// A bool formats as "True" or "False".
			rVal += string.Format("<isManual>{0}</isManual>", m_isManual);
			rVal += string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial);
			rVal += string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial);
			// The calibration timestamps use the default DateTime format of the thread's culture,
			// not the configured date and time patterns used for timestamp.
			rVal += string.Format("<instrumentCalibration>{0}</instrumentCalibration>", m_instrumentCalibTimestamp);
			rVal += string.Format("<sensorCalibration>{0}</sensorCalibration>", m_sensorCalibTimestamp);
			// Each record ends with CRLF, so concatenating several records gives one measurement
			// per line.
			rVal += string.Format("</USBasicMeasurement>\r\n");

			return rVal;
		}
		
		/// <summary>
		/// Return the XML representation of the Ultrasound approved measure.
		/// </summary>
		/// <returns> xml string </returns>
		public string ToXML()
		{
			//On recupere la date au bon format pour le fichier xml
			String date = m_timestamp.ToString(m_xmlCulture.DateTimeFormat.ShortTimePattern) + " ";
			// Uses the same time-then-date layout as ToXMLExtended, so both forms write identical
			// timestamp text.
			date += m_timestamp.ToString(m_xmlCulture.DateTimeFormat.ShortDatePattern);

			//on mets les measures au format XML
			string rVal = string.Format("<USBasicMeasurement>");
			// Only id, rms, peak, timestamp and the two serials are written; node, settings,
			// isManual and calibration data are left out.
			rVal += string.Format("<id>{0}</id>", m_id);
			rVal += string.Format("<rms>{0}</rms>", m_rms);
			rVal += string.Format("<peak>{0}</peak>", m_peak);
			rVal += string.Format("<timestamp>{0}</timestamp>", date);
			rVal += string.Format("<instrumentSerial>{0}</instrumentSerial>", m_instrumentSerial);
			rVal += string.Format("<sensorSerial>{0}</sensorSerial>", m_sensorSerial);
			rVal += string.Format("</USBasicMeasurement>\r\n");

			return rVal;
		}

		/// <summary>
		/// Return the string representation of the us measure.
		/// </summary>
		/// <returns> string </returns>
		public override string ToString()
		{
			// Does not use m_xmlCulture, so it can be called before the culture is set; the
			// timestamps use their default culture formatting.
			string rVal = string.Format("USBasicMeas: id {0}, nodeId {1}, rms {2}, peak {3}, resonant {4}, filter {5}, mixer {6}, amplification {7}, ",
								m_id, m_nodeId, m_rms, m_peak, m_resonant, m_filter, m_mixer, m_sensitivity);
			rVal += string.Format("timestamp {0}, ", m_timestamp);
			rVal += string.Format("isManual {0}, instSerial {1}, senSerial {2}, instCalib {3}, senCalib {4}",
								  m_isManual, m_instrumentSerial, m_sensorSerial, m_instrumentCalibTimestamp, m_sensorCalibTimestamp);
			return rVal;
		}

        #endregion
    
	}
}
