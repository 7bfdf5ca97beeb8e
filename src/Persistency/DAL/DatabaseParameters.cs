/*
 * Holds the host, user name, password and database name for a database connection, each starting
 * as an empty string.
 */
namespace Persistency.DAL
{
    public class DatabaseParameters
    {
        private string m_host = string.Empty;
        private string m_userName = string.Empty;
        private string m_password = string.Empty;
        private string m_database = string.Empty;

        public string p_host
        {
            get { return m_host; }
            set { m_host = value; }
        }
        public string p_userName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }
        public string p_password
        {
            get { return m_password; }
            set { m_password = value; }
        }
        public string p_database
        {
            get { return m_database; }
            set { m_database = value; }
        }

        /// <summary>
        /// Joins all four values into one line, each after a lowercase label, e.g. " host: h
        /// username: u ...".
        /// </summary>
        public override string ToString()
        {
            string result = "DatabaseParameters:";
            result = result + " host: " + p_host;
            result = result + " username: " + p_userName;
            result = result + " password: " + p_password;
            result = result + " db: " + p_database;

            return result;
        }
    }
}
