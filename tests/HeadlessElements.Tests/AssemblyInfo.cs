// The device classes keep the camera and its processing in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
