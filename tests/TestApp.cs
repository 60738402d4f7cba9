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

        /// <summary>The checkout, for the sample files the tests read.</summary>
        public static string Repo
        {
            get
            {
                string d = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(d, "VRApp.sln"))) d = Path.GetDirectoryName(d);
                return d;
            }
        }

        /// <summary>Runs frames until the UI has settled in the state (fade finished).</summary>
        public void Ready(string state)
        {
            Host.Frame();
            Until(() => UI_Mgr.instance._uiState == state && !_InterfaceCommon.instance.isLoading);
            Run("wait 0.1");
        }

        /// <summary>A fresh launch taken to the hall in 2D or VR, with the category images loaded
        /// (an item's info panel needs its gallery's one).</summary>
        public static TestApp Hall(bool vr = false, string data = null, Action beforeLoad = null)
        {
            var app = new TestApp(1, data: data, beforeLoad: beforeLoad);
            app.Ready("scelta");
            app.Run("click btnTutorialStart", vr ? "click btnVR" : "click btn2D");
            app.Ready("hall");
            app.Until(() => UI_Mgr.instance.categoryImage != null && UI_Mgr.instance.categoryImage.Count >= 6);
            return app;
        }

        /// <summary>From the hall, taps a gallery item and waits for its gallery.</summary>
        public void OpenGallery(string hotspot = "1|HS-FEATURED")
        {
            Run("click " + hotspot + "/Item1Gallery/btnInfo2D");
            Ready("hallgallery");
        }

        public void Dispose() { }
    }
}
