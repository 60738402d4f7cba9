/*
 * Covers the media jobs of the same JobTests class. These are downloading and deleting a video in
 * both qualities, playing a stored video, showing a downloaded photosphere, and opening a gallery
 * from a QR code seen by the webcam. Each test reaches its screen through TestApp.Hall with
 * OpenGallery, or through Start. They use Done and Stored from the other part of the class to name
 * or seed finished downloads, whose names carry the "_DONE" marker.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public partial class JobTests
    {
        [Fact]
        public void Download()
        {
            using (var app = TestApp.Hall())
            {
                app.OpenGallery();
                // The 4K panel shows once Video4K_Mgr's probe has played the bundled clip.
                app.Until(() => Video4K_Mgr.instance.isDone);
                app.Run("click Cima delle Dolomiti/Item1Video/btnInfo2D");
                // Before anything is downloaded, there is no play button.
                Assert.Null(app.Find("btnItemPlay"));
                Assert.NotNull(app.Find("pnl4K/btnItem4KDownload"));
                string hd = Done(app, "VID-CIMA", "videos/cima_hd_DONE.mp4");
                app.Run("click btnItemDownload");
                // Both the file and the play button are waited for, because the file can exist
                // before the panel updates.
                app.Until(() => File.Exists(hd) && app.Find("btnItemPlay") != null);
                Assert.Null(app.Find("btnItemDownload"));
                Assert.NotNull(app.Find("btnItemDelete"));
                // Delete asks first; NO keeps the file, YES removes it.
                app.Run("click btnItemDelete", "click btnItemDeleteNO");
                Assert.True(File.Exists(hd));
                // The extra second lets the removal finish before the file is checked.
                app.Run("click btnItemDelete", "click btnItemDeleteYES", "wait 1");
                Assert.False(File.Exists(hd));
                Assert.NotNull(app.Find("btnItemDownload"));
                // The 4K file the same way.
                app.Run("click btnItem4KDownload");
                app.Until(() => File.Exists(Done(app, "VID-CIMA", "videos/cima_4k_DONE.mp4")) && app.Find("btnItem4KPlay") != null);
            }
        }

        [Fact]
        public void Video()
        {
            // Seeding the finished HD file before load makes the play button available without a
            // download.
            using (var app = TestApp.Hall(beforeLoad: Stored("VID-CIMA", "videos/cima_hd.mp4")))
            {
                app.OpenGallery();
                app.Run("click Cima delle Dolomiti/Item1Video/btnInfo2D", "click btnItemPlay");
                app.Ready("playerVideo");
                // The control is taken once, and the last assertion reads the same object after
                // the player is reopened.
                var control = VCR_Mgr.instance.PlayingPlayer.Control;
                Assert.True(control.IsPlaying());
                TMPro.TextMeshProUGUI time = app.Find("pnlControls2D/txtTimeVideo").GetComponent<TMPro.TextMeshProUGUI>();
                string t0 = time.text;
                // The time text must move while playing and stay still while paused.
                app.Run("wait 2");
                Assert.NotEqual(t0, time.text);
                app.Run("click btnPause2D");
                Assert.False(control.IsPlaying());
                t0 = time.text;
                app.Run("wait 1");
                Assert.Equal(t0, time.text);
                // The slider setter only raises onValueChanged when the clamped value differs.
                // Sliding to 0.3 first therefore guarantees that the slide to 1 reaches the
                // player.
                app.Run("slide sldVolume 0.3", "slide sldVolume 1");
                Assert.Equal(1f, control.GetVolume());
                // Thirty seconds lets the clip run out, and the app then returns to the gallery.
                app.Run("click btnPlay2D", "wait 30");
                Assert.Equal("hallgallery", UI_Mgr.instance._uiState);
                // The stored file gone before play: the player opens empty and the fade ends
                app.Run("click Cima delle Dolomiti/Item1Video/btnInfo2D");
                // The file is deleted after the info panel has shown its play button but before
                // play is pressed.
                File.Delete(Done(app, "VID-CIMA", "videos/cima_hd_DONE.mp4"));
                app.Run("click btnItemPlay");
                app.Ready("playerVideo");
                Assert.False(control.IsPlaying());
            }
        }

        [Fact]
        public void Photosphere()
        {
            using (var app = TestApp.Hall())
            {
                app.OpenGallery();
                app.Run("click Rifugio al tramonto/Item1Image/btnInfo2D", "click btnItemDownload");
                // The delete button appearing marks the end of the download.
                app.Until(() => app.Find("btnItemDelete") != null);
                app.Run("click btnItemPlay");
                app.Ready("playerImage");
                Renderer sphere = app.Find("PlayerImage/SphereImage").GetComponent<Renderer>();
                // The sphere's texture is set some time after the player opens, so it is waited
                // for.
                app.Until(() => sphere.material.mainTexture != null);
                Assert.Equal(128, sphere.material.mainTexture.width);
                Assert.Equal(64, sphere.material.mainTexture.height);
            }
        }

        [Fact]
        public void QRCode()
        {
            using (var app = Start())
            {
                app.Run("click btnQR", "wait 1");
                Assert.Equal("qrcode", UI_Mgr.instance._uiState);
                Assert.NotNull(app.Find("WebcamPlane"));
                app.Run("webcam " + Path.Combine(TestApp.Repo, "host/webcam/noqr.png"), "wait 4");
                // A webcam image without a code leaves the app in the qrcode state. The image with
                // a code then opens the SICILIA gallery.
                Assert.Equal("qrcode", UI_Mgr.instance._uiState);
                app.Run("webcam " + Path.Combine(TestApp.Repo, "host/webcam/qr.png"), "wait 4");
                app.Ready("hallgallery");
                Assert.Equal("SICILIA", UI_Mgr.instance.txtGalleryTitle.text);
                Assert.NotNull(app.Find("Valle dei Templi/Item1Image"));
            }
        }
    }
}
