/*
 * Declares the contract for a view: vault and override settings, the selected lifecycle, revision
 * naming, component naming, folder and vault values, and a bindable parameter list. The view
 * raises events for modification, a save shortcut, import, export and vault selection. It also
 * accepts calls to load dictionaries of choices and to force saves, imports and exports.
 */
using CMPTEditor.CustomEventArgs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace CMPTEditor.Source_Code.Entities
{
   public interface IView
    {
       //properties
       DXP.IEDMS_Vault CurrentVault { get; set; }
       #region Allow overrides
       /// <summary>
       /// There is one flag per setting, and each flag has a matching entry in the Selected values
       /// region.
       /// </summary>
       Boolean AllowOverrideLifecycle { get; set; }
       Boolean AllowOverrideRevisionNaming { get; set; }
       Boolean AllowOverrideComponentNaming { get; set; }
       Boolean AllowOverrideDefaultFolder { get; set; }
       Boolean AllowOverrideVaults { get; set; }
       #endregion
       #region Selected values
       /// <summary>
       /// Lifecycle and revision naming selections are typed Object, while the other three are
       /// String.
       /// </summary>
       Object SelectedLifeCycleDefinition { get; set; }
       Object SelectedRevisionNaming { get; set; }
       String SelectedComponentNaming { get; set; }
       String SelectedDefaultFolder { get; set; }
       String SelectedVault { get; set; }
       #endregion

       /// <summary>
       /// BindingList raises list-change notifications, so bound controls see items being added and
       /// removed.
       /// </summary>
       BindingList<ParameterWrapper> Parameters { get; set; }

       //events
       #region Document modified 
       event EventHandler OnModified;
       #endregion
       #region Save Shortcut was pressed in DataGridView
       event EventHandler OnSaveShortcut;
       #endregion
       #region Import Clicked
       /// <summary>
       /// Import and export pass FileSystemEventArgs, which carry a full path and a file name.
       /// </summary>
       event EventHandler<FileSystemEventArgs> OnImport;
       #endregion
       #region Export Clicked
       event EventHandler<FileSystemEventArgs> OnExport;
       #endregion
       #region OnVaultSelected
       event EventHandler<VaultSelectedEventArgs> OnVaultSelected;
       #endregion

       //methods
       #region Load Information
       void LoadLifeCycleDefinitions(Dictionary<String, String> values);
       void LoadRevisionNaming(Dictionary<String, String> values);
       /// <summary>
       /// OnCustomKeyDown is a method here, not an event, and it receives the key data directly.
       /// </summary>
       void OnCustomKeyDown(KeyEventArgs e);
       #endregion
       #region Perform Actions
       void ForceSave();
       /// <summary>
       /// Import takes a file extension string, while Export takes no argument.
       /// </summary>
       void Import(String extension);
       void Export();
       #endregion

    }
}
