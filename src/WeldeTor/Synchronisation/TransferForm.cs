using System.Windows.Forms;
namespace WeldeTor.Synchronisation
{
    public class TransferForm : Form
    {
        public TransferForm(string ipAddress, bool x) { }
        public bool p_result { get; set; }
        public DelegateSetupProgressBar m_DelegateSetupProgressBar;
        public DelegateUpdateProgressBar m_DelegateUpdateProgressBar;
        public DelegateProcessInfo m_DelegateProcessInfo;
        public DelegateStatusBarText m_DelegateStatusBarText;
        public void ProcessInfo(string s) { throw new System.NotImplementedException(); }
        public void ThreadFinished() { throw new System.NotImplementedException(); }
        public void AddUploadFile(string local, string remote) { throw new System.NotImplementedException(); }
        public void AddDownloadFile(string local, string remote) { throw new System.NotImplementedException(); }
        public void AddProcess(string name) { throw new System.NotImplementedException(); }
        public void AddCopyTask(string from, string to) { throw new System.NotImplementedException(); }
        public void AddCommand(string cmd) { throw new System.NotImplementedException(); }
        public void ClearFiles() { throw new System.NotImplementedException(); }
    }
}
