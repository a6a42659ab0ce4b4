using Xunit;

// The engine stand-in keeps one world (scenes, clock, singletons): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
