/*
 * Runs the CMPT editor plug-in inside a window. The constructor gets the server from the plug-in
 * factory, creates a document and its view, loads the file if it exists, and embeds the view. A
 * File menu forwards save, import, export and vault linking to the document. The title shows the
 * file name and a trailing " *" while the document is modified.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CMPTEditor;
using CMPTEditor.Source_Code;
using CSharpPlugin;
using DXP;

namespace Host
{
    /// <summary>
    /// An example host, not the host program: it starts the plug-in through IPluginFactory with
    /// the stand-in client, shows one document's view and offers the host's File menu for it.
    /// </summary>
    public class HostForm : Form
    {
        private readonly CMPTServerDocument document;

        public HostForm(string fileName)
        {
            IPluginFactory factory = new PluginFactory();
            var server = (CMPTServer)factory.InvokePluginFactory(new Client());
            this.document = server.CreateServerDocument(fileName);
            // The view must be created before DoFileLoad, because creating it subscribes the
            // presenter to the document's events; an earlier load would raise OnFileLoad with no
            // handler.
            Form view = server.CreateServerDocumentView(this.document);
            if (File.Exists(this.document.GetFileName()))
            {
                this.document.DoFileLoad();
            }

            // A Form can only be added to another control's Controls once it is no longer
            // top-level.
            view.TopLevel = false;
            view.FormBorderStyle = FormBorderStyle.None;
            view.Dock = DockStyle.Fill;
            this.Controls.Add(view);
            view.Show();

            var fileMenu = new ToolStripMenuItem("File");
            fileMenu.DropDownItems.Add("Save", null, (sender, e) => this.document.DoFileSave("CMPT"));
            fileMenu.DropDownItems.Add("Import CMPT...", null, (sender, e) => this.document.Import("cmpt"));
            fileMenu.DropDownItems.Add("Import CmpLib...", null, (sender, e) => this.document.Import("cmplib"));
            fileMenu.DropDownItems.Add("Export...", null, (sender, e) => this.document.Export());
            fileMenu.DropDownItems.Add("Link to Vault", null, this.LinkToVault_Click);
            this.MainMenuStrip = new MenuStrip();
            this.MainMenuStrip.Items.Add(fileMenu);
            // The Fill-docked view was added before the menu strip, so the strip takes the top
            // edge and the view fills the rest.
            this.Controls.Add(this.MainMenuStrip);

            this.Width = 920;
            this.Height = 680;
            // This runs on every idle pass, so the title follows the modified flag; for example, a
            // modified Part.CMPT shows "Part.CMPT *".
            Application.Idle += (sender, e) => this.Text = Path.GetFileName(this.document.GetFileName()) + (this.document.GetModified() ? " *" : string.Empty);
        }

        /// <summary>
        /// Links the document to the first installed vault as a new item and revision.
        /// </summary>
        private void LinkToVault_Click(object sender, EventArgs e)
        {
            IEDMS_VaultManager vaultManager = EDP.Utils.GetVaultManager();
            // With no installed vault, the link is made with an empty vault GUID.
            string vaultGuid = vaultManager.GetInstalledVaultCount() > 0 ? IEDMS_VaultManagerHelper.GetInstalledVault(vaultManager, 0).GetVaultGUID() : string.Empty;
            this.document.LinkToVault(vaultGuid, Guid.NewGuid().ToString().ToUpperInvariant(), Guid.NewGuid().ToString().ToUpperInvariant());
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // Without an argument, null is passed and CreateServerDocument makes up a new document
            // path.
            Application.Run(new HostForm(args.Length > 0 ? args[0] : null));
        }
    }
}
