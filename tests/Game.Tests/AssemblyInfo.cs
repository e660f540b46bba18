// The engine stand-in is one static world: tests take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
