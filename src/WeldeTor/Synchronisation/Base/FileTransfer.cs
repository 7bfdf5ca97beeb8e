/*
 * Runs a queue of tasks against a remote device over TCP on a worker thread and reports progress
 * to a TransferForm. Callers queue uploads, downloads, remote process stops, remote copies and
 * commands with the Add methods. Run then works through them in order: it opens a fresh socket for
 * each attempt, calls the method for the task's direction, which exchanges request and acknowledge
 * messages built and parsed by Messages, and closes the socket. All protocol methods share the
 * client field, so they only work between OpenConnection and CloseConnection. The stop event can
 * cancel a batch, the outcome goes to the form's p_result, and the stopped event is set when Run
 * ends; SetTimeDate and UploadKey open and close their own connection outside Run.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.IO;
using SingletonLogger.Logger;

namespace WeldeTor.Synchronisation.Base
{
    #region FileTransfer Class

    /// <summary>
    /// FileTransfer is a are used for multithreading a file transfer for the
    /// GARRALIA 270. 
    /// </summary>
    internal class FileTransfer
    {
        #region member variables
        /// <summary>
        /// TCP port on the remote device; every connection OpenConnection makes uses it together
        /// with the address given to the constructor.
        /// </summary>
        private const int m_REMOTEPORT = 3491;
        /// <summary>
        /// Shared 1024-byte receive buffer for every acknowledge and reply; each Receive overwrites
        /// it, and the Messages handlers get the byte count actually received. The file data loops
        /// use separate buffers.
        /// </summary>
        private byte[] data = new byte[1024];
        // remote port to connect too

        private ManualResetEvent m_EventStop;
        /// <summary>
        /// Set when Run ends, whether the batch finished, failed or was cancelled, so a thread
        /// waiting on it is released.
        /// </summary>
        private ManualResetEvent m_EventStopped;
        /// <summary>
        /// Progress window: it gets status text and progress-bar updates through Invoke, and its
        /// p_result carries the batch outcome back to the caller.
        /// </summary>
        private TransferForm m_form;
        /// <summary>
        /// Socket of the current connection; OpenConnection replaces it on each call and every
        /// protocol method sends and receives on it.
        /// </summary>
        private Socket client;
        /// <summary>
        /// Builds outgoing request messages and parses the replies; a handler result of zero is
        /// taken as success throughout this class.
        /// </summary>
        private Messages m_tm;
        string m_ipAddress;
        /// <summary>
        /// Queued TransferInfo tasks, which Run executes in the order they were added.
        /// </summary>
        ArrayList m_filelist;
        #endregion

        #region constructors and methods
        /// <summary>
        /// Only stores the collaborators; no connection is made until a task runs or SetTimeDate or
        /// UploadKey is called.
        /// </summary>
        public FileTransfer(ManualResetEvent eventStop, ManualResetEvent eventStopped, TransferForm form, string ipAddress)
        {
            this.m_EventStop = eventStop;
            this.m_EventStopped = eventStopped;
            this.m_form = form;
            this.m_tm = new Messages();
            this.m_ipAddress = ipAddress;
            this.m_filelist = new ArrayList();
        }

        public void AddUploadFile(string localFile, string remoteFile)
        {
            // Queued only; the local file is opened when Run reaches this task, not here.
            TransferInfo ti = new TransferInfo(localFile, remoteFile, 0, TransferInfo.Direction.Upload);
            m_filelist.Add(ti);
        }

        public void AddDownloadFile(string localFile, string remoteFile)
        {
            // DownloadFile writes the data through a .part file, so an existing local file
            // survives a failed download of this task.
            TransferInfo ti = new TransferInfo(localFile, remoteFile, 0, TransferInfo.Direction.Download);
            m_filelist.Add(ti);
        }

        public void AddProcess(string processName)
        {
            // Process and command tasks keep their name in the local-path slot and have no remote
            // path; Run reads p_localPath for both.
            TransferInfo ti = new TransferInfo(processName, null, 0, TransferInfo.Direction.Process);
            m_filelist.Add(ti);
        }

        public void AddCommand(string commandName)
        {
            TransferInfo ti = new TransferInfo(commandName, null, 0, TransferInfo.Direction.Command);
            m_filelist.Add(ti);
        }

        public void AddCopyTask(string sourceFile, string targetFile)
        {
            // Both paths are sent to the device in separate messages by CopyFile.
            TransferInfo ti = new TransferInfo(sourceFile, targetFile, 0, TransferInfo.Direction.Copy);
            m_filelist.Add(ti);
        }
        public void ClearFiles()
        {
            // Empties the queue so the instance can take another batch; it must not run while Run
            // is iterating the list, because changing an ArrayList during foreach throws
            // InvalidOperationException.
            m_filelist.Clear();
        }

        public void Run()
        {
            // Starts out true; a cancel, a missing file or any failure clears it, and the caller
            // reads it once the thread has finished.
            m_form.p_result = true;
            // Loop until worker thread is stopped or paused
            try
            {
                // for uploading/downloading loop number of files
                int i_maxFilesTransferred = 100000;
                // With the counter one below the maximum, the for loop below runs exactly once per
                // task (only j = 99,999).
                int i_fileCounter = i_maxFilesTransferred - 1;
                int n = 0;

                foreach (TransferInfo ti in m_filelist)
                {
                    bool success=false;

                    for (int j= i_fileCounter; j<i_maxFilesTransferred; j++)
                    {
                        n++;
                        // Each task gets up to three attempts, and each attempt opens its own
                        // connection, so a retry restarts the task's whole exchange from its first
                        // request.
                        int tries=0;
                        while (!success && tries < 3)
                        {
                            tries++;
                            try
                            {
                                OpenConnection(m_ipAddress);

                                // Dispatch on the task kind; an unknown direction sends nothing
                                // but still counts as a successful attempt.
                                switch (ti.p_direction)
                                {
                                    case TransferInfo.Direction.Download:
                                        ReportProcessInfo(String.Format("downloading remote file {0} to locale file {1}", ti.p_remotePath, ti.p_localPath));
                                        DownloadFile(ti.p_localPath, ti.p_remotePath);
                                        break;
                                    case TransferInfo.Direction.Upload:
                                        ReportProcessInfo(String.Format("uploading local file {0} to remote file {1}", ti.p_localPath, ti.p_remotePath));
                                        UploadFile(ti.p_localPath, ti.p_remotePath);
                                        break;
                                    case TransferInfo.Direction.Process:
                                        ReportProcessInfo(String.Format("stopping proces {0}", ti.p_localPath));
                                        StopProcess(ti.p_localPath);
                                        break;
                                    case TransferInfo.Direction.Copy:
                                        ReportProcessInfo(String.Format("copy file {0} to {1}", ti.p_localPath, ti.p_remotePath));
                                        CopyFile(ti.p_localPath, ti.p_remotePath);
                                        break;
                                    case TransferInfo.Direction.Command:
                                        ReportProcessInfo(String.Format("running command {0}", ti.p_localPath));
                                        RunCommand(ti.p_localPath);
                                        break;
                                    default:
                                        break;
                                }

                                // Closed after every task, so the device sees one connection per
                                // task.
                                CloseConnection();
    
                                // A zero timeout polls the stop event without blocking. A cancel
                                // fails the batch, so the tasks after this one are skipped.
                                if (m_EventStop.WaitOne(0, true))
                                {
                                    ReportProcessInfo("User request to cancel transfer.");
                                    m_form.p_result = false;
                                }

                                // Cancel or file not found stop process
                                if (!m_form.p_result)
                                {
                                    // Leaves the retry loop with success still false; the check
                                    // after the for loop then ends the whole batch.
                                    break;
                                }
                                success = true;
                            }
                            catch (Exception e)
                            {
                                // The failed attempt's socket is closed before the next attempt
                                // replaces it.
                                CloseConnection();
                                ReportProcessInfo("Socket error");

                                // A connection failure is not retried: the message prefix that
                                // OpenConnection builds forces tries to three, so the exception is
                                // rethrown at once. Any other error, such as a missing
                                // acknowledge, retries the task until three attempts have failed.
                                if (e.Message.StartsWith("Could not connect to GARRALIA270"))
                                {
                                    tries = 3;
                                }

                                if (tries == 3)
                                {
                                    // The rethrow leaves the task loop entirely and reaches the
                                    // outer catch, which reports the message and marks the batch
                                    // as failed.
                                    throw new Exception( e.Message);
                                }
                            }
                        }
                    }
                    if (!m_form.p_result)
                    {
                        break;
                    }                                  
                }
            }
            catch (Exception ex)
            {
                // Any error that escaped the retries ends the batch here, and the tasks still in
                // the queue are not run.
                ReportProcessInfo( ex.Message);
                m_form.p_result = false;
            }
            finally // Break point here to read data if problem occurs
            {
                try
                {
                    // client holds the socket of the last attempt, or is null when no task ran.
                    // After the earlier close Connected is false, so only Close runs again.
                    if (client != null)
                    {
                        CloseConnection();
                    }
                }
                catch (Exception e)
                {
                    ReportProcessInfo( e.Message);
                    // If the final close fails, the stopped event is still set and the outcome
                    // marked failed before the exception leaves Run. The inner finally runs too
                    // and sets the event again, which leaves it signalled.
                    m_EventStopped.Set();
                    m_form.p_result = false;
                    throw new Exception(e.Message);
                }
                finally
                {
                    // check the progress screen is still available
                    if (m_form.InvokeRequired)
                    {
                        // ThreadFinished is marshalled to the form's thread; when Run itself runs
                        // on that thread this call is skipped.
                        m_form.Invoke(new DelegateThreadFinished(m_form.ThreadFinished));
                    }
                    // always set an event to interrupt a waiting request
                    m_EventStopped.Set();
                }
            }
        } // end run


        private void OpenConnection(string ipAddress)
        {
            // The new IPv4 TCP socket is assigned before the connect is tried, so client already
            // refers to it when the connect fails.
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // IPAddress.Parse takes a literal address, not a host name; a malformed string
                // raises FormatException, which this catch does not handle.
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(ipAddress), m_REMOTEPORT);
                client.Connect(ep);
            }
            catch (SocketException e)
            {
                client.Close();
                // The socket is closed before the throw, and this message prefix is what Run tests
                // to skip its retries.
                throw new Exception("Could not connect to GARRALIA270:\r\n" + e.Message);
            }

        }

        private void CloseConnection()
        {
            try
            {
                // Disconnect is only tried on a connected socket; Close runs afterwards in every
                // case, so on an already closed socket this only repeats the Close.
                if (client.Connected)
                {
                    try
                    {
                        // false means the socket is not prepared for reuse after the disconnect.
                        client.Disconnect(false);

                    }
                    catch (SocketException)
                    {
                    }
                    catch(Exception)
                    {
                        // Other errors from Disconnect close the socket here, and the Close after
                        // the if runs as well.
                        client.Close();
                    }
                }
                client.Close();
            }
            catch (SocketException e)
            {
                // Only a SocketException from Close is wrapped; other exception types pass out
                // unchanged.
                throw new Exception("Could not close connection:\r\n" + e.Message);
            }

        }

        /// <summary>
        /// Upload a local file to a remote file on the GARRALIA270 
        /// </summary>
        /// <param name="localFile">local file path</param>
        /// <param name="remoteFile">remote file path </param>
        private void UploadFile(string localFile, string remoteFile)
        {
            byte[] b_uploadMsg = new byte[100];
            // Acknowledges must arrive within 100 ms; a late reply makes Receive throw
            // SocketException.
            client.ReceiveTimeout = 100;
            int msgLen;
            int bytecount;
            string errMsg;

            Stream strm;

            // check if file exists
            try
            {
                // Opened only to check that the file can be opened before anything is sent; it is
                // closed at once and opened again for the transfer.
                strm = File.Open(localFile, FileMode.Open);
            }
            catch (FileLoadException e)
            {
                throw new Exception("File load exception: " + e.Message);
            }
            catch (FileNotFoundException e)
            {
                throw new Exception("File not found error: " + e.Message);
            }
            strm.Close();

            try
            {
                // make a upload command upload message
                ReportProcessInfo("Sending request to upload " + localFile);
                // The exchange runs strictly as request then acknowledge: upload request, remote
                // file name, file size, then the raw bytes. Each step waits for its reply before
                // the next message goes out.
                m_tm.CreateFileUploadMessage(ref b_uploadMsg, out msgLen);
                // send info message
                client.Send(b_uploadMsg, msgLen, SocketFlags.None);
                // get acknowledge messages and check for any acknowledge error
                // Waiting for ack message
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    errMsg = "No file upload ack message received ";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg + e.Message);
                }
                // A non-zero result from any Handle method counts as a refusal and aborts the
                // task, which Run may retry.
                if (m_tm.HandleFileUploadAckMessage(data, bytecount) != 0)
                {
                    errMsg = "No file upload ack message ";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                // make a file name message
                m_tm.CreateFileNameMessage(remoteFile, ref b_uploadMsg, out msgLen);

                // send info message
                client.Send(b_uploadMsg, msgLen, SocketFlags.None);
                // Waiting for name ack message
                bytecount = client.Receive(data, SocketFlags.None);
                // Zero bytes means the device closed the connection instead of replying.
                if (bytecount < 1)
                {
                    errMsg = "socket error/closed when waiting for FileNameAckMessage ";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                // test if path is existent or return false
                if (m_tm.HandleFileNameAckMessage(data, bytecount) != 0)
                {
                    errMsg = "No file name ack message ";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
               
                
                // make a file size message & send
                long fileSize;
                // Besides the message, this returns the local file's size, which sets the progress
                // bar range and decides when the send loop stops.
                m_tm.CreateFileSizeMessage(localFile, ref b_uploadMsg, out msgLen, out fileSize);
                // send message
                client.Send(b_uploadMsg, msgLen, SocketFlags.None);
                // get acknowledge messages and check for any acknowledge error
                bytecount = client.Receive(data, SocketFlags.None);
                if (m_tm.HandleFileSizeAckMessage(data, bytecount) != 0)
                {
                    errMsg = "No file size ack message";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                errMsg = "sending file..";
                ReportProcessInfo(errMsg);
                
                long sendTotal = 0;
                int bytesTransferred;            
                //maak een transfer buffer
                byte[] filebuffer = new byte[1024];
                string msg;
                string prevMsg = null;
                // Sets the bar to the range 0 to fileSize at position 0, on the form's thread.
                m_form.Invoke(m_form.m_DelegateSetupProgressBar, new object[] { 0, (int) fileSize, 0});
                //start the file transfer

                try
                {
                    strm = File.Open(localFile, FileMode.Open);
                    
                    // Sends chunks of up to 1024 bytes until the count sent reaches the size
                    // announced to the device.
                    while (sendTotal < fileSize)
                    {
                        bytesTransferred = strm.Read(filebuffer, 0, filebuffer.Length);
                     
                        client.Send(filebuffer, bytesTransferred, SocketFlags.None);
                        sendTotal = sendTotal + bytesTransferred;

                        // Example: for a 10,000-byte file the first chunk gives 1,024 / 10,000 =
                        // 10.24, shown as 10%. The form is updated only when that whole-number
                        // text changes, so a file causes at most 101 updates.
                        int percentage = (int)(((double)sendTotal / fileSize) * 100.0);
                        msg = percentage.ToString() + "% uploaded";
                        if (msg != prevMsg)
                        {
                            m_form.Invoke(m_form.m_DelegateProcessInfo, new object[] { msg });
                            m_form.Invoke(m_form.m_DelegateUpdateProgressBar, new object[] { (int)sendTotal });
                        }
                        prevMsg = msg;
                    }
                }
                // testcase: connection lost
                catch (Exception ex)
                {
                    // Any failure during the send, including a lost connection, is rethrown as a
                    // plain Exception with the original message appended.
                    errMsg = "A Exception occured in transfer" + ex.Message;
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
                finally
                {
                    if (strm != null)
                    {
                        strm.Close();
                    }
                }
                errMsg = "File synchronisation completed.";
                ReportProcessInfo(errMsg);
            }
            catch (SocketException e)
            {
                throw new Exception(e.Message);
            }
        }

        private void DownloadFile(string localFile, string remoteFile)
        {
            byte[] b_downloadMsg = new byte[100];
            // Each download reply may take up to 500 ms, longer than the 100 ms the other
            // exchanges allow.
            client.ReceiveTimeout = 500;
            int msgLen;
            int bytecount;
            string errMsg;

            // open stream to download filepath
            Stream strm= null;
            try
            {
                // The data goes to a file beside the local file, which replaces the local file
                // only after a complete download; a failed download leaves the local file as it was.
                strm = System.IO.File.Create(localFile + ".part");

            }
            catch (Exception ex)
            {
                if (strm != null)
                {
                    strm.Close();
                }
                errMsg = "A Exception occured trying to create file " + localFile 
                         + "\r\n" + ex.Message;
                ReportProcessInfo(errMsg);
                throw new Exception(errMsg);
            }


            try
            {
                // make a download file request msg
                ReportProcessInfo("Sending request to download " + localFile);
                // Exchange order: download request, remote file name, a size request whose reply
                // carries the size, then a start message after which the device streams the bytes.
                m_tm.CreateDownloadFileMessage(ref b_downloadMsg, out msgLen);
                // send message
                client.Send(b_downloadMsg, msgLen, SocketFlags.None);
                // get acknowledge messages and check for any acknowledge error
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    errMsg = "No file download ack message received. " + e.Message;
                    ReportProcessInfo(localFile+errMsg);
                    throw new Exception(localFile+errMsg);
                }
                if (m_tm.HandleDownloadFileAckMessage(data, bytecount) != 0)
                {
                    errMsg = "No file download ack message";
                    ReportProcessInfo(localFile+errMsg);
                    throw new Exception(localFile+errMsg);
                }

                // make a download file name request msg
                m_tm.CreateDownloadFileNameMessage(remoteFile, ref b_downloadMsg, out msgLen);
                // send message
                client.Send(b_downloadMsg, msgLen, SocketFlags.None);
                // get acknowledge messages and check for any acknowledge error
                bytecount = client.Receive(data, SocketFlags.None);
                // Zero bytes means the connection was closed instead of a reply being sent.
                if (bytecount < 1)
                {
                    errMsg = "socket error/closed\r\n";
                    throw new Exception(localFile+errMsg);
                }

                //GARRALIA270 is done with error codes
                if (m_tm.HandleDownloadFileNameReplyMessage(data, bytecount) != 0)
                {
                    errMsg = "No file name ack message";
                    ReportProcessInfo(localFile+errMsg);
                    throw new Exception(localFile+errMsg);
                }

                // make a download file size request msg
                int fileSize = 0;
                m_tm.CreateDownloadFileSizeRequestMessage(ref b_downloadMsg, out msgLen);
                // send message
                client.Send(b_downloadMsg, msgLen, SocketFlags.None);
                // get acknowledge messages and check for any acknowledge error
                bytecount = client.Receive(data, SocketFlags.None);
                if (bytecount < 1)
                {
                    errMsg = "socket error/closed\r\n";
                    throw new Exception(localFile+errMsg);
                }

                // The announced size is read from this reply into fileSize; it sets the progress
                // bar range and ends the receive loop.
                if (m_tm.HandleDownloadFileSizeReplyMessage(data, bytecount, out fileSize) != 0)
                {
                    errMsg = "No file size ack message";
                    ReportProcessInfo(localFile+errMsg);
                    throw new Exception(localFile+errMsg);
                }

                int readTotal = 0;
                byte[] filebuffer = new byte[1024];
                string msg;
                string prevMsg = null;
                m_form.Invoke(m_form.m_DelegateSetupProgressBar, new object[] {0, fileSize, 0});
                // File data is only expected after this start message has been sent.
                m_tm.CreateDownloadStartTransferMessage(ref b_downloadMsg, out msgLen);

                client.Send(b_downloadMsg, msgLen, SocketFlags.None);

                try
                {
                    // Each Receive returns whatever has arrived, up to 1024 bytes; the loop ends
                    // once at least fileSize bytes have been written.
                    while (readTotal < fileSize)
                    {
                        bytecount = client.Receive(filebuffer, SocketFlags.None);
                        // Zero bytes means the peer closed the connection before the announced
                        // size was reached; a 500 ms timeout throws SocketException instead.
                        if (bytecount < 1 )
                        {
                            errMsg = "socket error/closed\r\n";
                            throw new Exception(localFile+errMsg);
                        }
                        strm.Write(filebuffer, 0, bytecount);
                        readTotal = readTotal + bytecount;
                        // write to progress bar dialog

                        int percentage = (int)(((double)readTotal/fileSize)*100.0);
                        msg = percentage.ToString()+"% downloaded";
                        if (msg != prevMsg)
                        {
                            m_form.Invoke(m_form.m_DelegateProcessInfo, new object[] { msg });
                            m_form.Invoke(m_form.m_DelegateUpdateProgressBar, new object[] { readTotal });
                        }
                        prevMsg = msg;
                    }
                    // Only reachable with readTotal above fileSize, when the last Receive returned
                    // more bytes than remained; the surplus fails the download.
                    if (readTotal != fileSize)
                    {
                        throw new Exception(string.Format("Did not receive correct number of bytes (received {0}, expected {1}",readTotal,fileSize));
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the upload path, this reports the full exception text, stack trace
                    // included, prefixed with the local file name.
                    errMsg = "A Exception occured in transfer"+ex.ToString()+"\r\n";
                    ReportProcessInfo(localFile+errMsg);
                    throw new Exception(localFile+errMsg);
                }
                finally
                {
                    if (strm != null)
                    {
                        strm.Close();
                    }
                }

                // File.Delete does nothing when the local file does not exist yet, so a first
                // download also works; the move then puts the finished .part file in its place.
                File.Delete(localFile);
                File.Move(localFile + ".part", localFile);
                errMsg = "received file successfully.";
                ReportProcessInfo(errMsg);
            }
            catch (SocketException e)
            {
               throw new Exception("socket exception: " + e.Message);
            }
            finally
            {
                // Closes again for paths that throw before the inner finally; a second Close on a
                // FileStream is harmless. A failed download's partial file is removed.
                if (strm != null)
                {
                    strm.Close();
                }
                // After a successful move the .part name no longer exists, and this delete does
                // nothing.
                File.Delete(localFile + ".part");
            }
        }

        public void StopProcess(string processname)
        {
            byte[] b_procMsg = new byte[100];
            client.ReceiveTimeout = 100;

            try
            {
                // first find out if process is running
                ReportProcessInfo("Sending request to process status.");
                int msgLen;
                int bytecount;
                // First asks for the process state; a non-zero result is read as the process not
                // running and fails the task before any stop request is sent.
                m_tm.CreateProcessRequestMessage(ref b_procMsg, out msgLen);
                client.Send(b_procMsg, msgLen, SocketFlags.None);
                
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    string errMsg = "No process status request ack message received. " + e.Message;
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
                
                if (m_tm.HandleProcessRequestAckMessage(data, bytecount) != 0)
                {
                    string errMsg = "No process status request ack message, process does not run.";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
                // request stop 
                ReportProcessInfo("Sending request to stop process.");

                // The process name is only sent in the stop message, not in the status request.
                m_tm.CreateProcessStopMessage(processname,ref b_procMsg, out msgLen);
                client.Send(b_procMsg, msgLen, SocketFlags.None);
                
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    string errMsg = "No process request ack message received. " + e.Message;
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
                if (m_tm.HandleProcessStopAckMessage(data, bytecount) != 0)
                {
                    string errMsg = "No process stop request ack message, process not stopped.";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
            }
            catch (SocketException e)
            {
                throw new Exception("socket exception: " + e.Message);
            }
        }

        public void CopyFile(string sourceFile, string targetFile)
        {
            byte[] b_copyMsg = new byte[100];
            client.ReceiveTimeout = 100;
            
            try
            {
                // make a change msg & send
                int msgLen;
                int bytecount;
                // The copy runs as four exchanges on one connection: copy request, source path,
                // target path, then the copy command, each waiting for its own acknowledge.
                m_tm.CreateFileCopyMessage(ref b_copyMsg, out msgLen);
                client.Send(b_copyMsg, msgLen, SocketFlags.None);

                // get acknowledge messages and check for any
                // acknowledge error
                string errMsg;
                
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    errMsg = "No file copy ack message received: " + e.Message;
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
                
                if (m_tm.HandleFileCopyAckMessage(data, bytecount) != 0)
                {
                    errMsg = "No file copy ack message";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                // make a change file message & send
                m_tm.CreateSourceFileMessage(sourceFile, ref b_copyMsg, out msgLen);
                client.Send(b_copyMsg, msgLen, SocketFlags.None);

                // check for ack message
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    errMsg = "No file copy ack message received: " + e.Message;
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
                if (m_tm.HandleSourceFileAckMessage(data, bytecount) != 0)
                {
                    errMsg = "No file copy ack message ";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                // make a change file message & send
                m_tm.CreateTargetFileMessage(targetFile, ref b_copyMsg, out msgLen);
                client.Send(b_copyMsg, msgLen, SocketFlags.None);

                //  check for ack message
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    errMsg = "No file copy ack message received: " + e.Message;
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
                if (m_tm.HandleTargetFileAckMessage(data, bytecount) != 0)
                {
                    errMsg = "No file copy ack message";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                //  Last send copy ack, await reply
                errMsg = "Waiting for file copy acknowledgement";
                ReportProcessInfo(errMsg);

                // The final copy command gets a 5000 ms reply window instead of 100 ms.
                client.ReceiveTimeout = 5000;
                m_tm.CreateCopyCmdMessage(ref b_copyMsg, out msgLen);
                client.Send(b_copyMsg, msgLen, SocketFlags.None);

                int error;
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    errMsg = "No file copy cmd ack message received: " + e.Message;
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                // The handler's non-zero code is kept and put into the message, so the caller sees
                // which error code came back.
                if ((error=m_tm.HandleCopyCmdAckMessage(data, bytecount))!= 0)
                {
                    errMsg = "Copy cmd ack message error "+error;
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                ReportProcessInfo("File copied.");
                // This timeout only lasts until the connection is closed, which Run does after
                // each task.
                client.ReceiveTimeout = 1000;
            }
                // wrong file, invalid targetname, access violation
            catch (SocketException e)
            {
                ReportProcessInfo(e.Message);
                throw new Exception(e.Message);
            }
        }

        public void RunCommand(string command)
        {
            byte[] b_procMsg = new byte[100];
            client.ReceiveTimeout = 100;

            // procedure

            try
            {
                // make a change msg & send
                int msgLen;
                int bytecount;
                // Two exchanges: a run-command request, then the command text itself, each with
                // its own acknowledge.
                m_tm.CreateRunCmdRequestMessage(ref b_procMsg, out msgLen);
                client.Send(b_procMsg, msgLen, SocketFlags.None);
                string errMsg;

                // get acknowledge messages and check for any acknowledge error
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException)
                {
                    errMsg = "No run command request ack message received";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
                if (m_tm.HandleRunCmdRequestAckMessage(data, bytecount) != 0)
                {
                    errMsg = "Bad run command request ack message";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                // make a change msg & send
                m_tm.CreateRunCmdMessage(command, ref b_procMsg, out msgLen);
                client.Send(b_procMsg, msgLen, SocketFlags.None);

                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException)
                {
                    errMsg = "No run command ack message received";
                    // Only this failure also goes to the form's status bar, through Invoke,
                    // besides the process info.
                    m_form.Invoke(m_form.m_DelegateStatusBarText, new object[] {errMsg});
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }

                if (m_tm.HandleRunCmdAckMessage(data, bytecount) != 0)
                {
                    errMsg = "No run command stop ack message";
                    ReportProcessInfo(errMsg);
                    throw new Exception(errMsg);
                }
            }
                // wrong file, invalid targetname, access violation
            catch (SocketException e)
            {
                ReportProcessInfo(e.Message);
                throw new Exception(e.Message);
            }
        }
        
 
        /// <summary>
        /// SetTimeDate updates the systemtime of the device.
        /// </summary>
        public void SetTimeDate(DateTime time)
        {
            byte[] b_timeMsg = new byte[100];

            try
            {
                // Opens its own connection instead of running as a queued task, so it can be
                // called outside Run; the finally closes it however the call ends.
                OpenConnection(m_ipAddress);
                client.ReceiveTimeout = 100;
                
                int msgLen;
                int bytecount;
                m_tm.CreateSetTimeDateMessage(time, ref b_timeMsg, out msgLen);
                client.Send(b_timeMsg, msgLen, SocketFlags.None);

                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException)
                {
                    // A missing reply, from a receive error or the 100 ms timeout, is not treated
                    // as an error: the method returns as if the time had been set.
                    return;
                }
                // A reply the handler rejects does throw, unlike a missing one.
                if (m_tm.HandleTimeAckMessage(data, bytecount) != 0)
                {
                    string errMsg = "No acknowledge from time set message, clock not set";
                    throw new Exception(errMsg);
                }
            }
                // wrong file, invalid targetname, access violation
            catch (SocketException)
            {
                // Other exceptions, including the connect failure from OpenConnection, pass out
                // unchanged.
                throw new Exception( "Could not connect to device.");
            }
            finally
            {
                CloseConnection();
            }
        }

        public void UploadKey(byte[] key, ref  string replyMsg, ref int replyCode)
        {
            byte[] b_keyMsg = new byte[100];
            // The connection is opened before the try, so a connect failure throws without running
            // the close in the finally.
            OpenConnection(m_ipAddress);
            client.ReceiveTimeout = 100;
            
            try
            {
                ////////// send key size //////////
                int msgLen;
                int bytecount;
                // The key length is announced first, and the key itself is only sent after that
                // reply is accepted.
                m_tm.CreateKeySizeUploadMessage(key.Length, ref b_keyMsg, out msgLen);
                // send hello message
                client.Send(b_keyMsg, msgLen, SocketFlags.None);
                string errMsg;

                // get acknowledge messages and check for any acknowledge error
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    errMsg = "No key size reply message received ";
                    throw new Exception(errMsg + e.Message);
                }
                if (m_tm.HandleKeySizeUploadReply(data, bytecount) != 0)
                {
                    errMsg = "No correct key size reply message ";
                    throw new Exception(errMsg);
                }
                ////////// send key  //////////////
                errMsg = "Key reply size message successful.";
                m_tm.CreateKeyUploadMessage(key, ref b_keyMsg, out msgLen);
                client.Send(b_keyMsg, msgLen, SocketFlags.None);

                // get acknowledge messages and check for any acknowledge error
                try
                {
                    bytecount = client.Receive(data, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    errMsg = "No key reply message received ";
                    throw new Exception(errMsg + e.Message);
                }
                // The handler fills replyMsg and replyCode for the caller through the ref
                // parameters; a non-zero result still throws.
                if (m_tm.HandleKeyReplyMessage(ref replyMsg, ref replyCode, data, bytecount) != 0)
                {
                    errMsg = "No correct key reply message ";
                    throw new Exception(errMsg);
                }
                errMsg = "Key reply message successful.";


            }
            // wrong file, invalid targetname, access violation
            catch (SocketException e)
            {
                throw new Exception(e.Message);
            }
            finally
            {
                CloseConnection();
            }
        }

        private void ReportProcessInfo(string s)
        {
            // check the progress screen is still available
            if (m_form.InvokeRequired)
            {
                // Messages only reach the form when this is called from another thread; a call
                // made on the form's own thread shows nothing.
                m_form.Invoke(new DelegateProcessInfo(m_form.ProcessInfo), new object[] { s });
            }
        }
        #endregion
    }
    #endregion
}
