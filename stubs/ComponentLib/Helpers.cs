// Stand-in for the host's component library API (ComponentLib): the library manager the host
// provides and the static helpers the plug-in calls to create and reach template objects.
namespace ComponentLib
{
    public class ComponentLibraryManager : IComponentLibraryManager
    {
    }

    public static class GlobalVars
    {
        public static IComponentLibraryManager CmplibManager = new ComponentLibraryManager();
    }

    public static class IComponentLibraryManagerHelper
    {
        public static IComponentTemplate CreateTemplate(IComponentLibraryManager manager) => new ComponentTemplate();
        public static IComponentTemplateParameter CreateTemplateParameter(IComponentLibraryManager manager) => new TemplateRow();
        public static IComponentTemplateModelLink CreateTemplateModelLink(IComponentLibraryManager manager) => new TemplateRow();
        public static IComponentTemplateComponentType CreateTemplateComponentType(IComponentLibraryManager manager) => new TemplateRow();
    }

    public static class IComponentTemplateHelper
    {
        public static IComponentTemplateVault GetTargetVault(IComponentTemplate template) => ((ComponentTemplate)template).TargetVault;
        public static IComponentTemplateLifecyleDefinition GetLifecycleDefinition(IComponentTemplate template) => ((ComponentTemplate)template).LifecycleDefinition;
        public static IComponentTemplateItemNamingTemplate GetItemNamingTemplate(IComponentTemplate template) => ((ComponentTemplate)template).ItemNamingTemplate;
        public static IComponentTemplateRevisionNamingScheme GetRevisionNamingScheme(IComponentTemplate template) => ((ComponentTemplate)template).RevisionNamingScheme;
        public static IComponentTemplateDefaultFolder GetDefaultFolder(IComponentTemplate template) => ((ComponentTemplate)template).DefaultFolder;
        public static IComponentTemplateParameterList GetParameters(IComponentTemplate template) => ((ComponentTemplate)template).Parameters;
        public static IComponentTemplateModelLinkList GetModelLinks(IComponentTemplate template) => ((ComponentTemplate)template).ModelLinks;
        public static IComponentTemplateComponentTypeList GetComponentTypes(IComponentTemplate template) => ((ComponentTemplate)template).ComponentTypes;
    }

    public static class IComponentTemplateParameterHelper
    {
        public static IComponentTemplateValue GetDefaultValue(IComponentTemplateParameter parameter) => (TemplateRow)parameter;
    }

    public static class IComponentTemplateParameterListHelper
    {
        public static IComponentTemplateParameter Get(IComponentTemplateParameterList list, int index) => ((TemplateRowList)list)[index];
    }

    public static class IComponentTemplateModelLinkListHelper
    {
        public static IComponentTemplateModelLink Get(IComponentTemplateModelLinkList list, int index) => ((TemplateRowList)list)[index];
    }

    public static class IComponentTemplateComponentTypeListHelper
    {
        public static IComponentTemplateComponentType Get(IComponentTemplateComponentTypeList list, int index) => ((TemplateRowList)list)[index];
    }
}
