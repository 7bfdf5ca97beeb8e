using Xunit;

// The program keeps singletons (Log, PersistenceFacade, BLShared's settings), and the device
// stand-in listens on one port: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
