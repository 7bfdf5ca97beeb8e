/*
 * Shows and saves the user's language, date-and-time layout and unit system. The constructor loads
 * an AppConfig through XMLAppConfig and falls back to defaults when loading throws or a field is
 * null or empty. It then fills both combo boxes with fixed items and selects the ones matching the
 * loaded values. The OK handler reads the controls back into the same apc instance and stores it.
 * Choosing a language changes the thread's UI culture at once, and the cancel handler only closes
 * the form. A separate button writes a registry value that points a context-menu entry at the
 * installed Excel.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Threading;
using MiveDor.Base;
using MiveDor.Tools;
using MiveDor.XML;
using Microsoft.Win32;

namespace MiveDor
{
    /// <summary>
    /// The PreferencesForm class
    /// </summary>
    public partial class PreferencesForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Looks up message-box texts by key in the executing assembly's
        /// "MiveDor.Strings.HarcodedStrings" resources; btn_AddReg_Click passes
        /// BLShared.CurrentUICulture, not the thread's culture.
        /// </summary>
        private System.Resources.ResourceManager hcMessages = new System.Resources.ResourceManager("MiveDor.Strings.HarcodedStrings", System.Reflection.Assembly.GetExecutingAssembly()); 

        #region ...Fields...
        /// <summary>
        /// The application config
        /// </summary>
        public AppConfig apc;
        #endregion

        #region ...Constructors...
        /// <summary>
        /// Initializes a new instance of the <see cref="PreferencesForm"/> class.
        /// </summary>
        public PreferencesForm()
        {
            // Must run first because the controls filled below are created here. It also wires
            // comboLanguage_SelectedIndexChanged, so selecting a language further down already
            // changes the thread's UI culture while the form is being built.
            InitializeComponent();

            // Created before the try so the catch block has an instance to write defaults into.
            apc = new AppConfig();

            try
            {
                XMLAppConfig appConfigStore = new XMLAppConfig();
                // Any exception from loading replaces all four fields with defaults, including
                // values that may already have been filled.
                appConfigStore.LoadApplicationParameters(ref apc);
            }
            catch
            {
                apc.p_language = "English";
                apc.p_timeFormat = "HH:mm";
                apc.p_dateFormat = "dd/MM/yyyy";
                apc.p_unit = "Metric";
            }

            // Catches a load that succeeds but leaves a field null or empty, using the same
            // defaults as the catch. After these four checks every field is non-empty.
            if ((apc.p_language == null) || (apc.p_language == String.Empty))
            {
                apc.p_language = "English";
            }

            if ((apc.p_timeFormat == null) || (apc.p_timeFormat == String.Empty))
            {
                apc.p_timeFormat = "HH:mm";
            }

            if ((apc.p_dateFormat == null) || (apc.p_dateFormat == String.Empty))
            {
                apc.p_dateFormat = "dd/MM/yyyy";
            }

            if ((apc.p_unit == null) || (apc.p_unit == String.Empty))
            {
                apc.p_unit = "Metric";
            }


            // Six fixed layouts: three date orders, each paired with the 24-hour "HH:mm" and the
            // 12-hour "hh:mm tt" time. Only the two pattern strings of each are read later.
            System.Globalization.DateTimeFormatInfo dateFormat1 = new System.Globalization.DateTimeFormatInfo();
            dateFormat1.ShortDatePattern = "dd/MM/yyyy";
            dateFormat1.ShortTimePattern = "HH:mm";

            System.Globalization.DateTimeFormatInfo dateFormat2 = new System.Globalization.DateTimeFormatInfo();
            dateFormat2.ShortDatePattern = "MM/dd/yyyy";
            dateFormat2.ShortTimePattern = "HH:mm";
            
            System.Globalization.DateTimeFormatInfo dateFormat3 = new System.Globalization.DateTimeFormatInfo();
            dateFormat3.ShortDatePattern = "yyyy/MM/dd";
            dateFormat3.ShortTimePattern = "HH:mm";

            System.Globalization.DateTimeFormatInfo dateFormat4 = new System.Globalization.DateTimeFormatInfo();
            dateFormat4.ShortDatePattern = "dd/MM/yyyy";
            dateFormat4.ShortTimePattern = "hh:mm tt";

            System.Globalization.DateTimeFormatInfo dateFormat5 = new System.Globalization.DateTimeFormatInfo();
            dateFormat5.ShortDatePattern = "MM/dd/yyyy";
            dateFormat5.ShortTimePattern = "hh:mm tt";

            System.Globalization.DateTimeFormatInfo dateFormat6 = new System.Globalization.DateTimeFormatInfo();
            dateFormat6.ShortDatePattern = "yyyy/MM/dd";
            dateFormat6.ShortTimePattern = "hh:mm tt";
            
            comboDate.Items.Add(new ComboBoxDateItem() { id = 1, dateFormat = dateFormat1 });
            comboDate.Items.Add(new ComboBoxDateItem() { id = 2, dateFormat = dateFormat2 });
            comboDate.Items.Add(new ComboBoxDateItem() { id = 3, dateFormat = dateFormat3 });
            comboDate.Items.Add(new ComboBoxDateItem() { id = 4, dateFormat = dateFormat4 });
            comboDate.Items.Add(new ComboBoxDateItem() { id = 5, dateFormat = dateFormat5 });
            comboDate.Items.Add(new ComboBoxDateItem() { id = 6, dateFormat = dateFormat6 });

            // A stored pair that matches no item, such as "dd-MM-yyyy", leaves this first item
            // selected, so btn_OK_Click always finds a valid SelectedIndex.
            comboDate.SelectedIndex = 0;

            int index = 0;
            foreach (ComboBoxDateItem item in comboDate.Items)
            {
                // Both patterns must match. For example, stored "MM/dd/yyyy" with "hh:mm tt"
                // selects index 4, the item with id 5. No two items share a pair, so at most one
                // matches.
                if ((item.dateFormat.ShortDatePattern == apc.p_dateFormat) && (item.dateFormat.ShortTimePattern == apc.p_timeFormat))
                {
                    comboDate.SelectedIndex = index;
                }
                index += 1;
            }


            comboLanguage.Items.Add(new ComboBoxLanguageItem() { id = 1, language = "Dutch" });
            comboLanguage.Items.Add(new ComboBoxLanguageItem() { id = 2, language = "French" });
            comboLanguage.Items.Add(new ComboBoxLanguageItem() { id = 3, language = "English" });

            // Going from no selection to index 0 fires the language handler and switches the UI
            // culture to nl-BE. A later match at another index, for example English at 2, fires it
            // again.
            comboLanguage.SelectedIndex = 0;

            index = 0;
            foreach (ComboBoxLanguageItem item in comboLanguage.Items)
            {
                // Exact, case-sensitive comparison; an unknown stored language leaves Dutch
                // selected.
                if (item.language == apc.p_language)
                {
                    comboLanguage.SelectedIndex = index;
                }
                index += 1;
            }


            // Anything other than exactly "Metric", including an unknown value, checks the
            // imperial button.
            if (apc.p_unit == "Metric")
            {
                btn_Imperial.Checked = false;
                btn_Metric.Checked = true;
            }
            else
            {
                btn_Metric.Checked = false;
                btn_Imperial.Checked = true;
            }
        }
        #endregion

        #region ...Properties...
        #endregion

        #region ...Handlers...
        /// <summary>
        /// Handles the Click event of the btn_OK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            ComboBoxDateItem dateItem = (ComboBoxDateItem)comboDate.Items[comboDate.SelectedIndex];

            // These are the same strings the constructor compares against, so reopening the dialog
            // reselects this item.
            apc.p_dateFormat = dateItem.dateFormat.ShortDatePattern;
            apc.p_timeFormat = dateItem.dateFormat.ShortTimePattern;

            if (btn_Metric.Checked)
            {
                apc.p_unit = "Metric";
            }
            else
            {
                apc.p_unit = "Imperial";

            }

            ComboBoxLanguageItem language = (ComboBoxLanguageItem)comboLanguage.Items[comboLanguage.SelectedIndex];

            apc.p_language = language.language;

            XMLAppConfig apcStore = new XMLAppConfig();
            // Storing happens before DialogResult is set, so an exception here leaves the form
            // open with no result.
            apcStore.StoreApplicationParameters(apc);

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the btn_Cancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // apc is not stored, and a UI culture already switched by the language combo box stays
            // switched.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the comboLanguage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void comboLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxLanguageItem lang = (ComboBoxLanguageItem)comboLanguage.Items[comboLanguage.SelectedIndex];

            // Only CurrentUICulture changes, which governs resource lookups; number and date
            // formatting follow CurrentCulture. A language without a case leaves the culture as it
            // is.
            switch (lang.language)
            {
                case "Dutch":

                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("nl-BE");
                    break;

                case "English":

                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                    break;

                case "French":

                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-BE");
                    break;
            }

            // Update only repaints invalid areas, so controls created in InitializeComponent keep
            // their texts. The new culture applies to resource lookups made later on this thread.
            this.Update();
        }
        #endregion

        #region ...Methods...
        /// <summary>
        /// Handles the Click event of the btn_AddReg control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btn_AddReg_Click(object sender, EventArgs e)
        {
            string text;
            string title;
            int? excelVersion;
            string regKey;

            // Registry key of the Internet Explorer context menu entry for the Excel export.
            regKey = @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\MenuExt\Export to Microsoft Excel";

            // Null when Excel's version key is missing or its value cannot be parsed.
            excelVersion = IsExcelInstalled();

            if (excelVersion.HasValue==false)
            {
                // Create the text and the caption for the message box.

                text = hcMessages.GetString("String40", BLShared.CurrentUICulture).Replace(@"\n", "\n");
                // Resource texts hold a literal backslash-n, which is turned into a real line
                // break.
                title = hcMessages.GetString("String41", BLShared.CurrentUICulture).Replace(@"\n", "\n");

                System.Windows.Forms.MessageBox.Show(text, title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            else
            {
                // A found version 16, for example, gives "...\OFFICE16\EXCEL.EXE/3000".
                string myKeyValue = @"res://C:\Program Files\Microsoft Office\OFFICE" + excelVersion.ToString() + @"\EXCEL.EXE/3000";

                // Registry.SetValue creates the key if needed and writes its unnamed default
                // value, for the current user only.
                Registry.SetValue(regKey, "", myKeyValue);

                // Create the text and the caption for the message box.

                text = hcMessages.GetString("String42", BLShared.CurrentUICulture).Replace(@"\n", "\n");
                title = hcMessages.GetString("String43", BLShared.CurrentUICulture).Replace(@"\n", "\n");

                System.Windows.Forms.MessageBox.Show(text, title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Determines the installed Excel version.
        /// </summary>
        /// <returns>
        /// 	The major version number of the installed Excel; <c>null</c> if Excel is not installed.
        /// </returns>
        private int? IsExcelInstalled()
        {
            Microsoft.Win32.RegistryKey classRoot = Microsoft.Win32.Registry.ClassesRoot;

            // The CurVer default value ends in the version after the last dot, for example
            // "Excel.Application.16" gives 16.
            Microsoft.Win32.RegistryKey excelVersion = classRoot.OpenSubKey("Excel.Application\\CurVer");

            if (excelVersion == null)
            {
                return null;
            }
            else
            {
                try
                {
                    // A missing value makes Split throw, and a non-numeric last part makes ToInt32
                    // throw; both are caught below and return null.
                    string value = (string)excelVersion.GetValue(string.Empty);

                    string[] splitted = value.Split(new char[] { '.' });

                    string lastValue = splitted[splitted.Length - 1];
                    return Convert.ToInt32(lastValue);
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // Runs on both the success and the failure path, so the key opened above is
                    // closed either way.
                    excelVersion.Close();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The ComboBoxDateItem class
    /// </summary>
    public class ComboBoxDateItem
    {
        #region ...Fields...
        public int id;
        public System.Globalization.DateTimeFormatInfo dateFormat;
        #endregion

        #region ...Methods...
        /// <summary>
        /// To the string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the two patterns are taken from dateFormat. ToString(format) below uses the
            // thread's current culture, so the "/" and ":" separators and the AM/PM designator
            // come from that culture.
            CultureInfo culture = new CultureInfo(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            culture.DateTimeFormat.ShortDatePattern = dateFormat.ShortDatePattern;
            culture.DateTimeFormat.ShortTimePattern = dateFormat.ShortTimePattern;

            System.DateTime now = System.DateTime.Now;

            // This is the combo box's display text, so each item shows the current moment in its
            // own layout.
            return (now.ToString(culture.DateTimeFormat.ShortDatePattern) + " " + System.DateTime.Now.ToString(culture.DateTimeFormat.ShortTimePattern));
        }

        #endregion
    }

    /// <summary>
    /// The ComboBoxLanguageItem class
    /// </summary>
    public class ComboBoxLanguageItem
    {
        #region ...Fields...
        /// <summary>
        /// The id
        /// </summary>
        public int id;
        /// <summary>
        /// The language
        /// </summary>
        public string language;
        #endregion

        #region ...Methods...
        /// <summary>
        /// To the string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This string is shown in the list and is also the value stored in apc and matched
            // when the form opens.
            return (language);
        }
        #endregion
    }
}
