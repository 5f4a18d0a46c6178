using Xunit;

// The engine stand-in is one static runtime: tests that run it take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("Engine")]
public class EngineCollection
{
}
