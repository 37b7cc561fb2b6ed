using Xunit;

// The tests share the registry, the settings files and the plug-in's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
