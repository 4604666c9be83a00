using Xunit;

namespace Game.Tests
{
    // The stand-in engine is one static world: tests that drive it run one at a time.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }
}
