/*
 * Selects which bundles to include: all of them, only local or only remote.
 */
namespace Engine
{
    public enum IncludedBundles
    {
        ALL,
        LOCAL,
        REMOTE
    }
}
