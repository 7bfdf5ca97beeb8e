namespace MiveDor.Device.Update
{
    class FtpConnection
    {
        public FtpConnection(DelegateUpdateProgressBar u, DelegateSetupProgressBar s) { }
        public void SetupFTPParameters(string server, string user, string password) { throw new System.NotImplementedException(); }
        public void DownloadFile(string remotePath, string localFile, string filename) { throw new System.NotImplementedException(); }
        public void Abort() { throw new System.NotImplementedException(); }
        public bool p_Success, p_Connected;
        public int p_Timeout;
    }
}
