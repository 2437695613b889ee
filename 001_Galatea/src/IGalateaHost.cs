namespace Galatea
{
    /// <summary>
    /// What the host offers its plug-ins.
    /// </summary>
    public interface IGalateaHost
    {
        void WriteToConsole(string text);
    }
}
