/*
 * Runs SQL against one SQLite database file through a single connection field. Each execute method
 * opens the connection when it is null or closed, so callers need not call OpenDataBase first. The
 * ExecuteNonQuery overloads taking PreserveConnection close the connection afterwards unless that
 * flag is true. The queue, reader and parameter variants leave it open until CloseDataBase.
 * Failures while running SQL surface as plain Exceptions carrying only the message.
 */
using System;
using System.Data;
using System.Data.SQLite;
using MiveDor.Tools;

namespace Persistency.DAL.SQLite
{
    class SQLiteDAL
    {
        #region Private Members

        SQLiteConnection m_sqlite_conn;
        /// <summary>
        /// Default database file in the data dump folder, used by the parameterless constructor.
        /// </summary>
        private string m_database = BLShared._DataDumpFolder + "\\static.db";

        #endregion

        #region Constructors

        public SQLiteDAL(string database)
        {
            m_database = database;
        }

        public SQLiteDAL()
        {
        }

        #endregion

        #region Public methods
        
        public void OpenDataBase()
        {
            string connectionString = String.Format("Data Source={0};Version=3;New=True;Compress=True;", m_database);
            // Each call builds a new connection object and replaces the one held in m_sqlite_conn.
            m_sqlite_conn = new SQLiteConnection(connectionString);
            try
            {
                m_sqlite_conn.Open();
            }
            catch (SQLiteException sqlEx)
            {
                throw new Exception(sqlEx.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }
        public void CloseDataBase()
        {
            try
            {
                // Does nothing when no connection was made or when it is already closed.
                if (m_sqlite_conn != null)
                {
                    if (m_sqlite_conn.State == ConnectionState.Open)
                    {
                        m_sqlite_conn.Close();
                    }
                }
            }
            catch (SQLiteException sqlEx)
            {
                throw new Exception(sqlEx.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        
        /// <summary>
        /// This SQL function expects the SQLiteConnection to be open and reads the whole query but forwards only last exception
        /// that occured while reading the query
        /// </summary>
        /// <param name="qry"></param>
        public void ExecuteNonQueryQueue(string qry)
        {
            SQLiteCommand sqlCmd;
            // Opens the connection on demand and never closes it, so it stays open for further
            // statements until CloseDataBase.
            if (m_sqlite_conn == null || m_sqlite_conn.State == ConnectionState.Closed)
            {
                try
                {
                    OpenDataBase();
                }
                catch (SQLiteException sqlEx)
                {
                    throw new Exception(sqlEx.Message);
                }
            }

            try
            {
                // The using disposes the command after it runs; the connection stays open.
                using (sqlCmd = m_sqlite_conn.CreateCommand())
                {
                    sqlCmd.CommandText = qry;
                    sqlCmd.ExecuteNonQuery();
                }
            }
            catch (SQLiteException sqlEx)
            {
                throw new Exception(sqlEx.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// This SQL function expects the SQLiteConnection to be open and reads the whole query but forwards only last exception
        /// that occured while reading the query
        /// </summary>
        /// <param name="qry"></param>
        public void ExecuteNonQuery(string qry, bool PreserveConnection)
        {
            SQLiteCommand sqlCmd;
            if (m_sqlite_conn == null)
            {
                try
                {
                    OpenDataBase();
                }
                catch (SQLiteException sqlEx)
                {
                    throw new Exception(sqlEx.Message);
                }

            }
            else if (m_sqlite_conn.State == ConnectionState.Closed)
            {
                try
                {
                    OpenDataBase();
                }
                catch (SQLiteException sqlEx)
                {
                    throw new Exception(sqlEx.Message);
                }
            }
            
            try
            {
                using (sqlCmd = m_sqlite_conn.CreateCommand())
                {
                    sqlCmd.CommandText = qry;
                    sqlCmd.ExecuteNonQuery();
                }
            }
            catch (SQLiteException sqlEx)
            {
                throw new Exception(sqlEx.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            
            finally
            {
                // Runs even when the statement fails, so with PreserveConnection false the
                // connection is closed either way.
                if (!PreserveConnection && m_sqlite_conn != null)
                {
                    if (m_sqlite_conn.State == ConnectionState.Open)
                    {
                        m_sqlite_conn.Close();
                    }
                }
            }
        }
        /// <summary>
        ///     Method to execute an insert query.
        /// </summary>
        /// <param name="qry">
        ///     The query.
        /// </param>
        /// <param name="PreserveConnection">
        ///     Preserve the connection.
        /// </param>
        /// <param name="latest_id">
        ///     Latest id.
        /// </param>
        public void ExecuteNonQuery(string qry, bool PreserveConnection, ref int latest_id)
        {
            SQLiteCommand sqlCmd;
            // Reset first, so a failure before the id is read leaves 0 in the caller's variable.
            latest_id = 0;

            if (m_sqlite_conn == null)
            {
                try
                {
                    OpenDataBase();
                }
                catch (SQLiteException sqlEx)
                {
                    throw new Exception(sqlEx.Message);
                }
            }
            else if (m_sqlite_conn.State == ConnectionState.Closed)
            {
                try
                {
                    OpenDataBase();
                }
                catch (SQLiteException sqlEx)
                {
                    throw new Exception(sqlEx.Message);
                }
            }

            try
            {
                using (sqlCmd = m_sqlite_conn.CreateCommand())
                {
                    sqlCmd.CommandText = qry;
                    sqlCmd.ExecuteNonQuery();

                    // this extra select is only necessary to retrieve the latest generated row id upon insert
                    sqlCmd.CommandText = "SELECT last_insert_rowid();";
                    // last_insert_rowid is tracked per connection, so it must run here before the
                    // finally block can close that connection. If the statement inserted nothing,
                    // it returns the previous insert's id on this connection, or 0.
                    SQLiteDataReader read = sqlCmd.ExecuteReader();
                    while (read.Read())
                    {
                        // Convert.ToInt32 throws OverflowException for rowids above 2147483647,
                        // and that exception is rethrown below as a plain Exception.
                        latest_id = Convert.ToInt32(read[0]);
                    }

                    read.Close();
                }
            }
            catch (SQLiteException sqlEx)
            {
                throw new Exception(sqlEx.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            finally
            {
                if (!PreserveConnection && m_sqlite_conn != null)
                {
                    if (m_sqlite_conn.State == ConnectionState.Open)
                    {
                        m_sqlite_conn.Close();
                    }
                }
            }
        }

        
        public SQLiteDataReader ExecuteReader(string qry)
        {
            SQLiteCommand sqlCmd;
            SQLiteDataReader sqlDataReader;
            if (m_sqlite_conn == null)
            {
                try
                {
                    OpenDataBase();
                }
                catch (SQLiteException sqlEx)
                {
                    throw new Exception(sqlEx.Message);
                }
            }
            else if (m_sqlite_conn.State == ConnectionState.Closed)
            {
                try
                {
                    OpenDataBase();
                }
                catch (SQLiteException sqlEx)
                {
                    throw new Exception(sqlEx.Message);
                }

            }

            try
            {
                // The command and the connection are left open because the reader needs them. The
                // caller must close the reader, and the connection stays open until CloseDataBase.
                sqlCmd = m_sqlite_conn.CreateCommand();
                sqlCmd.CommandText = qry;
                sqlDataReader = sqlCmd.ExecuteReader();
            }
            catch (SQLiteException sqlEx)
            {
                throw new Exception(sqlEx.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return sqlDataReader;
        }

        /// <summary>
        /// Runs a statement whose values are bound as parameters (e.g. "... VALUES (@name)"); the
        /// connection stays open until CloseDataBase.
        /// </summary>
        public void ExecuteNonQuery(string qry, params SQLiteParameter[] parameters)
        {
            try
            {
                // CreateCommand opens the connection if needed; the using disposes only the
                // command.
                using (SQLiteCommand sqlCmd = CreateCommand(qry, parameters))
                {
                    sqlCmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Reads with values bound as parameters; the caller must close the returned reader.
        /// </summary>
        public SQLiteDataReader ExecuteReader(string qry, params SQLiteParameter[] parameters)
        {
            try
            {
                // The command is not disposed here because the returned reader still uses it.
                return CreateCommand(qry, parameters).ExecuteReader();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region Private methods

        private SQLiteCommand CreateCommand(string qry, SQLiteParameter[] parameters)
        {
            if (m_sqlite_conn == null || m_sqlite_conn.State == ConnectionState.Closed)
            {
                // Failures here are not wrapped; the public callers turn any failure into a plain
                // Exception.
                OpenDataBase();
            }
            SQLiteCommand sqlCmd = m_sqlite_conn.CreateCommand();
            sqlCmd.CommandText = qry;
            // A call with no parameters passes an empty array, which adds nothing.
            sqlCmd.Parameters.AddRange(parameters);
            return sqlCmd;
        }
        #endregion
   }
}
