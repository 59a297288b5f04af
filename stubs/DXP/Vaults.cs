// Stand-in for the host program's vault API (DXP): installed vaults with their lifecycle
// definitions and revision naming schemes, as EDP.Utils.GetVaultManager reads them from Vaults.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DXP
{
    public interface IEDMS_VaultManager
    {
        int GetInstalledVaultCount();
    }

    public interface IEDMS_Vault
    {
        string GetVaultGUID();
        string GetHRID();
    }

    public interface IULB_LifeCycleDefinition
    {
        string GetGUID();
        string GetHRID();
        bool GetControlPerContentType();
    }

    public interface IULB_RevisionNamingScheme
    {
        string GetGUID();
        string GetHRID();
        bool GetControlPerContentType();
    }

    public class VaultManager : IEDMS_VaultManager
    {
        public readonly List<Vault> Vaults = new List<Vault>();

        public int GetInstalledVaultCount() => this.Vaults.Count;
    }

    /// <summary>
    /// A Vault element: GUID and HRID attributes, LifeCycleDefinition and RevisionNamingScheme
    /// children.
    /// </summary>
    public class Vault : IEDMS_Vault
    {
        private readonly XElement element;

        public Vault(XElement element)
        {
            this.element = element;
        }

        public string GetVaultGUID() => (string)this.element.Attribute("GUID");
        public string GetHRID() => (string)this.element.Attribute("HRID");

        public InterfaceList Entries(string name) => new InterfaceList(this.element.Elements(name).Select(e => new VaultEntry(e)));
    }

    /// <summary>
    /// A lifecycle definition or revision naming scheme: GUID, HRID and ControlPerContentType
    /// attributes, and a ContentType child with a GUID for each content type it links to.
    /// </summary>
    public class VaultEntry : IULB_LifeCycleDefinition, IULB_RevisionNamingScheme
    {
        private readonly XElement element;

        public VaultEntry(XElement element)
        {
            this.element = element;
        }

        public string GetGUID() => (string)this.element.Attribute("GUID");
        public string GetHRID() => (string)this.element.Attribute("HRID");
        public bool GetControlPerContentType() => (bool?)this.element.Attribute("ControlPerContentType") ?? false;

        public object FindContentTypeLink(string contentTypeGuid) => this.element.Elements("ContentType")
            .FirstOrDefault(e => string.Equals((string)e.Attribute("GUID"), contentTypeGuid, StringComparison.OrdinalIgnoreCase));
    }

    public static class IEDMS_VaultManagerHelper
    {
        public static IEDMS_Vault GetInstalledVault(IEDMS_VaultManager manager, int index) => ((VaultManager)manager).Vaults[index];
    }

    public static class IULB_LifeCycleDefinitionHelper
    {
        public static object FindContentTypeLink(IULB_LifeCycleDefinition definition, string contentTypeGuid) => ((VaultEntry)definition).FindContentTypeLink(contentTypeGuid);
    }

    public static class IULB_RevisionNamingSchemeHelper
    {
        public static object FindContentTypeLink(IULB_RevisionNamingScheme scheme, string contentTypeGuid) => ((VaultEntry)scheme).FindContentTypeLink(contentTypeGuid);
    }
}
