using CSharpPlugin;

namespace CMPTEditor
{
    /// <summary>
    /// The plug-in's start: the host calls it with its client and gets the server back.
    /// </summary>
    public class PluginFactory : IPluginFactory
    {
        public object InvokePluginFactory(DXP.IClient client)
        {
            DXP.GlobalVars.Client = client;
            return new CMPTServer();
        }
    }
}
