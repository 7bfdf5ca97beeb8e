namespace WeldeTor.Synchronisation.Base
{
    class Messages
    {
        public void CreateFileUploadMessage(ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateDownloadFileMessage(ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateDownloadFileSizeRequestMessage(ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateDownloadStartTransferMessage(ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateProcessRequestMessage(ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateFileCopyMessage(ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateCopyCmdMessage(ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateRunCmdRequestMessage(ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateFileNameAckMessage(string s, ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateDownloadFileNameMessage(string s, ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateProcessStopMessage(string s, ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateSourceFileMessage(string s, ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateTargetFileMessage(string s, ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateRunCmdMessage(string s, ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateFileSizeMessage(string localFile, ref byte[] msg, out int len, out long fileSize) { throw new System.NotImplementedException(); }
        public void CreateSetTimeDateMessage(System.DateTime t, ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateKeySizeUploadMessage(int size, ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public void CreateKeyUploadMessage(byte[] key, ref byte[] msg, out int len) { throw new System.NotImplementedException(); }
        public int HandleCopyCmdAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleDownloadFileAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleDownloadFileNameReplyMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleFileCopyAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleFileNameAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleFileSizeAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleFileUploadAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleKeySizeUploadReply(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleProcessRequestAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleProcessStopAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleRunCmdAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleRunCmdRequestAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleSourceFileAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleTargetFileAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleTimeAckMessage(byte[] data, int count) { throw new System.NotImplementedException(); }
        public int HandleDownloadFileSizeReplyMessage(byte[] data, int count, out int fileSize) { throw new System.NotImplementedException(); }
        public int HandleKeyReplyMessage(ref string replyMsg, ref int replyCode, byte[] data, int count) { throw new System.NotImplementedException(); }
    }
}
