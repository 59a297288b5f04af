using System;

namespace CMPTEditor.Source_Code
{
    /// <summary>
    /// The plug-in's document. The host calls the Do*, Import, Export and LinkToVault methods;
    /// each raises its event, which the presenter handles.
    /// </summary>
    public class CMPTServerDocument
    {
        #region private variables
        private readonly string fileName;
        private bool modified;
        #endregion

        #region events
        public event EventHandler<ServerDocumentEventArgs> OnFileLoad;
        public event EventHandler<ServerDocumentEventArgs> OnFileSave;
        public event EventHandler<ServerDocumentLinkToVaultEventArgs> OnLinkToVault;
        /// <summary>
        /// Carries the extension of the file type to import.
        /// </summary>
        public event EventHandler<string> OnImport;
        public event EventHandler OnExport;
        #endregion

        public CMPTServerDocument(string fileName)
        {
            this.fileName = fileName;
        }

        #region public functions
        public string GetFileName()
        {
            return this.fileName;
        }

        public bool GetModified()
        {
            return this.modified;
        }

        public void SetModified(bool modified)
        {
            this.modified = modified;
        }

        public void DoFileLoad()
        {
            this.OnFileLoad?.Invoke(this, new ServerDocumentEventArgs { FileName = this.fileName });
        }

        /// <summary>
        /// Returns whether the save succeeded, as the OnFileSave handler reports in IsValid.
        /// </summary>
        public bool DoFileSave(string kind)
        {
            var e = new ServerDocumentEventArgs { FileName = this.fileName, ArgKind = kind };
            this.OnFileSave?.Invoke(this, e);
            return e.IsValid;
        }

        public void Import(string extension)
        {
            this.OnImport?.Invoke(this, extension);
        }

        public void Export()
        {
            this.OnExport?.Invoke(this, EventArgs.Empty);
        }

        public void LinkToVault(string vaultGuid, string itemGuid, string revisionGuid)
        {
            this.OnLinkToVault?.Invoke(this, new ServerDocumentLinkToVaultEventArgs { VaultGUID = vaultGuid, ItemGUID = itemGuid, RevisionGUID = revisionGuid });
        }
        #endregion
    }
}
