// The app's device, cache and container are process-wide, as on a phone: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
