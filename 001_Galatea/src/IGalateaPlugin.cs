namespace Galatea
{
    /// <summary>
    /// A plug-in found in the plugins folder; the host creates it and hands itself in.
    /// </summary>
    public interface IGalateaPlugin
    {
        void Initialize(IGalateaHost host);
    }
}
