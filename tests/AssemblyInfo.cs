// The program keeps its state in statics (HTTPClient, HyperServer, TickRegistry, SymbolStore), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
