/*
 * Tests the update path. UpdateServers starts a Python update-server program and a pyftpdlib FTP
 * server over a temporary releases tree, then points the UpdateServerUrl and FtpTestServer
 * settings at them. UpdateTests pairs these with DeviceFixture. It writes device-info XML, either
 * to XMLDeviceInfo's file or into the device folder, then drives WebConnection parsing,
 * frmUpdate's check-for-updates click, its Ctrl+T test download and FtpConnection's handling of a
 * missing file. Message boxes raised during a check are closed by a WinForms timer that records
 * their text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MiveDor.Base_Classes.XML;
using MiveDor.Device.Update;
using WeldeTor.Synchronisation;
using Xunit;

namespace MiveDor.Tests
{
    /// <summary>
    /// Starts the update server stand-in and pyftpdlib on a temporary releases folder and points
    /// the two settings at them.
    /// </summary>
    public class UpdateServers : IDisposable
    {
        public readonly string Releases = Path.Combine(Path.GetTempPath(), "releases" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Ports come from FreePort, so the servers do not clash with fixed ports such as the
        /// device's 3491.
        /// </summary>
        public readonly int FtpPort = FreePort();
        private readonly int m_WebPort = FreePort();
        private readonly Process m_Ftp, m_Web;

        public UpdateServers()
        {
            // The tree holds firmware 1.3.0 and 1.5.0, fpga 2.0 and kernel 2.6.32, which the
            // version tests below compare against. The Issue4 file is 50000 'x' characters, so
            // 50000 bytes; the Ctrl+T test expects that as the progress maximum.
            Write("firmware/1.3.0/garralia270app.r712", "old firmware");
            Write("firmware/1.5.0/garralia270app.r750", "new firmware");
            Write("fpga/2.0/garralia270.bit", "same bitstream");
            Write("kernel/2.6.32/uImage", "new kernel");
            Write("GARRALIA270Firmware/Issue4/garralia270app.r728", new string('x', 50000));
            // BaseDirectory is the build output folder, so four ".." steps reach the repository
            // root, as in DeviceFixture.
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/update_server.py"));
            // The FTP server is started first because the web server is given its address. The
            // user name and password passed here are the ones the update test expects back from
            // the update server.
            m_Ftp = Start(string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -u FTP_USERNAME -P FTP_PASSWORD -d \"{1}\"", FtpPort, Releases), FtpPort);
            m_Web = Start(string.Format("\"{0}\" --port {1} --releases \"{2}\" --ftp-server 127.0.0.1:{3} --ftp-user FTP_USERNAME --ftp-password FTP_PASSWORD --message \"Service notice\"",
                script, m_WebPort, Releases, FtpPort), m_WebPort);
            // The indexer changes the settings only in memory, for the rest of the process;
            // nothing here saves them.
            Properties.Settings.Default["UpdateServerUrl"] = "http://127.0.0.1:" + m_WebPort + "/garralia270/update";
            Properties.Settings.Default["FtpTestServer"] = "127.0.0.1:" + FtpPort;
        }

        public string ReleaseFile(string release) { return Path.Combine(Releases, release); }

        private void Write(string release, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ReleaseFile(release)));
            File.WriteAllText(ReleaseFile(release), content);
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system choose an unused port. The listener is stopped at
            // once so the server can bind that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static Process Start(string arguments, int port)
        {
            // Standard error is redirected and drained by an empty handler. The server's log
            // output is read and discarded, so a full pipe cannot stall it.
            Process p = Process.Start(new ProcessStartInfo("/usr/bin/python3", arguments) { UseShellExecute = false, RedirectStandardError = true });
            p.ErrorDataReceived += delegate { };
            p.BeginErrorReadLine();
            // Up to 100 tries, 100 ms apart, about ten seconds. After that the exception names the
            // arguments of the server that did not come up.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); return p; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new Exception("stand-in did not start: " + arguments);
        }

        public void Dispose()
        {
            // The web server is stopped before the FTP server, and only then is the releases
            // folder deleted.
            foreach (Process p in new Process[] { m_Web, m_Ftp })
            {
                p.Kill();
                p.WaitForExit();
            }
            Directory.Delete(Releases, true);
        }
    }

    /// <summary>
    /// This class gets its own DeviceFixture instance, with a separate folder from TransferTests'.
    /// Tests run one at a time, so the two fixtures never hold port 3491 together.
    /// </summary>
    public class UpdateTests : IClassFixture<UpdateServers>, IClassFixture<DeviceFixture>
    {
        private readonly UpdateServers m_Servers;
        private readonly DeviceFixture m_Device;

        public UpdateTests(UpdateServers servers, DeviceFixture device)
        {
            m_Servers = servers;
            m_Device = device;
        }

        private static void WriteDeviceInfo(string file, string firmware, string fpga, string kernel)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, string.Format("<GARRALIA270AppInfo><Device><SerialNumber>G270-7</SerialNumber>" +
                "<FirmwareVersion>{0}</FirmwareVersion><FpgaVersion>{1}</FpgaVersion><KernelVersion>{2}</KernelVersion></Device></GARRALIA270AppInfo>",
                firmware, fpga, kernel));
        }

        private static WebConnection AskUpdateServer(string firmware, string fpga, string kernel)
        {
            // Calls run in order: write the local info file, open and load it, fetch the update
            // server's XML, then parse it into the p_ properties.
            WriteDeviceInfo(XMLDeviceInfo.m_FileName, firmware, fpga, kernel);
            XMLDeviceInfo info = new XMLDeviceInfo();
            info.OpenDocument();
            info.LoadDeviceInfo();
            WebConnection web = new WebConnection(info);
            web.GetXMLFile();
            web.ParseXMLParameters();
            return web;
        }

        [Fact]
        public void UpdateServer_NamesNewestReleasesNewerThanTheDevice()
        {
            // Against these versions, firmware 1.5.0 is newer than 1.4.0 and 1.3.0 is not. Fpga
            // 2.0 equals the device, so its fields stay null. Kernel 2.6.32 is newer than 2.6.31.
            WebConnection web = AskUpdateServer("1.4.0", "2.0", "2.6.31");

            Assert.Equal("127.0.0.1:" + m_Servers.FtpPort, web.p_Server);
            Assert.Equal("FTP_USERNAME", web.p_Username);
            Assert.Equal("FTP_PASSWORD", web.p_Password);
            Assert.Equal("firmware/1.5.0", web.p_FirmwarePath);
            Assert.Equal("garralia270app.r750", web.p_FirmwareFilename);
            Assert.Null(web.p_FpgaFilename);
            Assert.Null(web.p_FpgaPath);
            Assert.Equal("kernel/2.6.32", web.p_KernelPath);
            Assert.Equal("uImage", web.p_KernelFilename);
            Assert.Equal("Service notice", web.p_customerMsg);
        }

        /// <summary>
        /// Clicks "Check for updates" in Custom mode at 127.0.0.1 for a device reporting the given
        /// versions; a WinForms timer closes the message boxes. Returns their texts.
        /// </summary>
        private List<string> CheckForUpdates(string firmware, string fpga, string kernel)
        {
            // The device reports its versions through this file in the device folder, not through
            // XMLDeviceInfo's local file.
            WriteDeviceInfo(m_Device.DevicePath("/var/lock/garralia270appInfo.xml"), firmware, fpga, kernel);
            List<string> messages = new List<string>();
            using (frmUpdate form = new frmUpdate())
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                Control<RadioButton>(form, "btn_Custom").Checked = true;
                Control<TextBox>(form, "txtIPAddress").Text = DeviceFixture.Host;
                timer.Tick += delegate
                {
                    // The matching forms are copied into a new list first, because closing a box
                    // changes Application.OpenForms during enumeration. msgbox_text is a private
                    // field, read by reflection.
                    foreach (Form box in new List<Form>(Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm")))
                    {
                        messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                // The handler runs synchronously on this thread. Each modal box runs its own
                // message loop, in which the timer ticks and closes it.
                typeof(frmUpdate).GetMethod("btnCheckForUpdates_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            return messages;
        }

        [Fact]
        public void CheckForUpdates_InstallsNewerReleasesOnTheDevice_ThenFindsItUpToDate()
        {
            // Removing the saved connection file lets the later check on a new form show that the
            // address typed here was stored.
            File.Delete(XMLDeviceConnection.m_FileName);
            System.Resources.ResourceManager strings = new System.Resources.ResourceManager("MiveDor.Device.DeviceStrings", typeof(frmUpdate).Assembly);

            // The resource text holds literal "\n" sequences, which are turned into newlines to
            // match the box. Every reported version (1.4.0, 1.9, 2.6.31) is older than a release,
            // so all three files are installed.
            Assert.Equal(new[] { strings.GetString("String45").Replace("\\n", "\n"), "Service notice" }, CheckForUpdates("1.4.0", "1.9", "2.6.31"));
            Assert.Equal(File.ReadAllBytes(m_Servers.ReleaseFile("firmware/1.5.0/garralia270app.r750")), File.ReadAllBytes(m_Device.DevicePath("/sbin/garralia270app")));
            Assert.Equal(File.ReadAllBytes(m_Servers.ReleaseFile("fpga/2.0/garralia270.bit")), File.ReadAllBytes(m_Device.DevicePath("/uboot/garralia270.bit")));
            Assert.Equal(File.ReadAllBytes(m_Servers.ReleaseFile("kernel/2.6.32/uImage")), File.ReadAllBytes(m_Device.DevicePath("/uboot/uImage")));
            // garralia270app runs again: stopping it succeeds.
            TransferForm tf = new TransferForm(DeviceFixture.Host, false);
            tf.AddProcess("garralia270app");
            tf.ShowDialog();
            Assert.True(tf.p_result);
            // A new form picks up the address saved by the check above.
            using (frmUpdate next = new frmUpdate())
            {
                Assert.Equal(DeviceFixture.Host, Control<TextBox>(next, "txtIPAddress").Text);
            }

            // The versions now equal the newest releases, so the check reports String16 and
            // installs nothing.
            Assert.Equal(new[] { strings.GetString("String16"), "Service notice" }, CheckForUpdates("1.5.0", "2.0", "2.6.32"));
        }

        [Fact]
        public void CtrlT_DownloadsTheTestFileTenTimes()
        {
            using (frmUpdate form = new frmUpdate())
            {
                // ProcessDialogKey is protected, so Ctrl+T is sent by reflection. The call returns
                // only after the transfers end, so the status can be read right after.
                typeof(frmUpdate).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { Keys.Control | Keys.T });

                Assert.StartsWith("10 of 10 successful transfers", Control<Label>(form, "lbl_UpdateStatus").Text);
                ProgressBar bar = Control<ProgressBar>(form, "progressBar");
                // Both the maximum and the value equal the 50000-byte Issue4 file, which shows the
                // final transfer ran to its end.
                Assert.Equal(50000, bar.Maximum);
                Assert.Equal(50000, bar.Value);
                Assert.Equal(File.ReadAllBytes(m_Servers.ReleaseFile("GARRALIA270Firmware/Issue4/garralia270app.r728")),
                    File.ReadAllBytes(MiveDor.Tools.BLShared._DataDumpFolder + "\\Update\\ftpTestFile"));
            }
        }

        [Fact]
        public void FtpDownload_MissingFile_IsNoSuccess()
        {
            // Both callbacks are no-ops; only the p_ properties are checked.
            FtpConnection ftp = new FtpConnection(delegate { }, delegate { });
            ftp.SetupFTPParameters("127.0.0.1:" + m_Servers.FtpPort, "FTP_USERNAME", "FTP_PASSWORD");

            // Neither release 9.9.9 nor the local "x" folder exists.
            ftp.DownloadFile("firmware/9.9.9", Path.Combine(m_Servers.Releases, "x", "firmware"), "garralia270app");

            Assert.False(ftp.p_Success);
            Assert.False(ftp.p_Connected);
        }

        /// <summary>
        /// Reads a private control field of frmUpdate by name and casts it to T; a wrong name makes
        /// GetField return null, and GetValue then throws.
        /// </summary>
        private static T Control<T>(frmUpdate form, string name)
        {
            return (T)typeof(frmUpdate).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
