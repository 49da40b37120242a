using Xunit;

// The engine's logger, the service address it reads and the Android host are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
