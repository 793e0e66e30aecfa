/*
 * Enumerates the platforms the engine tells apart, with Unknown as the default value.
 */
namespace Engine
{
    public enum Platform
    {
        Unknown,
        IOS,
        Android,
        Amazon,
        Web,
        WebGL
    }
}
