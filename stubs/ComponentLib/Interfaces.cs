// Stand-in for the host's component library API (ComponentLib): the template interfaces the
// plug-in calls. ComponentTemplate, TemplateSection, TemplateRow and TemplateRowList implement them.
namespace ComponentLib
{
    public interface IComponentLibraryManager
    {
    }

    public interface IComponentTemplate
    {
        void SetVersion(string version);
        string GetVaultGUID();
        void SetVaultGUID(string guid);
        string GetItemGUID();
        void SetItemGUID(string guid);
        string GetRevisionGUID();
        void SetRevisionGUID(string guid);
        bool SaveComponentTemplateToFile(string path);
        void LoadComponentTemplateFromFile(string path);
        void LoadComponentTemplateFromCmpLibFile(string path);
        void LoadComponentTemplateFromRevisionGUID(string vaultGuid, string revisionGuid);
    }

    public interface IComponentTemplateSection
    {
        bool GetAllowOverride();
        void SetAllowOverride(bool allowOverride);
    }

    public interface IComponentTemplateVault : IComponentTemplateSection
    {
        void SetVaultGUID(string guid);
    }

    public interface IComponentTemplateLifecyleDefinition : IComponentTemplateSection
    {
        string GetLifecycleDefinitionGUID();
        void SetLifecycleDefinitionGUID(string guid);
    }

    public interface IComponentTemplateItemNamingTemplate : IComponentTemplateSection
    {
        string GetItemNamingTemplate();
        void SetItemNamingTemplate(string template);
    }

    public interface IComponentTemplateRevisionNamingScheme : IComponentTemplateSection
    {
        string GetRevisionNamingSchemeGUID();
        void SetRevisionNamingSchemeGUID(string guid);
    }

    public interface IComponentTemplateDefaultFolder : IComponentTemplateSection
    {
        string GetDefaultFolderGUID();
        void SetDefaultFolderGUID(string guid);
    }

    /// <summary>
    /// The fields that parameters, model links and component types share.
    /// </summary>
    public interface IComponentTemplateRow
    {
        string GetName();
        void SetName(string name);
        void SetDataType(string dataType);
        string GetDescription();
        void SetDescription(string description);
        bool GetIsReadOnly();
        void SetIsReadOnly(bool value);
        bool GetIsHidden();
        void SetIsHidden(bool value);
        bool GetIsRequired();
        void SetIsRequired(bool value);
    }

    public interface IComponentTemplateParameter : IComponentTemplateRow
    {
        string GetParamType();
        void SetParamType(string guid);
    }

    public interface IComponentTemplateModelLink : IComponentTemplateRow
    {
        string GetDataType();
        string GetDefaultValue();
        void SetDefaultValue(string value);
    }

    public interface IComponentTemplateComponentType : IComponentTemplateRow
    {
        string GetDefaultValue();
        void SetDefaultValue(string value);
    }

    /// <summary>
    /// A parameter's default value.
    /// </summary>
    public interface IComponentTemplateValue
    {
        string GetAsString();
        void SetAsString(string value);
    }

    public interface IComponentTemplateParameterList
    {
        int GetCount();
        void Clear();
        void Add(IComponentTemplateParameter parameter);
    }

    public interface IComponentTemplateModelLinkList
    {
        int GetCount();
        void Clear();
        void Add(IComponentTemplateModelLink modelLink);
    }

    public interface IComponentTemplateComponentTypeList
    {
        int GetCount();
        void Clear();
        void Add(IComponentTemplateComponentType componentType);
    }
}
