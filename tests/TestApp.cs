using System;
using System.IO;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The app as the host runs it, without real-time pacing, in a fresh data folder.</summary>
    public sealed class TestApp : IDisposable
    {
        public readonly AppHost Host;
        public readonly string Data;

        public TestApp(int scene, bool testEnv = false, string data = null, Action beforeLoad = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "vrapp-test-" + Guid.NewGuid().ToString("N"));
            Host = new AppHost(Data, testEnv, false);
            if (beforeLoad != null) beforeLoad();
            Host.Load(scene);
        }

        public void Run(params string[] commands)
        {
            foreach (string c in commands) Host.Execute(c);
        }

        /// <summary>Runs frames until the condition holds; each frame leaves the network a moment.</summary>
        public void Until(Func<bool> condition, float seconds = 20)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; last output:\n" + string.Join("\n", Host.Output.Skip(Math.Max(0, Host.Output.Count - 30))));
                Host.Frame();
                Thread.Sleep(2);
            }
        }

        public bool Logged(string text) { lock (Host.Output) return Host.Output.Any(l => l.Contains(text)); }

        public GameObject Find(string path) { return Engine.FindActive(path).FirstOrDefault(); }

        public void Dispose() { }
    }
}
