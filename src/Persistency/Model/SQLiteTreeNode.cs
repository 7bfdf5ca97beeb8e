/*
 * Holds one node of a stored tree: id, name, parent id, key, order and the measurement nodes under
 * it. ToXML builds an XML fragment from the id, the name and each child's own ToXML. ToString
 * lists the scalar fields for logging, and a nested enum names the node kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Persistency.Model
{
    internal class SQLiteTreeNode
    {

        #region Private members

        /// <summary>
        /// Null until assigned; a null value prints as empty text in ToXML and ToString.
        /// </summary>
        private int? m_id = null;
        private string  m_name = null;
        private int? m_parentId = null;
        private int? m_key = null;
        private int? m_order = null;
        /// <summary>
        /// Starts as an empty list. ToXML counts it without a null check, so assign a list rather
        /// than null.
        /// </summary>
        private List<SQLiteMeasNode> m_measNodes = new List<SQLiteMeasNode>();

        #endregion

        #region Public members

        public static string className 
        {
            get { return "SQLiteTreeNode"; }
        }

        public int? p_id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string p_name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int? p_parentId
        {
            get { return m_parentId; }
            set { m_parentId = value; }
        }

        public int? p_key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public int? p_order
        {
            get { return m_order; }
            set { m_order = value; }
        }

        public List<SQLiteMeasNode> p_measNodes
        {
            get { return m_measNodes; }
            set { m_measNodes = value; }
        }

        #endregion

        #region Public methods

        public virtual string ToXML()
        {
            string rVal = string.Format("<TreeNode>");
            rVal += string.Format("<id>{0}</id>", m_id);
            rVal += string.Format("<name>{0}</name>", m_name);

            // The MeasurementNodes wrapper is written only when there is at least one child. For
            // example, id 5, name "Pump" and no children give
            // "<TreeNode><id>5</id><name>Pump</name></TreeNode>" followed by CRLF.
            if (m_measNodes.Count() > 0)
            {
                rVal += string.Format("\r\n<MeasurementNodes>\r\n");
                foreach (SQLiteMeasNode node in m_measNodes)
                {
                    rVal += string.Format("{0}", node.ToXML());
                }
                rVal += string.Format("</MeasurementNodes>\r\n");
            }

            

            rVal += string.Format("</TreeNode>\r\n");
            return rVal;
        }
        public override string ToString()
        {
            return string.Format("SQLiteTreeNode: id {0}, parentID {1}, name {2}, " +
                "key {3}, order {4}", m_id, m_parentId, m_name, m_key, m_order);
        }

        #endregion

        #region TreeNodeTypes
        /// <summary>
        /// Enumeration over node types.
        /// </summary>
        public enum TreeNodeTypes : int
        {
            /// <summary>
            /// Explicit values keep each kind's number fixed even if the members are reordered.
            /// </summary>
            Database = 0,
            TreeNode = 1,
            Measurement = 2,
            None = 3
        };
        #endregion
    }
}
