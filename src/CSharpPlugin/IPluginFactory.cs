namespace CSharpPlugin
{
    /// <summary>
    /// This interface represent the plugin factory. It exposes the methods required by Delphi for instanciate plugin classes
    /// </summary>
    public interface IPluginFactory
    {
        /// <summary>
        /// Called by the Delphi host with its client object to create the plugin instance.
        /// </summary>
        object InvokePluginFactory(DXP.IClient client);
    }
}
