/*
 * Drives the app through a TestApp harness to check player and hall rules: time labels, playback
 * rates, stepped rewind, VR gaze controls, the gaze ring, buttons that are blocked while panels
 * are open, corner taps, and QR parsing. Each test builds its own app, feeds it scripted commands
 * through Run, waits for a named screen with Ready, and then asserts on scene objects, the manager
 * singletons, or the host's log. One test rewrites a shared video file and restores it in a
 * finally block, so other tests never see the altered file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RulesPlayer
    {
        /// <summary>
        /// This is read again on every access, so it always follows whichever player is currently
        /// playing instead of holding on to one control.
        /// </summary>
        static IMediaControl Video { get { return VCR_Mgr.instance.PlayingPlayer.Control; } }

        static string Label(TestApp app, string name) { return app.Find(name).GetComponent<TextMeshProUGUI>().text; }

        /// <summary>
        /// The count is taken while holding a lock on the output list itself. Callers compare the
        /// count before and after an action, so sounds that played earlier do not affect the
        /// result.
        /// </summary>
        static int Clicks(TestApp app) { lock (app.Host.Output) return app.Host.Output.Count(l => l == "[Sound] sndClick"); }

        [Fact]
        public void VideoRatesSteppedRewindTimeLabelsAndBack()
        {
            // Cima's stream, its header saying two hours, so the labels show hours without a long file
            string key = "content/videos/cima_stream.mp4";
            // The untouched bytes are kept so that the finally block can write them back even if
            // an assertion fails.
            byte[] original = File.ReadAllBytes(Rules.Bucket(key));
            byte[] twoHours = (byte[])original.Clone();
            // This is the ISO BMFF movie header box. The timescale is at offset 16 from the box
            // type and the 32-bit duration at offset 20, both stored big-endian.
            int mvhd = Encoding.ASCII.GetString(original).IndexOf("mvhd");
            // The duration is set to 7200 seconds, expressed in timescale units. For example, a
            // timescale of 1000 gives 7,200,000. The value must fit in a uint.
            uint ms = 7200u * (uint)((original[mvhd + 16] << 24) | (original[mvhd + 17] << 16) | (original[mvhd + 18] << 8) | original[mvhd + 19]);
            // The bytes are written most significant first, matching the big-endian field.
            for (int i = 0; i < 4; i++) twoHours[mvhd + 20 + i] = (byte)(ms >> (24 - 8 * i));
            Rules.Put(key, twoHours);
            try
            {
                var app = TestApp.Hall();
                app.OpenGallery("1|HS-FEATURED");
                app.Run("click Cima delle Dolomiti/Item1Video/btnInfo2D", "click btnItemPlayStream");
                app.Ready("playerVideo");
                Assert.Equal(7200000f, VCR_Mgr.instance.PlayingPlayer.Info.GetDurationMs());

                // Labels: minutes always two digits, hours only when there are some
                app.Run("click btnPause2D", "slide sldSeek 0.0021527778");
                Assert.Equal("00:15", Label(app, "txtTimeVideo"));
                Assert.Equal("1:59:44", Label(app, "txtTimeToFinish"));
                // 0.51743056 gives 3725.5 s, which shows as 1:02:05. The remaining 3474.5 s shows
                // as 57:54 with no hour field.
                app.Run("slide sldSeek 0.51743056");
                Assert.Equal("1:02:05", Label(app, "txtTimeVideo"));
                Assert.Equal("57:54", Label(app, "txtTimeToFinish"));

                // 2x forward, then normal speed
                app.Run("click btnPlay2D", "click btnFFW2D");
                float t = Video.GetCurrentTimeMs();
                app.Run("wait 1");
                // Over one second of wall time, the playback position should move about two
                // seconds. The ±100 ms margin allows for timing jitter.
                Assert.InRange(Video.GetCurrentTimeMs() - t, 1900f, 2100f);
                app.Run("click btnNormal2D");
                t = Video.GetCurrentTimeMs();
                app.Run("wait 1");
                Assert.InRange(Video.GetCurrentTimeMs() - t, 950f, 1050f);

                // Rewind from 25.5 s: back 10 s every half second, rate 1 again once under 10 s
                app.Run("slide sldSeek 0.0035416667", "click btnBBW2D", "wait 0.6");
                Assert.Equal(-2f, VCR_Mgr.instance.playbackrate);
                Assert.InRange(Video.GetCurrentTimeMs(), 15500f, 17500f);
                // The second jump lands near 5.5 s. That is under 10 s, so the rate returns to 1
                // and normal playback resumes from there.
                app.Run("wait 0.5");
                Assert.Equal(1f, VCR_Mgr.instance.playbackrate);
                Assert.InRange(Video.GetCurrentTimeMs(), 5500f, 8000f);

                // Already under 10 s: rate 1 at once, no jump
                app.Run("slide sldSeek 0.00069444444", "click btnBBW2D");
                Assert.Equal(1f, VCR_Mgr.instance.playbackrate);
                Assert.InRange(Video.GetCurrentTimeMs(), 5000f, 5300f);
                Assert.True(Video.IsPlaying());

                // The top-left corner leaves the player for the hall and stops the video
                app.Run("tap 20 1060");
                app.Ready("hall");
                Assert.False(Video.IsPlaying());
            }
            finally
            {
                // The original bytes are written back whatever the test outcome, so later tests
                // read the real header.
                Rules.Put(key, original);
            }
        }

        [Fact]
        public void VrControlsDispatchByButtonName()
        {
            var app = TestApp.Hall(vr: true);
            // Each gaze target is held for 1.5 s, which is longer than the dwell time the buttons
            // need before they fire.
            app.Run("gaze 1|HS-FEATURED/Item1Gallery", "wait 1.5");
            app.Ready("hallgallery");
            app.Run("gaze Cima delle Dolomiti/Item1Video", "wait 1.5");
            app.Run("gaze btnItemPlayStream", "wait 1.5");
            app.Ready("playerVideo");
            // Looking away with "look 55 0" brings the VR player controls into view. The empty
            // "gaze" first releases any target that is still being gazed at.
            app.Run("gaze", "look 55 0");
            app.Run("gaze btnMenuControl", "wait 1.2");
            // Opening the controls swaps panels: pnlControls appears and pnlMenuControls is
            // removed, so only one menu level exists at a time.
            Assert.NotNull(app.Find("pnlControls"));
            Assert.Null(app.Find("pnlMenuControls"));
            app.Run("gaze btnControlVideoFFW", "wait 1.2");
            Assert.Equal(2f, VCR_Mgr.instance.playbackrate);
            app.Run("gaze btnControlMute", "wait 1.2");
            Assert.True(Video.IsMuted());
            app.Run("gaze btnControlVideoSeek", "wait 1.2");
            Assert.NotNull(app.Find("pnlControlSeek"));
            Assert.Null(app.Find("pnlControls"));
            app.Run("gaze 50/btnSeekVideo", "wait 1.2");
            Assert.InRange(Video.GetCurrentTimeMs(), 15000f, 16000f);
            app.Run("gaze btnControlBackToVideo", "wait 1.2");
            Assert.NotNull(app.Find("pnlMenuControls"));
            Assert.Null(app.Find("pnlControlSeek"));
            // The Home button is given by its full path under PlayerVR, which picks out that
            // specific instance.
            app.Run("gaze btnMenuControl", "wait 1.2", "gaze PlayerVR/pnlControls/btnControlHome", "wait 1.2");
            app.Ready("hallgallery");
        }

        [Fact]
        public void GazeRingFiresOnceAndStaysFull()
        {
            var app = TestApp.Hall(vr: true);
            app.Run("gaze btnHallMenu", "wait 1.5");
            Assert.NotNull(app.Find("pnlHallMenu"));
            Assert.Null(app.Find("btnHallMenu"));
            int before = Clicks(app);
            // Holding the gaze for 3 s, well past the dwell time, must still give exactly one
            // click sound. This shows the ring fires once per gaze and does not repeat.
            app.Run("gaze btnInfo", "wait 3");
            Assert.Equal(before + 1, Clicks(app));
            Assert.NotNull(app.Find("CanvasInfo/pnlInfoCOMMON3D/pnlInfoCOMMON"));
            Image ring = app.Find("btnInfo/ring").GetComponent<Image>();
            Assert.Equal(1f, ring.fillAmount);
            Assert.True(ring.color.a >= 1f);
            // Leaving hides the ring at once
            app.Run("gaze");
            Assert.Equal(0f, ring.fillAmount);
            Assert.Equal(0f, ring.color.a);
        }

        [Fact]
        public void HallButtonsIgnoredWhileAConfirmationOrTheInfoPanelIsOpen()
        {
            var app = TestApp.Hall();
            app.Run("click btnHallMenu", "click btnInfo");
            // With the info panel open, every one of these menu buttons must do nothing: the menu
            // stays, no share sheet is logged, and no confirmation opens.
            app.Run("click btnHallMenuClose", "click btnShare", "click btnQuit", "click btnDeleteAllCache");
            Assert.NotNull(app.Find("pnlHallMenu"));
            Assert.False(app.Logged("share sheet"));
            Assert.Null(app.Find("pnlHomeQuitConf"));
            Assert.Null(app.Find("pnlHomeDeleteConf"));
            app.Run("click btnBack");
            Assert.Null(app.Find("pnlInfoCOMMON"));

            // After btnQuit opens its confirmation, the later clicks on delete, info and QR are
            // all ignored, and the UI state stays "hall".
            app.Run("click btnQuit", "click btnDeleteAllCache", "click btnInfo", "click btnQRCode", "wait 1");
            Assert.Null(app.Find("pnlHomeDeleteConf"));
            Assert.Null(app.Find("pnlInfoCOMMON"));
            Assert.Equal("hall", UI_Mgr.instance._uiState);
            // btnQuitNO closes the quit confirmation. The delete confirmation then blocks btnQuit
            // and btnHallMenuClose in the same way, which is why the menu is still open.
            app.Run("click btnQuitNO", "click btnDeleteAllCache", "click btnQuit", "click btnHallMenuClose");
            Assert.Null(app.Find("pnlHomeQuitConf"));
            Assert.NotNull(app.Find("pnlHallMenu"));
            // Once both confirmations are dismissed, share and close work normally and the hall
            // menu button comes back.
            app.Run("click btnDeleteAllNO", "click btnShare", "click btnHallMenuClose");
            Assert.True(app.Logged("share sheet"));
            Assert.Null(app.Find("pnlHallMenu"));
            Assert.NotNull(app.Find("btnHallMenu"));
        }

        [Fact]
        public void PagingButtonsIgnoreGazeWhileTheInfoCanvasIsOpen()
        {
            var app = TestApp.Hall(vr: true);
            // The first active item of the featured hotspot's multi item holds the page index that
            // the up and down buttons change.
            ItemMultiMaterial_Mgr item = app.Find("1|HS-FEATURED/Item1Multi(Clone)").GetComponent<Hotspot_Mgr>().activeItem[0];
            app.Run("click btnHallMenu", "click btnInfo");
            foreach (string b in new[] { "btnItemsUp", "btnItemsDown" })
            {
                app.Run("gaze 1|HS-FEATURED/Item1Multi(Clone)/" + b, "wait 1.5");
                // While the info canvas is open, gazing does not fill the ring and does not move
                // the page index off 0.
                Assert.Equal(0f, app.Find(b + "/ring").GetComponent<Image>().fillAmount);
                Assert.Equal(0, item.itemActivedID);
            }
            app.Run("gaze", "click btnBack", "gaze 1|HS-FEATURED/Item1Multi(Clone)/btnItemsDown", "wait 1.2");
            // When the canvas is closed, a single down gaze moves the index from 0 to 2.
            Assert.Equal(2, item.itemActivedID);
        }

        [Fact]
        public void CornerSwitchAndBackRules()
        {
            var app = new TestApp(1);
            app.Ready("scelta");
            // On the scelta screen a tap at 1900,20 is ignored, even after waiting: the state and
            // the non-VR mode stay as they were.
            app.Run("tap 1900 20", "wait 3");
            Assert.Equal("scelta", UI_Mgr.instance._uiState);
            Assert.False(UI_Mgr.instance._isVR);

            app.Run("click btn2D");
            app.Ready("hall");
            // In 2D hall mode a tap at 20,1060 does nothing. In VR hall mode the same tap switches
            // back to 2D, while a tap at 1900,20 enters VR.
            app.Run("tap 20 1060", "wait 1");
            Assert.Equal("hall", UI_Mgr.instance._uiState);
            Assert.False(UI_Mgr.instance._isVR);
            app.Run("tap 1900 20");
            app.Ready("hall");
            Assert.True(UI_Mgr.instance._isVR);
            app.Run("tap 20 1060");
            app.Ready("hall");
            Assert.False(UI_Mgr.instance._isVR);

            app.OpenGallery("1|HS-FEATURED");
            app.Run("tap 20 1060");
            app.Ready("hall");

            app.Run("click btnHallMenu", "click btnQRCode");
            app.Ready("qrcode");
            // On the QR screen the 1900,20 tap does not switch to VR, but 20,1060 still returns to
            // the hall.
            app.Run("tap 1900 20", "wait 3");
            Assert.Equal("qrcode", UI_Mgr.instance._uiState);
            Assert.False(UI_Mgr.instance._isVR);
            app.Run("tap 20 1060");
            app.Ready("hall");

            // Escape: from the gallery back to the hall (leaving VR and quitting are the Modes test's)
            app.OpenGallery("1|HS-FEATURED");
            app.Run("key Escape");
            app.Ready("hall");
        }

        [Fact]
        public void QrCodeKeepsTheTextAfterTheLastColon()
        {
            var app = new TestApp(1);
            app.Ready("scelta");
            app.Run("click btnQR");
            app.Ready("qrcode");
            // A webcam image with no code is only logged. The screen stays on qrcode, so scanning
            // goes on.
            app.Run("webcam " + Path.Combine(TestApp.Repo, "host/webcam/noqr.png"), "wait 3.5");
            Assert.True(app.Logged("Nessun riconoscimento"));
            Assert.Equal("qrcode", UI_Mgr.instance._uiState);
            app.Run("webcam " + Path.Combine(TestApp.Repo, "host/webcam/qr.png"), "wait 3.5");
            Assert.True(app.Logged("vrapp:GALLERY-SICILIA"));
            app.Ready("hallgallery");
            // The gallery code is the text after the last colon of the scanned value, and the
            // title is the part after the hyphen.
            Assert.Equal("GALLERY-SICILIA", UI_Mgr.instance._galleryCode);
            Assert.Equal("SICILIA", UI_Mgr.instance.txtGalleryTitle.text);
        }
    }
}
