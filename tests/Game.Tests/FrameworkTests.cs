using System.IO;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    class Probe : MonoBehaviourExtension
    {
        public int awakes;
        void OnAwake() { awakes++; }
    }

    static Probe StartProbe()
    {
        Runner.Start(Directory.CreateTempSubdirectory().FullName, 1);
        GameObject go = new GameObject("probe");
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<Probe>();
    }

    [Fact]
    public void PrivateOnAwakeOfASubclassRuns()
    {
        Assert.Equal(1, StartProbe().awakes);
    }

    [Fact]
    public void GapInvokeRunsOnTheNextFrame()
    {
        Probe probe = StartProbe();
        int calls = 0;
        probe.GapInvoke(() => calls++);
        Assert.Equal(0, calls);
        Runner.Step(1);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void GapCacheInvokeCollapsesCallsUnderOneName()
    {
        Probe probe = StartProbe();
        string last = null;
        int calls = 0;
        probe.GapCacheInvoke("n", () => { calls++; last = "a"; });
        probe.GapCacheInvoke("n", () => { calls++; last = "b"; });
        Runner.Step(2);
        Assert.Equal(1, calls);
        Assert.Equal("b", last);
    }

    [Fact]
    public void InvokeWaitsItsSecondsAndCanBeCancelled()
    {
        Probe probe = StartProbe();
        int calls = 0, cancelled = 0;
        System.Action cancel = () => cancelled++;
        probe.Invoke(() => calls++, 0.5f);
        probe.Invoke(cancel, 0.5f);
        probe.InvokeSeconds(() => calls++, 0.5f);
        Assert.True(probe.IsInvoke(cancel));
        probe.CancelInvoke(cancel);
        Runner.Step(5);
        Assert.Equal(0, calls);
        Runner.Step(20);
        Assert.Equal(2, calls);
        Assert.Equal(0, cancelled);
    }
}
