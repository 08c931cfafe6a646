using Xunit;

// The engine stand-in, the saved data and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
