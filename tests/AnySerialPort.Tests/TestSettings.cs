// Mono's Windows Forms starts its platform layer once per process; tests that make controls
// must not race each other to do so.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
