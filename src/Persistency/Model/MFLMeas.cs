/*
 * Holds an MFL measurement's link to its node by id, plus one culture that every MFLMeas shares.
 */
using System;
using System.Globalization;

namespace Persistency.Model
{
    /// <summary>
    /// MFL measurement of a measuring point.
    /// </summary>
    class MFLMeas
    {
        #region Attributes

        /// <summary>
        /// Stays null until a node id is assigned.
        /// </summary>
        private int? m_nodeId = null;

        /// <summary>
        /// Static, so setting p_xmlCulture changes it for every instance; it is null until set.
        /// </summary>
        private static CultureInfo m_xmlCulture = null;

        #endregion

        #region Accessors

        // used for PersistencyFacade
        public static string className
        {
            get { return "MFLMeas"; }
        }

        public int? p_nodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }

        public static CultureInfo p_xmlCulture
        {
            get { return m_xmlCulture; }
            set { m_xmlCulture = value; }
        }

        #endregion
    }
}
