// Stand-in for the host's vault server access (EDP): the installed vaults are those listed in
// Vaults.xml in the client's documents folder; none when that file is missing.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DXP;

namespace EDP
{
    public static class Utils
    {
        public static IEDMS_VaultManager GetVaultManager()
        {
            var manager = new VaultManager();
            string path = Path.Combine(IClientHelper.GetClientAPI(DXP.GlobalVars.Client).SpecialFolder_AltiumAllUserDocuments(), "Vaults.xml");
            if (File.Exists(path))
            {
                manager.Vaults.AddRange(XDocument.Load(path).Root.Elements("Vault").Select(e => new Vault(e)));
            }

            return manager;
        }
    }
}
