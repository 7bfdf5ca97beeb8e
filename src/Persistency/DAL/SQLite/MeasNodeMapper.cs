/*
 * Maps measurement nodes to the SQLite table tbl_mast_nodes, where node_key marks the Measurement
 * tree-node type that every read filters on. Reads turn each row into an SQLiteMeasNode and, while
 * the facade's CallDepth is below its LazynessLevel, fetch the node's CategoryDetail through
 * PersistenceFacade and use its soft id to fill one measurement list. CallDepth is the shared
 * counter: the read methods raise it on entry and lower it in finally, so the facade calls they
 * make see a deeper level. Set inserts the row, takes the generated id and saves a matching
 * CategoryDetail. Lookup by GUID and both Remove overloads always throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

using Persistency.Model;

namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// Maps objects to the database representation.
    /// </summary>
    class MeasNodeMapper : PersistenceLayerMapper
    {
        #region members

        /// <summary>
        /// Name of the mapped class
        /// </summary>
        private static string m_className = typeof(SQLiteMeasNode).Name;

        /// <summary>
        /// Gets the class name as string
        /// </summary>
        public static string className
        {
            // Returns the simple type name SQLiteMeasNode, taken once by the static initializer;
            // it serves as this mapper's class-name string, like CategoryDetail.className and the
            // measurement classNames passed to PersistenceFacade.Get below.
            get { return m_className; }
        }

        #endregion

        #region private members

        /// <summary>
        /// DAL for database access.
        /// </summary>
        private SQLiteDAL m_sqliteDAL;

        /// <summary>
        /// database table name.
        /// </summary>
        private string m_tableName = "tbl_mast_nodes";
        #endregion

        #region constructors and destructors

        /// <summary>
        /// create new instance
        /// </summary>
        public MeasNodeMapper()
        {
            // create new DB abstraction layer
            m_sqliteDAL = new SQLiteDAL();
        }

        /// <summary>
        /// Same as the default constructor, except that the SQLiteDAL is created with the given
        /// database string.
        /// </summary>
        public MeasNodeMapper(string database)
        {
            // create new DB abstraction layer
            m_sqliteDAL = new SQLiteDAL(database);

        }

        #endregion

        #region IPersistenceLayerMapper Members

        /// <summary>
        /// Loads every Measurement row with no filter. Any read or conversion error is logged and
        /// rethrown as a plain Exception whose message holds the original exception's text.
        /// </summary>
        public override List<object> Get()
        {
            List<object> returnList = new List<object>();

            SQLiteDataReader sqliteReader = null;
            SQLiteMeasNode node = null;
            // Raised before the query and lowered in finally. Example: called at CallDepth 0, it
            // is 1 during the loop, so details load only if LazynessLevel is 2 or more; with 0 or
            // 1 each node carries only id, name, parent id and order.
            PersistenceFacade.GetInstance.CallDepth++;
            // Other node kinds in the same table are excluded by comparing node_key with the
            // integer value of the Measurement enum member.
            string sql = String.Format("select * from {0} where node_key={1};", m_tableName, (int)SQLiteTreeNode.TreeNodeTypes.Measurement);
            try
            {
                // Read from database.
                sqliteReader = m_sqliteDAL.ExecuteReader(sql);

                while (sqliteReader.Read())
                {
                    // A fresh node per row; only the returned list keeps each one.
                    node = new SQLiteMeasNode();
                    // Each column goes through ToString and Convert.ToInt32, so a NULL or
                    // non-numeric value throws a FormatException and the whole read ends through
                    // the catch below.
                    node.p_id = Convert.ToInt32(sqliteReader["node_id"].ToString());
                    node.p_name = sqliteReader["node_name"].ToString();
                    node.p_parentId = Convert.ToInt32(sqliteReader["node_parentid"].ToString());
                    node.p_order= Convert.ToInt32(sqliteReader["node_order"].ToString());
                    if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                    {
                        // The node's soft id comes from the first CategoryDetail returned; if the
                        // facade returns an empty list, indexing throws and the whole Get fails
                        // through the catch.
                        var tempList = PersistenceFacade.GetInstance.Get(new CategoryDetail { p_nodeId = node.p_id }, CategoryDetail.className);
                        var tempDetails = (CategoryDetail)tempList[0];
                        node.p_softId = tempDetails.p_softId;
                        // The soft id picks the one list to fill: for example "0x0203" falls in
                        // the first group and loads the USBasicMeas rows with this node id into
                        // p_usBasicList. An id in no group, or null, leaves every list untouched
                        // and only p_softId is set.
                        switch (tempDetails.p_softId)
                        {
                            case "0x0201":
                            case "0x0202":
                            case "0x0203":
                            case "0x0204":
                            case "0x0205":
                            case "0x0206":
                            case "0x0207":
                            case "0x0208":
                            case "0x020A":
                            case "0x020B":
                            case "0x020C":
                            case "0x020D":
                            case "0x020E":
                            case "0x020F":
                            case "0x0210":
                                var ultraSonicBasicMeas = new USBasicMeas { p_nodeId = node.p_id };
                                // OfType keeps only USBasicMeas items, so anything else the facade
                                // returns is dropped rather than causing a cast error.
                                node.p_usBasicList.AddRange(PersistenceFacade.GetInstance.Get(ultraSonicBasicMeas, USBasicMeas.className).OfType<USBasicMeas>());
                                break;
                            case "0x0301":
                            case "0x0302":
                            case "0x0303":
                            case "0x0304":
                            case "0x0305":
                            case "0x0306":
                            case "0x0307":
                            case "0x0308":
                            case "0x030A":
                            case "0x030B":
                            case "0x030C":
                            case "0x030D":
                            case "0x030E":
                            case "0x030F":
                            case "0x0310":
                                var ultraSonicExtendedMeas = new USExtendedMeas { p_nodeId = node.p_id };
                                // Soft ids of this group load USExtendedMeas rows for the node
                                // into p_usExtendedList.
                                node.p_usExtendedList.AddRange(PersistenceFacade.GetInstance.Get(ultraSonicExtendedMeas, USExtendedMeas.className).OfType<USExtendedMeas>());
                                break;
                            case "0x0801":
                            case "0x0802":
                                var rpm = new RpmMeas { p_nodeId = node.p_id };
                                // Only these two soft ids load RpmMeas rows into p_RpmList.
                                node.p_RpmList.AddRange(PersistenceFacade.GetInstance.Get(rpm, RpmMeas.className).OfType<RpmMeas>());
                                break;
                            case "0x0901":
                            case "0x0902":
                            case "0x0903":
                                var temp = new TemperatureMeas { p_nodeId = node.p_id };
                                // These three soft ids load TemperatureMeas rows into p_TempList.
                                node.p_TempList.AddRange(PersistenceFacade.GetInstance.Get(temp, TemperatureMeas.className).OfType<TemperatureMeas>());
                                break;
                            case "0x0A01":
                            case "0x0A02":
                            case "0x0A03":
                            case "0x0A04":
                            case "0x0A05":
                                var mfl = new MFLMeas { p_nodeId = node.p_id };
                                // These five soft ids load MFLMeas rows into p_MFLList.
                                node.p_MFLList.AddRange(PersistenceFacade.GetInstance.Get(mfl, MFLMeas.className).OfType<MFLMeas>());
                                break;
                        }
                    }
                    // The node is added whether or not its details were loaded.
                    returnList.Add(node);            	
                }
                sqliteReader.Close();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);

                // The rethrown exception is a plain Exception with the original text in its
                // message; the original is not attached as the inner exception.
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (sqliteReader != null)
                {
                    sqliteReader.Close();
                }
                // Runs on success and on failure, so CallDepth returns to its entry value and a
                // failed read does not shift the depth seen by later calls.
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return returnList;
        }

        /// <summary>
        /// Get an object from db
        /// </summary>
        /// <returns>Object from db</returns>
        public override List<object> Get(object entity)
        {
            // Calls pass from Get(entity) to Get(entity, null) to Get(entity, null, null) and on
            // to GetFromStorage, so the entity acts as a query by example.
            return Get(entity, null);
        }

        /// <summary>
        /// Get an object from db
        /// </summary>
        /// <returns></returns>
        public override List<object> Get(object entity, object filterObj)
        {
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }

            // Any non-null filter object is rejected.
            throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// Get an object from db
        /// </summary>
        /// <returns></returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // A null or wrong-typed entity throws a plain Exception here, before GetFromStorage is
            // reached.
            var node = entity as SQLiteMeasNode;
            if (node == null)
            {
                throw new Exception("Passed entity object is not of SQLiteMeasNode type");
            }

            // The two filter arguments are passed on, but GetFromStorage does not use them when
            // building the query.
            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Get an object TreeNode from db
        /// </summary>
        /// <returns></returns>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            // Builds a query by example: each set field of the passed node adds one equality
            // condition, and the node_key condition is always added last. Rows are then turned
            // into nodes exactly as in Get(), including the lazy detail loading.
            List<object> returnList = new List<object>();

            IDataReader sqliteReader = null;
            // Decides whether the next condition starts with "where" or "and"; it turns true after
            // the first one, so any combination of set fields gives a valid clause.
            bool whereDone = false; // Inidicate whether "where" was already called.

            // Raised here and lowered in the finally of the query block below.
            PersistenceFacade.GetInstance.CallDepth++;
            // Cast to needed type.
            var node = entity as SQLiteMeasNode;
            if (node == null)
            {
                throw new Exception("Passed entity object is not of SQLiteMeasNode type");
            }

            // Example: a node with only p_name "Pump 'A'" set gives select * from tbl_mast_nodes
            // where node_name='Pump ''A''' and node_key= followed by the Measurement value. With
            // no field set, only the node_key condition remains and all measurement rows are
            // returned.
            string sql = String.Format("select * from {0} ", m_tableName);


            // Fields are tested against null, so a value of 0 still counts as a filter and yields
            // node_id='0'.
            if (node.p_id != null)
            {
                if (!whereDone)
                {
                    sql += String.Format("where ");
                }
                else
                {
                    sql += String.Format("and ");
                }

                // p_id is a int.
                sql += String.Format("node_id='{0}' ", node.p_id);
                whereDone = true;
            }

            // An empty name is treated like null and adds no condition.
            if ((node.p_name != null) && (node.p_name != string.Empty))
            {
                if (!whereDone)
                {
                    sql += String.Format("where ");
                }
                else
                {
                    sql += String.Format("and ");
                }
                // Doubling single quotes keeps the name a single SQL string literal.
                sql += String.Format("node_name='{0}' ", node.p_name.Replace("'", "''"));
                whereDone = true;
            }

            if (node.p_parentId != null)
            {
                if (!whereDone)
                {
                    sql += String.Format("where ");
                }
                else
                {
                    sql += String.Format("and ");
                }

                sql += String.Format("node_parentid='{0}' ", node.p_parentId);
                whereDone = true;
            }

            if (node.p_order != null)
            {
                if (!whereDone)
                {
                    sql += String.Format("where ");
                }
                else
                {
                    sql += String.Format("and ");
                }
                sql += String.Format("node_order='{0}' ", node.p_order);
                whereDone = true;
            }

            // Always appended, so the result never includes rows of other node types.
            if (!whereDone)
            {
                sql += String.Format("where ");
            }
            else
            {
                sql += String.Format("and ");
            }
            sql += String.Format("node_key={0};", (int)SQLiteTreeNode.TreeNodeTypes.Measurement);
            try
            {
                // Read from database.
                sqliteReader = m_sqliteDAL.ExecuteReader(sql);

                while (sqliteReader.Read())
                {
                    node = new SQLiteMeasNode();
                    node.p_id = Convert.ToInt32(sqliteReader["node_id"].ToString());
                    node.p_name = sqliteReader["node_name"].ToString();
                    node.p_parentId = Convert.ToInt32(sqliteReader["node_parentid"].ToString());
                    node.p_order = Convert.ToInt32(sqliteReader["node_order"].ToString());
                    // Same depth rule as in Get(): details load only while CallDepth is below
                    // LazynessLevel.
                    if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                    {
                        var tempList = PersistenceFacade.GetInstance.Get(new CategoryDetail { p_nodeId = node.p_id }, CategoryDetail.className);
                        var tempDetails = (CategoryDetail)tempList[0];
                        node.p_softId = tempDetails.p_softId;
                        // Same soft-id groups as in Get(); here each list is filled by a foreach
                        // with an as cast that skips items of another type, which gives the same
                        // result as OfType.
                        switch (tempDetails.p_softId)
                        {
                            case "0x0201":
                            case "0x0202":
                            case "0x0203":
                            case "0x0204":
                            case "0x0205":
                            case "0x0206":
                            case "0x0207":
                            case "0x0208":
                            case "0x020A":
                            case "0x020B":
                            case "0x020C":
                            case "0x020D":
                            case "0x020E":
                            case "0x020F":
                            case "0x0210":
                                var ultraSonicBasicMeas = new USBasicMeas { p_nodeId = node.p_id };
                                var temp = PersistenceFacade.GetInstance.Get(ultraSonicBasicMeas, USBasicMeas.className);
                                foreach(object x in temp)
                                {
                                    var uBasic = x as USBasicMeas;
                                    if(uBasic!=null)
                                    {
                                        node.p_usBasicList.Add(uBasic);
                                    }
                                }
                                break;
                            case "0x0301":
                            case "0x0302":
                            case "0x0303":
                            case "0x0304":
                            case "0x0305":
                            case "0x0306":
                            case "0x0307":
                            case "0x0308":
                            case "0x030A":
                            case "0x030B":
                            case "0x030C":
                            case "0x030D":
                            case "0x030E":
                            case "0x030F":
                            case "0x0310":
                                var ultraSonicExtendedMeas = new USExtendedMeas { p_nodeId = node.p_id };
                                var tempU = PersistenceFacade.GetInstance.Get(ultraSonicExtendedMeas, USExtendedMeas.className);
                                foreach (object x in tempU)
                                {
                                    var uExt = x as USExtendedMeas;
                                    if (uExt != null)
                                    {
                                        node.p_usExtendedList.Add(uExt);
                                    }
                                }
                                break;
                            case "0x0801":
                            case "0x0802":
                                var rpmMeas = new RpmMeas { p_nodeId = node.p_id };
                                var tempR = PersistenceFacade.GetInstance.Get(rpmMeas, RpmMeas.className);
                                foreach (object x in tempR)
                                {
                                    var rMeas = x as RpmMeas;
                                    if (rMeas != null)
                                    {
                                        node.p_RpmList.Add(rMeas);
                                    }
                                }
                                break;
                            case "0x0901":
                            case "0x0902":
                            case "0x0903":
                                var tempMeas = new TemperatureMeas { p_nodeId = node.p_id };
                                var tempT = PersistenceFacade.GetInstance.Get(tempMeas, TemperatureMeas.className);
                                foreach (object x in tempT)
                                {
                                    var tMeas = x as TemperatureMeas;
                                    if (tMeas != null)
                                    {
                                        node.p_TempList.Add(tMeas);
                                    }
                                }
                                break;
                            case "0x0A01":
                            case "0x0A02":
                            case "0x0A03":
                            case "0x0A04":
                            case "0x0A05":
                                var mfl = new MFLMeas { p_nodeId = node.p_id };
                                var tempM = PersistenceFacade.GetInstance.Get(mfl, MFLMeas.className);
                                foreach (object x in tempM)
                                {
                                    var mMeas = x as MFLMeas;
                                    if (mMeas != null)
                                    {
                                        node.p_MFLList.Add(mMeas);
                                    }
                                }
                                break;
                        }
                    }
                    // The node is added whether or not details were loaded.
                    returnList.Add(node);
                }
                sqliteReader.Close();

            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);

                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                if (sqliteReader != null)
                    sqliteReader.Close();
                // Lowered on every exit from the query block, matching the increment above.
                PersistenceFacade.GetInstance.CallDepth--;
            }
            return returnList;
        }

        /// <summary>
        /// Always throws; nodes in this table are found by integer node_id only.
        /// </summary>
        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Inserts an object into db
        /// </summary>		
        public override void Set(object obj)
        {
            // Cast to needed type.
            var node = obj as SQLiteMeasNode;
            // A null or wrong-typed object throws before any SQL runs.
            if (node == null)
            {
                throw new Exception("Passed object is not of SQLiteMeasNode type");
            }

            // Build SQL-String    	
            string sql = null;
            try
            {
                int id = 0;

                // node_id is not written because the table assigns it. A null p_name formats as an
                // empty string and is stored as ''; quotes in a name are doubled as in
                // GetFromStorage.
                sql = String.Format("INSERT INTO {0} (node_name, node_parentid, node_key, node_order) VALUES ('{1}', {2}, {3}, {4});",
                    m_tableName,
                    node.p_name == null ? null : node.p_name.Replace("'", "''"),
                    node.p_parentId,
                    node.p_key,
                    node.p_order);
                // The DAL fills id through the ref parameter, and it is copied into the node so
                // the caller's object carries the database id.
                m_sqliteDAL.ExecuteNonQuery(sql, true, ref id);
                node.p_id = id;

                // Must follow the insert because it needs the new node id; this CategoryDetail row
                // is where the reads later take p_softId from.
                var detail = new CategoryDetail { p_nodeId = node.p_id, p_softId = node.p_softId };
                PersistenceFacade.GetInstance.Set(detail);
                SingletonLogger.Logger.Log.Instance.LogMsg("SQLiteTreeNodeMapper - node inserted to DB " + node.ToString(),
                                                           SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // Any failure in this block, including the CategoryDetail save, is rethrown with
                // the SQL text in the message; the text is null if building it failed.
                throw new Exception(String.Format("Exception during query {0}: {1}", sql, e.Message));
            }
        }

        /// <summary>
        /// Always throws; nodes cannot be deleted through this mapper.
        /// </summary>
        public override void Remove(object obj, bool isRealDelete)
        {

            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// Removes object from database.
        /// </summary>
        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            // Always throws, like the overload above.
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// drop & recreate db tables
        /// </summary>
        public override void RecreateTable()
        {
            // drop existing tabe
            try
            {
                // Drop errors are only logged as warnings, so table creation is still attempted.
                DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }

            try
            {
                CreateTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Error);
                // A failed create is logged and rethrown, so the caller learns the table could not
                // be built.
                throw e;
            }
        }

        /// <summary>
        /// Creates a Table 
        /// </summary>
        public void CreateTable()
        {
            string sql = null;

            try
            {
                // node_id is an AUTOINCREMENT primary key, which supplies the id Set reads back;
                // node_key holds the node type that every read filters on.
                sql = String.Format("CREATE TABLE {0} (node_id INTEGER PRIMARY KEY AUTOINCREMENT, node_name varchar(50), node_parentid int, node_key int, node_order int);", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sql, true);
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Exception during query {0}: {1}", sql, e.Message));
            }
        }

        /// <summary>
        /// Drops a Table
        /// </summary>
        public void DropTable()
        {
            string sql = null;

            try
            {
                // IF EXISTS makes dropping a missing table succeed, so RecreateTable also works on
                // a database without this table.
                sql = String.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(sql, true);

            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Exception during remove of table {0}: {1}", sql, e.Message));
            }
        }

        public override void CloseDatabase()
        {
            // Closes only the connection held by this mapper's own SQLiteDAL.
            m_sqliteDAL.CloseDataBase();
        }
    }
    #endregion
}
