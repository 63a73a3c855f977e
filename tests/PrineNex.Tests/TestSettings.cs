using Xunit;

// WinForms on Mono (one X11 driver for the process) deadlocks when test classes create
// controls on several threads at once, so the tests run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
