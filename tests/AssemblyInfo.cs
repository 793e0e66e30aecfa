using Xunit;

// The engine's GameConfig and the stand-in engine are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
