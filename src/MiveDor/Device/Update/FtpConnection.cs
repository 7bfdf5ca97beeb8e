using System;
using System.IO;
using System.Net;
using SingletonLogger.Logger;

namespace MiveDor.Device.Update
{
    /// <summary>
    /// Downloads update files from the firmware FTP server (System.Net.FtpWebRequest) and shows the
    /// progress through the two progress bar delegates.
    /// </summary>
    class FtpConnection
    {
        #region Member variables

        private DelegateUpdateProgressBar m_DelegateUpdateProgressBar;
        private DelegateSetupProgressBar m_DelegateSetupProgressBar;
        private string m_Server;
        private string m_Username;
        private string m_Password;
        private FtpWebRequest m_Request;        // the running transfer, null when none runs
        private bool m_Success = false;
        private int m_Timeout = 30000;          // ms

        #endregion

        #region Public methods

        public FtpConnection(DelegateUpdateProgressBar updateProgressBar, DelegateSetupProgressBar setupProgressBar)
        {
            m_DelegateUpdateProgressBar = updateProgressBar;
            m_DelegateSetupProgressBar = setupProgressBar;
        }

        /// <summary>
        /// Server is a host name or address, optionally with ":port".
        /// </summary>
        public void SetupFTPParameters(string server, string username, string password)
        {
            m_Server = server;
            m_Username = username;
            m_Password = password;
        }

        /// <summary>
        /// Downloads ftp://server/remotePath/filename to localFile, creating its folder. Errors are
        /// logged; p_Success tells whether the whole file arrived.
        /// </summary>
        public void DownloadFile(string remotePath, string localFile, string filename)
        {
            m_Success = false;
            string uri = "ftp://" + m_Server + "/" + remotePath.Trim('/') + "/" + filename;
            try
            {
                // The size comes from the file's listing (Unix style: permissions, links, owner,
                // group, size, ...): Mono sends SIZE before TYPE I, which servers refuse in ASCII mode.
                long size;
                using (FtpWebResponse response = (FtpWebResponse)CreateRequest(uri, WebRequestMethods.Ftp.ListDirectoryDetails).GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    size = long.Parse(reader.ReadLine().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[4]);
                }

                Directory.CreateDirectory(Path.GetDirectoryName(localFile));
                m_DelegateSetupProgressBar(0, (int)size, 0);

                m_Request = CreateRequest(uri, WebRequestMethods.Ftp.DownloadFile);
                long received = 0;
                using (FtpWebResponse response = (FtpWebResponse)m_Request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = new FileStream(localFile, FileMode.Create))
                {
                    byte[] buffer = new byte[8192];
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, count);
                        received += count;
                        m_DelegateUpdateProgressBar((int)Math.Min(received, size));
                    }
                }
                m_Success = (received == size);
                Log.Instance.LogMsg(string.Format("FTP download of {0}: {1} of {2} bytes.", uri, received, size), Log.Level.Verbose);
            }
            catch (Exception e)
            {
                Log.Instance.LogMsg("FTP download of " + uri + " failed: " + e.Message, Log.Level.Error);
            }
            finally
            {
                m_Request = null;
            }
        }

        /// <summary>
        /// Stops the running transfer.
        /// </summary>
        public void Abort()
        {
            FtpWebRequest request = m_Request;
            if (request != null)
                request.Abort();
        }

        #endregion

        #region Properties

        /// <summary>
        /// True when the last download brought the whole file.
        /// </summary>
        public bool p_Success
        {
            get { return m_Success; }
        }

        /// <summary>
        /// True while a transfer is running.
        /// </summary>
        public bool p_Connected
        {
            get { return m_Request != null; }
        }

        /// <summary>
        /// Timeout of the FTP requests in ms.
        /// </summary>
        public int p_Timeout
        {
            get { return m_Timeout; }
        }

        #endregion

        #region Private methods

        private FtpWebRequest CreateRequest(string uri, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Credentials = new NetworkCredential(m_Username, m_Password);
            request.UseBinary = true;
            request.KeepAlive = false;
            request.Timeout = m_Timeout;
            request.ReadWriteTimeout = m_Timeout;
            return request;
        }

        #endregion
    }
}
