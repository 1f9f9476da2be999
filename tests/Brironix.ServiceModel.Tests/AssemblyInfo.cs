// Some tests switch process-wide settings (the db host, trace switches); run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
