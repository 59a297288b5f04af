/*
 * Presenter for a component-template editor that moves data between an editing view, a lazily
 * created component template object and a server document. Initialize wires the view's save,
 * modify, import and export events, and SubscribeToServerEvents wires the document's load, save,
 * link, import and export events. Loading a .cmpt or .cmplib file, or a vault revision, fills the
 * template; UpdateUI then resolves the current vault, fills the lifecycle and revision choices,
 * and rebuilds the parameter grid. SaveToFile runs the other way: it copies the view's selections
 * into the template's sections, rebuilds the template's parameter, model link and component type
 * lists from the grid rows, and writes the file. In TestMode the view gets generated data,
 * UpdateUI does nothing and saving reports success without writing.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

using DXP;
using ComponentLib;
using System.ComponentModel;
using CMPTEditor.Entities;
using CMPTEditor.Source_Code.Entities;
using CMPTEditor.Utilities;
using GlobalVars = ComponentLib.GlobalVars;
#endregion
namespace CMPTEditor.Source_Code
{
    /// <summary>
    /// Holds the template, the installed vault list, the current vault, the lifecycle and revision
    /// lookups and the last loaded or saved path. Load, SaveToFile, UpdateUI and the vault methods
    /// all read and write this shared state.
    /// </summary>
    public class MainPresenter
    {
        #region private constants
        private const string ComponentTypeTagFamilyGUID = "4D9E8D0B-5C9B-43FD-8668-DD6BDD97C109";
        /// <summary>
        /// These names label the five system rows that ValidateSystemParameter adds to the grid.
        /// GetParamSystemType also matches the comment and description names against template
        /// parameter names when loading.
        /// </summary>
        public const string ParameterPcbLib = "PCBLIB";
        public const string ParameterSchLib = "SCHLIB";
        public const string ParameterComponentType = "ComponentType";
        public const string ParameterComment = "Comment";
        public const string ParameterDescription = "Description";

        //Altium Component
        private const string ContentTypeAltiumComponent = "CB3C11C4-E317-11DF-B822-12313F0024A2";
        #endregion
        #region private variables
        /// <summary>
        /// Backing field for Template. It is created once and reused, so each later load replaces
        /// the contents of the same object.
        /// </summary>
        private IComponentTemplate template;
        /// <summary>
        /// Cleared and refilled on every LoadVaults call, skipping null entries.
        /// View_OnVaultSelected looks vaults up in this list.
        /// </summary>
        private List<IEDMS_Vault> vaults = new List<IEDMS_Vault>();
        /// <summary>
        /// Maps a lifecycle definition's HRID to its GUID. LoadVaultData fills it and keeps the
        /// first definition for a repeated HRID.
        /// </summary>
        private Dictionary<string, string> lifecycleData = new Dictionary<string, string>();
        /// <summary>
        /// Maps a revision naming scheme's HRID to its GUID, filled the same way as lifecycleData.
        /// </summary>
        private Dictionary<string, string> revisionData = new Dictionary<string, string>();
        /// <summary>
        /// Backing field for CurrentVault. It stays null when no installed vault matches the
        /// template or the .Info file.
        /// </summary>
        private IEDMS_Vault currentVault;
        /// <summary>
        /// Set by Load and SaveToFile. ExtractVaultGuidFromInfoFile reads the directory and file
        /// name of this path when the template's own vault GUID finds no match.
        /// </summary>
        private string currentFilePath;
        #endregion
        #region public variables
        /// <summary>
        /// Must be set before Initialize, which throws if it is null. The other methods use it
        /// without a null check.
        /// </summary>
        public IView View { get; set; }
        #endregion
        #region properties
        /// <summary>
        /// Plain wrapper over currentVault with no side effects. The view is updated separately
        /// wherever the vault changes.
        /// </summary>
        private IEDMS_Vault CurrentVault
        {
            get
            {
                return currentVault;
            }
            set
            {
                currentVault = value;
            }
        }
        /// <summary>
        /// Creates the template on first access through the component library manager and returns
        /// the same instance afterwards.
        /// </summary>
        private IComponentTemplate Template
        {
            get
            {
                if (template == null)
                {
                    template = IComponentLibraryManagerHelper.CreateTemplate(GlobalVars.CmplibManager);
                }
                return template;
            }
        }
        /// <summary>
        /// When true, Initialize fills the view with generated rows, UpdateUI returns at once and
        /// SaveToFile returns true without writing anything.
        /// </summary>
        public bool TestMode { get; set; }
        /// <summary>
        /// The view event handlers check this for null, but SaveToFile, the file Load and
        /// SubscribeToServerEvents rely on it being set for saving and loading to work.
        /// </summary>
        public CMPTServerDocument ServerDocument { get; set; }
        #endregion

        #region public functions
        /// <summary>
        /// Counts up from 1 until a name is free. For example, if ComponentTemplate1.CMPT and
        /// ComponentTemplate2.CMPT already exist, it returns the ComponentTemplate3.CMPT path. The
        /// file is not created, so two calls before anything is saved return the same path.
        /// </summary>
        public static string GenerateNewDocumentPath()
        {
            //Generate default path for new document
            string vaultCacheFolder = IClientHelper.GetClientAPI(DXP.GlobalVars.Client).SpecialFolder_AltiumAllUserDocuments();
            string AllowedTemplatesFolder = vaultCacheFolder;
            string TemplatePath;
            string TemplateName;
            int TemplateCount = 0;
            do
            {
                TemplateCount++;
                TemplateName = "ComponentTemplate" + TemplateCount;
                TemplatePath = Path.Combine(AllowedTemplatesFolder, TemplateName + ".CMPT");
            }
            while (File.Exists(TemplatePath));

            return TemplatePath;

        }
        /// <summary>
        /// Must run after View is assigned. Each call adds the four view handlers again with +=, so
        /// calling it twice makes every handler run twice.
        /// </summary>
        public void Initialize()
        {
            if (View == null)
            {
                throw new ArgumentException("View is absent");
            }
            // Test mode fills the view with generated lifecycle, revision and parameter data and
            // then still queries the installed vaults.
            if (TestMode)
            {
                lifecycleData.Clear();
                revisionData.Clear();
                var gridData = new BindingList<ParameterWrapper>();
                GenerateTestData(this.lifecycleData, this.revisionData, gridData);
                View.LoadLifeCycleDefinitions(this.lifecycleData);
                View.LoadRevisionNaming(this.revisionData);
                View.Parameters = gridData;

                // LoadVaults ends in LoadVaultData, which clears the two dictionaries that were
                // just handed to the view.
                LoadVaults();
            }
            
            // These subscriptions are added in both test and normal mode.
            View.OnSaveShortcut += View_OnSaveShortcut;
            View.OnModified += View_OnModified;
            View.OnImport += View_OnImport;
            View.OnExport += View_OnExport;
        }        

        

        /// <summary>
        /// Fills each collection with ten entries, i from 0 to 9. Odd rows are read-only, visible
        /// and optional, while even rows are editable, hidden and required. The description is
        /// ParameterDescription plus the index, so row 3 gets "Description3".
        /// </summary>
        private static void GenerateTestData(Dictionary<string, string> lifecycleData,
            Dictionary<string, string> revisionData, BindingList<ParameterWrapper> gridData)
        {
            for (int i = 0; i < 10; i++)
            {
                lifecycleData.Add("Lifecycle " + i, i.ToString());
                revisionData.Add("_revisionData " + i, i.ToString());

                ParameterWrapper wrapper = new ParameterWrapper();
                wrapper.Name = "ParameterWrapper " + i;
                bool isOdd = (i % 2 == 1);
                wrapper.IsReadOnly = isOdd;
                wrapper.IsRequired = !isOdd;
                wrapper.IsVisible = isOdd;
                wrapper.DefaultValue = "Default value " + i;
                wrapper.Description = ParameterDescription + i;
                gridData.Add(wrapper);
            }
        }

        /// <summary>
        /// Does nothing when no server document is attached.
        /// </summary>
        private void View_OnModified(object sender, EventArgs e)
        {
            if (ServerDocument != null)
            {
                ServerDocument.SetModified(true);
            }
        }

        /// <summary>
        /// Clears the modified flag only when the document reports a successful save. The "CMPT"
        /// argument is passed through to DoFileSave unchanged.
        /// </summary>
        private void View_OnSaveShortcut(object sender, EventArgs e)
        {
            if (ServerDocument != null)
            {
                if (ServerDocument.DoFileSave("CMPT"))
                {
                    ServerDocument.SetModified(false);
                }
            }
        }

        /// <summary>
        /// Load with import set keeps the current vault, item and revision GUIDs and clears the
        /// modified flag. The flag is then set again because the imported content has not been
        /// saved into this document yet.
        /// </summary>
        private void View_OnImport(object sender, FileSystemEventArgs e)
        {
            Load(e.FullPath, true);
            View_OnModified(sender, e);
        }

        /// <summary>
        /// Writes the template to the chosen path. SaveToFile clears the modified flag only when
        /// that path is the document's own file name, so an export leaves the flag as it was.
        /// </summary>
        private void View_OnExport(object sender, FileSystemEventArgs e)
        {
            this.SaveToFile(e.FullPath);
        }

        /// <summary>
        /// Copies the view into the template in a fixed order: lifecycle, naming, revision scheme,
        /// default folder, vault, then the three row lists, and finally writes the file. A blank
        /// path falls back to the document's file name. Any exception, including a missing template
        /// section, is shown as a message box and returns false.
        /// </summary>
        public bool SaveToFile(string filePath = "")
        {
            bool success = false;

            // Returns before touching the template or the file system.
            if (TestMode)
            {
                return true;
            }

            try
            {
                // The template and every new parameter, model link and component type are created
                // through this manager.
                if (GlobalVars.CmplibManager == null)
                {
                    return false;
                }

                // An empty or whitespace path, such as from the save shortcut or the default
                // argument, means saving to the document's own file.
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    filePath = this.ServerDocument.GetFileName();
                }

                if (string.IsNullOrWhiteSpace(filePath))
                {
                    return false;
                }

                // Called before any view selection or grid row is read.
                View.ForceSave();
                // Set before LoadVaults runs below, so the .Info lookup uses the folder being
                // saved to.
                this.currentFilePath = filePath;

                // 1. Lifecycle Definition
                var tempGuid = View.SelectedLifeCycleDefinition != null ? ((LifeCycleDefinitionItem)View.SelectedLifeCycleDefinition).Guid : string.Empty;
                // A null lifecycle selection is stored as an empty GUID.
                IComponentTemplateLifecyleDefinition lifecycleDefinition = IComponentTemplateHelper.GetLifecycleDefinition(Template);
                if (lifecycleDefinition != null)
                {
                    lifecycleDefinition.SetLifecycleDefinitionGUID(tempGuid);
                    lifecycleDefinition.SetAllowOverride(View.AllowOverrideLifecycle);
                }
                else
                {
                    // This throw is caught below, so the save shows the message and returns false
                    // without writing the file.
                    throw new Exception("Can't fetch IComponentTemplateLifecyleDefinition object");
                }

                // 2. Component numbering
                IComponentTemplateItemNamingTemplate itemNamingTemplate = IComponentTemplateHelper.GetItemNamingTemplate(Template);
                if (itemNamingTemplate != null)
                {
                    // The naming pattern string is stored exactly as the view holds it.
                    itemNamingTemplate.SetItemNamingTemplate(View.SelectedComponentNaming);
                    itemNamingTemplate.SetAllowOverride(View.AllowOverrideComponentNaming);
                }
                else
                {
                    throw new Exception("Can't fetch IComponentTemplateItemNamingTemplate object");
                }

                // 3. Revision Scheme
                tempGuid = View.SelectedRevisionNaming != null ? ((RevisionNamingItem)View.SelectedRevisionNaming).Guid : string.Empty;
                // As with the lifecycle, a null revision naming selection is stored as an empty
                // GUID.
                IComponentTemplateRevisionNamingScheme revisionNamingScheme = IComponentTemplateHelper.GetRevisionNamingScheme(Template);
                if (revisionNamingScheme != null)
                {
                    revisionNamingScheme.SetRevisionNamingSchemeGUID(tempGuid);
                    revisionNamingScheme.SetAllowOverride(View.AllowOverrideRevisionNaming);
                }
                else
                {
                    throw new Exception("Can't fetch IComponentTemplateRevisionNamingScheme object");
                }

                // 4. Component Folders
                IComponentTemplateDefaultFolder defaultFolder = IComponentTemplateHelper.GetDefaultFolder(Template);
                if (defaultFolder != null)
                {
                    // The view's selected folder value is stored directly as the folder GUID.
                    defaultFolder.SetDefaultFolderGUID(View.SelectedDefaultFolder);
                    defaultFolder.SetAllowOverride(View.AllowOverrideDefaultFolder);
                }
                else
                {
                    throw new Exception("Can't fetch IComponentTemplateDefaultFolder object");
                }

                // Runs after the view's choices are read above, because LoadVaults puts the
                // template's values back into the view.
                //Do we have a vault fetched? Try if not
                if (this.CurrentVault == null)
                {
                    // LoadVaults tries the template's vault GUID first and then an .Info file
                    // beside currentFilePath. If neither matches an installed vault, CurrentVault
                    // stays null and both vault GUIDs below keep their current values.
                    this.LoadVaults();
                }

                // 5. Target Vault
                Template.SetVersion("2.0.2");
                IComponentTemplateVault targetVault = IComponentTemplateHelper.GetTargetVault(Template);
                if (targetVault != null)
                {
                    // Only the override flag comes from the view. The vault GUID always comes from
                    // CurrentVault, which is set in LoadVaults or View_OnVaultSelected.
                    targetVault.SetAllowOverride(View.AllowOverrideVaults);

                    //We only allow to save templates with the current vault
                    if (CurrentVault != null)
                    {
                        this.Template.SetVaultGUID(CurrentVault.GetVaultGUID());
                        targetVault.SetVaultGUID(CurrentVault.GetVaultGUID());
                    }
                }
                else
                {
                    throw new Exception("Can't fetch IComponentTemplateVault object");
                }

                // All three lists are emptied so the file holds exactly the current grid rows and
                // rows deleted in the grid disappear. If View.Parameters is null, the template is
                // saved with all three lists empty.
                IComponentTemplateHelper.GetParameters(Template).Clear();
                IComponentTemplateHelper.GetModelLinks(Template).Clear();
                IComponentTemplateHelper.GetComponentTypes(Template).Clear();
                    
                var allParams = View.Parameters;
                if (allParams != null)
                {
                    // Ordinary, comment and description rows are saved as template parameters. The
                    // other system types go to the model link and component type lists below.
                    var onlyParameters = allParams.Where(p => p.SystemType == SystemType.Default ||
                                                             p.SystemType == SystemType.Parameter_Comment ||
                                                             p.SystemType == SystemType.Parameter_Description);
                    
                    // Only way to save Template file, as we need to create a new copy of IComponentTemplateParameter for every object.
                    // Passing only the same object directly to list won't work, because they are copied by reference.
                    foreach (var p in onlyParameters)
                    {
                        IComponentTemplateParameter parameter = IComponentLibraryManagerHelper.CreateTemplateParameter(GlobalVars.CmplibManager);
                        // UpdateParameter fills the new parameter from the row before it is added
                        // to the list.
                        UpdateParameter(parameter, p);
                        IComponentTemplateHelper.GetParameters(this.Template).Add(parameter);
                    }
                
                
                    // Only symbol and footprint rows become model links. UpdateModelLink turns
                    // their ParamType into a content type GUID.
                    var onlyModelLinks = allParams.Where(p => p.SystemType == SystemType.ModelLink_Symbol ||
                                                             p.SystemType == SystemType.ModelLink_Footprint);

                    // Only way to save Template file, as we need to create a new copy of IComponentTemplateParameter for every object.
                    // Passing only the same object directly to list won't work, because they are copied by reference.
                    foreach (var link in onlyModelLinks)
                    {
                        IComponentTemplateModelLink modelLink = IComponentLibraryManagerHelper.CreateTemplateModelLink(GlobalVars.CmplibManager);
                        UpdateModelLink(modelLink, link);
                        IComponentTemplateHelper.GetModelLinks(this.Template).Add(modelLink);
                    }
                
                
                    // Rows of the component type system type are saved in their own list, separate
                    // from parameters and model links.
                    var onlyComponentTypes = allParams.Where(p => p.SystemType == SystemType.ComponentType);

                    // Only way to save Template file, as we need to create a new copy of IComponentTemplateParameter for every object.
                    // Passing only the same object directly to list won't work, because they are copied by reference.
                    foreach (var cType in onlyComponentTypes)
                    {
                        IComponentTemplateComponentType componentType = IComponentLibraryManagerHelper.CreateTemplateComponentType(GlobalVars.CmplibManager);
                        UpdateComponentType(componentType, cType);
                        IComponentTemplateHelper.GetComponentTypes(this.Template).Add(componentType);
                    }
                }

                // The return value of the library write is what SaveToFile returns when no
                // exception occurs.
                success = this.Template.SaveComponentTemplateToFile(filePath);

                // A failed write, or an export to another file, leaves the document modified.
                if (success && filePath == this.ServerDocument.GetFileName())
                {
                    this.ServerDocument.SetModified(false);
                }
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is shown to the user.
                success = false;
                this.ShowMessage(ex.ToString());
            }

            return success;
        }

        /// <summary>
        /// Rebuilds the whole view from the template. The vault is resolved first, then the
        /// lifecycle and revision choices, naming, vault override and grid rows are filled. On any
        /// exception the message is shown and View.Parameters keeps its previous rows.
        /// </summary>
        private void UpdateUI()
        {
            try
            {
                if (TestMode)
                {
                    return;
                }

                // The vault is resolved first because LoadVaultData fetches the lifecycle and
                // revision lists from CurrentVault.
                this.LoadVaults();
                this.lifecycleData.Clear();
                this.revisionData.Clear();
                this.LoadVaultData();
                
                #region Component title

                string defaultComponentNaming;
                IComponentTemplateItemNamingTemplate itemNamingTemplate = IComponentTemplateHelper.GetItemNamingTemplate(this.Template);
                // Falls back to DataHelper.DefaultComponentNaming when the naming section is
                // missing or blank. The naming override flag is only updated when the section
                // exists, so otherwise the view keeps its previous flag.
                if (itemNamingTemplate == null)
                {
                    defaultComponentNaming = DataHelper.DefaultComponentNaming;
                }
                else
                {
                    defaultComponentNaming = itemNamingTemplate.GetItemNamingTemplate();
                    if (string.IsNullOrWhiteSpace(defaultComponentNaming))
                    {
                        defaultComponentNaming = DataHelper.DefaultComponentNaming;
                    }

                    View.AllowOverrideComponentNaming = itemNamingTemplate.GetAllowOverride();
                }

                View.SelectedComponentNaming = defaultComponentNaming;
                #endregion

                #region Vault

                // Only the override flag is read here. The selected vault was already pushed to
                // the view by LoadVaults.
                IComponentTemplateVault vault = IComponentTemplateHelper.GetTargetVault(this.Template);
                if (vault != null)
                {
                    View.AllowOverrideVaults = vault.GetAllowOverride();
                }
                #endregion

                // The grid is built in a fixed order: component types, then model links, then
                // parameters, then any missing system rows appended at the end.
                BindingList<ParameterWrapper> dataSourceParameters = new BindingList<ParameterWrapper>();
                IComponentTemplateComponentTypeList typeList = IComponentTemplateHelper.GetComponentTypes(this.Template);

                for (int i = 0; i < typeList.GetCount(); i++)
                {
                    IComponentTemplateComponentType type = IComponentTemplateComponentTypeListHelper.Get(typeList, i);

                    // Hidden in the template becomes not visible in the grid, and every entry here
                    // is tagged as the component type system row.
                    dataSourceParameters.Add(new ParameterWrapper()
                    {
                        Name = type.GetName(),
                        Description = type.GetDescription(),
                        DefaultValue = type.GetDefaultValue(),
                        Type = ParamType.ComponentType,
                        IsReadOnly = type.GetIsReadOnly(),
                        IsRequired = type.GetIsRequired(),
                        IsVisible = !type.GetIsHidden(),
                        SystemType = SystemType.ComponentType,
                    });
                }

                IComponentTemplateModelLinkList linkList = IComponentTemplateHelper.GetModelLinks(this.Template);
                
                for (int i = 0; i < linkList.GetCount(); i++)
                {
                    IComponentTemplateModelLink link = IComponentTemplateModelLinkListHelper.Get(linkList, i);

                    // A link whose content type maps to neither PCBLIB nor SCHLIB makes
                    // GetModelLinkSystemType throw. That ends the whole refresh with a message and
                    // leaves the grid unchanged.
                    dataSourceParameters.Add(new ParameterWrapper()
                    {
                        Name = link.GetName(),
                        Description = link.GetDescription(),
                        DefaultValue = link.GetDefaultValue(),
                        Type = DataHelper.ContentTypeGUIDToParamType(link.GetDataType()),
                        IsReadOnly = link.GetIsReadOnly(),
                        IsRequired = link.GetIsRequired(),
                        IsVisible = !link.GetIsHidden(),
                        SystemType = GetModelLinkSystemType(DataHelper.ContentTypeGUIDToParamType(link.GetDataType())),
                    });
                }

                IComponentTemplateParameterList paramList = IComponentTemplateHelper.GetParameters(this.Template);
                for (int i = 0; i < paramList.GetCount(); i++)
                {
                    IComponentTemplateParameter param = IComponentTemplateParameterListHelper.Get(paramList, i);

                    // The system type is chosen by name, so a parameter named exactly "Comment" or
                    // "Description" becomes that system row and any other name stays ordinary.
                    var  newParameter = new ParameterWrapper
                    {
                        Name = param.GetName(),
                        Description = param.GetDescription(),
                        DefaultValue = IComponentTemplateParameterHelper.GetDefaultValue(param).GetAsString(),
                        Type = DataHelper.ParameterTypeGUIDToParamType(param.GetParamType()),
                        IsReadOnly = param.GetIsReadOnly(),
                        IsRequired = param.GetIsRequired(),
                        IsVisible = !param.GetIsHidden(),
                        SystemType = GetParamSystemType(param.GetName())
                    };
                    

                    dataSourceParameters.Add(newParameter);

                }

                // Runs after all template entries are added, so system rows are only created for
                // kinds the template lacks.
                ValidateSystemParameter(dataSourceParameters);
                this.View.Parameters = dataSourceParameters;
            }
            catch(Exception ex)
            {
                ShowMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Adds one default row for each of the five system kinds that has no row yet. For example,
        /// a template with only a Comment parameter gains PCBLIB, SCHLIB, ComponentType and
        /// Description rows. Kinds that already have one or more rows are left as they are.
        /// </summary>
        private void ValidateSystemParameter(ICollection<ParameterWrapper> dataSourceParameters)
        {
            // Any and All here test the same condition written two ways: no row of this system
            // type exists.
            if (!dataSourceParameters.Any(p => p.SystemType == SystemType.ModelLink_Footprint))
            {
                dataSourceParameters.Add(new ParameterWrapper { Name = ParameterPcbLib, Type = ParamType.PCBLIB, SystemType = SystemType.ModelLink_Footprint, IsVisible = true });
            }

            if (dataSourceParameters.All(p => p.SystemType != SystemType.ModelLink_Symbol))
            {
                dataSourceParameters.Add(new ParameterWrapper { Name = ParameterSchLib, Type = ParamType.SCHLIB, SystemType = SystemType.ModelLink_Symbol, IsVisible = true });
            }

            if (dataSourceParameters.All(p => p.SystemType != SystemType.ComponentType))
            {
                dataSourceParameters.Add(new ParameterWrapper { Name = ParameterComponentType, Type = ParamType.ComponentType, SystemType = SystemType.ComponentType, IsVisible = true });
            }

            if (dataSourceParameters.All(p => p.SystemType != SystemType.Parameter_Comment))
            {
                dataSourceParameters.Add(new ParameterWrapper 
                { 
                    Name = ParameterComment, 
                    Type = ParamType.Text, 
                    SystemType = SystemType.Parameter_Comment, 
                    IsVisible = true 
                });
            }

            if (dataSourceParameters.All(p => p.SystemType != SystemType.Parameter_Description))
            {

                dataSourceParameters.Add(new ParameterWrapper 
                {
                    Name = ParameterDescription,
                    Type = ParamType.Text,
                    SystemType = SystemType.Parameter_Description, 
                    IsVisible = true
                });
            }
        }
        
        /// <summary>
        /// The switch compares names exactly and case-sensitively, so "comment" maps to Default.
        /// </summary>
        private SystemType GetParamSystemType(string paramName)
        {
            switch (paramName)
            {
                case ParameterComment:
                    return SystemType.Parameter_Comment;
                case ParameterDescription:
                    return SystemType.Parameter_Description;
                default:
                    return SystemType.Default;
            }
        }

        /// <summary>
        /// Only the two library types are accepted. Any other type throws, and the caller's catch
        /// block handles it.
        /// </summary>
        private SystemType GetModelLinkSystemType(ParamType type)
        {
            switch (type)
            {
                case ParamType.PCBLIB:
                    return SystemType.ModelLink_Footprint;
                case ParamType.SCHLIB:
                    return SystemType.ModelLink_Symbol;
                default:
                    throw new Exception("Unsupported model link type.");
            }
        }

        /// <summary>
        /// Clears both lookups, refills them from the current vault if there is one, then pushes
        /// the template's saved lifecycle, revision and folder selections and override flags into
        /// the view. Without a vault the dictionaries stay empty and the view's lists are not
        /// reloaded, but the selections are still pushed.
        /// </summary>
        private void LoadVaultData()
        {
            this.lifecycleData.Clear();
            this.revisionData.Clear();
            #region Load lifecycle definitions & Revision naming
            if (this.CurrentVault != null)
            {
                // Both vault queries below share this flag set and this async context.
                TEDMS_VaultFlag[] flags = new TEDMS_VaultFlag[] {TEDMS_VaultFlag.EdmVlt_MatchAutoGeneratedHRID, default(TEDMS_VaultFlag)};
                IEDM_Flags flagsObj = new TEDMS_VaultFlagSet(flags);
                IEDM_AsyncContext asyncContext = IEDMS_VaultHelper.CreateAsyncContext(this.CurrentVault);
                IULB_LifeCycleDefinitionsResult allLifeCycleDefinitions =
                    IEDMS_VaultHelper.GetAllLifeCycleDefinitions(this.CurrentVault, flagsObj, null, asyncContext);

                IInterfaceList allLifeCycleDefInfoList =
                    IULB_LifeCycleDefinitionsResultHelper.GetLifeCycleDefinitions(allLifeCycleDefinitions);
                IEDM_AsyncResultHelper.GetOutput(allLifeCycleDefinitions).GetSuccess();
                for (int i = 0; i < allLifeCycleDefInfoList.GetCount(); i++)
                {
                    IULB_LifeCycleDefinition life = allLifeCycleDefInfoList.Get(i) as IULB_LifeCycleDefinition;
                    // The first definition seen for an HRID wins, and later ones with the same
                    // HRID are skipped.
                    if (!lifecycleData.ContainsKey(life.GetHRID()))
                    {
                        // A definition is offered when it is not limited per content type, or when
                        // it links to the component content type. For example, a definition
                        // limited per content type with no component link is left out.
                        if (!life.GetControlPerContentType() || IULB_LifeCycleDefinitionHelper.FindContentTypeLink(life, ContentTypeAltiumComponent) != null)
                        {
                            lifecycleData.Add(life.GetHRID(), life.GetGUID());
                        }
                    }
                }

                IULB_RevisionNamingSchemesResult allRevisionNamingSchemes =
                    IEDMS_VaultHelper.GetAllRevisionNamingSchemes(this.CurrentVault, flagsObj, null,
                        asyncContext);
                IInterfaceList allRevisionDefInfoList =
                    IULB_RevisionNamingSchemesResultHelper.GetRevisionNamingSchemes(allRevisionNamingSchemes);
                for (int i = 0; i < allRevisionDefInfoList.GetCount(); i++)
                {
                    IULB_RevisionNamingScheme revisionScheme =
                        allRevisionDefInfoList.Get(i) as IULB_RevisionNamingScheme;
                    // Revision schemes use the same HRID de-duplication and content type filter as
                    // lifecycles.
                    if (!revisionData.ContainsKey(revisionScheme.GetHRID()))
                    {
                        if (!revisionScheme.GetControlPerContentType() || IULB_RevisionNamingSchemeHelper.FindContentTypeLink(revisionScheme, ContentTypeAltiumComponent) != null)
                        {
                            revisionData.Add(revisionScheme.GetHRID(), revisionScheme.GetGUID());
                        }
                    }
                }

                // The lists are handed to the view before the selected values below are set.
                View.LoadLifeCycleDefinitions(this.lifecycleData);
                View.LoadRevisionNaming(this.revisionData);
            }

            #endregion

            #region Load default selected value

            // The template's stored GUIDs become the view's selections. A missing section leaves
            // that part of the view unchanged.
            IComponentTemplateLifecyleDefinition lifeCycle = IComponentTemplateHelper.GetLifecycleDefinition(Template);
            if (lifeCycle != null)
            {
                this.View.AllowOverrideLifecycle = lifeCycle.GetAllowOverride();
                this.View.SelectedLifeCycleDefinition = lifeCycle.GetLifecycleDefinitionGUID();
            }

            IComponentTemplateRevisionNamingScheme revisionNamingScheme = IComponentTemplateHelper.GetRevisionNamingScheme(Template);
            if (revisionNamingScheme != null)
            {
                this.View.AllowOverrideRevisionNaming = revisionNamingScheme.GetAllowOverride();
                this.View.SelectedRevisionNaming = revisionNamingScheme.GetRevisionNamingSchemeGUID();
            }

            IComponentTemplateDefaultFolder folder = IComponentTemplateHelper.GetDefaultFolder(Template);
            if (folder != null)
            {
                this.View.AllowOverrideDefaultFolder = folder.GetAllowOverride();
                this.View.SelectedDefaultFolder = folder.GetDefaultFolderGUID();
            }

            #endregion
        }

        /// <summary>
        /// Rebuilds the vault list, chooses the current vault by the template's vault GUID and then
        /// by the .Info file, updates the view, and finishes with LoadVaultData. When no vault is
        /// installed, CurrentVault and the view's vault fields keep their earlier values.
        /// </summary>
        private void LoadVaults()
        {
            IEDMS_VaultManager vaultManager = EDP.Utils.GetVaultManager();

            int vaultCount = vaultManager.GetInstalledVaultCount();

            this.vaults.Clear();
            for (int i = 0; i < vaultCount; i++)
            {
                IEDMS_Vault vault = IEDMS_VaultManagerHelper.GetInstalledVault(vaultManager, i);
                // Null results from the manager are skipped, so indexes in this list may not match
                // the manager's indexes.
                if (vault != null)
                {
                    this.vaults.Add(vault);
                }
            }

            if (this.vaults.Count > 0)
            {
                // Cleared first so a vault from an earlier load is not kept when the new template
                // names a different vault or none.
                this.CurrentVault = null;

                if (CurrentVault == null)
                {
                    if (!string.IsNullOrWhiteSpace(this.Template.GetVaultGUID()))
                    {
                        // The GUID comparison ignores case, so upper- and lower-case GUID text
                        // both match.
                        CurrentVault = this.vaults.FirstOrDefault(i =>
                            i.GetVaultGUID().Equals(this.Template.GetVaultGUID(), StringComparison.InvariantCultureIgnoreCase));
                    }
                }

                if (CurrentVault == null)
                {
                    // This fallback is used only when the template has no vault GUID or its GUID
                    // matches no installed vault.
                    string vaultGuid = ExtractVaultGuidFromInfoFile(this.currentFilePath);

                    if (!string.IsNullOrWhiteSpace(vaultGuid))
                    {
                        CurrentVault = this.vaults.FirstOrDefault(i =>
                            i.GetVaultGUID().Equals(vaultGuid, StringComparison.InvariantCultureIgnoreCase));

                    }
                }

                View.CurrentVault = CurrentVault;
                // An empty string means no vault could be matched.
                View.SelectedVault = CurrentVault != null ? CurrentVault.GetHRID() : string.Empty;
            }

            // Removing before adding keeps exactly one subscription, however often LoadVaults
            // runs.
            this.View.OnVaultSelected -= View_OnVaultSelected;
            this.View.OnVaultSelected += View_OnVaultSelected;

            this.LoadVaultData();
        }

        /// <summary>
        /// Looks in the file's own folder for the first file whose name ends in ".Info". It then
        /// scans for a line containing a backslash plus the file name and parses the 36 characters
        /// after "VaultGUID=". An empty path, no match, an unparsable value or any exception, such
        /// as a line too short for the 36 characters, gives an empty string.
        /// </summary>
        private string ExtractVaultGuidFromInfoFile(string currentFilePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(currentFilePath))
                {
                    return string.Empty;
                }

                string cmptFileName = System.IO.Path.GetFileName(currentFilePath);
                string directoryName = System.IO.Path.GetDirectoryName(currentFilePath);

                // Only the first .Info file returned is read, even if the folder holds several.
                string[] cmptfiles = System.IO.Directory.GetFiles(directoryName);

                string infoFile = cmptfiles.FirstOrDefault(i => System.IO.Path.GetFileName(i).EndsWith(".Info"));
                if (infoFile != null)
                {
                    const string VaultGUIDParam = "VaultGUID=";
                    string[] infoFileLines = System.IO.File.ReadAllLines(infoFile);

                    foreach (string row in infoFileLines)
                    {
                        // The backslash before the file name makes the match require a path
                        // separator, so "XRes.CMPT" does not match a search for "Res.CMPT".
                        if (row.Contains("\\" + cmptFileName))
                        {
                            int pos = row.IndexOf(VaultGUIDParam, StringComparison.Ordinal);
                            if (pos >= 0)
                            {
                                string vaultGuid = row.Substring(pos + VaultGUIDParam.Length, 36);
                                Guid result;

                                if (Guid.TryParse(vaultGuid, out result))
                                {
                                    // Guid.ToString gives lower-case hyphenated text. LoadVaults
                                    // compares it case-insensitively.
                                    return result.ToString();
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses an exact, case-sensitive GUID comparison, unlike LoadVaults, and ignores GUIDs not
        /// in the list. The template's vault GUID only changes at the next save, from CurrentVault.
        /// </summary>
        private void View_OnVaultSelected(object sender, CMPTEditor.CustomEventArgs.VaultSelectedEventArgs e)
        {
            var vault = this.vaults.FirstOrDefault(i => i.GetVaultGUID() == e.VaultGuid);
            if (vault != null)
            {
                this.CurrentVault = vault;
                this.View.CurrentVault = vault;
                this.LoadVaultData();
            }
        }

        /// <summary>
        /// The data type is stored as the ParamType enum name and the parameter type as the
        /// matching GUID. Visible is inverted into hidden, and the default value is written through
        /// the parameter's value object as a string.
        /// </summary>
        private void UpdateParameter(IComponentTemplateParameter parameter, ParameterWrapper updatedParameter)
        {
            parameter.SetName(updatedParameter.Name);
            parameter.SetDataType(updatedParameter.Type.ToString());
            parameter.SetParamType(DataHelper.ParamTypeToParameterTypeGUID(updatedParameter.Type));
            parameter.SetDescription(updatedParameter.Description);
            parameter.SetIsReadOnly(updatedParameter.IsReadOnly);
            parameter.SetIsHidden(!updatedParameter.IsVisible);
            parameter.SetIsRequired(updatedParameter.IsRequired);
            var value = IComponentTemplateParameterHelper.GetDefaultValue(parameter);
            value.SetAsString(updatedParameter.DefaultValue);
        }

        /// <summary>
        /// For model links the data type is the content type GUID from DataHelper, which UpdateUI
        /// maps back with ContentTypeGUIDToParamType.
        /// </summary>
        private void UpdateModelLink(IComponentTemplateModelLink modelLink, ParameterWrapper updatedParameter)
        {
            modelLink.SetName(updatedParameter.Name);
            modelLink.SetDataType(DataHelper.ParamTypeToContentTypeGUID(updatedParameter.Type));
            modelLink.SetDescription(updatedParameter.Description);
            modelLink.SetIsReadOnly(updatedParameter.IsReadOnly);
            modelLink.SetIsHidden(!updatedParameter.IsVisible);
            modelLink.SetIsRequired(updatedParameter.IsRequired);
            modelLink.SetDefaultValue(updatedParameter.DefaultValue);
        }

        /// <summary>
        /// Stores the ParamType enum name as the data type and copies the other row fields as
        /// UpdateModelLink does.
        /// </summary>
        private void UpdateComponentType(IComponentTemplateComponentType componentType, ParameterWrapper updatedParameter)
        {
            componentType.SetName(updatedParameter.Name);
            componentType.SetDataType(updatedParameter.Type.ToString());
            componentType.SetDescription(updatedParameter.Description);
            componentType.SetIsReadOnly(updatedParameter.IsReadOnly);
            componentType.SetIsHidden(!updatedParameter.IsVisible);
            componentType.SetIsRequired(updatedParameter.IsRequired);
            componentType.SetDefaultValue(updatedParameter.DefaultValue);
        }

        /// <summary>
        /// Accepts .cmpt and .cmplib files with any letter case, and any other extension shows an
        /// error message. The vault, item and revision GUIDs are read before loading because
        /// loading replaces them. On import, the non-empty ones are restored so the document keeps
        /// its own vault identity. On success the view is rebuilt and the document is marked
        /// unmodified.
        /// </summary>
        private void Load(string filePath, bool import = false)
        {
            try
            {
                string vaultGuid = this.Template.GetVaultGUID();
                string itemGuid = this.Template.GetItemGUID();
                string revisionGuid = this.Template.GetRevisionGUID();
                if (Path.GetExtension(filePath).Equals(".cmpt", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.Template.LoadComponentTemplateFromFile(filePath);
                }
                else
                    if (Path.GetExtension(filePath).Equals(".cmplib", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.Template.LoadComponentTemplateFromCmpLibFile(filePath);
                    }
                    else
                    {
                        throw new Exception("Invalid file extension.");
                    }

                // Loads and imports both change the path used for the info-file vault lookup.
                this.currentFilePath = filePath;
                // On import, each GUID is restored only if it was non-empty before the load;
                // otherwise the loaded file's value stays.
                if (import)
                {
                    if (!string.IsNullOrEmpty(vaultGuid))
                    {
                        this.Template.SetVaultGUID(vaultGuid);
                    }

                    if (!string.IsNullOrEmpty(itemGuid))
                    {
                        this.Template.SetItemGUID(itemGuid);
                    }

                    if (!string.IsNullOrEmpty(revisionGuid))
                    {
                        this.Template.SetRevisionGUID(revisionGuid);
                    }
                }

                // UpdateUI catches its own exceptions, so the modified flag is cleared even if the
                // refresh fails.
                this.UpdateUI();
                this.ServerDocument.SetModified(false);
            }
            catch (Exception e)
            {
                this.ShowMessage(e.ToString());
            }
        }

        /// <summary>
        /// Loads a template revision from a vault. Unlike the file overload, it leaves
        /// currentFilePath and the modified flag unchanged.
        /// </summary>
        private void Load(string vaultGUID, string revisionGUID)
        {
            try
            {
                this.Template.LoadComponentTemplateFromRevisionGUID(vaultGUID, revisionGUID);
                this.UpdateUI();
            }
            catch (Exception e)
            {
                this.ShowMessage(e.ToString());
            }
        }

        #endregion

        #region event handler

        /// <summary>
        /// Does nothing while ServerDocument is null. Each call adds the five handlers again.
        /// </summary>
        public void SubscribeToServerEvents()
        {
            if (this.ServerDocument != null)
            {
                this.ServerDocument.OnFileSave += ServerDocument_OnFileSave;
                this.ServerDocument.OnFileLoad += ServerDocument_OnFileLoad;
                this.ServerDocument.OnLinkToVault += ServerDocument_OnLinkToVault;
                this.ServerDocument.OnImport += ServerDocument_OnImport;
                this.ServerDocument.OnExport += ServerDocument_OnExport;
            }
        }
        
        /// <summary>
        /// Only the template's three GUIDs change. The view is not refreshed and the document is
        /// not marked modified.
        /// </summary>
        public void ServerDocument_OnLinkToVault(object sender, ServerDocumentLinkToVaultEventArgs e)
        {
                this.Template.SetVaultGUID(e.VaultGUID);
                this.Template.SetItemGUID(e.ItemGUID);
                this.Template.SetRevisionGUID(e.RevisionGUID);
        }

        /// <summary>
        /// The extension is compared without a leading dot and ignoring case. Only cmpt and cmplib
        /// are passed to the view's import.
        /// </summary>
        public void ServerDocument_OnImport(object sender, string extension)
        {
            if (extension.Equals("cmpt", StringComparison.InvariantCultureIgnoreCase) ||
                extension.Equals("cmplib", StringComparison.InvariantCultureIgnoreCase))
            {
                this.View.Import(extension);
            }
        }

        public void ServerDocument_OnExport(object sender, EventArgs e)
        {
            this.View.Export();
        }

        /// <summary>
        /// A plain load: the imported flag is false, so the file's own vault, item and revision
        /// GUIDs are kept.
        /// </summary>
        private void ServerDocument_OnFileLoad(object sender, ServerDocumentEventArgs e)
        {
            this.Load(e.FileName);
        }

        /// <summary>
        /// Reports the result through e.IsValid. An empty file name marks it invalid and then
        /// throws. Otherwise the flag reflects whether SaveToFile succeeded.
        /// </summary>
        private void ServerDocument_OnFileSave(object sender, ServerDocumentEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.FileName))
            {
                e.IsValid = false;
                throw new ArgumentException("ServerDocument_OnFileSave: FileName is empty");
            }
            else
            {
                if (!this.SaveToFile(e.FileName))
                {
                    e.IsValid = false;
                    return;
                }

                e.IsValid = true;
            }
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Every caught exception in this class is reported through this modal box.
        /// </summary>
        public void ShowMessage(string message)
        {
            MessageBox.Show(message, "Info", MessageBoxButtons.OK);
        }

        #endregion
    }
}
