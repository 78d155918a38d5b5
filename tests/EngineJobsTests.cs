/*
 * Steps Engine.Update by hand to check two loop components: an arrow tip that moves out and back
 * before hiding, and a particle object that is destroyed once its particle stops. The constructor
 * resets the engine before each test.
 */
using UnityEngine;
using Xunit;

/// <summary>First-commit behaviours run on the player loop.</summary>
public class EngineJobsTests
{
    public EngineJobsTests() => Engine.Reset();

    [Fact]
    public void ArrowTipGoesBackAndForthLoopCountTimesThenHides()
    {
        var go = new GameObject("arrow");
        var tip = go.AddComponent<ArrowTip>();
        Engine.Update(0.5f);
        Assert.Equal(tip.targetArrowPos, go.transform.localPosition);
        Engine.Update(0.5f);
        Assert.Equal(tip.initPos, go.transform.localPosition);
        Assert.True(go.activeSelf);
        // This brings the total to 3.1 seconds, past the last trip, so the tip ends hidden and
        // back at initPos.
        Engine.Update(2.1f);
        Assert.False(go.activeSelf);
        Assert.Equal(tip.initPos, go.transform.localPosition);
    }

    [Fact]
    public void ParticleObjectIsDestroyedOnceItsParticleStops()
    {
        var go = new GameObject("burst");
        var particle = go.AddComponent<ParticleSystem>();
        go.AddComponent<ParticleAutoDestory>();
        Engine.Update(0.5f);
        Assert.True(go);
        Engine.Update(0.6f);
        Assert.False(go);
    }
}
