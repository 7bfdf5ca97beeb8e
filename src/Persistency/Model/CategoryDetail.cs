/*
 * Holds one category detail record as plain properties with no logic: a record id, the node it
 * belongs to, an interval type and interval length, and a soft id string. Numeric values are
 * nullable, so an unset value stays null rather than zero.
 */
using System;
using System.Data.SQLite;
using System.Windows.Forms;


namespace Persistency.Model
{
	/// <summary>
	/// PK : id.
	/// </summary>
	internal class CategoryDetail
	{

		#region Enum

		/// <summary>
		/// The properties below store the interval type as a nullable int, not as this enum, so any
		/// mapping between the two is up to the caller.
		/// </summary>
		public enum IntervalTypes { Daily, Weekly, Monthly, None };
		#endregion

		#region Attributes

		private int? m_id = null;
		private int? m_nodeId = null;
		private int? m_intervalType = null;
		private int? m_interval = null;
		private string m_softId;

		#endregion
			

		#region Accessors
		public static String className
		{
			get { return "CategoryDetail"; }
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

		public int? p_intervalType
		{
			get { return m_intervalType; }
			set { m_intervalType = value; }
		}

		public int? p_interval
		{
			get { return m_interval; }
			set { m_interval = value; }
		}

		public string p_softId
		{
			get { return m_softId; }
			set { m_softId = value; }
		}

		#endregion

	}
}
