using Xunit;

namespace Game.Tests.Engine
{
    /// <summary>
    /// Tests that replace the shared GameConfig.Instance run in this collection, alone, after
    /// the parallel ones.
    /// </summary>
    [CollectionDefinition("GameConfig", DisableParallelization = true)]
    public class GameConfigCollection
    {
    }
}
