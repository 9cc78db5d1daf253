using Xunit;

// The shop and its caches are process-wide statics, so tests in this assembly run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
