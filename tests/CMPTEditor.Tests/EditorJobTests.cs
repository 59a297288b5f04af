/*
 * Tests the editor end to end against files in a temporary documents folder. The constructor
 * writes Vaults.xml there and points the client's documents variable at it, so the vault manager
 * reads these vaults. Each test uses Open to write a template, create its document and view
 * through the server and load it, then drives the view or the document and reads the saved XML
 * back with XElement. Answer acts for the user at modal windows. Tests run one at a time because
 * the environment variable and the open forms are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using CMPTEditor.Entities;
using CMPTEditor.Source_Code;
using CMPTEditor.Source_Code.Entities;
using CMPTEditor.Utilities;
using CSharpPlugin;
using DXP;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CMPTEditor.Tests
{
    /// <summary>
    /// The editor's jobs, each started as the host starts them: PluginFactory, CMPTServer, the
    /// document and its MainForm, on files written into a temporary documents folder.
    /// </summary>
    public class EditorJobTests : IDisposable
    {
        /// <summary>
        /// GUIDs of the two vaults in Vaults; templates point at them through VaultGUID.
        /// </summary>
        private const string MainVault = "6F1C2B3A-0D4E-4F5A-9B8C-7D6E5F4A3B2C";
        private const string OtherVault = "1A2B3C4D-5E6F-4A7B-8C9D-0E1F2A3B4C5D";
        /// <summary>
        /// The content type that lifecycle L2 links to in Vaults.
        /// </summary>
        private const string ComponentContentType = "CB3C11C4-E317-11DF-B822-12313F0024A2";

        /// <summary>
        /// In Main, L3 controls per content type but links no ComponentContentType, and L4 repeats
        /// the HRID Basic; the opening test expects only Basic (L1) and Parts (L2). Other has one
        /// lifecycle and one scheme, so a switch to it is easy to see.
        /// </summary>
        private static readonly string Vaults =
            "<Vaults><Vault GUID='" + MainVault + "' HRID='Main'>" +
            "<LifeCycleDefinition GUID='L1' HRID='Basic' />" +
            "<LifeCycleDefinition GUID='L2' HRID='Parts' ControlPerContentType='true'><ContentType GUID='" + ComponentContentType + "' /></LifeCycleDefinition>" +
            "<LifeCycleDefinition GUID='L3' HRID='Documents' ControlPerContentType='true' />" +
            "<LifeCycleDefinition GUID='L4' HRID='Basic' />" +
            "<RevisionNamingScheme GUID='R1' HRID='1-Level' /><RevisionNamingScheme GUID='R2' HRID='2-Level' /></Vault>" +
            "<Vault GUID='" + OtherVault + "' HRID='Other'><LifeCycleDefinition GUID='M1' HRID='Other lifecycle' />" +
            "<RevisionNamingScheme GUID='S1' HRID='Other scheme' /></Vault></Vaults>";

        /// <summary>
        /// Linked to Main as item I1, revision RV1. The naming template is one space,
        /// RevisionNamingScheme has no AllowOverride, Resistance is hidden and Comment read-only,
        /// and there is no Footprint model link or Description parameter.
        /// </summary>
        private static readonly string Template =
            "<ComponentTemplate VaultGUID='" + MainVault + "' ItemGUID='I1' RevisionGUID='RV1'>" +
            "<TargetVault AllowOverride='true' /><LifecycleDefinition Value='L2' AllowOverride='true' />" +
            "<ItemNamingTemplate Value=' ' /><RevisionNamingScheme Value='R2' /><DefaultFolder Value='Parts' AllowOverride='true' />" +
            "<Parameters><Row Name='Resistance' ParamType='" + DataHelper.ParamTypeToParameterTypeGUID(ParamType.Resistance) + "' DefaultValue='10k' IsHidden='true' />" +
            "<Row Name='Comment' IsReadOnly='true' /></Parameters>" +
            "<ModelLinks><Row Name='Symbol' DataType='" + DataHelper.ParamTypeToContentTypeGUID(ParamType.SCHLIB) + "' /></ModelLinks>" +
            "<ComponentTypes><Row Name='Kind' DefaultValue='Resistor' /></ComponentTypes></ComponentTemplate>";

        /// <summary>
        /// Other vault, item I2, revision RV2, one parameter; used inside a library file and as an
        /// import source.
        /// </summary>
        private static readonly string OtherTemplate =
            "<ComponentTemplate VaultGUID='" + OtherVault + "' ItemGUID='I2' RevisionGUID='RV2'><Parameters><Row Name='Capacitance' /></Parameters></ComponentTemplate>";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly List<Form> views = new List<Form>();
        private readonly CMPTServer server;

        public EditorJobTests()
        {
            Directory.CreateDirectory(this.folder);
            // EDP.Utils.GetVaultManager reads the vaults from Vaults.xml in the client's documents
            // folder.
            File.WriteAllText(Path.Combine(this.folder, "Vaults.xml"), Vaults);
            // Client returns this variable as its documents folder; it is process-wide, so each
            // constructor repoints it at its own folder.
            Environment.SetEnvironmentVariable(Client.DocumentsVariable, this.folder);
            IPluginFactory factory = new PluginFactory();
            this.server = (CMPTServer)factory.InvokePluginFactory(new Client());
        }

        public void Dispose()
        {
            this.views.ForEach(v => v.Dispose());
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void OpeningATemplateShowsItInTheView()
        {
            var (document, view) = this.Open("A.CMPT", Template);

            // Component types come first, then model links, then parameters, and the PCBLIB link
            // and Description parameter that Template lacks are appended.
            Assert.Equal(new[] { "Kind", "Symbol", "Resistance", "Comment", "PCBLIB", "Description" }, view.Parameters.Select(p => p.Name));
            Assert.Equal("ComponentType ModelLink_Symbol Default Parameter_Comment ModelLink_Footprint Parameter_Description", string.Join(" ", view.Parameters.Select(p => p.SystemType)));
            Assert.False(view.Parameters[2].IsVisible);
            // Row 2 is Resistance; its type cell shows the unit Ohm.
            Assert.Equal("Ohm", Grid(view).Rows[2].Cells[1].FormattedValue);
            // A naming template of one space shows as the default naming.
            Assert.Equal(DataHelper.DefaultComponentNaming, view.SelectedComponentNaming);
            Assert.True(view.AllowOverrideVaults && view.AllowOverrideLifecycle && view.AllowOverrideDefaultFolder);
            Assert.False(view.AllowOverrideRevisionNaming);
            Assert.Equal("Main", view.SelectedVault);
            // L3 and L4 are left out, and the next check shows that the Basic kept is L1.
            Assert.Equal(new[] { "Basic", "Parts" }, Entries(view, 1));
            Assert.Equal("L1", ((LifeCycleDefinitionItem)Combo(view, 1).Items[0]).Guid);
            Assert.Equal("L2", ((LifeCycleDefinitionItem)view.SelectedLifeCycleDefinition).Guid);
            Assert.Equal("R2", ((RevisionNamingItem)view.SelectedRevisionNaming).Guid);
            Assert.Equal("Parts", view.SelectedDefaultFolder);
            Assert.False(document.GetModified());
        }

        [Fact]
        public void WithoutAVaultInTheTemplateTheInfoFileBesideItNamesIt()
        {
            // The entry's Path is in another folder than the one B.CMPT is written to; only the
            // file names agree. The template itself names no vault.
            File.WriteAllText(Path.Combine(this.folder, "Templates.Info"), "Path=C:\\Lib\\B.CMPT VaultGUID=" + OtherVault + "\r\n");
            var (document, view) = this.Open("B.CMPT", "<ComponentTemplate />");

            Assert.Equal("Other", view.SelectedVault);
            Assert.Equal(new[] { "Other lifecycle" }, Entries(view, 1));
        }

        [Fact]
        public void OpeningALibraryShowsTheTemplateInsideAndAnyOtherExtensionIsRefused()
        {
            var (document, view) = this.Open("C.CmpLib", "<Library>" + OtherTemplate + "</Library>");
            Assert.Equal("Capacitance", view.Parameters[0].Name);

            // Open runs inside Answer, which closes the message box raised for the refused file
            // and returns its text.
            string shown = Answer(() => this.Open("D.txt", Template));
            Assert.Contains("Invalid file extension.", shown);
        }

        [Fact]
        public void SavingWritesWhatTheViewHoldsAndOpensTheSame()
        {
            var (document, view) = this.Open("A.CMPT", Template);
            view.SelectedComponentNaming = "RES-{000}";

            Assert.True(document.DoFileSave("CMPT"));

            XElement saved = XElement.Load(document.GetFileName());
            Assert.Equal("2.0.2", (string)saved.Attribute("Version"));
            Assert.Equal(MainVault, (string)saved.Attribute("VaultGUID"));
            // Saving splits the view's rows back into the three lists by role, now including the
            // added Description and PCBLIB rows.
            Assert.Equal(new[] { "Resistance", "Comment", "Description" }, Names(saved, "Parameters"));
            Assert.Equal(new[] { "Symbol", "PCBLIB" }, Names(saved, "ModelLinks"));
            Assert.Equal(new[] { "Kind" }, Names(saved, "ComponentTypes"));
            Assert.False(document.GetModified());
            var (again, reopened) = this.Open("A.CMPT", null, document.GetFileName());
            // The saved file already holds PCBLIB and Description, so the reopened rows may come
            // in another order; each is flattened by Describe and both lists are sorted.
            Assert.Equal(view.Parameters.Select(Describe).OrderBy(d => d), reopened.Parameters.Select(Describe).OrderBy(d => d));
            Assert.Equal(new[] { "RES-{000}", "L2", "R2", "Parts" }, new[] { reopened.SelectedComponentNaming,
                ((LifeCycleDefinitionItem)reopened.SelectedLifeCycleDefinition).Guid, ((RevisionNamingItem)reopened.SelectedRevisionNaming).Guid, reopened.SelectedDefaultFolder });
            // Vault, lifecycle, revision naming, component naming and default folder; only the
            // three Template set stay true.
            Assert.Equal(new[] { true, true, false, false, true }, new[] { reopened.AllowOverrideVaults, reopened.AllowOverrideLifecycle,
                reopened.AllowOverrideRevisionNaming, reopened.AllowOverrideComponentNaming, reopened.AllowOverrideDefaultFolder });

            // A template with no vault link still saves the default folder and its AllowOverride,
            // which XElement writes as the text true.
            var (unlinked, unlinkedView) = this.Open("H.CMPT", "<ComponentTemplate><DefaultFolder Value='Old' /></ComponentTemplate>");
            unlinkedView.SelectedDefaultFolder = "New";
            unlinkedView.AllowOverrideDefaultFolder = true;
            Assert.True(unlinked.DoFileSave("CMPT"));
            XElement folder = XElement.Load(unlinked.GetFileName()).Element("DefaultFolder");
            Assert.Equal(new[] { "New", "true" }, new[] { (string)folder.Attribute("Value"), (string)folder.Attribute("AllowOverride") });
        }

        [Fact]
        public void CtrlSInTheGridSavesWithThePendingEdit()
        {
            var (document, view) = this.Open("A.CMPT", Template);
            // The edits below go through the grid's editing control, so the view is shown as in
            // use.
            view.Show();
            DataGridView grid = Grid(view);
            // Row 0 is the Kind component type, column 2 its default value; the edit is left
            // pending.
            grid.CurrentCell = grid.Rows[0].Cells[2];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "Capacitor";
            grid.NotifyCurrentCellDirty(true);
            // OnKeyDown is protected, so it is called by reflection on the grid to raise Ctrl+S
            // there; it takes any view so the last case can reuse it.
            Action<MainForm> pressCtrlS = v => typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Grid(v), new object[] { new KeyEventArgs(Keys.Control | Keys.S) });
            pressCtrlS(view);

            // Capacitor was written, so the pending edit was committed before saving.
            Assert.Equal("Capacitor", (string)XElement.Load(document.GetFileName()).Element("ComponentTypes").Element("Row").Attribute("DefaultValue"));
            Assert.False(document.GetModified());

            // An edit begun on Symbol's type cell is left by moving to Resistance's; Symbol must
            // keep its SCHLIB content type.
            grid.CurrentCell = grid.Rows[1].Cells[1];
            grid.BeginEdit(true);
            grid.CurrentCell = grid.Rows[2].Cells[1];
            grid.BeginEdit(true);
            ((ComboBox)grid.EditingControl).SelectedIndex = (int)ParamType.Capacitance;
            pressCtrlS(view);
            XElement saved = XElement.Load(document.GetFileName());
            Assert.Equal(DataHelper.ParamTypeToContentTypeGUID(ParamType.SCHLIB), (string)saved.Element("ModelLinks").Element("Row").Attribute("DataType"));
            Assert.Equal(DataHelper.ParamTypeToParameterTypeGUID(ParamType.Capacitance), (string)saved.Element("Parameters").Element("Row").Attribute("ParamType"));

            // The folder does not exist, so Open neither writes nor loads the file.
            var (lost, lostView) = this.Open(null, null, Path.Combine(this.folder, "missing", "I.CMPT"));
            // Changing a flag marks the document modified; the failed save shows the exception in
            // a message box, which Answer returns, and the flag stays set.
            lostView.AllowOverrideRevisionNaming = true;
            Assert.Contains("DirectoryNotFoundException", Answer(() => pressCtrlS(lostView)));
            Assert.True(lost.GetModified());
        }

        [Fact]
        public void AnEditInTheViewMarksTheDocumentModified()
        {
            var (document, view) = this.Open("A.CMPT", Template);
            // A cell value, a flag and a drop-down selection each mark the document modified; the
            // flag is cleared between cases.
            Grid(view).Rows[0].Cells[2].Value = "Inductor";
            Assert.True(document.GetModified());

            document.SetModified(false);
            view.AllowOverrideRevisionNaming = true;
            Assert.True(document.GetModified());

            document.SetModified(false);
            Combo(view, 1).SelectedIndex = 0;
            Assert.True(document.GetModified());
        }

        [Fact]
        public void ImportReplacesTheRowsAndKeepsTheDocumentsVaultLink()
        {
            var (document, view) = this.Open("A.CMPT", Template);
            File.WriteAllText(Path.Combine(this.folder, "E.cmpt"), OtherTemplate);

            // No path is given, so any window this opens is closed unanswered and nothing is
            // imported.
            Answer(() => document.Import("txt"));
            Assert.Equal("Kind", view.Parameters[0].Name);
            // The file dialog gets E.cmpt's path, and its rows replace the view's.
            Answer(() => document.Import("cmpt"), Path.Combine(this.folder, "E.cmpt"));

            Assert.Equal("Capacitance", view.Parameters[0].Name);
            Assert.True(document.GetModified());
            document.DoFileSave("CMPT");
            XElement saved = XElement.Load(document.GetFileName());
            // The import brought OtherTemplate's rows but not its vault, item and revision, which
            // stay A.CMPT's.
            Assert.Equal(new[] { MainVault, "I1", "RV1" }, new[] { "VaultGUID", "ItemGUID", "RevisionGUID" }.Select(a => (string)saved.Attribute(a)));
        }

        [Fact]
        public void ExportWritesTheTemplateToTheChosenPath()
        {
            var (document, view) = this.Open("A.CMPT", Template);
            string path = Path.Combine(this.folder, "F.CMPT");
            view.AllowOverrideRevisionNaming = true;

            Answer(() => document.Export(), path);

            Assert.Equal(new[] { "Symbol", "PCBLIB" }, Names(XElement.Load(path), "ModelLinks"));
            // Exporting leaves the earlier change still counted as unsaved.
            Assert.True(document.GetModified());
        }

        [Fact]
        public void LinkToVaultGivesTheNextSaveItsItemAndRevision()
        {
            var (document, view) = this.Open("A.CMPT", Template);
            document.LinkToVault(MainVault, "I9", "RV9");
            document.DoFileSave("CMPT");

            XElement saved = XElement.Load(document.GetFileName());
            Assert.Equal(new[] { "I9", "RV9" }, new[] { "ItemGUID", "RevisionGUID" }.Select(a => (string)saved.Attribute(a)));
        }

        [Fact]
        public void ChoosingAVaultReloadsItsListsAndAnUnknownOneChangesNothing()
        {
            var (document, view) = this.Open("A.CMPT", Template);
            // Index 1 is Other, the second vault in Vaults.xml; its lifecycle and scheme replace
            // Main's.
            Combo(view, 0).SelectedIndex = 1;
            Assert.Equal(new[] { "Other lifecycle" }, Entries(view, 1));
            Assert.Equal(new[] { "Other scheme" }, Entries(view, 2));

            // OnVaultSelected is a private delegate field of MainForm; raising it with a GUID that
            // no vault has must leave the lists and the chosen vault as they were.
            var vaultSelected = (Delegate)typeof(MainForm).GetField("OnVaultSelected", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            vaultSelected.DynamicInvoke(view, new CustomEventArgs.VaultSelectedEventArgs { VaultGuid = Guid.NewGuid().ToString() });
            Assert.Equal(new[] { "Other lifecycle" }, Entries(view, 1));
            document.DoFileSave("CMPT");
            Assert.Equal(OtherVault, (string)XElement.Load(document.GetFileName()).Attribute("VaultGUID"));
        }

        [Fact]
        public void GridActionsAddRemoveCopyAndPasteRows()
        {
            var (document, view) = this.Open("A.CMPT", Template);
            DataGridView grid = Grid(view);
            // Resistance is copied and pasted, Kind removed, and one parameter, symbol and
            // footprint row added.
            grid.CurrentCell = grid.Rows[2].Cells[0];
            Click(view, "Copy");
            Click(view, "Paste");
            grid.CurrentCell = grid.Rows[0].Cells[0];
            Click(view, "Remove");
            Click(view, "Parameter");
            Click(view, "Symbol");
            Click(view, "Footprint");
            // Six rows remain after the paste and removal, so Skip(6) leaves the three added rows.
            Assert.True(view.Parameters.Skip(6).All(p => p.IsVisible));
            document.DoFileSave("CMPT");

            XElement saved = XElement.Load(document.GetFileName());
            // The pasted copy is saved after Description, and the new parameter has an empty name.
            Assert.Equal(new[] { "Resistance", "Comment", "Description", "Resistance", string.Empty }, Names(saved, "Parameters"));
            // New model links take their library type as name.
            Assert.Equal(new[] { "Symbol", "PCBLIB", "SCHLIB", "PCBLIB" }, Names(saved, "ModelLinks"));
            Assert.Empty(Names(saved, "ComponentTypes"));
        }

        [Fact]
        public void ANewDocumentTakesTheFirstUnusedNameAndSavesThere()
        {
            // An empty file takes the first name, so the new document must take the second.
            File.WriteAllText(Path.Combine(this.folder, "ComponentTemplate1.CMPT"), string.Empty);
            var (document, view) = this.Open(null, null);

            Assert.Equal(Path.Combine(this.folder, "ComponentTemplate2.CMPT"), document.GetFileName());
            Assert.True(document.DoFileSave("CMPT"));
            Assert.Equal("2.0.2", (string)XElement.Load(document.GetFileName()).Attribute("Version"));
        }

        [Fact]
        public void TestModeFillsTheViewAndSavesNothing()
        {
            var view = new MainForm();
            this.views.Add(view);
            // With TestMode set and no server or document, Initialize fills ten rows and ten
            // entries in each list, and SaveToFile reports success without writing.
            var presenter = new MainPresenter { View = view, TestMode = true };
            presenter.Initialize();

            Assert.Equal(10, view.Parameters.Count);
            Assert.Equal(10, Combo(view, 1).Items.Count);
            Assert.Equal(10, Combo(view, 2).Items.Count);
            Assert.True(presenter.SaveToFile(Path.Combine(this.folder, "G.CMPT")));
            Assert.False(File.Exists(Path.Combine(this.folder, "G.CMPT")));
        }

        #region helpers
        private (CMPTServerDocument, MainForm) Open(string name, string content, string path = null)
        {
            // An explicit path wins; else the name goes in the temporary folder, and with neither
            // the server chooses.
            path = path ?? (name == null ? null : Path.Combine(this.folder, name));
            if (content != null)
            {
                File.WriteAllText(path, content);
            }

            CMPTServerDocument document = this.server.CreateServerDocument(path);
            MainForm view = this.server.CreateServerDocumentView(document);
            this.views.Add(view);
            // The document's own name is used since the server may have chosen it; a file that
            // does not exist is not loaded.
            if (File.Exists(document.GetFileName()))
            {
                document.DoFileLoad();
            }

            return (document, view);
        }

        /// <summary>
        /// Runs the action while a timer answers the modal windows it opens, as a user would: a file
        /// dialog gets the path typed and confirmed, any other window is closed and its text returned.
        /// </summary>
        private static string Answer(Action action, string path = null)
        {
            var shown = new StringBuilder();
            // This WinForms timer ticks on the calling thread, so it fires only while the action
            // runs a modal window's message loop.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // ToList copies the open forms first, since closing one changes
                    // Application.OpenForms during the loop.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        // A file dialog is known by its Open or Save button; with no path it is
                        // closed like any other window.
                        Button confirm = Find<Button>(dialog).FirstOrDefault(b => b.Text == "Open" || b.Text == "Save");
                        if (confirm != null && path != null)
                        {
                            Find<ComboBox>(dialog).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                            confirm.PerformClick();
                        }
                        else
                        {
                            // On windows without the private msgbox_text field the value is null
                            // and Append adds nothing.
                            shown.Append(dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog));
                            dialog.Close();
                        }
                    }
                };
                timer.Start();
                action();
            }

            return shown.ToString();
        }

        /// <summary>
        /// Depth first in Controls order, parents before children, and a match's children are
        /// searched too; Combo's indexes rest on this order.
        /// </summary>
        private static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                {
                    yield return (T)control;
                }

                foreach (T child in Find<T>(control))
                {
                    yield return child;
                }
            }
        }

        private static DataGridView Grid(MainForm view) => Find<DataGridView>(view).Single();

        /// <summary>
        /// The header's drop-downs: 0 vault, 1 lifecycle definition, 2 revision naming.
        /// </summary>
        private static ComboBox Combo(MainForm view, int index) => Find<ComboBox>(view).ElementAt(index);

        /// <summary>
        /// For the vault lists each item's text is its HRID, as the assertions show.
        /// </summary>
        private static IEnumerable<string> Entries(MainForm view, int index) => Combo(view, index).Items.Cast<object>().Select(i => i.ToString());

        private static void Click(MainForm view, string text)
        {
            ToolStripItemCollection items = Grid(view).ContextMenuStrip.Items;
            // Drop-down items are searched before top-level ones; every top-level item must be a
            // ToolStripMenuItem or the cast throws, and First throws when no text matches.
            items.Cast<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.Cast<ToolStripItem>()).Concat(items.Cast<ToolStripItem>()).First(i => i.Text == text).PerformClick();
        }

        private static IEnumerable<string> Names(XElement template, string list) => template.Element(list).Elements().Select(e => (string)e.Attribute("Name"));

        /// <summary>
        /// Joins every field a reopened row must keep, so rows can be sorted and compared whole.
        /// </summary>
        private static string Describe(ParameterWrapper p) => string.Join("|", p.Name, p.Type, p.SystemType, p.DefaultValue, p.IsReadOnly, p.IsRequired, p.IsVisible);
        #endregion
    }
}
