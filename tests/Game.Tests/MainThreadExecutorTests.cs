using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("engine")]
    public class MainThreadExecutorTests : EngineTest
    {
        [Fact]
        public void SubscribedActionRunsEveryFrameUntilUnsubscribed()
        {
            int runs = 0;
            Action count = () => runs++;
            MainThreadExecutor.instance.SubscribeUpdate(count);
            EngineLoop.Step();
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.True(runs >= 2);
            MainThreadExecutor.instance.UnSubscribeUpdate(count);
            int before = runs;
            EngineLoop.Step();
            Assert.Equal(before, runs);
        }
    }
}
