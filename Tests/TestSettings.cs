using Xunit;

// The tests share process-wide state (Mono's registry, the machine-file setting, the proxy and the
// libraries' static caches), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
