// The engine stand-in (UnityEngine.Headless) is one global player loop: tests that drive it must not run at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
