// The app's three scenes, built in code as the Unity scenes hold them: the objects, their
// components, every field the scripts read, the UI wired to the methods a scene wires it to, and
// blank placeholder art. Prefabs sit under an inactive holder, so only their clones run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VRStandardAssets.Menu;
using VRStandardAssets.Utils;

namespace Host
{
    /// <summary>
    /// Builds the three scenes in code. Each builder is registered by index and run by SceneManager
    /// when that scene loads. The builders with a head-tracked camera store it in Head.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The head-tracked camera that the host's look command turns.</summary>
        public static Transform Head;

        /// <summary>
        /// The indices are the ones AppHost.Load takes. testEnv is captured for the app scene,
        /// where it reaches UI_Mgr.
        /// </summary>
        public static void Register(bool testEnv)
        {
            SceneManager.Register(0, BuildConsent);
            SceneManager.Register(1, () => BuildApp(testEnv));
            SceneManager.Register(2, BuildTools);
        }

        // ---------------------------------------------------------------- helpers

        static GameObject Go(string name, Transform parent, bool active = true)
        {
            // worldPositionStays false keeps the object's local pose under its new parent.
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent, false);
            g.SetActive(active);
            return g;
        }

        /// <summary>
        /// Same as Go but with a RectTransform, for UI objects.
        /// </summary>
        static GameObject Ui(string name, Transform parent, bool active = true)
        {
            var g = new GameObject(name, typeof(RectTransform));
            if (parent != null) g.transform.SetParent(parent, false);
            g.SetActive(active);
            return g;
        }

        static void Set(object target, string field, object value)
        {
            // Looks up public and non-public instance fields by name, so fields such as UI_Mgr's
            // isTest can be set. An unknown name makes GetField return null, and the SetValue call
            // then throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// A named blank texture, 4x4 unless a size is given.
        /// </summary>
        static Texture2D Tex(string name, int w = 4, int h = 4) { return new Texture2D(w, h) { name = name }; }
        /// <summary>
        /// The sprite covers the whole 4x4 texture with a centred pivot; the name is carried by its
        /// texture.
        /// </summary>
        static Sprite Spr(string name) { return Sprite.Create(Tex(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)); }

        static Text Txt(string name, Transform parent, string text = "")
        {
            Text t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        static TextMeshProUGUI Tmp(string name, Transform parent, string text = "")
        {
            TextMeshProUGUI t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
            t.text = text;
            return t;
        }

        static Image Img(string name, Transform parent, Sprite sprite = null, bool active = true)
        {
            Image i = Ui(name, parent, active).AddComponent<Image>();
            i.sprite = sprite;
            return i;
        }

        static Renderer Rend(string name, Transform parent, Material material)
        {
            Renderer r = Go(name, parent).AddComponent<Renderer>();
            r.sharedMaterial = material;
            return r;
        }

        /// <summary>An image with a Button whose onClick calls target.method(args).</summary>
        static GameObject Btn(string name, Transform parent, UnityEngine.Object target, string method, params object[] args)
        {
            // The image's sprite is named after the button, so show lists the button under that
            // name.
            GameObject g = Img(name, parent, Spr(name)).gameObject;
            // A persistent listener carries its arguments: OnBtn_TestSelection is called with 0, 1
            // or 2 depending on the button.
            g.AddComponent<Button>().onClick.AddPersistentListener(target, method, args);
            return g;
        }

        /// <summary>What the gaze pointer calls on entering and leaving: each method with true, then false.</summary>
        static void OnGaze(GameObject g, params KeyValuePair<UnityEngine.Object, string>[] calls)
        {
            // Reuses an existing EventTrigger, so a second OnGaze adds to the first.
            // btnMenuControl relies on this to get both SetOver and SetOverMenu.
            EventTrigger trigger = g.GetComponent<EventTrigger>() ?? g.AddComponent<EventTrigger>();
            // Two entries per object: PointerEnter calls each method with true and PointerExit
            // with false; AppHost.Gaze fires them.
            foreach (bool over in new[] { true, false })
            {
                var e = new EventTrigger.Entry { eventID = over ? EventTriggerType.PointerEnter : EventTriggerType.PointerExit };
                foreach (var c in calls) e.callback.AddPersistentListener(c.Key, c.Value, over);
                trigger.triggers.Add(e);
            }
        }

        static KeyValuePair<UnityEngine.Object, string> Call(UnityEngine.Object target, string method)
        {
            return new KeyValuePair<UnityEngine.Object, string>(target, method);
        }

        /// <summary>A _ControlInteraction button: named as Action() dispatches, its Button wired to its
        /// OnBtn_ handler, a progress ring that the gaze fills through SetOver.</summary>
        static _ControlInteraction Ctrl(string name, Transform parent, string handler, params object[] args)
        {
            GameObject g = Img(name, parent, Spr(name)).gameObject;
            _ControlInteraction c = g.AddComponent<_ControlInteraction>();
            // The button's onClick calls the named handler on the _ControlInteraction itself, with
            // any args.
            g.AddComponent<Button>().onClick.AddPersistentListener(c, handler, args);
            // The ring background and ring are child images that show as "ringBgd" and "ring"
            // under the button.
            c.imgProgressBgd = Img("ringBgd", g.transform, Spr("ring"));
            c.imgProgressColor = Img("ring", g.transform, Spr("ring"));
            // Two sprites per button, named with _on first and _off second.
            c.imgButton = new[] { Spr(name + "_on"), Spr(name + "_off") };
            // Gazing calls SetOver(true) on entering and SetOver(false) on leaving.
            OnGaze(g, Call(c, "SetOver"));
            return c;
        }

        static void Wire(Slider s, UnityEngine.Object target, string changed, string down = null, string up = null)
        {
            // onValueChanged fires when AppHost.Slide sets the value.
            s.onValueChanged.AddPersistentListener(target, changed);
            // Without a down handler no EventTrigger is added, so sliding such a slider fires no
            // press events.
            if (down == null) return;
            EventTrigger t = s.gameObject.AddComponent<EventTrigger>();
            var d = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
            d.callback.AddPersistentListener(target, down);
            var u = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
            u.callback.AddPersistentListener(target, up);
            // PointerDown is added before PointerUp; Slide fires them by type, one before and one
            // after the value change.
            t.triggers.Add(d);
            t.triggers.Add(u);
        }

        // ---------------------------------------------------------------- scene 0: consent

        static void BuildConsent()
        {
            GameObject canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
            // scene_mgr receives the two consent buttons and the splash panel.
            scene_mgr mgr = Go("SceneMgr", null).AddComponent<scene_mgr>();
            Go("FireBase_Analytics", null).AddComponent<FireBase_Analytics>();
            GameObject consent = Ui("pnlConsent", canvas.transform);
            Txt("txtConsent", consent.transform, "Consent to anonymous usage statistics?");
            // Accept calls OnBtn_Activate and Decline calls OnBtn_DeActivate on scene_mgr.
            Btn("btnAccept", consent.transform, mgr, "OnBtn_Activate");
            Btn("btnDecline", consent.transform, mgr, "OnBtn_DeActivate");
            mgr.pnlSplash = Img("pnlSplash", canvas.transform, Spr("splash")).gameObject;
        }

        // ---------------------------------------------------------------- scene 2: tools

        static void BuildTools()
        {
            main m = Go("Main", null).AddComponent<main>();
            // When S3_ENDPOINT is set, the tools scene's video uri points at that server;
            // otherwise main keeps its own value.
            string endpoint = Environment.GetEnvironmentVariable("S3_ENDPOINT");
            if (!string.IsNullOrEmpty(endpoint)) m.uri = endpoint + "/vrapp/content/videos/laguna_hd.mp4";
            Go("VR_Test", null).AddComponent<VR_Test>();
            GameObject canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
            Txt("TextMover", canvas.transform, "Drag me").gameObject.AddComponent<TextMover>();

            GameObject rig = Go("CameraRig", null);
            GameObject pivot = Go("Pivot", rig.transform);
            GameObject cam = Go("Camera", pivot.transform);
            cam.AddComponent<Camera>();
            // The scroll component sits on the rig and gets the pivot and the camera it turns.
            VR2DCameraScroll scroll = rig.AddComponent<VR2DCameraScroll>();
            scroll.pivotCamera2D = pivot.transform;
            scroll.camera = cam.transform;
            // In this scene the look command turns this camera.
            Head = cam.transform;

            GameObject plane = Go("WebcamPlane", null);
            plane.AddComponent<Renderer>().sharedMaterial = new Material("webcam");
            WebcamGrab grab = plane.AddComponent<WebcamGrab>();
            // btnStartCamera calls StartCamera on the plane's WebcamGrab.
            Btn("btnStartCamera", canvas.transform, grab, "StartCamera");

            GameObject menu = Go("MenuButton", null);
            menu.AddComponent<Collider>();
            VRInteractiveItem item = menu.AddComponent<VRInteractiveItem>();
            MenuButton button = menu.AddComponent<MenuButton>();
            // Both fields are set through Set, which also reaches non-public fields; "App" is the
            // scene name the button is given to load.
            Set(button, "m_InteractiveItem", item);
            Set(button, "m_SceneToLoad", "App");
            Go("QuitMe", null).AddComponent<QuitMe>();
            Go("Hall", null).AddComponent<_HallInteraction>();
        }

        // ---------------------------------------------------------------- scene 1: the app

        static void BuildApp(bool testEnv)
        {
            // The hall menu's entries are read in its Start, which runs before UI_Mgr's first state
            // change hides the menu.
            GameObject pnlHallMenu = Ui("pnlHallMenu", null);
            // menuPanelMgr is added before UI_Mgr exists; the panel is moved under pnlHall later
            // in this method.
            pnlHallMenu.AddComponent<menuPanelMgr>();

            UI_Mgr ui = Go("UI_Mgr", null).AddComponent<UI_Mgr>();
            // Only UI_Mgr gets testEnv; JSONParser's own flag is always turned off.
            Set(ui, "isTest", testEnv);
            JSONParser parser = Go("JSONParser", null).AddComponent<JSONParser>();
            parser.isTest = false;
            AmazonS3Url s3 = Go("AmazonS3Url", null).AddComponent<AmazonS3Url>();
            string endpoint = Environment.GetEnvironmentVariable("S3_ENDPOINT");
            // The endpoint is taken from S3_ENDPOINT only when it is set; the bucket matches the
            // "/vrapp/" path the tools scene uses.
            if (!string.IsNullOrEmpty(endpoint)) s3.endpoint = endpoint;
            s3.bucket = "vrapp";
            s3.accessKeyId = "S3RVER";
            s3.secretKey = "S3RVER";
            Go("VRDeviceManager", null).AddComponent<VRDeviceManager>();

            // Item-type icons in the order video, photosphere, gallery.
            ui.imgItemType = new[] { Spr("video"), Spr("photosphere"), Spr("gallery") };
            ui.imgInfoCover = new[] { Spr("cover-placeholder") };
            ui.imgTransparent = Spr("transparent");
            ui.imgLogo = Tex("logo", 64, 64);
            ui.imgBgdDefault = Tex("bgd-default", 16, 8);
            ui.mtHomeBgd = new Material("HomeBgd");
            ui.mtHomeBgdSfera = new Material("HomeBgdSfera");
            ui.mtHomeBgdGallery = new Material("HomeBgdGallery");
            ui.mtHomeBgdGallerySfera = new Material("HomeBgdGallerySfera");

            // Cameras and event systems
            ui.goCamera2D = Go("Camera2D", null);
            ui.goMainCamera2D = Go("MainCamera2D", ui.goCamera2D.transform);
            ui.goMainCamera2D.AddComponent<Camera>();
            VR2DCameraMouse look = ui.goMainCamera2D.AddComponent<VR2DCameraMouse>();
            // CameraVR starts inactive, so at load only the 2D camera runs.
            ui.goCameraVR = Go("CameraVR", null, false);
            ui.goCameraVR.AddComponent<VRTrackingReset>();
            ui.goCameraVR.AddComponent<CardBoardSettings>();
            ui.goMainCameraVR = Go("MainCameraVR", ui.goCameraVR.transform);
            ui.goMainCameraVR.AddComponent<Camera>();
            // In this scene the look command turns the VR camera, not the 2D one.
            Head = ui.goMainCameraVR.transform;
            // The reticle rides on the VR camera as its child.
            ui.goRecticle = Rend("Reticle", ui.goMainCameraVR.transform, new Material("Reticle")).gameObject;
            ui.goEventSystem = Go("EventSystem", null);
            ui.goEventSystem.AddComponent<EventSystem>();
            ui.goGvrEventSystem = Go("GvrEventSystem", null);
            // Two EventSystems are built, one for each camera mode, and UI_Mgr holds both objects.
            ui.goGvrEventSystem.AddComponent<EventSystem>();

            // The managers come first because the canvas wiring below fills Languages' text fields
            // and the message manager's parts.
            Managers managers = BuildManagers(ui);

            // The 2D canvas
            ui.Canvas = Ui("Canvas", null);
            ui.Canvas.AddComponent<Canvas>();
            ui.Canvas.AddComponent<_CanvasUpdate>();
            Transform canvas = ui.Canvas.transform;
            ui.txtVersion = Txt("txtVersion", canvas);
            ui.pnlScelta = Ui("pnlScelta", canvas);
            Btn("btn2D", ui.pnlScelta.transform, ui, "OnBtn_SceltaSelect2D");
            Btn("btnVR", ui.pnlScelta.transform, ui, "OnBtn_SceltaSelectVR");
            Btn("btnQR", ui.pnlScelta.transform, ui, "OnBtn_SceltaSelectQR");
            // The no-network message sits inside the mode choice panel, with Retry and Quit
            // buttons whose labels Languages fills.
            ui.goMessageNetwork = Ui("pnlNoNetwork", ui.pnlScelta.transform);
            Transform net = ui.goMessageNetwork.transform;
            managers.lang.txtNetworkMancanzaConnessione = Tmp("txtNetworkMancanzaConnessione", net);
            managers.lang.txtNetworkNoConnessione = Tmp("txtNetworkNoConnessione", net);
            managers.lang.txtNetworkRiprova = Tmp("txtNetworkRiprova", Btn("btnRetry", net, ui, "OnBtn_RetryInitApp").transform);
            managers.lang.txtNetworkChiudi = Tmp("txtNetworkChiudi", Btn("btnAppQuit", net, ui, "OnBtn_AppQuit").transform);

            ui.goTestSelect = Ui("pnlTestSelect", canvas);
            // The three test selection buttons pass 0, 1 and 2.
            Btn("btnTest", ui.goTestSelect.transform, ui, "OnBtn_TestSelection", 0);
            Btn("btnBeta", ui.goTestSelect.transform, ui, "OnBtn_TestSelection", 1);
            Btn("btnRelease", ui.goTestSelect.transform, ui, "OnBtn_TestSelection", 2);

            BuildTutorial(ui, managers.lang, canvas);

            ui.pnlLoading = Ui("pnlLoading", canvas);
            ui.pnlLoading.AddComponent<RotatePanorama>();
            Img("imgSpinner", ui.pnlLoading.transform, Spr("spinner")).gameObject.AddComponent<RotateUI>();
            Image dots = Img("imgDots", ui.pnlLoading.transform, Spr("dots0"));
            // The dots cycle through four sprites, dots0 to dots3.
            dots.gameObject.AddComponent<loadingPointsUI>().imgSprites = new List<Sprite> { Spr("dots0"), Spr("dots1"), Spr("dots2"), Spr("dots3") };

            ui.pnlHall = Ui("pnlHall", canvas);
            ui.goBtnHallMenu = Ctrl("btnHallMenu", ui.pnlHall.transform, "OnBtn_HallMenu").gameObject;
            ui.pnlHallMenu = pnlHallMenu;
            // The menu built at the start is moved under pnlHall with its local pose kept.
            pnlHallMenu.transform.SetParent(ui.pnlHall.transform, false);
            // Each menu entry sits in its own "voce" holder; two holders carry _notVR in their
            // names.
            Ctrl("btnHallMenuClose", Ui("voceClose", pnlHallMenu.transform).transform, "OnBtn_HallMenuClose");
            Ctrl("btnInfo", Ui("voceInfo", pnlHallMenu.transform).transform, "OnBtn_HallInfo");
            Ctrl("btnShare", Ui("voceShare_notVR", pnlHallMenu.transform).transform, "OnBtn_HallShare");
            Ctrl("btnQRCode", Ui("voceQRCode_notVR", pnlHallMenu.transform).transform, "OnBtn_HallQRCode");
            Ctrl("btnDeleteAllCache", Ui("voceDeleteAll", pnlHallMenu.transform).transform, "OnBtn_HallDeleteAllCache");
            Ctrl("btnQuit", Ui("voceQuit", pnlHallMenu.transform).transform, "OnBtn_HallQuit");
            ui.txtX = Txt("txtX", canvas);
            // The pause image and the black cover start inactive.
            ui.goImgPause = Img("imgPause", canvas, Spr("pause"), false).gameObject;
            managers.common.imgBlack = Img("imgBlack", canvas, Spr("black"), false);

            // The HUD that follows the head, with the 2D/VR corner switch
            ui.goHud = Go("Hud", null);
            canvasRotataion hudRotation = ui.goHud.AddComponent<canvasRotataion>();
            ui.img2D = Img("img2D", ui.goHud.transform, Spr("2D")).gameObject;
            ui.imgVR = Img("imgVR", ui.goHud.transform, Spr("VR")).gameObject;
            Txt("txtFPS", ui.goHud.transform).gameObject.AddComponent<VRFPSCounter>();
            // imgVRProfile is built at the scene root, not under the HUD.
            ui.imgVRProfile = Img("imgVRProfile", null, Spr("vr-profile")).gameObject;

            // Info panel, confirmations, messages
            ui.CanvasInfo = Go("CanvasInfo", null);
            ui.pnlInfoCOMMON3D = Ui("pnlInfoCOMMON3D", ui.CanvasInfo.transform);
            ui.pnlInfoCOMMON = Ui("pnlInfoCOMMON", ui.pnlInfoCOMMON3D.transform);
            managers.lang.txtInfoSottotitolo = Txt("txtInfoSottotitolo", ui.pnlInfoCOMMON.transform);
            managers.lang.txtInfoDescrizione = Tmp("txtInfoDescrizione", ui.pnlInfoCOMMON.transform);
            Ctrl("btnBack", ui.pnlInfoCOMMON.transform, "OnBtn_HallInfoClose");
            // The 2D mouse look gets the info canvas as its only goExculder entry.
            look.goExculder = new[] { ui.CanvasInfo };

            ui.pnlHomeQuitConf = Ui("pnlHomeQuitConf", null);
            managers.lang.txtConfermaUscita = Tmp("txtConfermaUscita", ui.pnlHomeQuitConf.transform);
            Text quitYes = Txt("txtSi", Ctrl("btnQuitYES", ui.pnlHomeQuitConf.transform, "OnBtn_HallQuitYes").transform);
            Text quitNo = Txt("txtNo", Ctrl("btnQuitNO", ui.pnlHomeQuitConf.transform, "OnBtn_HallQuitNo").transform);
            // Languages takes the quit confirmation's yes and no labels as one-element arrays of
            // legacy Text.
            managers.lang.txtSi = new[] { quitYes };
            managers.lang.txtNo = new[] { quitNo };
            ui.pnlHomeDeleteConf = Ui("pnlHomeDeleteConf", null);
            managers.lang.txtConfermaEliminazione = Tmp("txtConfermaEliminazione", ui.pnlHomeDeleteConf.transform);
            // The delete confirmation uses TextMeshPro labels; delYes and delNo join txtPSi and
            // txtPNo below.
            TextMeshProUGUI delYes = Tmp("txtSi", Ctrl("btnDeleteAllYES", ui.pnlHomeDeleteConf.transform, "OnBtn_HallDeleteAllYes").transform);
            TextMeshProUGUI delNo = Tmp("txtNo", Ctrl("btnDeleteAllNO", ui.pnlHomeDeleteConf.transform, "OnBtn_HallDeleteAllNo").transform);

            ui.pnlMESSAGS3D = Ui("pnlMESSAGS3D", null);
            ui.pnlMESSAGS3D.AddComponent<panel2dVRMgr>();
            _MessagesMgr msg = managers.messages;
            Transform box = ui.pnlMESSAGS3D.transform;
            msg.pnlMessage = ui.pnlMESSAGS3D;
            msg.txtTitle = Tmp("txtTitle", box);
            msg.txtDescription = Tmp("txtDescription", box);
            // All three message buttons call UI_Mgr's HideMessage.
            msg.goBtnYes = Btn("btnMessageYes", box, ui, "HideMessage");
            msg.goBtnNo = Btn("btnMessageNo", box, ui, "HideMessage");
            msg.goBtnCancel = Btn("btnMessageOk", box, ui, "HideMessage");
            msg.goImgTimeout = Ui("imgTimeout", box);
            msg.imgTimeout = Img("imgTimeoutFill", msg.goImgTimeout.transform, Spr("timeout"));
            // The yes labels of the delete confirmation and the message box are gathered into one
            // array, and likewise the no labels below.
            managers.lang.txtPSi = new[] { delYes, Tmp("txtSi", msg.goBtnYes.transform) };
            managers.lang.txtPNo = new[] { delNo, Tmp("txtNo", msg.goBtnNo.transform) };
            managers.lang.txtConfermaEliminazioneFile = new List<TextMeshProUGUI>();

            // Hall, gallery, backgrounds
            ui.goMenuVR = Go("MenuVR", null);
            Img("imgLogoVR", ui.goMenuVR.transform, Spr("logo"));
            ui.goMenuContainer = Go("MenuContainer", null);
            ui.goMenuContainer.AddComponent<MenuOrdina>().type = 0;
            ui.goGalleryContainer = Go("GalleryContainer", null);
            ui.goGalleryContainer.AddComponent<GalleryOrdina>();
            ui.goResourcesContainer = Go("ResourcesContainer", null);
            ui.goCanvasHallPivot = Go("CanvasHallPivot", null);
            Img("imgHallTitle", ui.goCanvasHallPivot.transform, Spr("hall-title"));
            ui.goCanvasHallGalleryPivot = Go("CanvasHallGalleryPivot", null);
            ui.goCanvasHallGalleryInfo = Go("CanvasHallGalleryInfo", null);
            ui.txtGalleryTitle = Tmp("txtGalleryTitle", ui.goCanvasHallGalleryInfo.transform);
            ui.txtGalleryDescription = Tmp("txtGalleryDescription", ui.goCanvasHallGalleryInfo.transform);
            Ctrl("btnControlHome", ui.goCanvasHallGalleryInfo.transform, "OnBtn_ControlHome");
            ui.goBgd = Go("Bgd", null);
            // The background renderers share the very Material objects that UI_Mgr holds.
            Rend("BgdPlane", ui.goBgd.transform, ui.mtHomeBgd);
            Rend("BgdSphere", ui.goBgd.transform, ui.mtHomeBgdSfera);
            ui.goBgdGallery = Go("BgdGallery", null);
            Rend("BgdGalleryPlane", ui.goBgdGallery.transform, ui.mtHomeBgdGallery);
            Rend("BgdGallerySphere", ui.goBgdGallery.transform, ui.mtHomeBgdGallerySfera);

            BuildPlayers(ui, managers);

            // QR code camera
            ui.goWebcamPlane = Ui("WebcamPlane", null);
            RawImage raw = ui.goWebcamPlane.AddComponent<RawImage>();
            // WebcamTextureFix is given the RawImage on the same object.
            ui.goWebcamPlane.AddComponent<WebcamTextureFix>().rawimage = raw;
            ui.goWebcamPlaneVR = Go("WebcamPlaneVR", null);

            // Nine item-panel prefabs
            Transform prefabs = Go("Prefabs", null, false).transform;
            // Slot counts are 1, 4 or 2. Only the Multi panels get the item list and paging
            // buttons that Panel adds when scroll is true.
            ui.goItem1Single = Panel("Item1Single", prefabs, 1, false);
            ui.goItem1Multi = Panel("Item1Multi", prefabs, 1, true);
            ui.goItem4Single = Panel("Item4Single", prefabs, 4, false);
            ui.goItem4Multi = Panel("Item4Multi", prefabs, 4, true);
            ui.goItemCircle = Panel("ItemCircle", prefabs, 1, false);
            ui.goItem2vMulti = Panel("Item2vMulti", prefabs, 2, true);
            ui.goItem2oMulti = Panel("Item2oMulti", prefabs, 2, true);
            ui.goItem2vSingle = Panel("Item2vSingle", prefabs, 2, false);
            ui.goItem2oSingle = Panel("Item2oSingle", prefabs, 2, false);
            // The HUD rotation is restricted by the info canvas, the same object the mouse look
            // excludes.
            hudRotation.goRestrictions = new[] { ui.CanvasInfo };
        }

        /// <summary>
        /// Holds the manager components that later wiring needs to reach.
        /// </summary>
        class Managers
        {
            public Languages lang;
            public _MessagesMgr messages;
            public _InterfaceCommon common;
            public VCR_Mgr vcr;
        }

        static Managers BuildManagers(UI_Mgr ui)
        {
            // All managers live as components on one Managers object.
            GameObject g = Go("Managers", null);
            var m = new Managers();
            m.lang = g.AddComponent<Languages>();
            m.messages = g.AddComponent<_MessagesMgr>();
            m.common = g.AddComponent<_InterfaceCommon>();
            SoundsMgr sounds = g.AddComponent<SoundsMgr>();
            sounds.sndClick = Go("sndClick", g.transform).AddComponent<AudioSource>();
            g.AddComponent<FireBase_Analytics>();
            g.AddComponent<OneSignalService>();
            ZipExpander zip = g.AddComponent<ZipExpander>();
            // ZipExpander is given a folder name and a zip file name.
            zip.folderName = "Bundle";
            zip.fileName = "bundle.zip";
            m.vcr = g.AddComponent<VCR_Mgr>();
            // Two MediaPlayers on separate children: one for VCR_Mgr and one for Video4K_Mgr.
            m.vcr._mediaPlayer = Go("MediaPlayer", g.transform).AddComponent<MediaPlayer>();
            g.AddComponent<Video4K_Mgr>()._mediaPlayer = Go("MediaPlayer4K", g.transform).AddComponent<MediaPlayer>();
            return m;
        }

        static void BuildTutorial(UI_Mgr ui, Languages lang, Transform canvas)
        {
            ui.goTutorial = Ui("pnlTutorial", canvas);
            MenuScroll scroll = ui.goTutorial.AddComponent<MenuScroll>();
            scroll.itemsContainer = (RectTransform)Ui("pages", ui.goTutorial.transform).transform;
            GameObject dots = Ui("dots", ui.goTutorial.transform);
            // The page dots share one ToggleGroup, which MenuScroll holds.
            scroll.tglGroup = dots.AddComponent<ToggleGroup>();
            // Three tutorial pages, each with a matching dot toggle.
            for (int i = 1; i <= 3; i++)
            {
                Img("page" + i, scroll.itemsContainer, Spr("tutorial" + i));
                Toggle dot = Ui("dot" + i, dots.transform).AddComponent<Toggle>();
                dot.group = scroll.tglGroup;
            }
            Toggle off = Ui("tglTutorialOff", ui.goTutorial.transform).AddComponent<Toggle>();
            lang.txtTutorialStopTutorial = Tmp("txtTutorialStopTutorial", off.transform);
            // btnTutorialStart passes the tglTutorialOff toggle to OnBtn_TutorialOff.
            lang.txtTutorialInizia = Txt("txtTutorialInizia", Btn("btnTutorialStart", ui.goTutorial.transform, ui, "OnBtn_TutorialOff", off).transform);
        }

        static void BuildPlayers(UI_Mgr ui, Managers m)
        {
            VCR_Mgr vcr = m.vcr;
            ui.goPlayerVR = Go("PlayerVR", null);
            Transform player = ui.goPlayerVR.transform;
            ui.goPlayerVideo = Go("PlayerVideo", player);
            Rend("VideoSphere", ui.goPlayerVideo.transform, new Material("Video"));
            ui.goPlayerImage = Go("PlayerImage", player);
            // The photo sphere's renderer object is kept on UI_Mgr as goSpheraImage.
            ui.goSpheraImage = Rend("SphereImage", ui.goPlayerImage.transform, new Material("Sphere")).gameObject;

            // The 2D player's bar
            Transform bar = Ui("pnlControls2D", ui.goPlayerVideo.transform).transform;
            Btn("btnPlay2D", bar, vcr, "OnPlayButton");
            Btn("btnPause2D", bar, vcr, "OnPauseButton");
            Btn("btnRewind2D", bar, vcr, "OnRewindButton");
            // Fast forward, rewind and normal call SetPlaybackRate with 2, -2 and 1.
            Btn("btnFFW2D", bar, vcr, "SetPlaybackRate", 2f);
            Btn("btnBBW2D", bar, vcr, "SetPlaybackRate", -2f);
            Btn("btnNormal2D", bar, vcr, "SetPlaybackRate", 1f);
            vcr._videoSeekSlider = Ui("sldSeek", bar).AddComponent<Slider>();
            // The seek slider gets press handlers through Wire; the volume slider below gets only
            // a value handler.
            Wire(vcr._videoSeekSlider, vcr, "OnVideoSeekSlider", "OnVideoSliderDown", "OnVideoSliderUp");
            vcr._audioVolumeSlider = Ui("sldVolume", bar).AddComponent<Slider>();
            Wire(vcr._audioVolumeSlider, vcr, "OnAudioVolumeSlider");
            vcr._MuteToggle = Ui("tglMute", bar).AddComponent<Toggle>();
            vcr._MuteToggle.onValueChanged.AddPersistentListener(vcr, "OnMuteChange");
            vcr._txtTimeVideo = Tmp("txtTimeVideo", bar);
            vcr._txtTimeToFinish = Tmp("txtTimeToFinish", bar);

            // The VR controls: the menu button, the control panel and the seek panel
            ui.pnlMenuControls = Ui("pnlMenuControls", player);
            _ControlInteraction menu = Ctrl("btnMenuControl", ui.pnlMenuControls.transform, "OnBtn_ControlMenu");
            menu.imgButtonMenu = Img("imgButtonMenu", menu.transform, Spr("menu-hint"));
            // OnGaze adds SetOverMenu to the trigger that Ctrl already made, so gazing here calls
            // SetOver and then SetOverMenu.
            OnGaze(menu.gameObject, Call(menu, "SetOverMenu"));
            ui.pnlControls = Ui("pnlControls", player);
            Transform ctl = ui.pnlControls.transform;
            Ctrl("btnControlHome", ctl, "OnBtn_ControlHome");
            Ctrl("btnControlPlayPause", ctl, "OnBtn_ControlPlayPause");
            Ctrl("btnControlMute", ctl, "OnBtn_ControlVolumeOnOff");
            Ctrl("btnControlVideoSeek", ctl, "OnBtn_ControlVideoSeekPanel");
            Ctrl("btnControlVideoFFW", ctl, "OnBtn_ControlVideoFFW");
            Ctrl("btnControlVideoBBW", ctl, "OnBtn_ControlVideoBBW");
            ui.pnlControlSeek = Ui("pnlControlSeek", player);
            Transform seek = ui.pnlControlSeek.transform;
            // Ten slots named "0" to "90" in steps of 10.
            for (int p = 0; p < 100; p += 10)
            {
                Transform slot = Ui(p.ToString(), seek).transform;
                _ControlInteraction b = Ctrl("btnSeekVideo", slot, "OnBtn_ControlVideoSeek");
                // Each seek button also calls vcr.OnSeekButton with its slot transform, added
                // after the OnBtn_ControlVideoSeek handler.
                b.GetComponent<Button>().onClick.AddPersistentListener(vcr, "OnSeekButton", slot);
            }
            // The seek marker starts under the first slot, "0".
            vcr.goBtnSeekVideo = Img("imgSeekMarker", seek.GetChild(0), Spr("seek-marker")).gameObject;
            Ctrl("btnControlBackToVideo", seek, "OnBtn_ControlBackToVideo");
        }

        /// <summary>An item panel: a Hotspot_Mgr with its info canvas, its items and, when it scrolls,
        /// the pins and the paging buttons.</summary>
        static GameObject Panel(string name, Transform parent, int slots, bool scroll)
        {
            GameObject root = Go(name, parent);
            Hotspot_Mgr hs = root.AddComponent<Hotspot_Mgr>();
            hs.txtTitle = Tmp("txtTitle", root.transform);
            hs.uiinfomgr = InfoCanvas(root.transform);
            hs.itemsPinContainer = Ui("pins", root.transform).transform;
            // The pin template is built inactive, with a Toggle on it.
            hs.itemPinPrefab = Ui("pin", root.transform, false);
            hs.itemPinPrefab.AddComponent<Toggle>();
            hs.myItemInteraction = new _ItemInteraction[slots];
            hs.activeItem = new List<ItemMultiMaterial_Mgr>();
            for (int i = 0; i < slots; i++)
            {
                GameObject g = Go("Item" + (i + 1), root.transform);
                // Items are centred on x in steps of 2.2. For 4 slots, i - 1.5 gives x = -3.3,
                // -1.1, 1.1, 3.3; one slot sits at 0 and two slots at -1.1 and 1.1.
                g.transform.localPosition = new Vector3((i - (slots - 1) / 2f) * 2.2f, 0, 0);
                g.AddComponent<Renderer>().sharedMaterial = new Material("ItemMulti");
                ItemMultiMaterial_Mgr mm = g.AddComponent<ItemMultiMaterial_Mgr>();
                mm.imgTrasparente = Tex("transparent");
                mm.imgSelected = Tex("selected");
                mm.imgDefault = Tex("default-cover");
                // The image list starts holding only the default cover.
                mm.elencoImages = new List<Texture2D> { mm.imgDefault };
                mm.myHP = hs;
                _ItemInteraction it = g.AddComponent<_ItemInteraction>();
                it.imgItemPlay = Img("imgItemPlay", g.transform, Spr("play"));
                it.imgProgressBgd = Img("imgProgressBgd", g.transform, Spr("ring"));
                it.imgProgressColor = Img("imgProgressColor", g.transform, Spr("ring"));
                it.btn2DContentInfo = Btn("btnInfo2D", g.transform, it, "OnBtn_ShowInfoContent").GetComponent<Button>();
                // Gazing at an item calls SetGazedAt, SetPlayMe and SetSelected with true, then
                // with false on leaving.
                OnGaze(g, Call(it, "SetGazedAt"), Call(it, "SetPlayMe"), Call(mm, "SetSelected"));
                hs.myItemInteraction[i] = it;
                // activeItem is filled only for scrolling panels; the others keep it empty.
                if (scroll) hs.activeItem.Add(mm);
            }
            if (scroll)
            {
                // The paging buttons get the panel's Hotspot_Mgr as myHS.
                Ctrl("btnItemsUp", root.transform, "OnBtn_ItemUp").myHS = hs;
                Ctrl("btnItemsDown", root.transform, "OnBtn_ItemDown").myHS = hs;
            }
            return root;
        }

        static canvasInfo_mgr InfoCanvas(Transform parent)
        {
            GameObject g = Ui("CanvasInfoItem", parent);
            canvasInfo_mgr c = g.AddComponent<canvasInfo_mgr>();
            Transform t = g.transform;
            c.imgPreview = Img("imgPreview", t);
            c.txtTitolo = Txt("txtTitolo", t);
            c.txtSottotitolo = Txt("txtSottotitolo", t);
            c.txtDescrizione = Txt("txtDescrizione", t);
            c.txtAltreInfo = Txt("txtAltreInfo", t);
            c.txtAltreInfoSize = Txt("txtAltreInfoSize", t);
            c.txtAltreInfoDuration = Txt("txtAltreInfoDuration", t);
            c.imgInfoCategory = Img("imgInfoCategory", t);
            c.txtInfoCategory = Tmp("txtInfoCategory", t);
            c.goBtnDownload = Ctrl("btnItemDownload", t, "OnBtn_ItemDownload").gameObject;
            c.goBtnPlay = Ctrl("btnItemPlay", t, "OnBtn_ItemPlay").gameObject;
            // imgBtnPlay is the play button's own Image; imgBtn4KPlay below is taken the same way.
            c.imgBtnPlay = c.goBtnPlay.GetComponent<Image>();
            c.txtDownloadProgress = Tmp("txtDownloadProgress", c.goBtnPlay.transform);
            c.pnlStream = Ui("pnlStream", t);
            c.goBtnPlayStream = Ctrl("btnItemPlayStream", c.pnlStream.transform, "OnBtn_ItemPlayStream").gameObject;
            // The delete handler is given false here and true for the 4K delete button.
            c.goBtnDelete = Ctrl("btnItemDelete", t, "OnBtn_ItemDelete", false).gameObject;
            c.goBtnStopDownload = Ctrl("btnItemStopDownload", t, "OnBtn_ItemStopDownload").gameObject;
            Ctrl("btnItemClose", t, "OnBtn_ItemClose");
            c.pnl4K = Ui("pnl4K", t);
            Transform k = c.pnl4K.transform;
            c.goBtn4KDownload = Ctrl("btnItem4KDownload", k, "OnBtn_Item4KDownload").gameObject;
            c.goBtn4KPlay = Ctrl("btnItem4KPlay", k, "OnBtn_Item4KPlay").gameObject;
            c.imgBtn4KPlay = c.goBtn4KPlay.GetComponent<Image>();
            c.txt4KDownloadProgress = Tmp("txt4KDownloadProgress", c.goBtn4KPlay.transform);
            c.goBtn4KDelete = Ctrl("btnItem4KDelete", k, "OnBtn_ItemDelete", true).gameObject;
            c.goBtn4KStopDownload = Ctrl("btnItem4KStopDownload", k, "OnBtn_Item4KStopDownload").gameObject;
            c.pnlDeleteConf = Ui("pnlDeleteConf", t);
            c.txtConfermaEliminazioneFile = Tmp("txtConfermaEliminazioneFile", c.pnlDeleteConf.transform);
            Ctrl("btnItemDeleteYES", c.pnlDeleteConf.transform, "OnBtn_ItemDeleteYes");
            Ctrl("btnItemDeleteNO", c.pnlDeleteConf.transform, "OnBtn_ItemDeleteNo");
            return c;
        }
    }
}
