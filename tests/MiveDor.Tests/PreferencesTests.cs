/*
 * Tests the settings file in the data dump folder: loading through XMLAppConfig, the defaults
 * BLShared writes, PreferencesForm's OK and Cancel, SetUICulture and the Excel menu entry in the
 * registry. The file is deleted in the constructor and Dispose so each test starts without
 * settings, and the thread's UI culture is restored. Private handlers and fields are reached by
 * reflection; message boxes are closed by a timer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using MiveDor.Base;
using MiveDor.Tools;
using MiveDor.XML;
using Xunit;

namespace MiveDor.Tests
{
    public class PreferencesTests : IDisposable
    {
        /// <summary>
        /// Static is included so that BLShared's private static ReadApplicationSettings is found
        /// with the same flags.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private readonly string m_file = BLShared._DataDumpFolder + "\\settings.xml";
        /// <summary>
        /// Captured before a test changes it, for Dispose to restore.
        /// </summary>
        private readonly CultureInfo m_uiCulture = Thread.CurrentThread.CurrentUICulture;

        public PreferencesTests()
        {
            File.Delete(m_file);
        }

        public void Dispose()
        {
            // Later tests start from a machine without settings again.
            File.Delete(m_file);
            Thread.CurrentThread.CurrentUICulture = m_uiCulture;
        }

        private static AppConfig Load()
        {
            AppConfig apc = new AppConfig();
            new XMLAppConfig().LoadApplicationParameters(ref apc);
            return apc;
        }

        private static T Field<T>(PreferencesForm form, string name)
        {
            return (T)typeof(PreferencesForm).GetField(name, Private).GetValue(form);
        }

        private static void Click(PreferencesForm form, string handler)
        {
            // The form itself is passed as sender.
            typeof(PreferencesForm).GetMethod(handler, Private).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        [Fact]
        public void MissingValuesFailTheLoadAndBLSharedStoresTheDefaults()
        {
            // A new file (the first load creates it empty), then a file holding only some values.
            Assert.ThrowsAny<Exception>(() => Load());
            Assert.True(File.Exists(m_file));
            File.WriteAllText(m_file, "<GARRALIA270DataCollectorConfiguration><ApplicationParameters>" +
                "<Language>French</Language><Unit>Imperial</Unit></ApplicationParameters></GARRALIA270DataCollectorConfiguration>");
            Assert.ThrowsAny<Exception>(() => Load());

            // Invoked with a null target as it is static; it rewrites the file with defaults,
            // replacing even the French and Imperial given above.
            typeof(BLShared).GetMethod("ReadApplicationSettings", Private).Invoke(null, null);

            AppConfig apc = Load();
            Assert.Equal(new[] { "English", "HH:mm", "dd/MM/yyyy", "Metric" },
                         new[] { apc.p_language, apc.p_timeFormat, apc.p_dateFormat, apc.p_unit });
        }

        [Fact]
        public void OkStoresTheChoicesReopeningShowsThemAndCancelLeavesTheFile()
        {
            using (PreferencesForm form = new PreferencesForm())
            {
                // Six date formats and three languages; index 5 gives yyyy/MM/dd and index 1
                // French.
                Assert.Equal(6, Field<ComboBox>(form, "comboDate").Items.Count);
                Assert.Equal(3, Field<ComboBox>(form, "comboLanguage").Items.Count);
                Field<ComboBox>(form, "comboDate").SelectedIndex = 5;
                Field<ComboBox>(form, "comboLanguage").SelectedIndex = 1;
                Field<RadioButton>(form, "btn_Imperial").Checked = true;
                Click(form, "btn_OK_Click");
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            AppConfig apc = Load();
            // The stored time format is hh:mm tt although no time control was touched.
            Assert.Equal(new[] { "French", "hh:mm tt", "yyyy/MM/dd", "Imperial" },
                         new[] { apc.p_language, apc.p_timeFormat, apc.p_dateFormat, apc.p_unit });
            // Kept to show later that Cancel leaves the file byte for byte.
            string stored = File.ReadAllText(m_file);

            using (PreferencesForm form = new PreferencesForm())
            {
                Assert.Equal(5, Field<ComboBox>(form, "comboDate").SelectedIndex);
                Assert.Equal("French", Field<ComboBox>(form, "comboLanguage").Text);
                Assert.True(Field<RadioButton>(form, "btn_Imperial").Checked);
                Field<ComboBox>(form, "comboDate").SelectedIndex = 0;
                Field<RadioButton>(form, "btn_Metric").Checked = true;
                // The controls were changed before Cancel, yet nothing is written.
                Click(form, "btn_Cancel_Click");
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
            }
            Assert.Equal(stored, File.ReadAllText(m_file));
        }

        [Fact]
        public void SetUICultureKeepsTheConfiguredTimeFormatAndTakesAnyOtherLanguage()
        {
            MethodInfo read = typeof(BLShared).GetMethod("ReadApplicationSettings", Private);
            try
            {
                new XMLAppConfig().StoreApplicationParameters(new AppConfig { p_language = "French", p_timeFormat = "hh:mm tt", p_dateFormat = "yyyy/MM/dd", p_unit = "Metric" });
                read.Invoke(null, null);
                BLShared.SetUICulture();
                // The configured time format reaches CurrentCulture's short time pattern.
                Assert.Equal("hh:mm tt", BLShared.CurrentCulture.DateTimeFormat.ShortTimePattern);

                // At start the thread's UI culture is the system's read-only one.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
                // German is taken by keeping the thread's de-DE as UI culture.
                new XMLAppConfig().StoreApplicationParameters(new AppConfig { p_language = "German", p_timeFormat = "HH:mm", p_dateFormat = "dd/MM/yyyy", p_unit = "Metric" });
                read.Invoke(null, null);
                BLShared.SetUICulture();
                Assert.Equal("de-DE", BLShared.CurrentUICulture.Name);
                Assert.Equal("dd/MM/yyyy", BLShared.CurrentCulture.DateTimeFormat.ShortDatePattern);
            }
            finally
            {
                // Later tests start from the default settings again.
                File.Delete(m_file);
                // Deleting and reading again writes the defaults back.
                read.Invoke(null, null);
                BLShared.SetUICulture();
            }
        }

        [Fact]
        public void AddRegistryEntryNeedsExcelAndWritesTheMenuEntry()
        {
            string menuKey = @"Software\Microsoft\Internet Explorer\MenuExt\Export to Microsoft Excel";
            string excelKey = @"Excel.Application\CurVer";
            // Both paths must be missing now, so the cleanup below removes only what the test
            // created.
            string menuCleanup = FirstMissing(Registry.CurrentUser, menuKey);
            string excelCleanup = FirstMissing(Registry.ClassesRoot, excelKey);
            Assert.True(menuCleanup != null && excelCleanup != null, "this machine has the entry or Excel already");
            try
            {
                using (PreferencesForm form = new PreferencesForm())
                {
                    Assert.Equal("Excel not found", AddRegistryEntry(form));
                    Assert.Null(Registry.CurrentUser.OpenSubKey(menuKey));

                    using (RegistryKey curVer = Registry.ClassesRoot.CreateSubKey(excelKey))
                    {
                        // Version suffix 12 makes the menu entry point into an OFFICE12 folder.
                        curVer.SetValue("", "Excel.Application.12");
                    }
                    Assert.Equal("Registry entry added", AddRegistryEntry(form));
                    Assert.Contains(@"\OFFICE12\EXCEL.EXE", (string)Registry.GetValue(@"HKEY_CURRENT_USER\" + menuKey, "", null));
                }
            }
            finally
            {
                // False means no error if the key is gone.
                Registry.CurrentUser.DeleteSubKeyTree(menuCleanup, false);
                Registry.ClassesRoot.DeleteSubKeyTree(excelCleanup, false);
            }
        }

        /// <summary>
        /// The outermost key of the path that does not exist yet, so that deleting it removes only
        /// what the test wrote.
        /// </summary>
        private static string FirstMissing(RegistryKey root, string path)
        {
            // For "Excel.Application\CurVer" it checks "Excel.Application", then the full path; if
            // only the first exists, the full path is returned, so deleting it leaves
            // Excel.Application in place.
            string[] parts = path.Split('\\');
            for (int i = 1; i <= parts.Length; i++)
            {
                string key = string.Join("\\", parts, 0, i);
                using (RegistryKey k = root.OpenSubKey(key))
                {
                    if (k == null)
                        return key;
                }
            }
            return null;
        }

        /// <summary>
        /// Clicks the button through its handler and closes the message box it shows; returns the
        /// message box caption.
        /// </summary>
        private static string AddRegistryEntry(PreferencesForm form)
        {
            string caption = null;
            // Handles the first foreign window, keeps its caption and stops; if none opens, the
            // caption stays null.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        if (open != form)
                        {
                            caption = open.Text;
                            open.Close();
                            timer.Stop();
                            return;
                        }
                    }
                };
                timer.Start();
                Click(form, "btn_AddReg_Click");
            }
            return caption;
        }
    }
}
