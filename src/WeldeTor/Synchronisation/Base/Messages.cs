using System;
using System.IO;
using System.Text;

namespace WeldeTor.Synchronisation.Base
{
    #region Messages Class

    /// <summary>
    /// Builds the requests FileTransfer sends to the GARRALIA270 and reads the device's replies.
    ///
    /// Every message, in both directions, is one frame of at most 100 bytes:
    ///   byte 0      message id; a reply carries the id of its request + 0x80
    ///   byte 1      status: 0 in a request; in a reply 0 = OK, otherwise the device's error code
    ///   bytes 2..3  payload length n, big endian, at most 96
    ///   bytes 4..   n bytes of payload:
    ///               - a device path, process name or command as UTF-8 text
    ///               - a file size as a 4 byte big endian integer (upload size, download size reply)
    ///               - the time as the text "yyyy-MM-dd HH:mm:ss"
    ///               - a key size as a 4 byte big endian integer, a key as its raw bytes
    ///               - the key reply: a 4 byte big endian reply code, then the reply text
    /// File data is sent without frames: after the acknowledged upload size the client streams the
    /// file's bytes, and after the download start message (the only request without a reply) the
    /// device streams them. The size exchanged before is the only end mark.
    ///
    /// The Handle... methods return 0 for the expected reply saying OK, the device's error code for
    /// the expected reply saying an error, and -1 for anything else (too short or another id).
    /// </summary>
    internal class Messages
    {
        #region message ids
        private const byte m_FILEUPLOAD = 0x01;
        private const byte m_FILENAME = 0x02;
        private const byte m_FILESIZE = 0x03;
        private const byte m_DOWNLOADFILE = 0x04;
        private const byte m_DOWNLOADFILENAME = 0x05;
        private const byte m_DOWNLOADFILESIZE = 0x06;
        private const byte m_DOWNLOADSTART = 0x07;
        private const byte m_PROCESSREQUEST = 0x08;
        private const byte m_PROCESSSTOP = 0x09;
        private const byte m_FILECOPY = 0x0A;
        private const byte m_SOURCEFILE = 0x0B;
        private const byte m_TARGETFILE = 0x0C;
        private const byte m_COPYCMD = 0x0D;
        private const byte m_RUNCMDREQUEST = 0x0E;
        private const byte m_RUNCMD = 0x0F;
        private const byte m_SETTIMEDATE = 0x10;
        private const byte m_KEYSIZEUPLOAD = 0x11;
        private const byte m_KEYUPLOAD = 0x12;
        private const byte m_REPLY = 0x80;
        private const int m_HEADERSIZE = 4;
        #endregion

        #region outgoing messages
        public void CreateFileUploadMessage(ref byte[] msg, out int len) { Create(m_FILEUPLOAD, null, msg, out len); }
        public void CreateDownloadFileMessage(ref byte[] msg, out int len) { Create(m_DOWNLOADFILE, null, msg, out len); }
        public void CreateDownloadFileSizeRequestMessage(ref byte[] msg, out int len) { Create(m_DOWNLOADFILESIZE, null, msg, out len); }
        public void CreateDownloadStartTransferMessage(ref byte[] msg, out int len) { Create(m_DOWNLOADSTART, null, msg, out len); }
        public void CreateProcessRequestMessage(ref byte[] msg, out int len) { Create(m_PROCESSREQUEST, null, msg, out len); }
        public void CreateFileCopyMessage(ref byte[] msg, out int len) { Create(m_FILECOPY, null, msg, out len); }
        public void CreateCopyCmdMessage(ref byte[] msg, out int len) { Create(m_COPYCMD, null, msg, out len); }
        public void CreateRunCmdRequestMessage(ref byte[] msg, out int len) { Create(m_RUNCMDREQUEST, null, msg, out len); }

        /// <summary>
        /// The upload's remote file name.
        /// </summary>
        public void CreateFileNameMessage(string s, ref byte[] msg, out int len) { Create(m_FILENAME, Encoding.UTF8.GetBytes(s), msg, out len); }
        public void CreateDownloadFileNameMessage(string s, ref byte[] msg, out int len) { Create(m_DOWNLOADFILENAME, Encoding.UTF8.GetBytes(s), msg, out len); }
        public void CreateProcessStopMessage(string s, ref byte[] msg, out int len) { Create(m_PROCESSSTOP, Encoding.UTF8.GetBytes(s), msg, out len); }
        public void CreateSourceFileMessage(string s, ref byte[] msg, out int len) { Create(m_SOURCEFILE, Encoding.UTF8.GetBytes(s), msg, out len); }
        public void CreateTargetFileMessage(string s, ref byte[] msg, out int len) { Create(m_TARGETFILE, Encoding.UTF8.GetBytes(s), msg, out len); }
        public void CreateRunCmdMessage(string s, ref byte[] msg, out int len) { Create(m_RUNCMD, Encoding.UTF8.GetBytes(s), msg, out len); }

        /// <summary>
        /// Sends the size of the local file, which is also handed back for the data loop.
        /// </summary>
        public void CreateFileSizeMessage(string localFile, ref byte[] msg, out int len, out long fileSize)
        {
            fileSize = new FileInfo(localFile).Length;
            Create(m_FILESIZE, ToBytes((int)fileSize), msg, out len);
        }

        public void CreateSetTimeDateMessage(DateTime t, ref byte[] msg, out int len)
        {
            Create(m_SETTIMEDATE, Encoding.UTF8.GetBytes(t.ToString("yyyy-MM-dd HH:mm:ss")), msg, out len);
        }

        public void CreateKeySizeUploadMessage(int size, ref byte[] msg, out int len) { Create(m_KEYSIZEUPLOAD, ToBytes(size), msg, out len); }
        public void CreateKeyUploadMessage(byte[] key, ref byte[] msg, out int len) { Create(m_KEYUPLOAD, key, msg, out len); }
        #endregion

        #region replies
        public int HandleFileUploadAckMessage(byte[] data, int count) { return Handle(m_FILEUPLOAD, data, count); }
        public int HandleFileNameAckMessage(byte[] data, int count) { return Handle(m_FILENAME, data, count); }
        public int HandleFileSizeAckMessage(byte[] data, int count) { return Handle(m_FILESIZE, data, count); }
        public int HandleDownloadFileAckMessage(byte[] data, int count) { return Handle(m_DOWNLOADFILE, data, count); }
        public int HandleDownloadFileNameReplyMessage(byte[] data, int count) { return Handle(m_DOWNLOADFILENAME, data, count); }
        public int HandleProcessRequestAckMessage(byte[] data, int count) { return Handle(m_PROCESSREQUEST, data, count); }
        public int HandleProcessStopAckMessage(byte[] data, int count) { return Handle(m_PROCESSSTOP, data, count); }
        public int HandleFileCopyAckMessage(byte[] data, int count) { return Handle(m_FILECOPY, data, count); }
        public int HandleSourceFileAckMessage(byte[] data, int count) { return Handle(m_SOURCEFILE, data, count); }
        public int HandleTargetFileAckMessage(byte[] data, int count) { return Handle(m_TARGETFILE, data, count); }
        public int HandleCopyCmdAckMessage(byte[] data, int count) { return Handle(m_COPYCMD, data, count); }
        public int HandleRunCmdRequestAckMessage(byte[] data, int count) { return Handle(m_RUNCMDREQUEST, data, count); }
        public int HandleRunCmdAckMessage(byte[] data, int count) { return Handle(m_RUNCMD, data, count); }
        public int HandleTimeAckMessage(byte[] data, int count) { return Handle(m_SETTIMEDATE, data, count); }
        public int HandleKeySizeUploadReply(byte[] data, int count) { return Handle(m_KEYSIZEUPLOAD, data, count); }

        /// <summary>
        /// fileSize is 0 unless the reply says OK and carries the size.
        /// </summary>
        public int HandleDownloadFileSizeReplyMessage(byte[] data, int count, out int fileSize)
        {
            fileSize = 0;
            int result = Handle(m_DOWNLOADFILESIZE, data, count);
            if (result == 0)
            {
                if (PayloadLength(data) < 4)
                {
                    return -1;
                }
                fileSize = FromBytes(data, m_HEADERSIZE);
            }
            return result;
        }

        /// <summary>
        /// Fills replyCode and replyMsg from the reply's payload (code, then text), whatever its status.
        /// </summary>
        public int HandleKeyReplyMessage(ref string replyMsg, ref int replyCode, byte[] data, int count)
        {
            int result = Handle(m_KEYUPLOAD, data, count);
            if (result != -1 && PayloadLength(data) >= 4)
            {
                replyCode = FromBytes(data, m_HEADERSIZE);
                replyMsg = Encoding.UTF8.GetString(data, m_HEADERSIZE + 4, PayloadLength(data) - 4);
            }
            return result;
        }
        #endregion

        #region frame helpers
        /// <summary>
        /// Writes one frame into msg; a payload over 96 bytes does not fit the caller's buffer and
        /// throws.
        /// </summary>
        private void Create(byte id, byte[] payload, byte[] msg, out int len)
        {
            int n = payload == null ? 0 : payload.Length;
            msg[0] = id;
            msg[1] = 0;
            msg[2] = (byte)(n >> 8);
            msg[3] = (byte)n;
            if (n > 0)
            {
                Array.Copy(payload, 0, msg, m_HEADERSIZE, n);
            }
            len = m_HEADERSIZE + n;
        }

        private int Handle(byte id, byte[] data, int count)
        {
            if (count < m_HEADERSIZE || data[0] != (id | m_REPLY) || count < m_HEADERSIZE + PayloadLength(data))
            {
                return -1;
            }
            return data[1];
        }

        private int PayloadLength(byte[] data)
        {
            return (data[2] << 8) | data[3];
        }

        private byte[] ToBytes(int value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private int FromBytes(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
        #endregion
    }

    #endregion
}
