/*
 * Runs the app end to end through a TestApp host, one test per job. Script commands such as
 * "click", "tap", "key", "gaze", "slide" and "wait" go in through Run. Until takes a condition,
 * and Ready takes the name of a UI state. Only after these do the assertions read the live scene,
 * the log, PlayerPrefs and the files under the launch's data folder. The data and beforeLoad
 * arguments prepare a launch before it loads, so a TestApp given an earlier Data folder starts
 * from what the earlier run left.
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
    /// <summary>One test per job the app offers, driven as the host drives the app.</summary>
    public partial class JobTests
    {
        /// <summary>Scene 1 up to the choice screen with the catalogue loaded.</summary>
        static TestApp Start(string data = null, Action beforeLoad = null)
        {
            // With no data folder the launch starts empty. Passing the Data of an earlier app
            // reuses its stored catalogue and preferences, and beforeLoad can seed files or prefs
            // before the scene loads.
            var app = new TestApp(1, data: data, beforeLoad: beforeLoad);
            app.Ready("scelta");
            return app;
        }

        static string Done(TestApp app, string item, string file)
        {
            // For example, item "VID-CIMA" with file "videos/cima_hd_DONE.mp4" gives
            // Data/WR/Contents/HS-RESOURCES/VID-CIMA/videos/cima_hd_DONE.mp4. This is the path the
            // download tests wait for or delete.
            return Path.Combine(app.Data, "WR/Contents/HS-RESOURCES", item, file);
        }

        /// <summary>A finished download stored by an earlier run, as the phone keeps it.</summary>
        static Action Stored(string item, string remote)
        {
            return () =>
            {
                // Replace turns every dot into "_DONE.", so "videos/cima_hd.mp4" becomes
                // "videos/cima_hd_DONE.mp4", the same name Done builds. A remote name with more
                // dots would get the marker at each one.
                string to = Path.Combine(Application.persistentDataPath, "WR/Contents/HS-RESOURCES", item, remote.Replace(".", "_DONE."));
                // File.Copy creates no folders and, without overwrite, throws if the target
                // exists. The action therefore expects a data folder that does not hold this
                // download yet.
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(Path.Combine(TestApp.Repo, "stubs/s3/bucket/content", remote), to);
            };
        }

        /// <summary>
        /// Only the first active match is read, and First throws if nothing on that path is active.
        /// </summary>
        static float Yaw(string path) { return Engine.FindActive(path).First().transform.localEulerAngles.y; }

        [Fact]
        public void Consent()
        {
            string data;
            using (var app = new TestApp(0))
            {
                // The folder is kept so that the second launch below reuses the stored accept.
                data = app.Data;
                app.Run("wait 1");
                // Until consent is given the consent panel is up and UI_Mgr does not exist yet.
                Assert.NotNull(app.Find("pnlConsent"));
                Assert.Null(app.Find("UI_Mgr"));
                app.Run("click btnAccept");
                Assert.Equal(1, PlayerPrefs.GetInt("GDPR"));
                Assert.NotNull(app.Find("UI_Mgr"));
            }
            // A second launch with the stored accept goes straight to the app.
            using (var app = new TestApp(0, data: data))
            {
                app.Run("wait 1");
                Assert.NotNull(app.Find("UI_Mgr"));
            }
            // A stored value other than 1 still brings up the consent panel, since btnDecline is
            // there to click. Declining removes the key rather than storing a refusal, and the app
            // still starts.
            using (var app = new TestApp(0, beforeLoad: () => PlayerPrefs.SetInt("GDPR", 0)))
            {
                app.Run("wait 1", "click btnDecline");
                Assert.False(PlayerPrefs.HasKey("GDPR"));
                Assert.NotNull(app.Find("UI_Mgr"));
            }
        }

        [Fact]
        public void Catalogue()
        {
            string data;
            using (var app = Start())
            {
                data = app.Data;
                // db.txt records which catalogue was loaded: the release one by default, the beta
                // one through btnBeta below.
                Assert.Contains("(release)", File.ReadAllText(Path.Combine(data, "SAVEDDATA/db.txt")));
                Assert.Equal(5, UI_Mgr.instance.goMenuContainer.transform.childCount);
                Assert.NotNull(app.Find("pnlScelta/btn2D"));
                // Turning the tutorial off here is what the cached launch below relies on to show
                // no tutorial.
                app.Run("click tglTutorialOff", "click btnTutorialStart");
                Assert.Null(app.Find("pnlTutorial"));
            }
            using (var app = new TestApp(1, testEnv: true))
            {
                app.Run("wait 1", "click btnBeta");
                // The state log line is waited for so that db.txt has been written before it is
                // read.
                app.Until(() => app.Logged("SONO NELLO STATO scelta"));
                Assert.Contains("(beta)", File.ReadAllText(Path.Combine(app.Data, "SAVEDDATA/db.txt")));
            }
            string endpoint = Environment.GetEnvironmentVariable("S3_ENDPOINT");
            // The environment variable is process-wide, so the old value is saved and restored in
            // finally. Without that, every later launch in the process would fail to reach the
            // server.
            Environment.SetEnvironmentVariable("S3_ENDPOINT", "http://127.0.0.1:9");
            try
            {
                // Server unreachable: the cached catalogue, and no tutorial after "tutorialoff".
                using (var app = Start(data))
                {
                    Assert.Equal(5, UI_Mgr.instance.goMenuContainer.transform.childCount);
                    Assert.Null(app.Find("pnlTutorial"));
                }
                // A fresh launch has no cache, so it ends in the noNetwork state. isLoading is
                // also waited out so the panel and its text are in place.
                using (var app = new TestApp(1))
                {
                    app.Until(() => UI_Mgr.instance._uiState == "noNetwork" && !_InterfaceCommon.instance.isLoading);
                    Assert.NotNull(app.Find("pnlNoNetwork/btnRetry"));
                    Assert.Contains("without a working connection", app.Find("txtNetworkNoConnessione").GetComponent<TMPro.TextMeshProUGUI>().text);
                    app.Run("click btnAppQuit");
                    Assert.True(app.Host.Quit);
                }
            }
            finally { Environment.SetEnvironmentVariable("S3_ENDPOINT", endpoint); }
        }

        [Fact]
        public void Hall()
        {
            using (var app = TestApp.Hall())
            {
                // Panel names join an order number and a category with "|", and the assertion also
                // fixes their order.
                Assert.Equal(new[] { "1|HS-FEATURED", "2|HS-REGIONI", "3|HS-MARE", "4|HS-MONTAGNA", "5|HS-SORPRESA" },
                    UI_Mgr.instance.goMenuContainer.transform.Cast<Transform>().Select(t => t.name));
                foreach (string p in new[] { "1|HS-FEATURED/Item1Multi(Clone)", "2|HS-REGIONI/Item4Single(Clone)", "3|HS-MARE/Item2oSingle(Clone)",
                    "4|HS-MONTAGNA/ItemCircle(Clone)", "5|HS-SORPRESA/ItemCircle(Clone)", "2|HS-REGIONI/Item4Gallery" })
                    Assert.NotNull(app.Find(p));
                // The int argument is a number of decimal places, so any yaw that rounds to 62.5
                // passes.
                Assert.Equal(62.5f, Yaw("2|HS-REGIONI"), 1);
                // Covers and the home background, fetched and cached.
                app.Until(() => File.Exists(Path.Combine(app.Data, "WR/Contents/HS-MARE/GALLERY-SICILIA/Cover/gallery_sicilia.jpg")));
                app.Run("wait 1");
                Assert.Equal(64, app.Find("3|HS-MARE/Item1Gallery").GetComponent<Renderer>().material.mainTexture.width);
                Assert.Equal(128, app.Find("BgdPlane").GetComponent<Renderer>().sharedMaterial.mainTexture.width);
                Assert.True(File.Exists(Path.Combine(app.Data, "WR/bgd.jpg")));
                // S sorts the panels by name
                app.Run("key S");
                // The log is checked first because a failure while sorting shows up only there.
                Assert.False(app.Logged("InvalidOperationException"));
                // Assert.Equal compares the two sequences element by element, so the list must
                // already be in name order.
                Assert.Equal(MenuOrdina.instance.listaItems.Select(g => g.name).OrderBy(n => n), MenuOrdina.instance.listaItems.Select(g => g.name));
            }
        }

        [Fact]
        public void Modes()
        {
            using (var app = TestApp.Hall(vr: true))
            {
                // Starting in VR loads the cardboard device and the Gvr parts in place of the 2D
                // camera and event system.
                Assert.Equal("cardboard", VRSettings.loadedDeviceName);
                Assert.True(app.Logged("[Gvr] viewer profile"));
                Assert.NotNull(app.Find("CameraVR"));
                Assert.Null(app.Find("Camera2D"));
                Assert.NotNull(app.Find("GvrEventSystem"));
                Assert.Null(app.Find("EventSystem"));
                app.Run("click btnHallMenu");
                Assert.NotNull(app.Find("pnlHallMenu/voceInfo"));
                Assert.Null(app.Find("pnlHallMenu/voceShare_notVR"));
                // The canvas has no world camera in VR, but has one in 2D (see the later check).
                Assert.Null(app.Find("Canvas").GetComponent<Canvas>().worldCamera);
                // The top-left corner is back: the VR hall goes 2D.
                app.Run("tap 20 1060", "wait 3");
                Assert.False(UI_Mgr.instance._isVR);
                Assert.Equal("", VRSettings.loadedDeviceName);
                Assert.NotNull(app.Find("Camera2D"));
                Assert.NotNull(app.Find("EventSystem"));
                app.Run("click btnHallMenu");
                Assert.NotNull(app.Find("pnlHallMenu/voceShare_notVR"));
                Assert.NotNull(app.Find("Canvas").GetComponent<Canvas>().worldCamera);
                // The bottom-right corner switches to VR; Escape leaves VR, then quits the 2D hall.
                app.Run("tap 1900 20", "wait 3");
                Assert.True(UI_Mgr.instance._isVR);
                app.Run("key Escape", "wait 3");
                Assert.False(UI_Mgr.instance._isVR);
                // The first Escape only leaves VR; the app quits only on the second press, from
                // 2D.
                Assert.False(app.Host.Quit);
                app.Run("key Escape");
                Assert.True(app.Host.Quit);
            }
        }

        [Fact]
        public void Paging()
        {
            using (var app = TestApp.Hall())
            {
                app.Until(() => File.Exists(Path.Combine(app.Data, "WR/Contents/HS-FEATURED/GALLERY-SICILIA/Cover/gallery_sicilia.jpg")));
                app.Run("wait 1");
                // The pins are read in scene order, and the single true entry marks the current
                // page, here one of three.
                Func<bool[]> pins = () => Engine.FindActive("1|HS-FEATURED/pins/pin(Clone)").Select(g => g.GetComponent<Toggle>().isOn).ToArray();
                GameObject item = app.Find("1|HS-FEATURED/Item1Gallery");
                Material m = item.GetComponent<Renderer>().material;
                Assert.Equal(new[] { true, false, false }, pins());
                app.Run("click btnItemsUp", "wait 2");
                Assert.Equal("GALLERY-SARDEGNA", item.GetComponent<_ItemInteraction>().myItem.id);
                Assert.Equal(new[] { false, true, false }, pins());
                // The "wait 2" lets the blend finish. _Blend ends near 1 with the next cover in
                // _TexMat2, and paging back down returns it below 0.1.
                Assert.True(m.GetFloat("_Blend") > 0.9f);
                Assert.Equal(64, m.GetTexture("_TexMat2").width);
                app.Run("click btnItemsDown", "wait 2");
                Assert.Equal("GALLERY-DOLOMITI", item.GetComponent<_ItemInteraction>().myItem.id);
                Assert.Equal(new[] { true, false, false }, pins());
                Assert.True(m.GetFloat("_Blend") < 0.1f);
            }
        }

        [Fact]
        public void ItemInfo()
        {
            using (var app = TestApp.Hall(vr: true))
            {
                // The gaze fills the ring; a gallery item then opens its gallery.
                app.Run("gaze 3|HS-MARE/Item1Gallery", "wait 0.5");
                // Half a second of gaze leaves the ring partly full. The range allows for frame
                // timing, and the further second completes it and opens the gallery.
                float fill = app.Find("3|HS-MARE/Item1Gallery/imgProgressColor").GetComponent<Image>().fillAmount;
                Assert.InRange(fill, 0.3f, 0.7f);
                app.Run("wait 1");
                app.Ready("hallgallery");
                Assert.Equal("SICILIA", UI_Mgr.instance.txtGalleryTitle.text);
                app.Run("gaze Etna in eruzione/Item1Video", "wait 0.5");
                Assert.Null(app.Find("Etna in eruzione/CanvasInfoItem"));
                app.Run("wait 1");
                Assert.Equal("Etna in eruzione", app.Find("CanvasInfoItem/txtTitolo").GetComponent<Text>().text);
                // When there is not enough space, the download button is disabled.
                Assert.Contains("Not enough space", app.Find("CanvasInfoItem/txtAltreInfoSize").GetComponent<Text>().text);
                Assert.False(app.Find("CanvasInfoItem/btnItemDownload").GetComponent<Button>().interactable);
                // Its close button still takes the gaze
                app.Run("gaze", "gaze Etna in eruzione/CanvasInfoItem/btnItemClose", "wait 1.5");
                Assert.Null(app.Find("Etna in eruzione/CanvasInfoItem"));
                // An item that fits: its size, and the download and stream buttons usable.
                app.Run("gaze", "gaze Valle dei Templi/Item1Image", "wait 1.5");
                Assert.Equal("Valle dei Templi", app.Find("Valle dei Templi/CanvasInfoItem/txtTitolo").GetComponent<Text>().text);
                // An item that fits shows its size in MB and keeps its download button enabled.
                Assert.EndsWith("MB", app.Find("Valle dei Templi/CanvasInfoItem/txtAltreInfoSize").GetComponent<Text>().text);
                Assert.True(app.Find("Valle dei Templi/CanvasInfoItem/btnItemDownload").GetComponent<Button>().interactable);
            }
        }

        [Fact]
        public void Gallery()
        {
            using (var app = TestApp.Hall())
            {
                // The gallery OpenGallery opens is DOLOMITI, as the title check shows, and it
                // holds exactly these two items in this order.
                app.OpenGallery();
                Assert.Equal(new[] { "Cima delle Dolomiti", "Rifugio al tramonto" },
                    UI_Mgr.instance.goGalleryContainer.transform.Cast<Transform>().Select(t => t.name));
                Assert.NotNull(app.Find("Cima delle Dolomiti/Item1Video"));
                Assert.NotNull(app.Find("Rifugio al tramonto/Item1Image"));
                Assert.Equal("DOLOMITI", UI_Mgr.instance.txtGalleryTitle.text);
                Assert.Contains("Dolomites", UI_Mgr.instance.txtGalleryDescription.text);
                Assert.Equal(128, app.Find("BgdGalleryPlane").GetComponent<Renderer>().sharedMaterial.mainTexture.width);
                // The gallery background is fetched and then cached under WR/Bgds, beside the home
                // one in WR.
                Assert.True(File.Exists(Path.Combine(app.Data, "WR/Bgds/dolomiti_bg.jpg")));
                app.Run("click CanvasHallGalleryInfo/btnControlHome");
                // The home button returns to the hall state.
                app.Ready("hall");
            }
        }
    }
}
