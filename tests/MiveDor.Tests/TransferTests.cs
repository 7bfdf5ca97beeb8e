using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WeldeTor.Synchronisation;
using WeldeTor.Synchronisation.Base;
using Xunit;

namespace MiveDor.Tests
{
    /// <summary>
    /// Starts the GARRALIA270 stand-in (stubs/garralia270_device.py) on 127.0.0.1:3491 with a
    /// fresh device folder, and stops it when the tests are done.
    /// </summary>
    public class DeviceFixture : IDisposable
    {
        public const string Host = "127.0.0.1";
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each fixture gets its own device
        /// folder; Dispose deletes it recursively.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "garralia270-" + Guid.NewGuid().ToString("N"));
        private readonly Process m_device;
        /// <summary>
        /// Lines arrive on a thread-pool callback while tests read them, so every access locks the
        /// list. At end of stream the callback receives a null line, which is added as well.
        /// </summary>
        private readonly List<string> m_printed = new List<string>();

        public DeviceFixture()
        {
            // The test assembly lies in tests/MiveDor.Tests/bin/Debug/ (CodeBase: xunit runs a shadow copy).
            string repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), "..", "..", "..", ".."));
            ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3",
                string.Format("\"{0}\" --folder \"{1}\" --host {2}", Path.Combine(repo, "stubs", "garralia270_device.py"), Folder, Host));
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            m_device = Process.Start(psi);
            m_device.OutputDataReceived += (s, e) => { lock (m_printed) m_printed.Add(e.Data); };
            m_device.BeginOutputReadLine();
            // Polls until the port accepts: up to 51 attempts with 100 ms sleeps between them,
            // about five seconds. On the 51st failure (i == 50) the SocketException propagates and
            // the fixture fails to construct.
            for (int i = 0; ; i++)
            {
                try
                {
                    // The connection is closed at once; it only shows that the listener is up.
                    using (new TcpClient(Host, 3491)) { }
                    break;
                }
                catch (SocketException)
                {
                    if (i == 50) throw;
                    Thread.Sleep(100);
                }
            }
        }

        public string DevicePath(string path)
        {
            // Device paths are absolute, and Path.Combine returns a rooted second argument
            // unchanged, so the leading slash is trimmed. For example, "/home/static.db" becomes
            // Folder/home/static.db.
            return Path.Combine(Folder, path.TrimStart('/'));
        }

        /// <summary>
        /// Waits up to five seconds for the stand-in to print the line.
        /// </summary>
        public bool Printed(string line)
        {
            // Matches whole lines exactly. It sleeps after every miss, including the last, so a
            // missing line returns false after 50 checks, about five seconds.
            for (int i = 0; i < 50; i++)
            {
                lock (m_printed)
                {
                    if (m_printed.Contains(line)) return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            m_device.Kill();
            m_device.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// xunit builds a new TransferTests for each test but shares one DeviceFixture across the
    /// class. m_local is therefore a fresh path per test, and Dispose removes it; File.Delete does
    /// not throw when the file was never written.
    /// </summary>
    public class TransferTests : IClassFixture<DeviceFixture>, IDisposable
    {
        private readonly DeviceFixture m_device;
        private readonly string m_local = Path.Combine(Path.GetTempPath(), "transfer-" + Guid.NewGuid().ToString("N"));

        public TransferTests(DeviceFixture device)
        {
            m_device = device;
        }

        public void Dispose()
        {
            File.Delete(m_local);
        }

        /// <summary>
        /// ShowDialog returns only once the form has closed, so p_result is read after the queued
        /// batch has ended.
        /// </summary>
        private static bool Run(TransferForm tf)
        {
            tf.ShowDialog();
            return tf.p_result;
        }

        private static byte[] Content(int size)
        {
            byte[] content = new byte[size];
            // Seeding with the size makes the bytes repeatable: both Content(3000) calls below
            // yield identical data.
            new Random(size).NextBytes(content);
            return content;
        }

        private void PutOnDevice(string path, byte[] content)
        {
            // Parent folders are created first, since WriteAllBytes fails when the directory is
            // missing.
            Directory.CreateDirectory(Path.GetDirectoryName(m_device.DevicePath(path)));
            File.WriteAllBytes(m_device.DevicePath(path), content);
        }

        [Fact]
        public void Upload_SendsLocalFileByteForByte()
        {
            byte[] content = Content(250000);
            File.WriteAllBytes(m_local, content);
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            tf.AddUploadFile(m_local, "/home/predmain.db");

            Assert.True(Run(tf));
            // No reply follows the data: wait until the device has written all of it.
            string remote = m_device.DevicePath("/home/predmain.db");
            // The loop polls at most 50 times, 100 ms apart, until the file exists with the full
            // length. The comparison runs either way, so a timeout shows up as a content mismatch.
            for (int i = 0; i < 50 && (!File.Exists(remote) || new FileInfo(remote).Length < content.Length); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(content, File.ReadAllBytes(remote));
        }

        [Fact]
        public void Download_FetchesDeviceFile()
        {
            byte[] content = Content(150000);
            PutOnDevice("/home/static.db", content);
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            // The local path comes first, as with AddUploadFile.
            tf.AddDownloadFile(m_local, "/home/static.db");

            Assert.True(Run(tf));
            Assert.Equal(content, File.ReadAllBytes(m_local));
        }

        [Fact]
        public void Copy_CopiesDeviceFile()
        {
            byte[] content = Content(3000);
            PutOnDevice("/sbin/garralia270app.update", content);
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            tf.AddCopyTask("/sbin/garralia270app.update", "/sbin/garralia270app");

            Assert.True(Run(tf));
            Assert.Equal(content, File.ReadAllBytes(m_device.DevicePath("/sbin/garralia270app")));
        }

        /// <summary>
        /// One form shown again after ClearFiles, as frmUpdate does: the stop needs a running
        /// process, which the command starts again.
        /// </summary>
        [Fact]
        public void ProcessStop_FailsWhileStopped_CommandRestarts()
        {
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            tf.AddProcess("garralia270app");
            // The queue is kept after the first show. The second Run therefore repeats the same
            // stop against a process that is no longer running.
            Assert.True(Run(tf));
            Assert.False(Run(tf));

            tf.ClearFiles();
            tf.AddCommand("garralia270app &");
            Assert.True(Run(tf));

            tf.ClearFiles();
            // The stop succeeds here because the previous batch's command started the process
            // again.
            tf.AddProcess("garralia270app");
            tf.AddCommand("garralia270app &");
            Assert.True(Run(tf));
        }

        [Fact]
        public void Upload_MissingLocalFile_Fails()
        {
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            // m_local is never written in this test, so the upload source does not exist.
            tf.AddUploadFile(m_local, "/home/predmain.db");

            Assert.False(Run(tf));
        }

        [Fact]
        public void Download_MissingDeviceFile_Fails()
        {
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            tf.AddDownloadFile(m_local, "/home/missing.db");

            Assert.False(Run(tf));
        }

        [Fact]
        public void Copy_MissingDeviceFile_Fails()
        {
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            tf.AddCopyTask("/sbin/missing.update", "/sbin/missing");

            Assert.False(Run(tf));
            // A failed copy must leave no target file behind.
            Assert.False(File.Exists(m_device.DevicePath("/sbin/missing")));
        }

        [Fact]
        public void NoDevice_ReportsCouldNotConnect()
        {
            // Nothing listens on 127.0.0.3.
            TransferForm tf = new TransferForm("127.0.0.3", false);
            tf.AddDownloadFile(m_local, "/home/static.db");

            Assert.False(Run(tf));
            // lst_ProcessInfo is private, so it is read by reflection. Its items are cast to
            // string, which assumes the form adds only strings.
            ListBox messages = (ListBox)typeof(TransferForm).GetField("lst_ProcessInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tf);
            Assert.Contains(messages.Items.Cast<string>(), s => s.StartsWith("Could not connect to GARRALIA270"));
        }

        [Fact]
        public void MainWindowDownload_KeepsTheDeviceDatabase()
        {
            byte[] content = Content(20000);
            PutOnDevice("/home/static.db", content);
            // The program's start has made the data folder.
            Directory.CreateDirectory(MiveDor.Tools.BLShared._DataDumpFolder);
            // Calling the private click handler directly runs the download without displaying the
            // main window. The file is read only after the call returns and the form is disposed.
            using (GARRALIA270MiveDor form = new GARRALIA270MiveDor())
            {
                ((TextBox)typeof(GARRALIA270MiveDor).GetField("txt_IPAddress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text = DeviceFixture.Host;
                typeof(GARRALIA270MiveDor).GetMethod("btn_Download_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            string local = MiveDor.Tools.BLShared._DataDumpFolder + "\\static.db";
            Assert.Equal(content, File.ReadAllBytes(local));
            // Later tests export a database of their own there.
            File.Delete(local);
        }

        [Fact]
        public void Cancel_DuringFirstTask_SkipsTheOthersAndFails()
        {
            PutOnDevice("/sbin/garralia270app.update", Content(3000));
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            tf.AddCopyTask("/sbin/garralia270app.update", "/sbin/first");
            tf.AddCopyTask("/sbin/garralia270app.update", "/sbin/second");
            // Both controls are private fields, read by reflection, so the test can watch the
            // status text and click Cancel.
            Label status = (Label)typeof(TransferForm).GetField("lbl_Status", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tf);
            Button cancel = (Button)typeof(TransferForm).GetField("btn_Cancel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tf);
            // The worker waits while the first task's message is shown, so the click lands during that task.
            status.TextChanged += (s, e) => { if (status.Text.StartsWith("copy file")) cancel.PerformClick(); };

            // Cancel makes the batch fail. The first copy still completes, and the second is never
            // started.
            Assert.False(Run(tf));
            Assert.True(File.Exists(m_device.DevicePath("/sbin/first")));
            Assert.False(File.Exists(m_device.DevicePath("/sbin/second")));
        }

        [Fact]
        public void EmptyBatch_Succeeds()
        {
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            // Run is called directly on the test thread with no queued tasks and the form never
            // shown. Both events stay unsignalled, and an empty batch must still set p_result to
            // true.
            new FileTransfer(new ManualResetEvent(false), new ManualResetEvent(false), tf, DeviceFixture.Host).Run();

            Assert.True(tf.p_result);
        }

        [Fact]
        public void SetTimeDate_SendsTheGivenTime()
        {
            FileTransfer transfer = new FileTransfer(new ManualResetEvent(false), new ManualResetEvent(false), new TransferForm(DeviceFixture.Host, false), DeviceFixture.Host);
            transfer.SetTimeDate(new DateTime(2001, 2, 3, 4, 5, 6));

            Assert.True(m_device.Printed("127.0.0.1 set time 2001-02-03 04:05:06"));
        }
    }
}
