using Xunit;

// Several parts read their files from the working directory, so tests that set it (and make COMn links in it)
// must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
