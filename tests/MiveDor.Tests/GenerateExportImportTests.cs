/*
 * Drives the main window's Generate, Export and Import through its private handlers by reflection,
 * then checks the node tree, the readings, the SQLite file and the XML report they leave behind.
 * Click runs a handler while a WinForms timer closes or saves every other window that opens, and
 * returns the count, so each test also asserts how many dialogs or messages appeared. Generated
 * builds the shared starting state of 20 tree nodes, 5 US Basic end nodes and 30 readings. The
 * Import and loading tests export before reading back. The remaining tests call node generation
 * and the singleton persistence facade directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using MiveDor.Base;
using MiveDor.Tools;
using Persistency.DAL;
using Persistency.DAL.SQLite;
using Persistency.Model;
using Xunit;

namespace MiveDor.Tests
{
    /// <summary>
    /// Generate, Export and Import of the main window, through its own handlers, and the rules
    /// and error paths they rest on.
    /// </summary>
    public class GenerateExportImportTests
    {
        /// <summary>
        /// Reaches the window's private instance fields and event handlers.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// A misspelled field name makes GetField return null, so GetValue throws
        /// NullReferenceException; a field of another type fails the cast.
        /// </summary>
        static T Get<T>(Form form, string field)
        {
            return (T)typeof(GARRALIA270MiveDor).GetField(field, Private).GetValue(form);
        }

        /// <summary>
        /// Runs a handler of the window; a WinForms timer closes every other window it opens
        /// (the modal SaveFileDialog, message boxes) from within their modal loop, or saves the
        /// SaveFileDialog as saveAs when that is given. Returns how many it closed or saved.
        /// </summary>
        static int Click(Form form, string handler, string saveAs = null)
        {
            // Totals the windows handled over all ticks, not just one.
            int closed = 0;
            // This is the System.Windows.Forms timer, whose Tick runs on the UI thread; modal
            // dialogs pump messages, so it fires while the handler is blocked inside ShowDialog or
            // a message box.
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += (s, e) =>
                {
                    // The snapshot via ToList is needed because closing a form changes
                    // Application.OpenForms during the loop; the window under test is never
                    // touched.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    {
                        // A button captioned "Save" marks the save dialog; message boxes have
                        // none.
                        Button save = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "Save");
                        // With saveAs null even the save dialog is only closed, which is how a
                        // cancelled Export is produced.
                        if (saveAs != null && save != null)
                        {
                            // Mono's dialog: the file name box is the plain ComboBox without items.
                            f.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.Items.Count == 0).Text = saveAs;
                            // Single above throws if the dialog holds no such box or more than
                            // one.
                            save.PerformClick();
                        }
                        else
                        {
                            // Closing ends the modal loop, so the blocked handler carries on.
                            f.Close();
                        }
                        // Saved and closed windows count alike: an export that saves its dialog
                        // counts as 1.
                        closed++;
                    }
                };
                // Started before Invoke because the handler does not return until its modal
                // windows close; disposing the timer at the end of the using stops later ticks.
                timer.Start();
                // The sender is null and the arguments empty; an exception from the handler
                // arrives wrapped in TargetInvocationException.
                typeof(GARRALIA270MiveDor).GetMethod(handler, Private).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            return closed;
        }

        /// <summary>
        /// Generate with 20 nodes, level 3 and 5 US Basic nodes with 30 measurements.
        /// </summary>
        static GARRALIA270MiveDor Generated()
        {
            var form = new GARRALIA270MiveDor();
            Get<TextBox>(form, "txt_nodes").Text = "20";
            Get<NumericUpDown>(form, "num_Level").Value = 3;
            Get<CheckBox>(form, "chk_USBasic").Checked = true;
            Get<NumericUpDown>(form, "num_USBasicNodes").Value = 5;
            Get<NumericUpDown>(form, "num_USBasicMeas").Value = 30;
            // Zero closed windows means Generate showed no message.
            Assert.Equal(0, Click(form, "btn_Generate_Click"));
            return form;
        }

        /// <summary>
        /// Export, with its SaveFileDialog saved as a new file in the temp folder; returns that file.
        /// </summary>
        static string Export(GARRALIA270MiveDor form)
        {
            // A fresh name in the temp folder, so the file cannot exist yet and runs do not
            // collide.
            string chosen = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            // Exactly one window, the save dialog, must appear.
            Assert.Equal(1, Click(form, "btn_Export_Click", chosen));
            return chosen;
        }

        /// <summary>
        /// Reads every row of the given query from static.db in the data dump folder, mapping each
        /// row to one string; the list is sorted with the default comparer, as OrderBy uses on the
        /// expected side, so comparisons ignore row order.
        /// </summary>
        static List<string> Query(string sql, Func<IDataRecord, string> row)
        {
            var rows = new List<string>();
            using (var conn = new SQLiteConnection("Data Source=" + BLShared._DataDumpFolder + "\\static.db"))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(row(reader));
                    }
                }
            }
            rows.Sort();
            return rows;
        }

        [Fact]
        public void Generate_ShowsTreeWithUSBasicNodesAndMeasurements()
        {
            using (var form = Generated())
            {
                // Tree nodes have no soft id; US Basic end nodes carry "0x020A".
                var nodes = Get<NodeTree>(form, "nodetree").p_list.Cast<Node>().ToList();
                var tree = nodes.Where(n => n.m_softId == null).ToList();
                var ends = nodes.Where(n => n.m_softId == "0x020A").ToList();
                Assert.Equal(20, tree.Count);
                Assert.Equal(5, ends.Count);
                // For each node: its id equals its list index, the key is 1 for tree nodes and 2
                // for end nodes, and its parent must be an earlier tree node. For example, a node
                // whose parent sits at level 2 must be at level 3.
                for (int i = 0; i < nodes.Count; i++)
                {
                    Node n = nodes[i];
                    Node parent = nodes.Take(i).FirstOrDefault(p => p.m_id == n.m_parentId && p.m_softId == null);
                    Assert.Equal(i, n.m_id);
                    Assert.Equal(n.m_softId == null ? 1 : 2, n.m_nodeKey);
                    Assert.Equal(parent == null ? 1 : parent.m_level + 1, n.m_level);
                    // The only node allowed without a parent in the list is a tree node whose
                    // parent id is 5.
                    Assert.True(parent != null || (n.m_parentId == 5 && n.m_softId == null), n.ToString());
                    // Each node also appears in the TreeView, found by its id as key, under a view
                    // node named after its parent id.
                    Assert.Contains(Get<TreeView>(form, "treeView").Nodes.Find(n.m_id.ToString(), true),
                        t => t.Text == n.m_name && (t.Parent.Name == n.m_parentId.ToString()));
                }
                // num_Level 3 caps tree nodes at level 3.
                Assert.All(tree, n => Assert.InRange(n.m_level, 1, 3));
                var meas = Get<USBasicLogic>(form, "usLogic").p_meas_list.Cast<USBasicMeasurement>().ToList();
                Assert.Equal(30, meas.Count);
                // Each reading hangs on one of the end nodes.
                Assert.All(meas, m => Assert.Contains(ends, e => e.m_id == m.nodeId));

                // A text that is not a number shows the conversion message and generates nothing.
                Get<TextBox>(form, "txt_nodes").Text = "abc";
                // US Basic is switched off so that only the bad node count is tested.
                Get<CheckBox>(form, "chk_USBasic").Checked = false;
                // One window: the conversion message.
                Assert.Equal(1, Click(form, "btn_Generate_Click"));
                // The failed Generate leaves the earlier list cleared, not kept.
                Assert.Empty(Get<NodeTree>(form, "nodetree").p_list);
            }
        }

        [Fact]
        public void Export_StoresGeneratedNodesUnderTheirIdsAndTheMeasurements_CancelStoresNothing()
        {
            using (var form = Generated())
            {
                // The only window opened is the SaveFileDialog, which is saved as the chosen file.
                string chosen = Export(form);
                // The chosen file must be a byte-for-byte copy of static.db.
                byte[] stored = File.ReadAllBytes(BLShared._DataDumpFolder + "\\static.db");
                Assert.Equal(stored, File.ReadAllBytes(chosen));
                File.Delete(chosen);

                var nodes = Get<NodeTree>(form, "nodetree").p_list.Cast<Node>().ToList();
                // Each node becomes "id|name|parentId|key" to match one row of tbl_mast_nodes.
                var expected = nodes.Select(n => string.Join("|", n.m_id, n.m_name, n.m_parentId, n.m_nodeKey)).OrderBy(s => s);
                Assert.Equal(expected, Query("select * from tbl_mast_nodes",
                    r => string.Join("|", r["node_id"], r["node_name"], r["node_parentid"], r["node_key"])));
                // Only end nodes get a category row, each with soft id 0x020A.
                Assert.Equal(nodes.Where(n => n.m_softId != null).Select(n => n.m_id + "|0x020A").OrderBy(s => s),
                    Query("select * from tbl_mast_categorydetail", r => r["node_id"] + "|" + r["soft_id"]));
                var meas = Get<USBasicLogic>(form, "usLogic").p_meas_list.Cast<USBasicMeasurement>();
                // Stored values are turned back into float and DateTime so that they format like
                // the in-memory readings.
                Assert.Equal(meas.Select(m => string.Join("|", m.nodeId, m.rms, m.peak, m.sensitivity, m.softId, m.timestamp)).OrderBy(s => s),
                    Query("select * from tbl_tran_measur_usbasic", r => string.Join("|", r["node_id"], Convert.ToSingle(r["mes_rms"]),
                        Convert.ToSingle(r["mes_peak"]), r["mes_sensitivity"], r["mes_softid"], Convert.ToDateTime(r["mes_datetime"]))));

                // A new tree, and Export cancelled in its dialog: the stored database stays as it was.
                Assert.Equal(0, Click(form, "btn_Generate_Click"));
                // The dialog is closed rather than saved, counting as one window.
                Assert.Equal(1, Click(form, "btn_Export_Click"));
                // static.db still holds the first tree, so a cancelled Export writes nothing.
                Assert.Equal(stored, File.ReadAllBytes(BLShared._DataDumpFolder + "\\static.db"));
            }
        }

        [Fact]
        public void Import_WritesReportWithMeasurementNodesUnderTheirGeneratedParents()
        {
            // Sets the culture the report is written under.
            BLShared.SetUICulture();
            // The report folder is cleared so that exactly one report file is found afterwards.
            string reports = BLShared._DataDumpFolder + "\\Reports\\Unknown";
            if (Directory.Exists(reports))
            {
                Directory.Delete(reports, true);
            }
            using (var form = Generated())
            {
                // Export fills static.db; only the copied file is deleted.
                File.Delete(Export(form));
                // No window opens: no overwrite question, no error message.
                Assert.Equal(0, Click(form, "btn_Import_Click"));

                var doc = new XmlDocument();
                doc.Load(Assert.Single(Directory.GetFiles(reports, "report *.xml")));
                var nodes = Get<NodeTree>(form, "nodetree").p_list.Cast<Node>().ToList();
                var meas = Get<USBasicLogic>(form, "usLogic").p_meas_list.Cast<USBasicMeasurement>().ToList();
                // All 20 tree nodes sit directly under XmlDump whatever their level; the 5 end
                // nodes sit deeper.
                Assert.Equal(20, doc.SelectNodes("/XmlDump/TreeNode").Count);
                Assert.Equal(5, doc.SelectNodes("//MeasurementNode").Count);
                foreach (Node n in nodes)
                {
                    // An end node is looked up inside its parent's MeasurementNodes element.
                    string path = n.m_softId == null ? string.Format("/XmlDump/TreeNode[id='{0}']", n.m_id)
                        : string.Format("/XmlDump/TreeNode[id='{0}']/MeasurementNodes/MeasurementNode[id='{1}']", n.m_parentId, n.m_id);
                    XmlNode x = doc.SelectSingleNode(path);
                    Assert.Equal(n.m_name, x.SelectSingleNode("name").InnerText);
                    // Tree nodes have no readings, so for them the count is 0 on both sides.
                    Assert.Equal(meas.Count(m => m.nodeId == n.m_id), x.SelectNodes("Measurements/USBasicMeasurement").Count);
                }
            }
        }

        /// <summary>
        /// Nine level-1 nodes under parent 5 and one level-2 node, id 9.
        /// </summary>
        [Fact]
        public void NodeGenerate_KeepsItsIdAfterFailedPicks_MarksOnlyANodeWithoutParent()
        {
            var list = new ArrayList();
            for (int i = 0; i < 9; i++)
            {
                list.Add(new Node(i, "Node" + i, 5, 1) { m_level = 1 });
            }
            list.Add(new Node(9, "ProductionLine9", 0, 1) { m_level = 2 });
            // Fifty runs cover many random parent picks: each must still give id 10, name
            // ProductionLine10 and a level-1 parent from 0 to 8, never node 9, which already sits
            // at level 2.
            for (int i = 0; i < 50; i++)
            {
                var node = new Node();
                node.Generate(list, 5, 2);
                Assert.Equal(10, node.m_id);
                Assert.Equal("ProductionLine10", node.m_name);
                Assert.InRange(node.m_parentId, 0, 8);
            }

            // Every node is at level 2, the highest allowed, so no parent fits and the new node is
            // marked with id -1.
            var full = new ArrayList();
            for (int i = 0; i < 5; i++)
            {
                full.Add(new Node(i, "ProductionLine" + i, 0, 1) { m_level = 2 });
            }
            var orphan = new Node();
            orphan.Generate(full, 5, 2);
            Assert.Equal(-1, orphan.m_id);
        }

        [Fact]
        public void EndPointNodeGenerate_HangsUnderATreeNode_ThrowsWithoutOne()
        {
            // Possible parents are tree nodes 0 and 2; node 1 is an end node and must never be
            // chosen.
            var list = new ArrayList { new Node(0, "Node0", 5, 1) { m_level = 1 }, new USBasicNode { m_id = 1 }, new Node(2, "ProductionLine2", 0, 1) { m_level = 2 } };
            for (int i = 0; i < 20; i++)
            {
                var node = new USBasicNode();
                node.Generate(list);
                Node parent = list.Cast<Node>().Single(p => p.m_id == node.m_parentId);
                // The id is 3, the list count, whichever parent is picked; the level is 2 under
                // node 0 or 3 under node 2.
                Assert.Equal(3, node.m_id);
                Assert.Equal("US Basic3", node.m_name);
                Assert.Null(parent.m_softId);
                Assert.Equal(parent.m_level + 1, node.m_level);
                Assert.Equal(2, node.m_nodeKey);
            }
            // A list with only an end node offers no tree parent and must throw.
            Assert.ThrowsAny<Exception>(() => new USBasicNode().Generate(new ArrayList { new USBasicNode() }));
        }

        [Fact]
        public void SQLiteLayer_BindsQuotedNames_FailsForClassWithoutMapperAndFilterObjects()
        {
            // The facade is a shared singleton, so mode and lazyness are set each time.
            var facade = PersistenceFacade.GetInstance;
            facade.Type = PersistenceLayerFactory.PersistenceLayerType.SQLite;
            facade.LazynessLevel = 0;
            facade.RecreateTable(SQLiteTreeNode.className);
            // A name with single quotes must come back unchanged.
            facade.Set(new SQLiteTreeNode { p_id = 7, p_name = "O'Brien's hall", p_parentId = 5, p_key = 1, p_order = 0 });
            var node = (SQLiteTreeNode)Assert.Single(facade.Get(SQLiteTreeNode.className));
            Assert.Equal(7, node.p_id);
            Assert.Equal("O'Brien's hall", node.p_name);

            // RpmMeas has no mapper; the error message names the class.
            Assert.Contains("RpmMeas", Assert.ThrowsAny<Exception>(() => facade.Get(new RpmMeas { p_nodeId = 7 }, RpmMeas.className)).Message);
            // The filter-object overload is not implemented for US Basic readings.
            Assert.Throws<NotImplementedException>(() => facade.Get(new USBasicMeas { p_nodeId = 7 }, new object(), USBasicMeas.className));
            facade.CloseDatabase();
        }

        /// <summary>
        /// The SQLite layer at lazyness 0, with the table of the given class recreated empty.
        /// </summary>
        static PersistenceFacade FreshTable(string className)
        {
            // Set again on each call because other tests leave another lazyness level (2 in
            // MeasNodeGet).
            var facade = PersistenceFacade.GetInstance;
            facade.Type = PersistenceLayerFactory.PersistenceLayerType.SQLite;
            facade.LazynessLevel = 0;
            facade.RecreateTable(className);
            return facade;
        }

        [Fact]
        public void MeasNodeGet_LoadsTheExportedReadingsOfEachNode()
        {
            using (var form = Generated())
            {
                File.Delete(Export(form));
                var meas = Get<USBasicLogic>(form, "usLogic").p_meas_list.Cast<USBasicMeasurement>().ToList();
                // At lazyness 2, getting measurement nodes also loads each node's readings.
                PersistenceFacade.GetInstance.LazynessLevel = 2;
                var nodes = PersistenceFacade.GetInstance.Get(MeasNodeMapper.className).Cast<SQLiteMeasNode>().ToList();
                PersistenceFacade.GetInstance.CloseDatabase();
                Assert.Equal(5, nodes.Count);
                Assert.Equal(30, nodes.Sum(n => n.p_usBasicList.Count));
                // Per node, the loaded readings match those generated for it: 30 spread over 5
                // nodes.
                Assert.All(nodes, n => Assert.Equal(meas.Count(m => m.nodeId == n.p_id), n.p_usBasicList.Count));
            }
        }

        [Fact]
        public void CategoryDetailSet_StoresIntervalAndIntervalType()
        {
            var facade = FreshTable(CategoryDetail.className);
            facade.Set(new CategoryDetail { p_nodeId = 3, p_interval = 7, p_intervalType = (int)CategoryDetail.IntervalTypes.Weekly, p_softId = "0x0901" });
            // The filter holds interval 7 and raw type 1, and must find the weekly row stored
            // above.
            var found = facade.Get(new CategoryDetail { p_interval = 7, p_intervalType = 1 }, CategoryDetail.className);
            facade.CloseDatabase();
            Assert.Equal(3, ((CategoryDetail)Assert.Single(found)).p_nodeId);
        }

        [Fact]
        public void TemperatureSet_StoresTheSoftId()
        {
            var facade = FreshTable(TemperatureMeas.className);
            facade.Set(new TemperatureMeas { p_nodeId = 3, p_rms = 21.5f, p_timestamp = DateTime.Now, p_sensorSerial = 1000, p_instrumentSerial = 270090003, p_softId = "0x0901" });
            // Filtering by soft id alone finds the stored reading.
            var found = facade.Get(new TemperatureMeas { p_softId = "0x0901" }, TemperatureMeas.className);
            facade.CloseDatabase();
            Assert.Equal(3, ((TemperatureMeas)Assert.Single(found)).p_nodeId);
        }
    }
}
