/*
 * Checks hall layout and item-info rules directly against the app's singletons: hotspot and
 * gallery yaw spacing, hall-menu entries in 2D and VR, and info-panel buttons for each download
 * state. It also covers multi-item paging and blending, cover caching by version stamp, message
 * panels and language texts. Tests create TestApp instances without using blocks and read managers
 * such as MenuOrdina, GalleryOrdina and UI_Mgr, so each assertion reflects the most recently
 * started app. Where a test changes shared state (the S3 endpoint, a catalogue key or a bucket
 * object), it restores that state in finally, so other tests see the stub bucket unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RulesHall
    {
        [Fact]
        public void MenuAndGalleryOrderingAnglesForOddAndEvenCounts()
        {
            // Release: five hall hotspots, 50 * 1.25 apart, alternating sides from 0
            var app = TestApp.Hall();
            // The featured hotspot, prefixed 1|, comes first in the menu list, so the yaw sequence
            // starts at 0 with it.
            Assert.Equal("1|HS-FEATURED", MenuOrdina.instance.listaItems[0].name);
            // With a step of 50 * 1.25 = 62.5, the hotspots take 0, then plus and minus one step,
            // then plus and minus two steps.
            Rules.Yaws(new[] { 0f, 62.5f, -62.5f, 125f, -125f }, MenuOrdina.instance.listaItems);

            // Galleries: 50 apart and centred, Dolomiti's two items and Sicilia's three
            app.OpenGallery("1|HS-FEATURED");
            // Two items centred 50 apart sit at plus and minus 25; three items sit at -50, 0 and
            // 50.
            Rules.Yaws(new[] { -25f, 25f }, GalleryOrdina.instance.listaItems);
            // The test goes home and waits for the hall state before it opens another gallery.
            app.Run("click CanvasHallGalleryInfo/btnControlHome");
            app.Ready("hall");
            app.OpenGallery("3|HS-MARE");
            Assert.Equal("SICILIA", UI_Mgr.instance.txtGalleryTitle.text);
            Rules.Yaws(new[] { -50f, 0f, 50f }, GalleryOrdina.instance.listaItems);

            // The test catalogue: two hall hotspots, half a step either side of 0
            app = new TestApp(1, testEnv: true);
            // One frame runs before the click, and the test then waits for scelta, so the test
            // catalogue is loaded before its hotspots are counted.
            app.Host.Frame();
            app.Run("click btnTest");
            app.Ready("scelta");
            Assert.Equal(2, MenuOrdina.instance.listaItems.Count);
            Rules.Yaws(new[] { -31.25f, 31.25f }, MenuOrdina.instance.listaItems);
        }

        [Fact]
        public void HallMenuAnglesAndNotVREntries()
        {
            var app = TestApp.Hall();
            app.Run("click btnHallMenu");
            menuPanelMgr menu = menuPanelMgr.instance;
            string[] all = { "voceClose", "voceInfo", "voceShare_notVR", "voceQRCode_notVR", "voceDeleteAll", "voceQuit" };
            // elencoVociMenuAttive holds only the active entries, in this order; after the first
            // at 0, each entry is 12 degrees past the previous, starting from 18.
            Assert.Equal(all, menu.elencoVociMenuAttive.Select(g => g.name));
            // Angles by place among the active entries
            Rules.Yaws(new[] { 0f, 18f, 30f, 42f, 54f, 66f }, menu.elencoVociMenuAttive);

            // The corner tap switches to VR, and the test waits for the hall state before it
            // checks _isVR.
            app.Run("tap 1900 20");
            app.Ready("hall");
            Assert.True(UI_Mgr.instance._isVR);
            app.Run("click btnHallMenu");
            // In VR the two _notVR entries drop out and their buttons vanish; the angles go by
            // place, so voceDeleteAll moves from 54 to 30.
            Assert.Equal(new[] { "voceClose", "voceInfo", "voceDeleteAll", "voceQuit" }, menu.elencoVociMenuAttive.Select(g => g.name));
            Assert.Null(app.Find("btnShare"));
            Assert.Null(app.Find("btnQRCode"));
            Assert.NotNull(app.Find("btnDeleteAllCache"));
            Rules.Yaws(new[] { 0f, 18f, 30f, 42f }, menu.elencoVociMenuAttive);
        }

        /// <summary>
        /// True only when the button object exists and is interactable; a missing object counts as
        /// unusable instead of throwing.
        /// </summary>
        static bool Usable(TestApp app, string name)
        {
            GameObject g = app.Find(name);
            return g != null && g.GetComponent<Button>().interactable;
        }

        [Fact]
        public void ItemInfoButtonsForTooLargeDownloadingAndDownloaded()
        {
            var app = TestApp.Hall();
            // VID-ETNA (99999999 MB): download and stream shown but unusable, no play, a warning for size
            app.OpenGallery("3|HS-MARE");
            app.Run("click Etna in eruzione/Item1Video/btnInfo2D");
            GameObject download = app.Find("btnItemDownload");
            Assert.NotNull(download);
            // Both the Button and its _ControlInteraction are disabled, so the shown download
            // button cannot be activated through either.
            Assert.False(download.GetComponent<Button>().interactable);
            Assert.False(download.GetComponent<_ControlInteraction>().enabled);
            Assert.NotNull(app.Find("btnItemPlayStream"));
            Assert.False(Usable(app, "btnItemPlayStream"));
            Assert.Null(app.Find("btnItemPlay"));
            Assert.Null(app.Find("btnItemDelete"));
            // The size warning is one part of the extra-info text, hence Contains rather than
            // Equal.
            Assert.Contains("Not enough space for download.", app.Find("txtAltreInfo").GetComponent<Text>().text);
            app.Run("click btnItemClose", "click CanvasHallGalleryInfo/btnControlHome");
            app.Ready("hall");

            // VID-CIMA from a server that takes the request and never answers: reopened during the
            // download, play shows progress and cannot be pressed, stop is offered
            app.OpenGallery("1|HS-FEATURED");
            JSONParser.item cima = Rules.Item("VID-CIMA");
            // done is the finished-file name, the content path with _DONE before .mp4; it must not
            // exist while the download is stopped.
            string done = cima.local_content_path.Replace(".mp4", "_DONE.mp4");
            // Port 0 takes a free loopback port, and the listener never answers, so the download
            // stays in progress.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // The old endpoint is saved so that finally can restore it before this test's last,
            // real download.
            string endpoint = AmazonS3Url.instance.endpoint;
            AmazonS3Url.instance.endpoint = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port;
            try
            {
                app.Run("click Cima delle Dolomiti/Item1Video/btnInfo2D", "click btnItemDownload", "click btnItemClose",
                        "click Cima delle Dolomiti/Item1Video/btnInfo2D");
                Assert.NotNull(app.Find("btnItemPlay"));
                Assert.False(Usable(app, "btnItemPlay"));
                Assert.Null(app.Find("btnItemDownload"));
                Assert.NotNull(app.Find("btnItemStopDownload"));
                // During the download the partial file exists under the plain content path, not
                // the _DONE one.
                Assert.True(File.Exists(cima.local_content_path));

                // Stopped: the partial file is removed and the download offered again
                app.Run("click btnItemStopDownload");
                // Stopping completes after the click, so the test waits for the download button to
                // return.
                app.Until(() => app.Find("btnItemDownload") != null);
                Assert.False(File.Exists(cima.local_content_path));
                Assert.False(File.Exists(done));
                Assert.Null(app.Find("btnItemStopDownload"));
                Assert.True(Usable(app, "btnItemDownload"));
            }
            finally
            {
                AmazonS3Url.instance.endpoint = endpoint;
                silent.Stop();
            }

            // Downloaded: delete and play offered, download and stream gone
            app.Run("click btnItemDownload");
            app.Until(() => app.Find("btnItemDelete") != null);
            Assert.True(File.Exists(done));
            Assert.True(Usable(app, "btnItemPlay"));
            Assert.Null(app.Find("btnItemDownload"));
            // The stream panel disappears once a local copy exists.
            Assert.Null(app.Find("pnlStream"));
            Assert.Null(app.Find("btnItemStopDownload"));
        }

        [Fact]
        public void PagingWrapsAroundMovesThePinAndBlends()
        {
            var app = TestApp.Hall();
            Hotspot_Mgr hs = app.Find("1|HS-FEATURED/Item1Multi(Clone)").GetComponent<Hotspot_Mgr>();
            ItemMultiMaterial_Mgr item = hs.activeItem[0];
            _ItemInteraction it = item.GetComponent<_ItemInteraction>();
            Material mat = item.GetComponent<Renderer>().material;
            // Paging wraps at the number of images loaded, so wait for the two sub-covers.
            app.Until(() => item.elencoImages.Count == 3);
            // pins lists the indexes of the toggles that are on, so a single index means exactly
            // one pin is lit.
            Func<int[]> pins = () => hs.itemsPin.Select((t, i) => t.isOn ? i : -1).Where(i => i >= 0).ToArray();
            Assert.Equal(3, hs.itemsPin.Count);
            Assert.Equal(new[] { 0 }, pins());

            // A second press during the blend is ignored; the blend ends near 1
            app.Run("click btnItemsUp", "click btnItemsUp");
            Assert.Equal(1, item.itemActivedID);
            Assert.Equal(new[] { 1 }, pins());
            Assert.Equal("GALLERY-SARDEGNA", it.myItem.id);
            app.Run("wait 1.2");
            // _Blend ends near 1 on this turn and near 0 on the next, so it alternates with each
            // page turn.
            Assert.InRange(mat.GetFloat("_Blend"), 0.9f, 1f);

            app.Run("click btnItemsUp", "wait 1.2");
            Assert.Equal(2, item.itemActivedID);
            Assert.InRange(mat.GetFloat("_Blend"), 0f, 0.1f);

            // Past the last image back to the first, and back again with down
            app.Run("click btnItemsUp", "wait 1.2");
            Assert.Equal(0, item.itemActivedID);
            Assert.Equal(new[] { 0 }, pins());
            Assert.Equal("GALLERY-DOLOMITI", it.myItem.id);
            Assert.InRange(mat.GetFloat("_Blend"), 0.9f, 1f);

            // Awake resets the blend: a copy of the item as it is now starts at 0
            GameObject copy = UnityEngine.Object.Instantiate(item.gameObject);
            Assert.Equal(0f, copy.GetComponent<Renderer>().material.GetFloat("_Blend"));
            UnityEngine.Object.Destroy(copy);

            // Down from 0 wraps to the last index, 2.
            app.Run("click btnItemsDown", "wait 1.2");
            Assert.Equal(2, item.itemActivedID);
            Assert.Equal(new[] { 2 }, pins());
            Assert.Equal("GALLERY-SICILIA", it.myItem.id);

            // A multi-scroll panel of fifteen items deals them to its four slots in turn
            string key = "db/release/db.json";
            // The release catalogue is read from the local stub, extended, and uploaded under the
            // same key, so the next TestApp.Hall loads the extended version.
            JsonNode db = JsonNode.Parse(File.ReadAllText(Rules.Bucket(key)));
            // The clone of hotspot 1 keeps a valid shape; only id, type and resources change.
            JsonNode many = db["hotspots"][1].DeepClone();
            many["id"] = "HS-MOLTI";
            many["type"] = "multi-scroll";
            JsonArray items = new JsonArray();
            for (int i = 0; i < 15; i++)
            {
                JsonNode g = many["resources"][0].DeepClone();
                g["id"] = "GALLERY-N" + i;
                // Priorities 1 to 15 keep the items in order N0 to N14.
                g["priority"] = (i + 1).ToString();
                items.Add(g);
            }
            many["resources"] = items;
            db["hotspots"].AsArray().Add(many);
            Rules.Put(key, System.Text.Encoding.UTF8.GetBytes(db.ToJsonString()));
            try
            {
                app = TestApp.Hall();
                hs = app.Find("2|HS-MOLTI/Item4Multi(Clone)").GetComponent<Hotspot_Mgr>();
                // Fifteen items dealt in turn to four slots give 4, 4, 4 and 3, and slot 1
                // receives N1, N5, N9 and N13.
                Assert.Equal(new[] { 4, 4, 4, 3 }, hs.myItemInteraction.Select(s => s.myItems.Count));
                Assert.Equal(new[] { "GALLERY-N1", "GALLERY-N5", "GALLERY-N9", "GALLERY-N13" }, hs.myItemInteraction[1].myItems.Select(s => s.id));
                Assert.Equal(4, hs.itemsPin.Count);
            }
            finally
            {
                // The server copy is restored from the local stub even if an assertion fails.
                Rules.Put(key, File.ReadAllBytes(Rules.Bucket(key)));
            }
        }

        [Fact]
        public void CoverCacheHonoursItsVersionStamp()
        {
            var app = TestApp.Hall();
            string cover = Rules.Item("GALLERY-DOLOMITI").local_cover_path;
            // A cover counts as cached when its file exists and the preference keyed by its path
            // holds 1.
            app.Until(() => File.Exists(cover) && PlayerPrefs.GetString(cover, "") == "1");
            Assert.Equal(File.ReadAllBytes(Rules.Bucket("content/covers/gallery_dolomiti.jpg")), File.ReadAllBytes(cover));
            DateTime old = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The old write time marks the file, so the next runs can tell whether it was
            // rewritten.
            File.SetLastWriteTimeUtc(cover, old);

            // Same stamp: the cover is shown from the cached file, which is left alone
            app = TestApp.Hall(data: app.Data);
            Material mat = app.Find("1|HS-FEATURED/Item1Multi(Clone)/Item1Gallery").GetComponent<Renderer>().material;
            // Waiting for the texture plus one more second gives any rewrite time to happen before
            // the time check.
            app.Until(() => mat.GetTexture("_MainTex") != null);
            app.Run("wait 1");
            Assert.Equal(old, File.GetLastWriteTimeUtc(cover));

            // Another stamp: fetched and written again, with the catalogue's stamp stored
            app = TestApp.Hall(data: app.Data, beforeLoad: () => PlayerPrefs.SetString(cover, "0"));
            app.Until(() => File.Exists(cover) && File.GetLastWriteTimeUtc(cover) > old && PlayerPrefs.GetString(cover, "") == "1");

            // A cover the server does not have: nothing is cached, so the next run asks again
            string key = "content/covers/gallery_roma.jpg";
            // The cover is deleted from the stub server over HTTP and put back from the local copy
            // in finally.
            Rules.Http.DeleteAsync(Rules.S3 + "/vrapp/" + key).Result.EnsureSuccessStatusCode();
            try
            {
                app = TestApp.Hall();
                string roma = Rules.Item("GALLERY-ROMA").local_cover_path;
                string toscana = Rules.Item("GALLERY-TOSCANA").local_cover_path;
                // Toscana's cover arriving shows that downloads have run, and the extra second
                // covers Roma's attempt; neither the Roma file nor its preference key is left.
                app.Until(() => File.Exists(toscana));
                app.Run("wait 1");
                Assert.False(File.Exists(roma));
                Assert.False(PlayerPrefs.HasKey(roma));
            }
            finally
            {
                Rules.Put(key, File.ReadAllBytes(Rules.Bucket(key)));
            }
        }

        [Fact]
        public void MessagesOkAndYesNoShowTheirButtons()
        {
            var app = new TestApp(1);
            app.Ready("scelta");
            // Type 0 is the OK message and type 1 the yes/no one; the text argument can be left
            // out, as the second call shows.
            UI_Mgr.instance.ShowMessage(0, "Title", "Text");
            Assert.Equal("Title", app.Find("pnlMESSAGS3D/txtTitle").GetComponent<TextMeshProUGUI>().text);
            Assert.NotNull(app.Find("btnMessageOk"));
            Assert.Null(app.Find("btnMessageYes"));
            Assert.Null(app.Find("imgTimeout"));
            app.Run("click btnMessageOk");
            Assert.Null(app.Find("pnlMESSAGS3D"));

            UI_Mgr.instance.ShowMessage(1, "Sure?");
            Assert.NotNull(app.Find("btnMessageYes"));
            Assert.NotNull(app.Find("btnMessageNo"));
            Assert.Null(app.Find("btnMessageOk"));
            app.Run("click btnMessageNo");
        }

        [Fact]
        public void LanguageTextsForIdsZeroToThree()
        {
            var app = new TestApp(1);
            app.Ready("scelta");
            Languages l = Languages.instance;
            // texts reads a fixed set of label fields, some as array elements, so each
            // ChangeLanguage is checked across the UI at once.
            Func<string[]> texts = () => new[] { l.txtConfermaUscita.text, l.txtSi[0].text, l.txtPNo[1].text, l.txtNetworkRiprova.text,
                                                 l.txtTutorialInizia.text, l.txtConfermaEliminazioneFile[0].text };
            string[] english = { "Are you sure you want to leave?", "YES", "NO", "Retry", "Start", "Are you sure you want to erase\nthis content?" };
            Assert.Equal(english, texts());
            // Id 0 gives Italian and id 1 gives back the English of start-up; ids 2 and 3 leave
            // every label empty.
            l.ChangeLanguage(0);
            Assert.Equal(new[] { "Sei sicuro di voler uscire?", "SI", "NO", "RIPROVA", "INIZIA", "Sei sicuro di voler eliminare\nquesto contenuto?" }, texts());
            l.ChangeLanguage(1);
            Assert.Equal(english, texts());
            foreach (int id in new[] { 2, 3 })
            {
                l.ChangeLanguage(id);
                Assert.All(texts(), t => Assert.Equal("", t));
            }
        }
    }
}
