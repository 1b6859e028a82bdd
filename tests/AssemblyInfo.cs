using Xunit;

// Tests share process-wide state (environment variables of the settings stand-in, ComSpec, ports).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
