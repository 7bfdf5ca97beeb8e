/*
 * A Windows Forms tool that generates a test hierarchy of nodes, shows it in a tree view, and
 * moves it through an SQLite database and a device at the address typed in the IP box. Generate
 * builds a NodeTree and, when the checkbox is set, US basic measurements, then shows each node
 * under the tree item whose Name equals its parent id. Export, enabled only after Generate, writes
 * those nodes and measurements through the PersistenceFacade singleton and copies the resulting
 * static.db to a file the user picks. Download fetches static.db from the device, Import turns the
 * stored tree nodes into an XML report, and Upload sends predmain.db. The nodetree and usLogic
 * fields carry Generate's output to Export.
 */
namespace MiveDor
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Linq;
    using Persistency.DAL;
    using Persistency.Model;
    using WeldeTor.Synchronisation;
    using System.Windows.Forms;
    using System.IO;
    using System.Globalization;
    using System.Threading;
    using MiveDor.Base;
    using MiveDor.Tools;
    using System.Collections.Generic;

    public class GARRALIA270MiveDor : Form
    {
        /// <summary>
        /// Replaced on every Generate click; Export reads its p_list, which is why Export stays
        /// disabled until Generate has run once.
        /// </summary>
        private NodeTree nodetree;
        /// <summary>
        /// Also recreated on every Generate click, even when the US basic checkbox is clear, so
        /// Export can always read its p_meas_list.
        /// </summary>
        private USBasicLogic usLogic;

        /// <summary>
        /// Constructor
        /// </summary>
        public GARRALIA270MiveDor()
        {
            this.InitializeComponent();
            this.btn_Export.Enabled = false;
            // Sets en-US as the UI thread's culture, so number and date parsing and formatting on
            // this thread do not depend on the machine's regional settings.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // Attaches a DebugLogger observer to the shared log, so messages such as Import's
            // verbose XML lines reach it.
            SingletonLogger.Logger.Log.Instance.RegisterObserver(new SingletonLogger.Logger.DebugLogger());
        }

        /// <summary>
        /// Generate nodes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Generate_Click(object sender, EventArgs e)
        {
            int nrNodes = 0;
            try
            {
                // Convert.ToInt16 throws on non-numeric text or values outside -32768..32767; the
                // message is shown and generation still runs with nrNodes left at 0.
                nrNodes = Convert.ToInt16(txt_nodes.Text);
            }
            catch (System.Exception exc)
            {
                MessageBox.Show(exc.Message);
            }

            // The view is cleared and given a fixed root named "5", so generated nodes whose
            // m_parentId is 5 attach directly under "Factory".
            this.treeView.Nodes.Clear();
            TreeNode myTreeNode = new TreeNode();
            myTreeNode.Name = "5";
            myTreeNode.Text = "Factory";
            treeView.Nodes.Add(myTreeNode);
            nodetree = new NodeTree();
            nodetree.GenerateNodes(nrNodes, (int)num_Level.Value);

            usLogic = new USBasicLogic();
            // When the box is clear, usLogic stays a fresh instance with no generated US basic
            // data.
            if (chk_USBasic.Checked)
            {
                // Receives the same p_list that the loop below puts into the view.
                usLogic.GenerateUSBasicNodes(nodetree.p_list, (int)num_USBasicNodes.Value, (int)num_USBasicMeas.Value);
            }

            // Order matters: AddTreeNode only finds a parent that is already in the view, so a
            // node listed before its parent is not shown.
            foreach (Node n in nodetree.p_list)
            {
                this.AddTreeNode(n);
            }

            this.treeView.ExpandAll();
            this.btn_Export.Enabled = true;
        }

        /// <summary>
        /// Depth-first, pre-order walk that leaves out the node passed in: for A with children B
        /// (child C) and D it returns B, C, D.
        /// </summary>
        private ArrayList GetTreeNodesRecursive(TreeNode treeNode)
        {
            ArrayList arrNode = new ArrayList();
            ArrayList arrNodes = new ArrayList();

            foreach (TreeNode childNode in treeNode.Nodes)
            {
                arrNode.Add(childNode);
                arrNodes = GetTreeNodesRecursive(childNode);
                foreach (TreeNode childNode2 in arrNodes)
                {
                    arrNode.Add(childNode2);
                }
            }
            return arrNode;
        }
        /// <summary>
        /// Adds the node below the tree nodes named after its parent id
        /// </summary>
        /// <param name="node"></param>
        public void AddTreeNode(Node node)
        {
            // Flattens the whole view on each call, then attaches a copy of the node under every
            // item whose Name matches its parent id; with no match nothing is added, and with
            // duplicate names it appears more than once.
            int nodeCount = -1;
            //Collect all tree nodes
            ArrayList resultTreeNodes = new ArrayList();

            foreach (TreeNode tn in this.treeView.Nodes)
            {
                resultTreeNodes.Add(tn);
                ArrayList resultTreeNodes2 = this.GetTreeNodesRecursive(tn);
                if (resultTreeNodes2.Count > 0)
                {
                    foreach (TreeNode tn2 in resultTreeNodes2)
                    {
                        resultTreeNodes.Add(tn2);
                    }
                }

            }
            TreeNode[] resultTreeNode = new TreeNode[resultTreeNodes.Count];
            nodeCount = 0;
            foreach (object res in resultTreeNodes)
            {
                TreeNode tn = res as TreeNode;

                resultTreeNode[nodeCount++] = tn;
            }

            foreach (TreeNode t in resultTreeNode)
            {
                // Example: a node with m_parentId 5 and m_id 12 becomes a child named "12" under
                // the "Factory" root, and later nodes with parent id 12 nest under it.
                if (t.Name.Equals(node.m_parentId.ToString()))
                {
                    TreeNode treeNode = new TreeNode();
                    treeNode.Name = node.m_id.ToString();
                    treeNode.Text = node.m_name;
                    t.Nodes.Add(treeNode);
                }
            }
        }

        /// <summary>
        /// Stores data in database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Export_Click(object sender, EventArgs e)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "SQLite files (*.db)|*.db|All files (*.*)|*.*";
            // FilterIndex is 1-based, so 2 preselects "All files".
            fileDialog.FilterIndex = 2;
            fileDialog.RestoreDirectory = true;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // File.Copy at the end does not overwrite, so an existing target is removed first;
                // cancelling the dialog leaves without touching the database.
                if (File.Exists(fileDialog.FileName))
                    File.Delete(fileDialog.FileName);
            }
            else
            {
                return;
            }

            try
            {
                // The layer type is set before RecreateDatabase, so the rebuild and every Set
                // below go through the SQLite layer.
                PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLite;
                PersistenceFacade.GetInstance.RecreateDatabase();
                foreach (Node n in nodetree.p_list)
                {
                    // A node with an m_softId is written as a measurement node, storing the soft
                    // id and no m_id; any other node is stored as a tree node with its m_id.
                    if (n.m_softId != null)
                    {
                        SQLiteMeasNode measNode = new SQLiteMeasNode();
                        measNode.p_name = n.m_name;
                        measNode.p_key = n.m_nodeKey;
                        measNode.p_order = n.m_order;
                        measNode.p_parentId = n.m_parentId;
                        measNode.p_softId = n.m_softId;
                        PersistenceFacade.GetInstance.Set(measNode);
                    }
                    else
                    {
                        SQLiteTreeNode tn = new SQLiteTreeNode();
                        tn.p_name = n.m_name;
                        tn.p_key = n.m_nodeKey;
                        tn.p_order = n.m_order;
                        tn.p_parentId = n.m_parentId;
                        tn.p_id = n.m_id;
                        PersistenceFacade.GetInstance.Set(tn);
                    }
                }
                // Declaring the range variable's type makes the query cast each element to
                // USBasicMeasurement, which throws if the list holds anything else.
                IEnumerable<USBasicMeasurement> measurements = from USBasicMeasurement meas in usLogic.p_meas_list
                                                               select meas;
                if (measurements.Count() > 0)
                {
                    foreach (USBasicMeasurement m in measurements)
                    {
                        USBasicMeas measurement = new USBasicMeas();
                        measurement.p_filter = m.filter;
                        // Both calibration timestamps take the export time rather than a value
                        // from the generated measurement.
                        measurement.p_instrumentCalibTimestamp = DateTime.Now;
                        measurement.p_instrumentSerial = m.equipmentSerial;
                        measurement.p_isManual = m.flag;
                        measurement.p_mixer = m.mixer;
                        measurement.p_nodeId = m.nodeId;
                        measurement.p_peak = m.peak;
                        measurement.p_rms = m.rms;
                        measurement.p_sensitivity = m.sensitivity;
                        measurement.p_sensorCalibTimestamp = DateTime.Now;
                        measurement.p_sensorSerial = m.sensorSerial;
                        measurement.p_softId = m.softId;
                        measurement.p_timestamp = m.timestamp;
                        measurement.p_resonant = m.resonant;
                        PersistenceFacade.GetInstance.Set(measurement);
                    }
                }
                // The database is written to static.db, which Import reads, and copied to the
                // chosen file once it is closed.
                PersistenceFacade.GetInstance.CloseDatabase();
                File.Copy(Tools.BLShared._DataDumpFolder + "\\static.db", fileDialog.FileName);
            }
            catch (System.Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                // Runs after success, after a shown error and after a failed copy, so the database
                // is closed in all of these cases.
                PersistenceFacade.GetInstance.CloseDatabase();
            }
        }

        /// <summary>
        /// Upload database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Upload_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the local name is relative; the remote target is the absolute
                // /home/predmain.db path.
                string file = "predmain.db";
                TransferForm tf = new TransferForm(txt_IPAddress.Text, false);
                tf.AddUploadFile(file, "/home/predmain.db");
                // Unlike Download, the transfer result is not read here; only exceptions reach the
                // message box.
                tf.ShowDialog();
            }
            catch (System.Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Reads the stored tree nodes and writes them as an xml dump.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Import_Click(object sender, EventArgs e)
        {
            try
            {
                // Import has no instrument serial, so the report goes to the "Unknown" folder.
                // Nothing is read when the user declines to overwrite and cancels the dialog.
                FileWriter fileWriter = new FileWriter();
                if (!fileWriter.CreateReportFile(null))
                {
                    return;
                }

                // The report is built as one string: an ISO-8859-1 XML declaration, a relative
                // reference to dump.xsl, then one fragment per tree node inside XmlDump.
                string xmlFormatDump = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>\r\n";
                xmlFormatDump += "<?xml-stylesheet type=\"text/xsl\" href=\"dump.xsl\"?>\r\n";
                xmlFormatDump += "<XmlDump>\r\n";

                PersistenceFacade.GetInstance.Type = PersistenceLayerFactory.PersistenceLayerType.SQLite;
                PersistenceFacade.GetInstance.LazynessLevel = 3;
                List<object> treeNodes = PersistenceFacade.GetInstance.Get(SQLiteTreeNode.className);
                foreach (object o in treeNodes)
                {
                    // Entries that are not SQLiteTreeNode are skipped by the null check.
                    SQLiteTreeNode tn = o as SQLiteTreeNode;
                    if (tn != null)
                    {
                        xmlFormatDump += tn.ToXML();
                        // ToXML is called a second time here, for the verbose log entry.
                        SingletonLogger.Logger.Log.Instance.LogMsg(tn.ToXML(), SingletonLogger.Logger.Log.Level.Verbose);
                        PersistenceFacade.GetInstance.LazynessLevel = 0;
                    }
                }
                xmlFormatDump += "</XmlDump>";

                // The dump is written, then shown, then the writer is terminated.
                fileWriter.DumpMsg(xmlFormatDump);
                fileWriter.ViewDump();
                fileWriter.Terminate();
            }
            catch (System.Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                // Also runs on the early return when no report file is created.
                PersistenceFacade.GetInstance.CloseDatabase();
            }
        }

        /// <summary>
        /// Downloads static database from tablet.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Download_Click(object sender, EventArgs e)
        {   string databaseLocalPath = Tools.BLShared._DataDumpFolder + "\\static.db";
            // Starts false, so an exception before p_result is read counts as a failed download
            // and the local copy is deleted.
            bool downloaded = false;
            try
            {
                TransferForm tf = new TransferForm(txt_IPAddress.Text, false);
                tf.AddDownloadFile(databaseLocalPath, "/home/static.db");
                tf.ShowDialog();
                downloaded = tf.p_result;
                // The queued files are cleared after the dialog, once its result has been read.
                tf.ClearFiles();
            }
            catch (System.Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                //Clean up after a failed download
                if (!downloaded && File.Exists(databaseLocalPath))
                {
                    File.Delete(databaseLocalPath);
                }
            }
        }

        /// <summary>
        /// Dipose resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The standard dispose pattern: owned components are released only when called with
            // disposing true, then the base form disposes its controls.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// InitializeComponent.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_Generate = new System.Windows.Forms.Button();
            this.treeView = new System.Windows.Forms.TreeView();
            this.txt_nodes = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btn_Export = new System.Windows.Forms.Button();
            this.lbl_IPAddress = new System.Windows.Forms.Label();
            this.txt_IPAddress = new System.Windows.Forms.TextBox();
            this.btn_Upload = new System.Windows.Forms.Button();
            this.chk_USBasic = new System.Windows.Forms.CheckBox();
            this.num_USBasicMeas = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.num_Level = new System.Windows.Forms.NumericUpDown();
            this.num_USBasicNodes = new System.Windows.Forms.NumericUpDown();
            this.btn_Import = new System.Windows.Forms.Button();
            this.btn_Download = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.num_USBasicMeas)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_Level)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_USBasicNodes)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_Generate
            // 
            this.btn_Generate.Location = new System.Drawing.Point(148, 66);
            this.btn_Generate.Name = "btn_Generate";
            this.btn_Generate.Size = new System.Drawing.Size(75, 23);
            this.btn_Generate.TabIndex = 0;
            this.btn_Generate.Text = "Generate";
            this.btn_Generate.UseVisualStyleBackColor = true;
            this.btn_Generate.Click += new System.EventHandler(this.btn_Generate_Click);
            // 
            // treeView
            // 
            this.treeView.Location = new System.Drawing.Point(12, 221);
            this.treeView.Name = "treeView";
            this.treeView.Size = new System.Drawing.Size(509, 542);
            this.treeView.TabIndex = 1;
            // 
            // txt_nodes
            // 
            this.txt_nodes.Location = new System.Drawing.Point(79, 68);
            this.txt_nodes.Name = "txt_nodes";
            this.txt_nodes.Size = new System.Drawing.Size(52, 20);
            this.txt_nodes.TabIndex = 2;
            this.txt_nodes.Text = "20";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(32, 75);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Nodes:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(76, 143);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(88, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "US Basic Nodes:";
            // 
            // btn_Export
            // 
            this.btn_Export.Location = new System.Drawing.Point(274, 65);
            this.btn_Export.Name = "btn_Export";
            this.btn_Export.Size = new System.Drawing.Size(75, 23);
            this.btn_Export.TabIndex = 6;
            this.btn_Export.Text = "Export";
            this.btn_Export.UseVisualStyleBackColor = true;
            this.btn_Export.Click += new System.EventHandler(this.btn_Export_Click);
            // 
            // lbl_IPAddress
            // 
            this.lbl_IPAddress.AutoSize = true;
            this.lbl_IPAddress.Location = new System.Drawing.Point(52, 39);
            this.lbl_IPAddress.Name = "lbl_IPAddress";
            this.lbl_IPAddress.Size = new System.Drawing.Size(20, 13);
            this.lbl_IPAddress.TabIndex = 7;
            this.lbl_IPAddress.Text = "IP:";
            // 
            // txt_IPAddress
            // 
            this.txt_IPAddress.Location = new System.Drawing.Point(78, 36);
            this.txt_IPAddress.Name = "txt_IPAddress";
            this.txt_IPAddress.Size = new System.Drawing.Size(86, 20);
            this.txt_IPAddress.TabIndex = 8;
            this.txt_IPAddress.Text = "192.168.1.107";
            // 
            // btn_Upload
            // 
            this.btn_Upload.Location = new System.Drawing.Point(355, 65);
            this.btn_Upload.Name = "btn_Upload";
            this.btn_Upload.Size = new System.Drawing.Size(75, 23);
            this.btn_Upload.TabIndex = 9;
            this.btn_Upload.Text = "Upload";
            this.btn_Upload.UseVisualStyleBackColor = true;
            this.btn_Upload.Click += new System.EventHandler(this.btn_Upload_Click);
            // 
            // chk_USBasic
            // 
            this.chk_USBasic.AutoSize = true;
            this.chk_USBasic.Location = new System.Drawing.Point(56, 144);
            this.chk_USBasic.Name = "chk_USBasic";
            this.chk_USBasic.Size = new System.Drawing.Size(15, 14);
            this.chk_USBasic.TabIndex = 10;
            this.chk_USBasic.UseVisualStyleBackColor = true;
            // 
            // num_USBasicMeas
            // 
            this.num_USBasicMeas.Location = new System.Drawing.Point(280, 136);
            this.num_USBasicMeas.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.num_USBasicMeas.Name = "num_USBasicMeas";
            this.num_USBasicMeas.Size = new System.Drawing.Size(62, 20);
            this.num_USBasicMeas.TabIndex = 11;
            this.num_USBasicMeas.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(227, 143);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Nr Meas";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(147, 101);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 13);
            this.label4.TabIndex = 14;
            this.label4.Text = "Level";
            // 
            // num_Level
            // 
            this.num_Level.Location = new System.Drawing.Point(79, 94);
            this.num_Level.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.num_Level.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.num_Level.Name = "num_Level";
            this.num_Level.Size = new System.Drawing.Size(62, 20);
            this.num_Level.TabIndex = 13;
            this.num_Level.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // num_USBasicNodes
            // 
            this.num_USBasicNodes.Location = new System.Drawing.Point(170, 136);
            this.num_USBasicNodes.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.num_USBasicNodes.Name = "num_USBasicNodes";
            this.num_USBasicNodes.Size = new System.Drawing.Size(51, 20);
            this.num_USBasicNodes.TabIndex = 15;
            this.num_USBasicNodes.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // btn_Import
            // 
            this.btn_Import.Location = new System.Drawing.Point(274, 36);
            this.btn_Import.Name = "btn_Import";
            this.btn_Import.Size = new System.Drawing.Size(75, 23);
            this.btn_Import.TabIndex = 16;
            this.btn_Import.Text = "Import";
            this.btn_Import.UseVisualStyleBackColor = true;
            this.btn_Import.Click += new System.EventHandler(this.btn_Import_Click);
            // 
            // btn_Download
            // 
            this.btn_Download.Location = new System.Drawing.Point(355, 36);
            this.btn_Download.Name = "btn_Download";
            this.btn_Download.Size = new System.Drawing.Size(75, 23);
            this.btn_Download.TabIndex = 17;
            this.btn_Download.Text = "Download";
            this.btn_Download.UseVisualStyleBackColor = true;
            this.btn_Download.Click += new System.EventHandler(this.btn_Download_Click);
            // 
            // GARRALIA270MiveDor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(533, 775);
            this.Controls.Add(this.btn_Download);
            this.Controls.Add(this.btn_Import);
            this.Controls.Add(this.num_USBasicNodes);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.num_Level);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.num_USBasicMeas);
            this.Controls.Add(this.chk_USBasic);
            this.Controls.Add(this.btn_Upload);
            this.Controls.Add(this.txt_IPAddress);
            this.Controls.Add(this.lbl_IPAddress);
            this.Controls.Add(this.btn_Export);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txt_nodes);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.btn_Generate);
            this.Name = "GARRALIA270MiveDor";
            this.Text = "GARRALIA270MiveDor";
            ((System.ComponentModel.ISupportInitialize)(this.num_USBasicMeas)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_Level)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_USBasicNodes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private IContainer components;
        private Button btn_Generate;
        private TreeView treeView;
        /// <summary>
        /// Defaults to "20"; Generate parses it as a 16-bit integer.
        /// </summary>
        private TextBox txt_nodes;
        private Label label1;
        private Label label2;
        /// <summary>
        /// Disabled in the constructor and enabled at the end of each Generate click.
        /// </summary>
        private Button btn_Export;
        private Label lbl_IPAddress;
        /// <summary>
        /// Read by Upload and Download as the device address passed to TransferForm.
        /// </summary>
        private TextBox txt_IPAddress;
        private Button btn_Upload;
        private CheckBox chk_USBasic;
        /// <summary>
        /// Limited to 0–10000 with a default of 30; passed as the last argument to
        /// GenerateUSBasicNodes.
        /// </summary>
        private NumericUpDown num_USBasicMeas;
        private Label label3;
        private Label label4;
        /// <summary>
        /// Limited to 1–5 with a default of 1; passed to GenerateNodes as its second argument.
        /// </summary>
        private NumericUpDown num_Level;
        /// <summary>
        /// Limited to 0–10000 with a default of 30; passed to GenerateUSBasicNodes as its second
        /// argument.
        /// </summary>
        private NumericUpDown num_USBasicNodes;
        private Button btn_Import;
        private Button btn_Download;
    }
}
