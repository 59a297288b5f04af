// Stand-in for the host program's client API (DXP): the client object the host hands to the
// plug-in, and the one call the plug-in makes on it, the all-users documents folder.
using System;

namespace DXP
{
    public interface IClient
    {
    }

    public interface IClientAPI
    {
        string SpecialFolder_AltiumAllUserDocuments();
    }

    /// <summary>
    /// The client a host creates. Its documents folder is the one named by the environment
    /// variable CMPTEDITOR_DOCUMENTS, else the user's documents folder.
    /// </summary>
    public class Client : IClient, IClientAPI
    {
        public const string DocumentsVariable = "CMPTEDITOR_DOCUMENTS";

        public string SpecialFolder_AltiumAllUserDocuments()
        {
            string folder = Environment.GetEnvironmentVariable(DocumentsVariable);
            return string.IsNullOrEmpty(folder) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : folder;
        }
    }

    public static class IClientHelper
    {
        public static IClientAPI GetClientAPI(IClient client) => (IClientAPI)client;
    }

    public static class GlobalVars
    {
        public static IClient Client;
    }
}
