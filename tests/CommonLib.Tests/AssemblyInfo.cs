using Xunit;

// The tests run one after another: under Mono, libgdiplus crashes when several threads start
// System.Drawing at once, and many tests share process-wide state (Log, DBWork, registry, caches).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
