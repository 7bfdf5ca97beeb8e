using System;
using System.Collections.Generic;

namespace SingletonLogger.Logger.Persistency.Model.Filters
{
    /// <summary>
    /// Filter object for Get methods on the PersistenceFacade.
    /// </summary>
    class NodeIDListFilter
    {
        /// <summary>
        /// List of NodeIDS.
        /// </summary>
        private string[] m_NodeIDList;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="NodeIDS">List of NodeIDS using wich the query must be filtered.</param>
        public NodeIDListFilter(String[] NodeIDS)
        {
            // The array is stored as given, without a copy, so later changes to it by the caller
            // show through this filter.
            m_NodeIDList = NodeIDS;
        }

        /// <summary>
        /// Public getter for type.
        /// </summary>
        public String[] p_NodeIDList
        {
            get
            {
                return m_NodeIDList;
            }
        }
    }
}
