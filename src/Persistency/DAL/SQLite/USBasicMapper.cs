/*
 * Reads and inserts USBasicMeas rows of one SQLite table. Every read ends in the private
 * GetFromStorage, which raises the facade's CallDepth, runs a parameterized select and turns each
 * row into a USBasicMeas. The filtered gets build that select through AddCriterion, which adds one
 * bound condition for each value the entity has set. Set inserts one row with every column bound,
 * and RecreateTable drops the table and then creates it. The GUID get and both removes always
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

using SingletonLogger.Logger;
using Persistency.Model;

namespace Persistency.DAL.SQLite
{
    /// <summary>
    /// Maps USBasicMeas objects to rows of tbl_tran_measur_usbasic.
    /// </summary>
    class USBasicMapper : PersistenceLayerMapper
    {
        /// <summary>
        /// The connection wrapper used by every query in this class; CloseDatabase closes it.
        /// </summary>
        SQLiteDAL m_sqliteDAL;

        private static string m_className = USBasicMeas.className;

        public static string className
        {
            get
            {
                return m_className;
            }
        }

        /// <summary>
        /// Only this table name is formatted into the SQL text; every value goes in as a parameter.
        /// </summary>
        private string m_tableName = "tbl_tran_measur_usbasic";

        public USBasicMapper()
        {
            m_sqliteDAL = new SQLiteDAL();
        }

        public USBasicMapper(string database)
        {
            m_sqliteDAL = new SQLiteDAL(database);
        }

        /// <summary>
        /// Get all USBasicMeas.
        /// Lazyness = 0
        /// </summary>
        /// <returns>List of USBasicMeas objects.</returns>
        public override List<object> Get()
        {
            // With an empty parameter list the select has no where clause and returns every row.
            return GetFromStorage(string.Format("select * from {0};", m_tableName), new List<SQLiteParameter>());
        }

        /// <summary>
        /// Get all USBasicMeas matching the USBasicMeas object given.
        /// * fields = null are not used for select criteria.
        /// </summary>
        public override List<object> Get(object entity)
        {
            // Passes down to the two-argument overload with a null filter, which then reaches the
            // three-argument one.
            return Get(entity, null);
        }

        /// <summary>
        /// Get all USBasicMeas matching the USBasicMeas object given. (Lazyness = 0)
        /// </summary>
        /// <param name="filterObj">Must be null; filter objects are not supported</param>
        public override List<object> Get(object entity, object filterObj)
        {
            // Only a null filter is accepted; any other object throws before a query is built.
            if (filterObj == null)
            {
                return Get(entity, null, null);
            }

            throw new NotImplementedException("Filter objects not implemented.");
        }

        /// <summary>
        /// Selects by the id, node id, soft id and serials set on the entity, each bound as a
        /// parameter; an entity with none set selects every row.
        /// </summary>
        /// <param name="filterObj1">Not used</param>
        /// <param name="filterObj2">Not used</param>
        public override List<object> Get(object entity, object filterObj1, object filterObj2)
        {
            // A null entity also fails this check and throws.
            USBasicMeas meas_basic = entity as USBasicMeas;

            if (meas_basic == null)
            {
                throw new Exception("Passed entity object is not of USBasicMeas type");
            }

            string query = string.Format("select * from {0} ", m_tableName);
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            // The order of these calls sets the order of the conditions: the first non-null value
            // opens with "where" and later ones with "and". Example: if only node id 7 and soft id
            // "A1" are non-null, the query ends in "where node_id=@node_id and
            // mes_softid=@mes_softid" and carries those two parameters.
            AddCriterion(ref query, parameters, "mes_id", meas_basic.p_id);
            AddCriterion(ref query, parameters, "node_id", meas_basic.p_nodeId);
            // An empty soft id is turned into null, so it adds no condition instead of matching
            // only rows with an empty soft id.
            AddCriterion(ref query, parameters, "mes_softid", meas_basic.p_softId == string.Empty ? null : meas_basic.p_softId);
            AddCriterion(ref query, parameters, "mes_instserial", meas_basic.p_instrumentSerial);
            AddCriterion(ref query, parameters, "mes_senserial", meas_basic.p_sensorSerial);

            return GetFromStorage(query, parameters);
        }

        public override object GetFromStorage(Guid guid)
        {
            throw new NotImplementedException("No Get based on GUID (does not exist in SQLite).");
        }

        /// <summary>
        /// mes_id is left out of the column list, so SQLite's AUTOINCREMENT assigns it. The new id
        /// is not written back to the object.
        /// </summary>
        public override void Set(object obj)
        {
            USBasicMeas meas_basic = obj as USBasicMeas;

            if (meas_basic == null)
            {
                throw new Exception("Passed object is not of USBasicMeas type");
            }

            string query = null;

            try
            {
                query = string.Format("insert into {0} ", m_tableName);
                query += "(node_id, mes_flag, mes_softid, mes_rms, mes_peak, mes_resonant, mes_filter, mes_mixer, mes_sensitivity, " +
                    "mes_datetime, mes_senserial, mes_instserial, mes_senlcdate, mes_inslcdate) " +
                    "values (@node_id, @mes_flag, @mes_softid, @mes_rms, @mes_peak, @mes_resonant, @mes_filter, @mes_mixer, @mes_sensitivity, " +
                    "@mes_datetime, @mes_senserial, @mes_instserial, @mes_senlcdate, @mes_inslcdate);";

                // Each of the fourteen values is bound by name to the matching placeholder in the
                // values list above.
                m_sqliteDAL.ExecuteNonQuery(query,
                    new SQLiteParameter("@node_id", meas_basic.p_nodeId),
                    new SQLiteParameter("@mes_flag", meas_basic.p_isManual),
                    new SQLiteParameter("@mes_softid", meas_basic.p_softId),
                    new SQLiteParameter("@mes_rms", meas_basic.p_rms),
                    new SQLiteParameter("@mes_peak", meas_basic.p_peak),
                    new SQLiteParameter("@mes_resonant", meas_basic.p_resonant),
                    new SQLiteParameter("@mes_filter", meas_basic.p_filter),
                    new SQLiteParameter("@mes_mixer", meas_basic.p_mixer),
                    new SQLiteParameter("@mes_sensitivity", meas_basic.p_sensitivity),
                    new SQLiteParameter("@mes_datetime", meas_basic.p_timestamp),
                    new SQLiteParameter("@mes_senserial", meas_basic.p_sensorSerial),
                    new SQLiteParameter("@mes_instserial", meas_basic.p_instrumentSerial),
                    new SQLiteParameter("@mes_senlcdate", meas_basic.p_sensorCalibTimestamp),
                    new SQLiteParameter("@mes_inslcdate", meas_basic.p_instrumentCalibTimestamp));

                Log.Instance.LogMsg("USBasicMapper - USBasicMeas inserted to DB " + meas_basic.ToString(), Log.Level.Verbose);
            }
            catch (Exception ex)
            {
                // The wrapped message shows the SQL with parameter names only, not their values.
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
            // A failed drop is logged as a warning only, so creating the table is still tried. A
            // failed create is logged as an error and rethrown, so the caller learns that the
            // table may not exist.
            try
            {
                DropTable();
            }
            catch (Exception ex)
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
            try
            {
                // mes_id is the AUTOINCREMENT key. SQLite treats the declared column types as
                // affinities, so varchar(6) does not cut off longer soft ids. The bit(1) column
                // mes_flag is read back through Convert.ToBoolean.
                query = string.Format("CREATE TABLE {0} (" +
                    "mes_id INTEGER PRIMARY KEY AUTOINCREMENT," +
                    "node_id int," +
                    "mes_flag bit(1)," +
                    "mes_softid varchar(6)," +
                    "mes_rms float," +
                    "mes_peak float," +
                    "mes_resonant int," +
                    "mes_filter int," +
                    "mes_mixer int," +
                    "mes_sensitivity int," +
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
                // IF EXISTS lets the drop succeed on a database that does not have this table yet.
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

        #region private methods

        /// <summary>
        /// Adds "where column=@column" (or "and ...") for a value that is set.
        /// </summary>
        private static void AddCriterion(ref string query, List<SQLiteParameter> parameters, string column, object value)
        {
            // Null means "unset" and adds nothing. Any other value, including 0 or an empty
            // string, becomes a condition.
            if (value == null)
            {
                return;
            }
            // The parameter count serves as the first-condition flag: with no parameters yet the
            // clause opens with "where", otherwise with "and". Each parameter is named after its
            // column, and each caller passes a column only once.
            query += string.Format("{0} {1}=@{1} ", parameters.Count == 0 ? "where" : "and", column);
            parameters.Add(new SQLiteParameter("@" + column, value));
        }

        /// <summary>
        /// Runs the query and reads its rows, raising CallDepth around it.
        /// </summary>
        private List<object> GetFromStorage(string query, List<SQLiteParameter> parameters)
        {
            List<object> list = new List<object>();
            SQLiteDataReader reader = null;

            // Raised before the query and lowered in finally, so CallDepth returns to its previous
            // value even when the read throws.
            PersistenceFacade.GetInstance.CallDepth += 1;
            try
            {
                // The parameters are passed as an array; with none, the query runs without a
                // filter.
                reader = m_sqliteDAL.ExecuteReader(query, parameters.ToArray());

                while (reader.Read())
                {
                    USBasicMeas meas_basic = new USBasicMeas();

                    // No column is checked for NULL. A DBNull value makes Convert throw, and the
                    // catch below then ends the whole read.
                    meas_basic.p_id = Convert.ToInt32(reader["mes_id"]);
                    meas_basic.p_nodeId = Convert.ToInt32(reader["node_id"]);
                    meas_basic.p_isManual = Convert.ToBoolean(reader["mes_flag"]);
                    // A NULL soft id reads back as an empty string, because DBNull.ToString
                    // returns "". This matches Get, which treats an empty soft id as unset.
                    meas_basic.p_softId = reader["mes_softid"].ToString();
                    meas_basic.p_rms = Convert.ToSingle(reader["mes_rms"]);
                    meas_basic.p_peak = Convert.ToSingle(reader["mes_peak"]);
                    meas_basic.p_resonant = Convert.ToInt32(reader["mes_resonant"]);
                    meas_basic.p_filter = Convert.ToInt32(reader["mes_filter"]);
                    meas_basic.p_mixer = Convert.ToInt32(reader["mes_mixer"]);
                    meas_basic.p_sensitivity = Convert.ToInt32(reader["mes_sensitivity"]);
                    meas_basic.p_timestamp = Convert.ToDateTime(reader["mes_datetime"]);
                    meas_basic.p_sensorSerial = Convert.ToInt32(reader["mes_senserial"]);
                    meas_basic.p_instrumentSerial = Convert.ToInt32(reader["mes_instserial"]);
                    meas_basic.p_sensorCalibTimestamp = Convert.ToDateTime(reader["mes_senlcdate"]);
                    meas_basic.p_instrumentCalibTimestamp = Convert.ToDateTime(reader["mes_inslcdate"]);

                    list.Add(meas_basic);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.LogMsg("Error during execution of GetFromStorage: " + ex, Log.Level.Error);
                // The message carries the full inner exception text, and the caller gets a plain
                // Exception.
                throw new Exception("Error during execution of GetFromStorage: " + ex);
            }
            finally
            {
                // The reader is null only when ExecuteReader threw; otherwise it is closed on
                // every path.
                if (reader != null)
                {
                    reader.Close();
                }

                PersistenceFacade.GetInstance.CallDepth -= 1;
            }
            return list;
        }

        #endregion
    }
}
