/*
 * Drives the app through its TestApp harness with scripted commands (click, key, drag, tap, look,
 * wait, pause) and checks the resulting scene objects, log lines, files, player preferences and VR
 * settings. Each test opens one or more TestApp instances in using blocks, so each one is disposed
 * before the next starts. Several tests reuse one data folder across instances to check what
 * persists between runs. StandaloneDownload swaps the S3_ENDPOINT environment variable and
 * restores it in finally, so later tests see the original endpoint.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;
using Xunit;

namespace Tests
{
    public partial class JobTests
    {
        [Fact]
        public void HallMenu()
        {
            // beforeLoad runs Stored before the hall loads, so VID-CIMA already has a local HD
            // file; hd is the _DONE path that the delete-all step must later remove.
            using (var app = TestApp.Hall(beforeLoad: Stored("VID-CIMA", "videos/cima_hd.mp4")))
            {
                string hd = Done(app, "VID-CIMA", "videos/cima_hd_DONE.mp4");
                // Opening the menu replaces the menu button with the panel, which is why
                // btnHallMenu is absent afterwards.
                app.Run("click btnHallMenu");
                Assert.NotNull(app.Find("pnlHallMenu/voceInfo/btnInfo"));
                Assert.Null(app.Find("btnHallMenu"));
                app.Run("click btnInfo");
                Assert.NotNull(app.Find("CanvasInfo/pnlInfoCOMMON3D/pnlInfoCOMMON"));
                app.Run("click pnlInfoCOMMON/btnBack");
                Assert.Null(app.Find("pnlInfoCOMMON"));
                app.Run("click btnShare");
                // The shared text carries the release catalogue's share text, the same string the
                // parser tests alter in db/release/db.json.
                Assert.True(app.Logged("share sheet: text \"Discover Italy in 360 degrees with VRApp! (release)\""));
                // Declining leaves the file in place; only the YES branch deletes, and the
                // half-second wait lets the deletion and its confirmation message complete before
                // the checks.
                app.Run("click btnDeleteAllCache", "click btnDeleteAllNO");
                Assert.Null(app.Find("pnlHomeDeleteConf"));
                Assert.True(File.Exists(hd));
                app.Run("click btnDeleteAllCache", "click btnDeleteAllYES", "wait 0.5");
                Assert.False(File.Exists(hd));
                Assert.Equal("The contents have been deleted", app.Find("pnlMESSAGS3D/txtDescription").GetComponent<TMPro.TextMeshProUGUI>().text);
                // Host.Quit records the quit request, so NO must leave it false and YES must set
                // it.
                app.Run("click btnQuit", "click btnQuitNO");
                Assert.Null(app.Find("pnlHomeQuitConf"));
                Assert.False(app.Host.Quit);
                app.Run("click btnHallMenuClose");
                Assert.NotNull(app.Find("btnHallMenu"));
                app.Run("click btnHallMenu", "click btnQuit", "click btnQuitYES");
                Assert.True(app.Host.Quit);
            }
        }

        [Fact]
        public void Messages()
        {
            using (var app = Start())
            {
                // Key M opens a timed message: it shows a countdown image and no OK button.
                app.Run("key M");
                Assert.NotNull(app.Find("pnlMESSAGS3D/imgTimeout"));
                Assert.Null(app.Find("pnlMESSAGS3D/btnMessageOk"));
                app.Run("wait 1");
                // After 1 s the fill is about half, and after a further 1.1 s the panel is gone,
                // so the checks imply a timeout near 2 s; the 0.4 to 0.6 range absorbs frame
                // timing.
                Assert.InRange(app.Find("imgTimeoutFill").GetComponent<Image>().fillAmount, 0.4f, 0.6f);
                app.Run("wait 1.1");
                Assert.Null(app.Find("pnlMESSAGS3D"));
            }
        }

        [Fact]
        public void AnalyticsAndPush()
        {
            using (var app = new TestApp(0))
            {
                // Accepting at startup is what enables the analytics event and the push start
                // checked below, once the scelta state has been logged.
                app.Run("wait 1", "click btnAccept");
                app.Until(() => app.Logged("SONO NELLO STATO scelta"));
                Assert.True(app.Logged("[Firebase] event login"));
                Assert.True(app.Logged("[OneSignal] started with app id"));
            }
            // Without consent: collection is still on in the plug-in, yet nothing is sent.
            using (var app = Start())
            {
                // The tutorial, 2D mode and a gallery each give a chance to send an event, so the
                // absence of any such log line means something.
                app.Run("click btnTutorialStart", "click btn2D", "wait 3");
                app.OpenGallery();
                Assert.False(app.Logged("[Firebase] event"));
                Assert.False(app.Logged("[OneSignal]"));
            }
        }

        [Fact]
        public void Unzip()
        {
            string data;
            using (var app = new TestApp(1))
            {
                // The first run's data folder is kept so that the second run can reuse it.
                data = app.Data;
                // The Bundle preference reads done only after extraction, and the archive itself
                // is gone by then, as the third check shows.
                app.Until(() => PlayerPrefs.GetString("Bundle") == "done");
                Assert.True(File.Exists(Path.Combine(data, "Bundle/readme.txt")));
                Assert.True(File.Exists(Path.Combine(data, "Bundle/img/logo.png")));
                Assert.False(File.Exists(Path.Combine(data, "Bundle/bundle.zip")));
            }
            // With one extracted file deleted and the same data reused, the stored done flag stops
            // a second extraction: isUnzipped is true, yet the file stays missing.
            File.Delete(Path.Combine(data, "Bundle/readme.txt"));
            using (var app = new TestApp(1, data: data))
            {
                app.Run("wait 2");
                Assert.True(ZipExpander.instance.isUnzipped);
                Assert.False(File.Exists(Path.Combine(data, "Bundle/readme.txt")));
            }
        }

        [Fact]
        public void LookingAround()
        {
            using (var app = TestApp.Hall())
            {
                // A drag across a quarter of the screen turns the view 90 degrees; the HUD follows.
                app.Run("drag 960 540 1440 540");
                // The drag from 960 to 1440 covers 480 px, a quarter of a 1920 width, and yields
                // yaw 270 (that is, -90); camera and HUD are compared to one decimal.
                Assert.Equal(270f, Yaw("MainCamera2D"), 1);
                Assert.Equal(270f, Yaw("Hud"), 1);
                app.OpenGallery();
                app.Run("click Cima delle Dolomiti/Item1Video/btnInfo2D");
                // In 2D the item info canvas sits at local z -4.6, checked to two decimals.
                Assert.Equal(-4.6f, app.Find("CanvasInfoItem").transform.localPosition.z, 2);
            }
            using (var app = TestApp.Hall(vr: true))
            {
                // In VR the HUD follows the view: looking 90 degrees after the info round trip
                // leaves it at yaw 90, and the short waits let the panels close first.
                app.Run("click btnHallMenu", "click btnInfo", "wait 0.2", "click btnBack", "look 0 90", "wait 0.2");
                Assert.Equal(90f, Yaw("Hud"), 1);
            }
            using (var app = new TestApp(2))
            {
                // A still gyro leaves the rig's pitch as it is
                app.Find("CameraRig").transform.localEulerAngles = new Vector3(10, 0, 0);
                app.Run("wait 0.3");
                // The euler x is read back after 0.3 s of frames and is still 10 to one decimal.
                Assert.Equal(10f, app.Find("CameraRig").transform.localEulerAngles.x, 1);
            }
        }

        [Fact]
        public void SmallBehaviours()
        {
            using (var app = new TestApp(1))
            {
                app.Run("wait 0.2");
                // A nonzero spinner z after 0.2 s shows the spinner turns while loading.
                Assert.NotEqual(0f, app.Find("pnlLoading/imgSpinner").transform.localEulerAngles.z);
                // The test waits for both the scelta state and the end of loading, so the drag
                // lands on the tutorial rather than the loading panel.
                app.Until(() => app.Logged("SONO NELLO STATO scelta") && !_InterfaceCommon.instance.isLoading);
                // The tutorial turns a page on a drag to the left, and its dot follows.
                app.Run("drag 1500 540 900 540", "wait 1");
                Assert.True(app.Find("pnlTutorial/dots/dot2").GetComponent<Toggle>().isOn);
                Assert.False(app.Find("pnlTutorial/dots/dot1").GetComponent<Toggle>().isOn);
                // A 600 px leftward drag turns to page 2, and the pages container is offset by one
                // full 1920-pixel width.
                Assert.Equal(-1920f, ((RectTransform)app.Find("pnlTutorial/pages").transform).offsetMin.x, 0);
                app.Run("pause on");
                Assert.NotNull(app.Find("imgPause"));
                app.Run("pause off");
                Assert.Null(app.Find("imgPause"));
            }
        }

        [Fact]
        public void VRHelpers()
        {
            using (var app = new TestApp(2))
            {
                // In instance 2 a centre tap loads the cardboard device and enables VR, and a
                // second tap switches it away.
                app.Run("tap 960 540", "wait 0.2");
                Assert.Equal("cardboard", VRSettings.loadedDeviceName);
                Assert.True(VRSettings.enabled);
                app.Run("tap 960 540", "wait 0.2");
                Assert.NotEqual("cardboard", VRSettings.loadedDeviceName);
            }
            using (var app = new TestApp(1))
            {
                // VR is already enabled once instance 1 is constructed, before its state is ready.
                Assert.True(VRSettings.enabled);
                app.Until(() => app.Logged("SONO NELLO STATO scelta") && !_InterfaceCommon.instance.isLoading);
                app.Run("click btnVR", "wait 3");
                // Counting the recentre log lines before and after pausing shows that pausing in
                // VR recentres tracking exactly once.
                int before = app.Host.Output.Count(l => l.Contains("[VR] tracking recentred"));
                app.Run("pause on");
                Assert.Equal(before + 1, app.Host.Output.Count(l => l.Contains("[VR] tracking recentred")));
            }
        }

        [Fact]
        public void StandaloneDownload()
        {
            using (var app = new TestApp(2))
            {
                // The download lands as video.mp4 in the data folder, and its size must equal the
                // stub bucket's laguna_hd.mp4.
                string file = Path.Combine(app.Data, "video.mp4");
                app.Until(() => app.Logged("FILE CREATO CON SUCCESSO"));
                Assert.True(app.Logged("ProgressChanged 100"));
                Assert.Equal(new FileInfo(Path.Combine(TestApp.Repo, "stubs/s3/bucket/content/videos/laguna_hd.mp4")).Length, new FileInfo(file).Length);
            }
            // The endpoint points at a loopback address where the download is expected to fail;
            // the old value is restored in finally even if an assertion throws.
            string endpoint = Environment.GetEnvironmentVariable("S3_ENDPOINT");
            Environment.SetEnvironmentVariable("S3_ENDPOINT", "http://127.0.0.1:9");
            try
            {
                using (var app = new TestApp(2))
                {
                    app.Until(() => app.Logged("DOWNLOAD FALLITO"));
                    Assert.False(app.Logged("FILE CREATO CON SUCCESSO"));
                }
            }
            finally { Environment.SetEnvironmentVariable("S3_ENDPOINT", endpoint); }
        }
    }
}
