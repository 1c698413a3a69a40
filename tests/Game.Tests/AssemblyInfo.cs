// The tests share the engine's static state (objects, time, singletons), so they run one at a time.
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
