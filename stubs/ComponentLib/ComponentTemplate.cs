// Stand-in for the host's component template (ComponentLib): the template is held as an XML
// element of this stand-in's own design, which is also the file it saves and loads.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ComponentLib
{
    /// <summary>
    /// A ComponentTemplate element: Version, VaultGUID, ItemGUID and RevisionGUID attributes, one
    /// child for each section and one for each list of rows.
    /// </summary>
    public class ComponentTemplate : IComponentTemplate
    {
        private const string RootName = "ComponentTemplate";
        private readonly XElement root = new XElement(RootName);

        public TemplateSection TargetVault => new TemplateSection(this.Part("TargetVault"));
        public TemplateSection LifecycleDefinition => new TemplateSection(this.Part("LifecycleDefinition"));
        public TemplateSection ItemNamingTemplate => new TemplateSection(this.Part("ItemNamingTemplate"));
        public TemplateSection RevisionNamingScheme => new TemplateSection(this.Part("RevisionNamingScheme"));
        public TemplateSection DefaultFolder => new TemplateSection(this.Part("DefaultFolder"));
        public TemplateRowList Parameters => new TemplateRowList(this.Part("Parameters"));
        public TemplateRowList ModelLinks => new TemplateRowList(this.Part("ModelLinks"));
        public TemplateRowList ComponentTypes => new TemplateRowList(this.Part("ComponentTypes"));

        public void SetVersion(string version) => this.root.SetAttributeValue("Version", version);
        public string GetVaultGUID() => (string)this.root.Attribute("VaultGUID") ?? string.Empty;
        public void SetVaultGUID(string guid) => this.root.SetAttributeValue("VaultGUID", guid);
        public string GetItemGUID() => (string)this.root.Attribute("ItemGUID") ?? string.Empty;
        public void SetItemGUID(string guid) => this.root.SetAttributeValue("ItemGUID", guid);
        public string GetRevisionGUID() => (string)this.root.Attribute("RevisionGUID") ?? string.Empty;
        public void SetRevisionGUID(string guid) => this.root.SetAttributeValue("RevisionGUID", guid);

        public bool SaveComponentTemplateToFile(string path)
        {
            this.root.Save(path);
            return true;
        }

        public void LoadComponentTemplateFromFile(string path)
        {
            XElement loaded = XDocument.Load(path).Root;
            if (loaded.Name != RootName)
            {
                throw new InvalidDataException(path + " holds no component template.");
            }

            this.root.ReplaceAll(loaded.Attributes(), loaded.Elements());
        }

        /// <summary>
        /// A component library file holds its template as a ComponentTemplate element anywhere in it.
        /// </summary>
        public void LoadComponentTemplateFromCmpLibFile(string path)
        {
            XElement loaded = XDocument.Load(path).Descendants(RootName).FirstOrDefault()
                ?? throw new InvalidDataException(path + " holds no component template.");
            this.root.ReplaceAll(loaded.Attributes(), loaded.Elements());
        }

        public void LoadComponentTemplateFromRevisionGUID(string vaultGuid, string revisionGuid)
        {
            throw new System.NotSupportedException("Templates are not read from a vault here.");
        }

        private XElement Part(string name)
        {
            XElement part = this.root.Element(name);
            if (part == null)
            {
                part = new XElement(name);
                this.root.Add(part);
            }

            return part;
        }
    }
}
