using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Every test starts on an empty scene at time zero, as the engine would load it.</summary>
    public abstract class EngineTest
    {
        protected EngineTest()
        {
            // The previous test's program quits as a process would (its connection closes), then the scene goes.
            EngineHost.Quit();
            EngineHost.Clear();
        }
    }
}
