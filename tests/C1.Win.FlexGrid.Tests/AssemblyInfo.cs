using Xunit;

// The grid and the licence lookup keep static state and WinForms wants one UI thread: run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
