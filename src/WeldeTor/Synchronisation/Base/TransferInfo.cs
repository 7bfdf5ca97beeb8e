/*
 * Describes one queued transfer or local operation: the local path, the remote path, a size and a
 * Direction saying what to do with them. Every field has a public setter, so an entry can be
 * changed after it is built.
 */
using System.Linq;

namespace WeldeTor.Synchronisation.Base
{
    internal class TransferInfo
    {
        public enum Direction
        {
            Download,   // Download from remote
            Upload,     // Upload to remote
            Process,    // process file (localy)
            Copy,       // copy file (localy)
            Command     // local OS command
        }

        /// <summary>
        /// The local path is assigned to the field and the others through their properties; both
        /// routes store the value directly.
        /// </summary>
        public TransferInfo(string localPath, string remotePath,
                            int size, Direction dir)
        {
            m_localPath = localPath;
            p_remotePath = remotePath;
            p_filesize = size;
            p_direction = dir;
        }

        private string m_localPath;
        public string p_localPath
        {
            get { return m_localPath; }
            set { m_localPath = value; }
        }

        private string m_remotePath;
        public string p_remotePath
        {
            get { return m_remotePath; }
            set { m_remotePath = value; }
        }

        /// <summary>
        /// Held as int, so the largest size it can carry is 2,147,483,647.
        /// </summary>
        private int m_filesize;
        public int p_filesize
        {
            get { return m_filesize; }
            set { m_filesize = value; }
        }

        private Direction m_direction;
        public Direction p_direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }
     }
}
