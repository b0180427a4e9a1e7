// WinForms under Mono: one test at a time, on one thread.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
