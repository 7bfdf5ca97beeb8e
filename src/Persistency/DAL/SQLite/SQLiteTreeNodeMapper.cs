/*
 * Reads and inserts tree nodes in the node table that this mapper shares with the measurement-node
 * mapper it holds. Get selects the rows with the tree-node key. While the facade's CallDepth is
 * still below LazynessLevel, Get also asks the facade for each node's measurement nodes, so call
 * nesting limits how deep a load goes. Set inserts one row, RecreateTable is handed to the
 * measurement-node mapper, and CloseDatabase closes both connections. The entity-filtered gets,
 * the GUID get and both removes always throw.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

using Persistency.Model;

namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// Maps SQLiteTreeNode objects to the rows of tbl_mast_nodes with node_key 1 (TreeNode).
    /// </summary>
    class SQLiteTreeNodeMapper : PersistenceLayerMapper
    {
        #region members

        /// <summary>
        /// Name of the mapped class
        /// </summary>
        private static string m_className = SQLiteTreeNode.className;

        /// <summary>
        /// Static copy of SQLiteTreeNode.className, readable without an instance.
        /// </summary>
        public static string className
        {
            get { return m_className; }
        }

        #endregion

        #region private members

        /// <summary>
        /// This mapper's own connection wrapper, used for the select and the insert.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// mapper of the measurement nodes, which owns the shared table.
        /// </summary>
        private MeasNodeMapper m_nodeTable;

        /// <summary>
        /// database table name, shared with the measurement nodes.
        /// </summary>
        private string m_tableName = "tbl_mast_nodes";

        #endregion

        #region constructors and destructors

        /// <summary>
        /// The parameterless form builds the DAL and the measurement-node mapper through their
        /// parameterless constructors.
        /// </summary>
        public SQLiteTreeNodeMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
            m_nodeTable = new MeasNodeMapper();
        }

        /// <summary>
        /// The same database name goes to both, so this mapper and the measurement-node mapper work
        /// on one file and one shared table.
        /// </summary>
        public SQLiteTreeNodeMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
            m_nodeTable = new MeasNodeMapper(database);
        }

        #endregion

        #region IPersistenceLayerMapper Members

        /// <summary>
        /// Reads all tree nodes. While CallDepth is below LazynessLevel each node gets the
        /// measurement nodes stored under it.
        /// </summary>
        public override List<object> Get()
        {
            List<object> returnList = new List<object>();
            SQLiteDataReader sqliteReader = null;

            // CallDepth is raised before the query and lowered in finally, so an exception still
            // restores it. Example: if CallDepth was 0 and LazynessLevel is 2, it is 1 during the
            // check below, 1 < 2, and measurement nodes are loaded. A call made at depth 1 reaches
            // 2 and skips them.
            PersistenceFacade.GetInstance.CallDepth++;
            // Only the table name is formatted into the SQL; the key goes in as the bound
            // parameter @key.
            string sql = String.Format("select * from {0} where node_key=@key;", m_tableName);
            try
            {
                sqliteReader = m_sqliteDAL.ExecuteReader(sql, new SQLiteParameter("@key", (int)SQLiteTreeNode.TreeNodeTypes.TreeNode));
                while (sqliteReader.Read())
                {
                    SQLiteTreeNode node = new SQLiteTreeNode();
                    // Convert.ToInt32 throws on a NULL column (DBNull). The catch below then turns
                    // this into a new exception, and the whole read fails.
                    node.p_id = Convert.ToInt32(sqliteReader["node_id"]);
                    node.p_name = sqliteReader["node_name"].ToString();
                    node.p_parentId = Convert.ToInt32(sqliteReader["node_parentid"]);
                    node.p_key = Convert.ToInt32(sqliteReader["node_key"]);
                    node.p_order = Convert.ToInt32(sqliteReader["node_order"]);
                    returnList.Add(node);
                }
                // The reader is closed before the nested lookups start, so they run with this
                // result set already finished.
                sqliteReader.Close();

                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    foreach (SQLiteTreeNode node in returnList)
                    {
                        // Passes a SQLiteMeasNode that carries only this node's id as p_parentId
                        // to the facade's measurement-node lookup. That call runs at the raised
                        // CallDepth.
                        var measNodes = PersistenceFacade.GetInstance.Get(new SQLiteMeasNode { p_parentId = node.p_id }, MeasNodeMapper.className);
                        foreach (object x in measNodes)
                        {
                            // Results that are not SQLiteMeasNode are skipped instead of failing a
                            // cast.
                            var measNode = x as SQLiteMeasNode;
                            if (measNode != null)
                            {
                                node.p_measNodes.Add(measNode);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                // The whole inner exception text goes into the message, and the caller gets a
                // plain Exception.
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // The reader is null only when ExecuteReader itself threw; on every other path it
                // is closed here.
                if (sqliteReader != null)
                {
                    sqliteReader.Close();
                }
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return returnList;
        }

        /// <summary>
        /// Each entity-filtered overload throws, so tree nodes can be read only all together
        /// through Get().
        /// </summary>
        public override List<object> Get(object entity)
        {
            throw new NotImplementedException("Get of tree nodes by entity not implemented.");
        }

        public override List<object> Get(object entity, object filterObj)
        {
            throw new NotImplementedException("Get of tree nodes by entity not implemented.");
        }

        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            throw new NotImplementedException("Get of tree nodes by entity not implemented.");
        }

        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Inserts a tree node under its own id (p_id); a null id lets SQLite assign one.
        /// </summary>
        public override void Set(object obj)
        {
            var node = obj as SQLiteTreeNode;
            if (node == null)
            {
                throw new Exception("Passed object is not of SQLiteTreeNode type");
            }

            string sql = null;
            try
            {
                // All five columns, node_id included, are bound as parameters.
                sql = String.Format("INSERT INTO {0} (node_id, node_name, node_parentid, node_key, node_order) VALUES (@id, @name, @parentId, @key, @order);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sql,
                    new SQLiteParameter("@id", node.p_id),
                    new SQLiteParameter("@name", node.p_name),
                    new SQLiteParameter("@parentId", node.p_parentId),
                    new SQLiteParameter("@key", node.p_key),
                    new SQLiteParameter("@order", node.p_order));

                SingletonLogger.Logger.Log.Instance.LogMsg("SQLiteTreeNodeMapper - node inserted to DB " + node.ToString(),
                                                           SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The wrapped message holds the SQL text, which shows parameter names but not
                // their values.
                throw new Exception(String.Format("Exception during query {0}: {1}", sql, e.Message));
            }
        }

        /// <summary>
        /// Both remove overloads always throw for tree nodes.
        /// </summary>
        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// drop & recreate the table shared with the measurement nodes, as their mapper does.
        /// </summary>
        public override void RecreateTable()
        {
            // Because the table is shared, recreating it from either mapper clears tree nodes and
            // measurement nodes together.
            m_nodeTable.RecreateTable();
        }

        /// <summary>
        /// Closes this mapper's DAL first, then the measurement-node mapper's, so one call ends
        /// both connections.
        /// </summary>
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
            m_nodeTable.CloseDatabase();
        }

        #endregion
    }
}
