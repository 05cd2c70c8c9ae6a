// The game keeps its state in statics (Game.Instance, the engine's scene): test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
