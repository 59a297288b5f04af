// Stand-in for the host's component template parts (ComponentLib): sections, rows and lists of
// rows, each a view on its XML element in the template.
using System.Linq;
using System.Xml.Linq;

namespace ComponentLib
{
    /// <summary>
    /// One of the five sections: a Value attribute (a GUID, or the naming template) and AllowOverride.
    /// </summary>
    public class TemplateSection : IComponentTemplateVault, IComponentTemplateLifecyleDefinition, IComponentTemplateItemNamingTemplate,
        IComponentTemplateRevisionNamingScheme, IComponentTemplateDefaultFolder
    {
        private readonly XElement element;

        public TemplateSection(XElement element)
        {
            this.element = element;
        }

        public bool GetAllowOverride() => (bool?)this.element.Attribute("AllowOverride") ?? false;
        public void SetAllowOverride(bool allowOverride) => this.element.SetAttributeValue("AllowOverride", allowOverride);
        public void SetVaultGUID(string guid) => this.Set(guid);
        public string GetLifecycleDefinitionGUID() => this.Get();
        public void SetLifecycleDefinitionGUID(string guid) => this.Set(guid);
        public string GetItemNamingTemplate() => this.Get();
        public void SetItemNamingTemplate(string template) => this.Set(template);
        public string GetRevisionNamingSchemeGUID() => this.Get();
        public void SetRevisionNamingSchemeGUID(string guid) => this.Set(guid);
        public string GetDefaultFolderGUID() => this.Get();
        public void SetDefaultFolderGUID(string guid) => this.Set(guid);

        private string Get() => (string)this.element.Attribute("Value") ?? string.Empty;
        private void Set(string value) => this.element.SetAttributeValue("Value", value ?? string.Empty);
    }

    /// <summary>
    /// A parameter, model link or component type: a Row element with an attribute for each field.
    /// A parameter is its own default-value object.
    /// </summary>
    public class TemplateRow : IComponentTemplateParameter, IComponentTemplateModelLink, IComponentTemplateComponentType, IComponentTemplateValue
    {
        public readonly XElement Element;

        public TemplateRow(XElement element = null)
        {
            this.Element = element ?? new XElement("Row");
        }

        public string GetName() => this.Get("Name");
        public void SetName(string name) => this.Set("Name", name);
        public string GetDataType() => this.Get("DataType");
        public void SetDataType(string dataType) => this.Set("DataType", dataType);
        public string GetParamType() => this.Get("ParamType");
        public void SetParamType(string guid) => this.Set("ParamType", guid);
        public string GetDescription() => this.Get("Description");
        public void SetDescription(string description) => this.Set("Description", description);
        public string GetDefaultValue() => this.Get("DefaultValue");
        public void SetDefaultValue(string value) => this.Set("DefaultValue", value);
        public string GetAsString() => this.GetDefaultValue();
        public void SetAsString(string value) => this.SetDefaultValue(value);
        public bool GetIsReadOnly() => (bool?)this.Element.Attribute("IsReadOnly") ?? false;
        public void SetIsReadOnly(bool value) => this.Set("IsReadOnly", value);
        public bool GetIsHidden() => (bool?)this.Element.Attribute("IsHidden") ?? false;
        public void SetIsHidden(bool value) => this.Set("IsHidden", value);
        public bool GetIsRequired() => (bool?)this.Element.Attribute("IsRequired") ?? false;
        public void SetIsRequired(bool value) => this.Set("IsRequired", value);

        private string Get(string name) => (string)this.Element.Attribute(name) ?? string.Empty;
        private void Set(string name, object value) => this.Element.SetAttributeValue(name, value ?? string.Empty);
    }

    /// <summary>
    /// The rows of one list, in order.
    /// </summary>
    public class TemplateRowList : IComponentTemplateParameterList, IComponentTemplateModelLinkList, IComponentTemplateComponentTypeList
    {
        private readonly XElement element;

        public TemplateRowList(XElement element)
        {
            this.element = element;
        }

        public TemplateRow this[int index] => new TemplateRow(this.element.Elements().ElementAt(index));

        public int GetCount() => this.element.Elements().Count();
        public void Clear() => this.element.RemoveNodes();
        public void Add(IComponentTemplateParameter parameter) => this.element.Add(((TemplateRow)parameter).Element);
        public void Add(IComponentTemplateModelLink modelLink) => this.element.Add(((TemplateRow)modelLink).Element);
        public void Add(IComponentTemplateComponentType componentType) => this.element.Add(((TemplateRow)componentType).Element);
    }
}
