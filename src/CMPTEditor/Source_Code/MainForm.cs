/*
 * Shows a template's header above a grid of its rows and turns user actions into events for the
 * presenter. The header has a vault, a lifecycle definition, a revision naming, a component naming
 * and a default folder, each with an allow-override check box, and the grid is bound to
 * ParameterWrapper rows. Every header input, check box and cell change raises OnModified, as do
 * grid add, remove and paste. Ctrl+S in the grid raises OnSaveShortcut, and picking a vault raises
 * OnVaultSelected with its GUID. Import and export show file dialogs and raise events carrying the
 * chosen path. The lifecycle and revision lists must be loaded before their selections are set,
 * because the setters search the current items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CMPTEditor.CustomEventArgs;
using CMPTEditor.Entities;
using CMPTEditor.Source_Code.Entities;
using DXP;

namespace CMPTEditor.Source_Code
{
    /// <summary>
    /// The editor view: the template's header choices above a grid of its rows. The presenter
    /// fills it and reacts to its events.
    /// </summary>
    public class MainForm : Form, IView
    {
        #region private variables
        /// <summary>
        /// Mono matches file filters case-sensitively, so each filter lists the usual spellings.
        /// </summary>
        private static readonly Dictionary<string, string> FileFilters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "cmpt", "Component template (*.CMPT)|*.cmpt;*.CMPT;*.Cmpt" },
            { "cmplib", "Component library (*.CmpLib)|*.cmplib;*.CMPLIB;*.CmpLib" },
        };
        /// <summary>
        /// DropDownList lets only listed items be chosen, so the selected item is always one of the
        /// loaded entries or null.
        /// </summary>
        private readonly ComboBox vaultComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly ComboBox lifecycleComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly ComboBox revisionComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly TextBox componentNamingTextBox = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox defaultFolderTextBox = new TextBox { Dock = DockStyle.Fill };
        private readonly CheckBox vaultOverrideCheckBox = new CheckBox();
        private readonly CheckBox lifecycleOverrideCheckBox = new CheckBox();
        private readonly CheckBox revisionOverrideCheckBox = new CheckBox();
        private readonly CheckBox componentNamingOverrideCheckBox = new CheckBox();
        private readonly CheckBox defaultFolderOverrideCheckBox = new CheckBox();
        /// <summary>
        /// Only the columns built in CreateGrid appear, so SystemType has no column. Rows can only
        /// be added or removed through the context menu.
        /// </summary>
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        /// <summary>
        /// Using ParamTypeCell as the template makes every cell of the type column that cell class.
        /// </summary>
        private readonly DataGridViewComboBoxColumn typeColumn = new DataGridViewComboBoxColumn { CellTemplate = new ParamTypeCell() };
        /// <summary>
        /// This list runs in step with vaultComboBox's items, so combo index i is vault i.
        /// </summary>
        private readonly List<IEDMS_Vault> vaults = new List<IEDMS_Vault>();
        private BindingList<ParameterWrapper> parameters;
        /// <summary>
        /// These rows are clones, so editing or removing the source rows after Copy does not change
        /// what is pasted.
        /// </summary>
        private List<ParameterWrapper> copiedRows = new List<ParameterWrapper>();
        #endregion

        public MainForm()
        {
            this.Text = "Component Template";
            this.Width = 900;
            this.Height = 600;

            // There are three columns per row: the caption sizes to its text, the input takes the
            // remaining width, and the check box sizes to itself.
            var header = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 3 };
            header.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            header.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            header.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.AddHeaderRow(header, "Vault", this.vaultComboBox, this.vaultOverrideCheckBox);
            this.AddHeaderRow(header, "Lifecycle definition", this.lifecycleComboBox, this.lifecycleOverrideCheckBox);
            this.AddHeaderRow(header, "Revision naming", this.revisionComboBox, this.revisionOverrideCheckBox);
            this.AddHeaderRow(header, "Component naming", this.componentNamingTextBox, this.componentNamingOverrideCheckBox);
            this.AddHeaderRow(header, "Default folder", this.defaultFolderTextBox, this.defaultFolderOverrideCheckBox);

            // The vaults are read once, so a vault installed while the form is open does not
            // appear.
            IEDMS_VaultManager vaultManager = EDP.Utils.GetVaultManager();
            for (int i = 0; i < vaultManager.GetInstalledVaultCount(); i++)
            {
                this.vaults.Add(IEDMS_VaultManagerHelper.GetInstalledVault(vaultManager, i));
                this.vaultComboBox.Items.Add(this.vaults[i].GetHRID());
            }

            this.vaultComboBox.SelectedIndexChanged += this.VaultComboBox_SelectedIndexChanged;
            this.CreateGrid();
            this.Controls.Add(this.grid);
            // The header is added after the Fill-docked grid so it takes the top edge first and
            // the grid fills what is left.
            this.Controls.Add(header);
            // The grid gets an empty list at once, so Add and Paste work before the presenter
            // assigns its own list.
            this.Parameters = new BindingList<ParameterWrapper>();
        }

        #region properties
        /// <summary>
        /// This is a plain stored value and is not tied to the vault combo's selection.
        /// </summary>
        public IEDMS_Vault CurrentVault { get; set; }
        /// <summary>
        /// The override setters change the check boxes, so setting them from code also raises
        /// OnModified through CheckedChanged.
        /// </summary>
        public bool AllowOverrideLifecycle { get => this.lifecycleOverrideCheckBox.Checked; set => this.lifecycleOverrideCheckBox.Checked = value; }
        public bool AllowOverrideRevisionNaming { get => this.revisionOverrideCheckBox.Checked; set => this.revisionOverrideCheckBox.Checked = value; }
        public bool AllowOverrideComponentNaming { get => this.componentNamingOverrideCheckBox.Checked; set => this.componentNamingOverrideCheckBox.Checked = value; }
        public bool AllowOverrideDefaultFolder { get => this.defaultFolderOverrideCheckBox.Checked; set => this.defaultFolderOverrideCheckBox.Checked = value; }
        public bool AllowOverrideVaults { get => this.vaultOverrideCheckBox.Checked; set => this.vaultOverrideCheckBox.Checked = value; }

        /// <summary>
        /// Set with a GUID string, which selects the entry with that GUID; read as the selected
        /// LifeCycleDefinitionItem, or null.
        /// </summary>
        public object SelectedLifeCycleDefinition
        {
            get => this.lifecycleComboBox.SelectedItem;
            // An unknown GUID or a value that is not a string gives index -1, which clears the
            // selection. The GUID match ignores case.
            set => SelectByGuid(this.lifecycleComboBox, value, item => ((LifeCycleDefinitionItem)item).Guid);
        }

        /// <summary>
        /// Set with a GUID string, which selects the entry with that GUID; read as the selected
        /// RevisionNamingItem, or null.
        /// </summary>
        public object SelectedRevisionNaming
        {
            get => this.revisionComboBox.SelectedItem;
            set => SelectByGuid(this.revisionComboBox, value, item => ((RevisionNamingItem)item).Guid);
        }

        public string SelectedComponentNaming { get => this.componentNamingTextBox.Text; set => this.componentNamingTextBox.Text = value; }
        public string SelectedDefaultFolder { get => this.defaultFolderTextBox.Text; set => this.defaultFolderTextBox.Text = value; }

        /// <summary>
        /// The HRID of the selected vault; an unknown HRID selects none.
        /// </summary>
        public string SelectedVault
        {
            // The vault combo holds HRID strings, so the cast holds. An empty selection reads as
            // an empty string rather than null.
            get => (string)this.vaultComboBox.SelectedItem ?? string.Empty;
            // IndexOf returns -1 for an HRID not in the list, which clears the selection. Setting
            // this from code raises both OnModified and, for a found vault, OnVaultSelected.
            set => this.vaultComboBox.SelectedIndex = this.vaultComboBox.Items.IndexOf(value ?? string.Empty);
        }

        public BindingList<ParameterWrapper> Parameters
        {
            get => this.parameters;
            set
            {
                this.parameters = value;
                // Rebinding shows the new list, and grid edits then change that list's
                // ParameterWrapper objects directly.
                this.grid.DataSource = value;
            }
        }
        #endregion

        #region events
        public event EventHandler OnModified;
        public event EventHandler OnSaveShortcut;
        public event EventHandler<FileSystemEventArgs> OnImport;
        public event EventHandler<FileSystemEventArgs> OnExport;
        public event EventHandler<VaultSelectedEventArgs> OnVaultSelected;
        #endregion

        #region public functions
        public void LoadLifeCycleDefinitions(Dictionary<string, string> values)
        {
            this.lifecycleComboBox.Items.Clear();
            // Each key is shown as the HRID and each value is kept as the GUID; for example,
            // {"Basic": "ABC"} shows Basic and selects by "ABC". Clearing the items drops any
            // selection, so it must be set again after a reload.
            this.lifecycleComboBox.Items.AddRange(values.Select(v => new LifeCycleDefinitionItem { HRID = v.Key, Guid = v.Value }).ToArray<object>());
        }

        public void LoadRevisionNaming(Dictionary<string, string> values)
        {
            this.revisionComboBox.Items.Clear();
            this.revisionComboBox.Items.AddRange(values.Select(v => new RevisionNamingItem { HRID = v.Key, Guid = v.Value }).ToArray<object>());
        }

        /// <summary>
        /// Ctrl+S raises OnSaveShortcut and is handled here.
        /// </summary>
        public void OnCustomKeyDown(KeyEventArgs e)
        {
            // e.Control ignores other modifiers, so Ctrl+Shift+S also triggers a save.
            if (e.Control && e.KeyCode == Keys.S)
            {
                this.OnSaveShortcut?.Invoke(this, EventArgs.Empty);
                e.Handled = true;
                // Suppressing the key press keeps the grid from treating the S as typed input.
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Commits the grid's pending edit into Parameters.
        /// </summary>
        public void ForceSave()
        {
            // Without this, a cell still being edited keeps its new value out of the bound
            // ParameterWrapper, and a save would miss it.
            this.grid.EndEdit();
        }

        public void Import(string extension)
        {
            // The extension must be "cmpt" or "cmplib" in any case; any other key throws
            // KeyNotFoundException.
            using (var dialog = new OpenFileDialog { Filter = FileFilters[extension] })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Cancelling the dialog raises nothing.
                    this.OnImport?.Invoke(this, ToEventArgs(dialog.FileName));
                }
            }
        }

        public void Export()
        {
            // DefaultExt appends .CMPT when the typed name has no extension.
            using (var dialog = new SaveFileDialog { Filter = FileFilters["cmpt"], DefaultExt = "CMPT" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.OnExport?.Invoke(this, ToEventArgs(dialog.FileName));
                }
            }
        }
        #endregion

        #region private functions
        private void AddHeaderRow(TableLayoutPanel header, string caption, Control input, CheckBox allowOverride)
        {
            allowOverride.Text = "Allow override";
            allowOverride.AutoSize = true;
            allowOverride.CheckedChanged += this.Control_Modified;
            // Combo boxes report through SelectedIndexChanged and text boxes through TextChanged,
            // so each keystroke in a text box raises OnModified.
            if (input is ComboBox)
            {
                ((ComboBox)input).SelectedIndexChanged += this.Control_Modified;
            }
            else
            {
                input.TextChanged += this.Control_Modified;
            }

            // TableLayoutPanel fills cells left to right, so adding caption, input and check box
            // in this order keeps each setting on its own row.
            header.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            header.Controls.Add(input);
            header.Controls.Add(allowOverride);
        }

        private void CreateGrid()
        {
            // The list pairs each ParamType with its Description text. ValueMember Key makes the
            // cell value a ParamType matching ParameterWrapper.Type, and DisplayMember Value shows
            // the text. Every ParamType member needs a DescriptionAttribute, or Describe throws
            // here.
            this.typeColumn.DataSource = Enum.GetValues(typeof(ParamType)).Cast<ParamType>()
                .Select(t => new KeyValuePair<ParamType, string>(t, Describe(t))).ToList();
            this.typeColumn.ValueMember = "Key";
            this.typeColumn.DisplayMember = "Value";
            this.AddColumn(new DataGridViewTextBoxColumn(), "Name", "Name");
            this.AddColumn(this.typeColumn, "Type", "Type");
            this.AddColumn(new DataGridViewTextBoxColumn(), "DefaultValue", "Default value");
            this.AddColumn(new DataGridViewTextBoxColumn(), "Description", "Description");
            this.AddColumn(new DataGridViewCheckBoxColumn(), "IsReadOnly", "Read-only");
            this.AddColumn(new DataGridViewCheckBoxColumn(), "IsRequired", "Required");
            this.AddColumn(new DataGridViewCheckBoxColumn(), "IsVisible", "Visible");
            this.grid.CellFormatting += this.Grid_CellFormatting;
            // Committed cell edits raise OnModified through the same path as the header inputs.
            this.grid.CellValueChanged += this.Control_Modified;
            this.grid.KeyDown += (sender, e) => this.OnCustomKeyDown(e);

            var addMenu = new ToolStripMenuItem("Add");
            foreach (AddItemType itemType in new[] { AddItemType.Parameter, AddItemType.Symbol, AddItemType.Footprint })
            {
                // The Tag carries the AddItemType so GridMenuItem_Click can tell add entries from
                // the other operations.
                addMenu.DropDownItems.Add(new ToolStripMenuItem(itemType.ToString(), null, this.GridMenuItem_Click) { Tag = itemType });
            }

            this.grid.ContextMenuStrip = new ContextMenuStrip();
            this.grid.ContextMenuStrip.Items.Add(addMenu);
            foreach (GridOperationType operation in new[] { GridOperationType.Remove, GridOperationType.Copy, GridOperationType.Paste })
            {
                this.grid.ContextMenuStrip.Items.Add(new ToolStripMenuItem(operation.ToString(), null, this.GridMenuItem_Click) { Tag = operation });
            }
        }

        private void AddColumn(DataGridViewColumn column, string property, string header)
        {
            // DataPropertyName must match a ParameterWrapper property name exactly for the column
            // to bind.
            column.DataPropertyName = property;
            column.HeaderText = header;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.grid.Columns.Add(column);
        }

        /// <summary>
        /// Shows a type by its Description text; Mono's combo column would show the enum name.
        /// </summary>
        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only raw ParamType values are replaced, so a value that is already text passes
            // through unchanged.
            if (e.ColumnIndex == this.typeColumn.Index && e.Value is ParamType)
            {
                e.Value = Describe((ParamType)e.Value);
                e.FormattingApplied = true;
            }
        }

        private void GridMenuItem_Click(object sender, EventArgs e)
        {
            object tag = ((ToolStripItem)sender).Tag;
            if (tag is AddItemType)
            {
                this.PerformGridOperation(GridOperationType.Add, (AddItemType)tag);
            }
            else
            {
                // Only Add uses the item type, so the other operations get Uknown.
                this.PerformGridOperation((GridOperationType)tag, AddItemType.Uknown);
            }
        }

        /// <summary>
        /// Copy keeps copies of the selected rows; each Paste adds new copies of those.
        /// </summary>
        private void PerformGridOperation(GridOperationType operation, AddItemType itemType)
        {
            // Selected cells map to their rows, and Distinct counts a row once; for example, three
            // cells across two rows give two wrappers.
            List<ParameterWrapper> selected = this.grid.SelectedCells.Cast<DataGridViewCell>()
                .Select(c => (ParameterWrapper)c.OwningRow.DataBoundItem).Distinct().ToList();
            switch (operation)
            {
                case GridOperationType.Add:
                    this.Parameters.Add(CreateRow(itemType));
                    break;
                case GridOperationType.Remove:
                    // With nothing selected, nothing is removed, but OnModified is still raised
                    // below.
                    selected.ForEach(p => this.Parameters.Remove(p));
                    break;
                case GridOperationType.Copy:
                    this.copiedRows = selected.Select(p => p.Clone()).ToList();
                    // Copy returns early because it leaves the document unchanged and so raises no
                    // OnModified.
                    return;
                case GridOperationType.Paste:
                    // Each paste clones again, so pasting twice gives two independent sets of
                    // rows.
                    this.copiedRows.ForEach(p => this.Parameters.Add(p.Clone()));
                    break;
            }

            this.Control_Modified(this, EventArgs.Empty);
        }

        private static ParameterWrapper CreateRow(AddItemType itemType)
        {
            switch (itemType)
            {
                case AddItemType.Symbol:
                    // Symbol and footprint rows carry a model-link SystemType, which decides the
                    // template list they are saved to. Plain parameters get Text and Default.
                    return new ParameterWrapper { Name = MainPresenter.ParameterSchLib, Type = ParamType.SCHLIB, SystemType = SystemType.ModelLink_Symbol, IsVisible = true };
                case AddItemType.Footprint:
                    return new ParameterWrapper { Name = MainPresenter.ParameterPcbLib, Type = ParamType.PCBLIB, SystemType = SystemType.ModelLink_Footprint, IsVisible = true };
                default:
                    return new ParameterWrapper { Type = ParamType.Text, SystemType = SystemType.Default, IsVisible = true };
            }
        }

        private void VaultComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1 comes from a cleared selection and raises no vault event.
            if (this.vaultComboBox.SelectedIndex >= 0)
            {
                // Indexing vaults by the combo index works because both were filled together in
                // the same order.
                this.OnVaultSelected?.Invoke(this, new VaultSelectedEventArgs { VaultGuid = this.vaults[this.vaultComboBox.SelectedIndex].GetVaultGUID() });
            }
        }

        private void Control_Modified(object sender, EventArgs e)
        {
            this.OnModified?.Invoke(this, EventArgs.Empty);
        }

        private static void SelectByGuid(ComboBox comboBox, object guid, Func<object, string> guidOf)
        {
            // FindIndex returns -1 when no item matches, which clears the selection.
            comboBox.SelectedIndex = comboBox.Items.Cast<object>().ToList()
                .FindIndex(item => string.Equals(guidOf(item), guid as string, StringComparison.OrdinalIgnoreCase));
        }

        private static string Describe(ParamType type)
        {
            // This reads the DescriptionAttribute on the enum field by reflection.
            return typeof(ParamType).GetField(type.ToString()).GetCustomAttribute<DescriptionAttribute>().Description;
        }

        private static FileSystemEventArgs ToEventArgs(string path)
        {
            // Only the path is carried, split into directory and name; for example, "/lib/a.CMPT"
            // gives "/lib" and "a.CMPT", and FullPath joins them again.
            return new FileSystemEventArgs(WatcherChangeTypes.Changed, Path.GetDirectoryName(path), Path.GetFileName(path));
        }
        #endregion
    }
}
