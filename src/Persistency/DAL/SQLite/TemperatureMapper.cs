/*
 * Maps temperature measurements between TemperatureMeas objects and the SQLite table
 * tbl_tran_measur_tempbasic, through an SQLiteDAL that each mapper creates for itself. Reads build
 * a select statement, run it with ExecuteReader and turn each row into a new TemperatureMeas by
 * converting the column text. The filtered Get overloads all end in GetFromStorage(entity, …),
 * which adds one equality condition for each field that is set. Both read paths raise
 * PersistenceFacade's shared CallDepth before querying and lower it in a finally block. Set
 * inserts one row; remove and Guid lookup throw NotImplementedException, and RecreateTable drops
 * and then recreates the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

using SingletonLogger.Logger;
using SingletonLogger.Logger.Persistency;
using Persistency.Model;
using SingletonLogger.Logger.Persistency.Model.Filters;

namespace Persistency.DAL.SQLite
{
    class TemperatureMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// The parameterless constructor uses SQLiteDAL's default database and the other passes the
        /// given one on; CloseDatabase closes this instance.
        /// </summary>
        SQLiteDAL m_sqliteDAL;

        private static string m_className = "TemperatureMeas";

        public static string className
        {
            get
            {
                return m_className;
            }
        }

        /// <summary>
        /// Used by every query here; CreateTable defines the columns that the row mapping below
        /// reads by name.
        /// </summary>
        private string m_tableName = "tbl_tran_measur_tempbasic";

        public TemperatureMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        public TemperatureMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }
        /// <summary>
        /// Get all TemperatureMeas.
        /// Lazyness = 0
        /// </summary>
        /// <returns>List of TemperatureMeas objects.</returns>
        public override List<object> Get()
        {
            List<object> list = new List<object>();

            SQLiteDataReader reader = null;
            TemperatureMeas meas_basic = null;

            PersistenceFacade.GetInstance.CallDepth += 1;

            // No condition, so every row in the table is returned.
            string query = string.Format("select * from {0};", m_tableName);

            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);

                while (reader.Read())
                {
                    meas_basic = new TemperatureMeas();

                    meas_basic.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    meas_basic.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());

                    // The column text must read as "True" or "False"; text such as "1" makes
                    // ToBoolean throw.
                    meas_basic.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    meas_basic.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    meas_basic.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    meas_basic.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    meas_basic.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());
                    meas_basic.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    meas_basic.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    meas_basic.p_softId = reader["mes_softid"].ToString();

                    list.Add(meas_basic);
                }

                reader.Close();

                // The top-level call runs at depth 1. With LazynessLevel 0 or 1 the list is
                // returned, but with level 2 (1 < 2) the call throws after reading, and the catch
                // below wraps that too.
                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged at Error and rethrown as a new Exception whose message
                // contains the original's text. The original is not attached as InnerException.
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                // In finally, so the shared counter returns to its earlier value even when the
                // call throws.
                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            return list;
        }
        /// <summary>
        /// Get all TemperatureMeas matching the TemperatureMeas object given.
        /// * fields = null are not used for select criteria.
        /// </summary>
        /// <param name="entity">TemperatureMeas object</param>
        /// <returns>List of matching TemperatureMeas objects.</returns>
        public override List<object> Get(object entity)
        {
            // Chains through Get(entity, null) to Get(entity, null, null).
            return Get(entity, null);
        }
        /// <summary>
        /// Get all TemperatureMeas matching the TemperatureMeas object given. (Lazyness = 0)
        /// * fields = null are not used for select criteria.
        /// </summary>
        /// <param name="entity">TemperatureMeas object</param>
        /// <param name="filterObj">Must be null; filter objects are not supported</param>
        /// <returns>List of TemperatureMeas</returns>
        public override List<object> Get(object entity, object filterObj)
        {
            // Only a null filter is accepted; anything else throws.
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }

            throw new NotImplementedException("Filter objects not implemented.");
        }
        /// <summary>
        /// Get all TemperatureMeas matching the entity object given. (Lazyness = 0)
        /// </summary>
        /// <param name="entity">TemperatureMeas object</param>
        /// <param name="filterObj1">Not used</param>
        /// <param name="filterObj2">Not used</param>
        /// <returns>List of TemperatureMeas</returns>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            TemperatureMeas meas_basic = entity as TemperatureMeas;

            if (meas_basic == null)
            {
                throw new Exception("Passed entity object is not of TemperatureMeas type");
            }

            // The filter arguments are passed on, but GetFromStorage does not read them.
            return GetFromStorage(entity, filterObj1, filterObj2);

        }

        public List<object> GetFromStorage(object entity, object filterObj1, object filterObj2)
        {
            List<object> list = new List<object>();

            IDataReader reader = null;

            // Records whether a condition has already been added, so the first one gets "where"
            // and each later one gets "and". For example, with only p_nodeId 3 and p_softId "A1"
            // set, the query ends "where node_id='3' and mes_softid='A1' ". With no field set it
            // matches every row, like Get().
            bool where = false;

            PersistenceFacade.GetInstance.CallDepth += 1;

            TemperatureMeas meas_basic = entity as TemperatureMeas;

            if (meas_basic == null)
            {
                throw new Exception("Passed entity object is not of TemperatureMeas type");
            }

            string query = string.Format("select * from {0} ", m_tableName);

            if (meas_basic.p_id != null)
            {
                if (where == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                // The value is quoted, but SQLite converts quoted text to a number when comparing
                // it with a column of integer affinity.
                query += string.Format("mes_id='{0}' ", meas_basic.p_id);

                where = true;
            }

            if (meas_basic.p_nodeId != null)
            {
                if (where == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("node_id='{0}' ", meas_basic.p_nodeId);

                where = true;
            }

            // An empty soft id also adds no condition. Single quotes are doubled, so O'K is
            // written as 'O''K'.
            if ((meas_basic.p_softId != null) && (meas_basic.p_softId != string.Empty ))
            {
                if (where == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("mes_softid='{0}' ", meas_basic.p_softId.Replace("'", "''"));

                where = true;
            }

            if (meas_basic.p_instrumentSerial != null)
            {
                if (where == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("mes_instserial='{0}' ", meas_basic.p_instrumentSerial);

                where = true;
            }

            if (meas_basic.p_sensorSerial != null)
            {
                if (where == false)
                {
                    query += string.Format("where ");
                }
                else
                {
                    query += string.Format("and ");
                }

                query += string.Format("mes_senserial='{0}' ", meas_basic.p_sensorSerial);

                where = true;
            }

            where = true;
            try
            {
                reader = m_sqliteDAL.ExecuteReader(query);

                while (reader.Read())
                {
                    // Row mapping, error handling and the lazyness check below follow Get(); the
                    // filter entity is replaced by each new row object.
                    meas_basic = new TemperatureMeas();

                    meas_basic.p_id = Convert.ToInt32(reader["mes_id"].ToString());
                    meas_basic.p_nodeId = Convert.ToInt32(reader["node_id"].ToString());

                    meas_basic.p_isManual = Convert.ToBoolean(reader["mes_flag"].ToString());
                    meas_basic.p_rms = (float)Convert.ToDouble(reader["mes_rms"].ToString());
                    meas_basic.p_timestamp = Convert.ToDateTime(reader["mes_datetime"].ToString());
                    meas_basic.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"].ToString());
                    meas_basic.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"].ToString());
                    meas_basic.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"].ToString());
                    meas_basic.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"].ToString());
                    meas_basic.p_softId = reader["mes_softid"].ToString();

                    list.Add(meas_basic);
                }

                reader.Close();

                if (PersistenceFacade.GetInstance.CallDepth < PersistenceFacade.GetInstance.LazynessLevel)
                {
                    throw new Exception("Get CategoryDetail with lazyness level >0 is not implemented.");
                }
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, Log.Level.Error);
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            return list;
        }
         
        public override object GetFromStorage(Guid guid)
        {
            // Always throws, so the inherited Get(Guid) fails unless the uid is already in
            // cacheList, which this class never fills.
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        public override void Set(object obj)
        {
            TemperatureMeas meas_basic = obj as TemperatureMeas;

            if (meas_basic == null)
            {
                throw new Exception("Passed object is not of TemperatureMeas type");
            }

            string query = null;

            try
            {
                // mes_id is left out, so AUTOINCREMENT assigns it; the new id is not written back
                // to meas_basic.
                query = string.Format("insert into {0} ", m_tableName);
                // mes_softid is bound as a parameter; a null soft id is stored as NULL.
                query += "(node_id, mes_flag, mes_rms, mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate, mes_softid) " +
                    "values " +
                    "({0},'{1}','{2}','{3}',{4},{5},'{6}','{7}',@mes_softid);";
                // The other values are put into the SQL as text. The bool becomes "True" or
                // "False"; the float and the timestamps, in the "yyyy-MM-dd HH:mm:ss" layout, use
                // the invariant culture.
                query = string.Format(CultureInfo.InvariantCulture, query, meas_basic.p_nodeId, meas_basic.p_isManual, meas_basic.p_rms, meas_basic.p_timestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), meas_basic.p_sensorSerial, meas_basic.p_instrumentSerial, meas_basic.p_sensorCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), meas_basic.p_instrumentCalibTimestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));

                m_sqliteDAL.ExecuteNonQuery(query, new SQLiteParameter("@mes_softid", meas_basic.p_softId));

                Log.Instance.LogMsg("TemperatureMeasMapper - TemperatureMeas inserted to DB " + meas_basic.ToString(), Log.Level.Verbose);
            }
            catch (Exception ex)
            {
                // Not logged here. The error carries the full query text and only the Message of
                // the original exception.
                throw new Exception(String.Format("Exception during query {0}: {1}", query, ex.Message));
            }
        }

        public override void Remove(object obj, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        public override void Remove(object obj, object objFilter, bool isRealDelete)
        {
            throw new NotImplementedException("No remove implemented for SQLite.");
        }

        /// <summary>
        /// Method to recreate a table in the database.
        /// </summary>
        public override void RecreateTable()
        {
            try
            {
                // A failed drop is only logged as a warning so that creation is still tried; a
                // failed create is logged and rethrown.
                DropTable();
            }
            catch ( Exception ex )
            {
                Log.Instance.LogMsg(ex.Message, Log.Level.Warning);
            }

            try
            {
                CreateTable();
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg(ex.Message, Log.Level.Error);
                throw ex;
            }
        }

        public void CreateTable()
        {
            string query = null;
            try {
                // Has no IF NOT EXISTS, so it fails on an existing table, which is why
                // RecreateTable drops first. SQLite accepts the declared types through type
                // affinity and does not limit varchar(6) to six characters.
                query = string.Format("CREATE TABLE {0} (" +
                    "mes_id INTEGER PRIMARY KEY AUTOINCREMENT," +
                    "node_id int," +
                    "mes_flag bit(1)," +
                    "mes_softid varchar(6)," +
                    "mes_rms float," +
                    "mes_datetime datetime," +
                    "mes_senserial int," +
                    "mes_instserial int," +
                    "mes_senlcdate datetime, " +
                    "mes_inslcdate datetime)" +
                    ";"
                    , m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during query {0}: {1}", query, ex.Message));
            }
        }

        public void DropTable()
        {
            string query = null;
            try
            {
                // IF EXISTS makes a missing table a no-op rather than an error.
                query = string.Format("DROP TABLE IF EXISTS {0};", m_tableName);
                m_sqliteDAL.ExecuteNonQuery(query, true);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Exception during remove of table {0}: {1}", query, ex.Message));
            }
        }

        public override void CloseDatabase()
        {
            m_sqliteDAL.CloseDataBase();
        }
    }
}
