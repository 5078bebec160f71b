using Xunit;

// The app's server address is static in the library, so tests that call it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
