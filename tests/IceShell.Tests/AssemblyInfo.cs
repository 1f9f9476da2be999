using Xunit;

// The test classes each start a server; they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
