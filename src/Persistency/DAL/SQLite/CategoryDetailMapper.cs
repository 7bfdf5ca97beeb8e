/*
 * Maps CategoryDetail objects to the SQLite table tbl_mast_categorydetail through an SQLiteDAL.
 * Get() reads every row. The entity overloads funnel into GetFromStorage, which adds a WHERE
 * condition for each field set on the passed template. Both read paths raise the facade's
 * CallDepth on entry and lower it in finally. After reading, they throw when CallDepth is still
 * below LazynessLevel. Set inserts one row, RecreateTable drops and recreates the table, and the
 * remove and GUID lookups throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Persistency.DAL.SQLite;
using Persistency.Model;

namespace Persistency.DAL.SQLite
{
    class CategoryDetailMapper : PersistenceLayerMapper
    #region Brief class description
    //This class describes the mapper class for the CategoryDetail class
    #endregion
    {
        // for PersistencyFacade
        private static string m_className = "CategoryDetail";
        /// <summary>
        /// Name under which PersistencyFacade finds this mapper.
        /// </summary>
        public static string className
        {
            get { return m_className; }
        }

        private SQLiteDAL m_sqliteDAL;
        private string m_tableName = "tbl_mast_categorydetail";

        // Constructors
        public CategoryDetailMapper()
        {
            // The parameterless constructor leaves the database choice to SQLiteDAL; the other one
            // passes it in.
            m_sqliteDAL = new SQLiteDAL();
        }
        public CategoryDetailMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Returns every row as a new CategoryDetail; each integer column is read as text and
        /// converted with Convert.ToInt32.
        /// </summary>
        public override List<object> Get()
        {
            // Load all objects of the given entity.
            List<object> entities = new List<object>();
            SQLiteDataReader reader = null;
            CategoryDetail entity = null;

            // Raised before the query and lowered in finally, so the depth is balanced even when
            // reading throws.
            PersistenceFacade.GetInstance.CallDepth++;
            string query = string.Format("select * from {0};", m_tableName);

            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);
                while (reader.Read())
                {
                    entity = new Persistency.Model.CategoryDetail();
                    entity.p_id = Convert.ToInt32(reader["det_id"].ToString());
                    entity.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    entity.p_interval = Convert.ToInt32(reader["cat_intervel"].ToString());
                    entity.p_intervalType = Convert.ToInt32(reader["intervel_type"].ToString());
                    entity.p_softId = reader["soft_id"].ToString();

                    entities.Add(entity);
                }
                reader.Close();

                // If the facade depth was 0 before this call it is 1 here, so a LazynessLevel of 2
                // or more makes the call throw after the rows were read.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                // The message includes e.ToString(), so the inner type and stack trace are kept as
                // text; this also wraps the lazyness exception above.
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // clean up
                if (reader != null) reader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }

            return entities;
        }

        public override List<object> Get(object entity)
        {
            // Chain: Get(entity) to Get(entity, null) to Get(entity, null, null) to
            // GetFromStorage.
            return Get(entity, null);
        }

        /// <summary>
        /// Only a null filter is supported; any other value throws.
        /// </summary>
        public override List<object> Get(object entity, object filterObj)
        {
            // Load objects based on provided filter object
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }

            throw new NotImplementedException("Filter objects not implemented.");
        }

        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // Overloaded method.
            // Load objects based on provided entity object/filter object

            CategoryDetail obj = entity as CategoryDetail;
            // Checked before any query runs, so a wrong type never reaches the database.
            if (obj == null)
            {
                throw new Exception("Passed entity object is not of CategoryDetail type");
            }

            return GetFromStorage(entity, filterObj1, filterObj2);
        }

        /// <summary>
        /// Uses the passed CategoryDetail as a query template: each non-null field becomes an
        /// equality condition, and a template with none set returns all rows.
        /// </summary>
        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> entities = new List<object>();
            IDataReader reader = null;
            bool whereDone = false;

            PersistenceFacade.GetInstance.CallDepth++;

            CategoryDetail obj = entity as CategoryDetail;
            if (obj == null)
            {
                throw new Exception("Passed entity object is not of CategoryDetail type");
            }

            string query = string.Format("select * from {0} ", m_tableName);

            // Example: nodeId 5 and softId "AB" give "select * from tbl_mast_categorydetail where
            // node_id='5' and soft_id='AB' ".
            if (obj.p_nodeId != null)
            {
                // whereDone picks "where" for the first condition and "and" for each later
                // one, so the order of these blocks decides only the order of the conditions.
                if (!whereDone)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }
                // The value is quoted; SQLite's integer affinity on node_id converts '5' to a
                // number for the comparison.
                query += string.Format("node_id='{0}' ", obj.p_nodeId);
                whereDone = true;
            }

            // An empty soft id counts as unset; single quotes are doubled so "O'K" becomes 'O''K'
            // in the SQL literal.
            if ((obj.p_softId != null) && (obj.p_softId != String.Empty))
            {
                if (!whereDone)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }
                query += string.Format("soft_id='{0}' ", obj.p_softId.Replace("'", "''"));
                whereDone = true;
            }

            if (obj.p_interval != null)
            {
                if (!whereDone)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }
                query += string.Format("cat_intervel='{0}' ", obj.p_interval);
                whereDone = true;
            }

            if (obj.p_intervalType != null)
            {
                if (!whereDone)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }
                query += string.Format("intervel_type='{0}' ", obj.p_intervalType);
                whereDone = true;
            }

            whereDone = true;


            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);

                // obj is reused for each row, so after the loop it no longer refers to the
                // template passed in.
                while (reader.Read())
                {
                    // get object with specified id
                    obj = new Persistency.Model.CategoryDetail();
                    obj.p_id = Convert.ToInt32(reader["det_id"].ToString());
                    obj.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());
                    obj.p_interval = Convert.ToInt32(reader["cat_intervel"].ToString());
                    obj.p_intervalType = Convert.ToInt32(reader["intervel_type"].ToString());
                    obj.p_softId = reader["soft_id"].ToString();

                    entities.Add(obj);
                }
                reader.Close();

                // Same depth rule as in Get().
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg("Error during execution of GetFromStorage: " + e, SingletonLogger.Logger.Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + e);
            }
            finally
            {
                // clean up
                if (reader != null) reader.Close();
                PersistenceFacade.GetInstance.CallDepth--;
            }

            return entities;
        }

        /// <summary>
        /// Lookups by GUID always throw for this store.
        /// </summary>
        public override object GetFromStorage(System.Guid guid)
        {
            // throw NotImplementedException, since SQLite does not support GUID
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// Inserts a new row; det_id is assigned by AUTOINCREMENT. cat_intervel and intervel_type
        /// are written from the entity, as 0 where it holds none.
        /// </summary>
        public override void Set(object obj)
        {
            // Rows are inserted only for CategoryDetail objects; anything else throws before SQL
            // is built.
            CategoryDetail entity = obj as CategoryDetail;
            if (entity == null)
            {
                throw new Exception("Passed object is not of CategoryDetail type");
            }

             string insertIntoRun = null;
             try
             {

                insertIntoRun = string.Format("INSERT INTO {0} (node_id, cat_intervel, intervel_type, soft_id) VALUES ", m_tableName);
                // Null interval values are written as 0 and a null soft id as ''. Example: nodeId
                // 5, interval null, type 2, softId "O'K" gives "( 5, 0, 2, 'O''K');".
                insertIntoRun += string.Format("( {0}, {1}, {2}, '{3}');", entity.p_nodeId, entity.p_interval ?? 0, entity.p_intervalType ?? 0, (entity.p_softId ?? string.Empty).Replace("'", "''"));

                m_sqliteDAL.ExecuteNonQuery(insertIntoRun, true);
 
                SingletonLogger.Logger.Log.Instance.LogMsg("SQLiteCategoryDetailMapper - catDetail inserted to DB " + entity.ToString(), SingletonLogger.Logger.Log.Level.Verbose);
            }
            catch (Exception e)
            {
                // The failing SQL text is included in the message.
                throw new Exception(string.Format("Exception during query {0}: {1}", insertIntoRun, e.Message));
            }
        }

        /// <summary>
        /// Deletion is not supported in this store.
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
        /// A failed drop is only logged as a warning so the create is still attempted; a failed
        /// create is logged and rethrown.
        /// </summary>
        public override void RecreateTable()
        {
            // remove existing table
            try
            {
                DropTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Warning);
            }

            // create new table
            try
            {
                CreateTable();
            }
            catch (Exception e)
            {
                SingletonLogger.Logger.Log.Instance.LogMsg(e.Message, SingletonLogger.Logger.Log.Level.Error);
                throw e;
            }
            
        }        

        public void CreateTable()
        {
            string query = null;
            try
            {
                // det_id is assigned by SQLite on insert; node_id and soft_id are NOT NULL, and
                // SQLite does not enforce the varchar(6) length.
                query = string.Format("CREATE TABLE {0} (det_id INTEGER PRIMARY KEY AUTOINCREMENT, "+
                                        "node_id integer NOT NULL, "+
                                        " cat_intervel integer, "+
                                        " intervel_type integer, "+
                                        " soft_id varchar(6) NOT NULL);", m_tableName);
                
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during query {0}: {1}", query, e.Message));
            }
        }

        public void DropTable()
        {
            string query = null;
            try
            {
                // IF EXISTS makes dropping a missing table a no-op rather than an error.
                query = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Exception during remove of table {0}: {1}", query, e.Message));
            }
        }
       
        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
    }
}
