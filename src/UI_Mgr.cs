/*
 * Runs the app's screens as a state machine keyed by strings in one scene-wide MonoBehaviour. On
 * start it can wait for an environment choice, then downloads the server database through
 * JSONParser, builds one hotspot panel per database hotspot and finally shows the mode-choice
 * screen. Every screen change goes through SetUIState: it covers the screen, resets the player,
 * hides all panels, turns on the set for the new state, runs the player or gallery coroutine where
 * needed, may switch between 2D and VR, then removes the cover. Button handlers and Update (corner
 * taps, the Escape key, head pitch) only choose the next state. They share _uiState, _isVR,
 * _switch2dvr, goItemSelected and the streaming and 4k flags, which must be set before a state
 * coroutine reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RenderHeads.Media.AVProVideo;
using VoxelBusters.NativePlugins;
using TMPro;
using SimpleDiskUtils;

/// <summary>
/// Reached by other scripts through the static instance field, which Awake assigns. If several
/// copies exist, the last one to wake owns the field.
/// </summary>
public class UI_Mgr : MonoBehaviour
{

    public static UI_Mgr instance;

    /// <summary>
    /// When set, InitApp shows goTestSelect and holds the whole startup, including the database
    /// download, until OnBtn_TestSelection sets isTestDone.
    /// </summary>
    [SerializeField]
    private bool isTest; //se attivo compare la scelta dell'ambiente di test/prerelease/produzione

    [Header("RIFERIMENTI VARI")]
    public GameObject goMainCamera2D;
    public GameObject goEventSystem;
    public GameObject goMainCameraVR;
    public GameObject goGvrEventSystem;

    [Header("MENU")]
    public Text txtVersion;
    public GameObject goCamera2D;
    public GameObject goMenuVR;
    public GameObject goCameraVR;
    public GameObject goPlayerVR;
    public GameObject goTutorial;
    public GameObject goMessageNetwork;

    [Header("UI")]
    public GameObject Canvas;
    public GameObject pnlScelta;
    public GameObject pnlHall;
    public GameObject pnlHomeQuitConf;
    public GameObject pnlHomeDeleteConf;
    public GameObject CanvasInfo;
    public GameObject pnlInfoCOMMON;
    public GameObject pnlInfoCOMMON3D;
    public GameObject pnlMESSAGS3D;
    public GameObject pnlLoading;
    public GameObject goImgPause;
    public GameObject goCanvasHallPivot;
    public GameObject goCanvasHallGalleryPivot;
    public GameObject goWebcamPlane;
    public GameObject goWebcamPlaneVR;
    public GameObject goBtnHallMenu;
    public GameObject pnlHallMenu;
    public Text txtX;
    public Texture2D imgLogo;
    public Sprite imgTransparent;

    [Header("Hall")]
    public GameObject goHud;
    public GameObject img2D;
    public GameObject imgVR;
	public Texture imgBgdDefault;
    public GameObject goBgd;
    public Material mtHomeBgd;
    public Material mtHomeBgdSfera;
    public Material mtHomeBgdGallery;
    public Material mtHomeBgdGallerySfera;

    [Header("VR Components")]
    public GameObject goRecticle;
    /// <summary>
    /// Taken from goRecticle's renderer in InitApp. Hall, gallery and VR switching set only its
    /// alpha to 1. In VR player states Update rewrites the alpha every frame, so InitApp must
    /// finish this assignment before any of those run.
    /// </summary>
    Material recticleMaterial;
    /// <summary>
    /// Smoothed reticle alpha. Each frame it moves toward 0 or 1 by the fraction Time.deltaTime * 4
    /// of the remaining gap. At 60 fps that is about 6.7% per frame, so a fade takes roughly a
    /// second.
    /// </summary>
    float recticleColorAlpah = 0;

    public GameObject imgVRProfile;

    [Header("PLAYER VR")]
    public GameObject goPlayerVideo;
    public GameObject goPlayerImage;
    public GameObject pnlMenuControls;
    public GameObject pnlControls;
    public GameObject pnlControlSeek;
    public GameObject goSpheraImage;
    bool isLoadingContent = false;

    /// <summary>
    /// Set back to 4 seconds whenever the user looks down while the control panels are closed. It
    /// counts down only while the seek panel is open and the gaze is off it, and both panels close
    /// when it reaches zero.
    /// </summary>
    float timeToCLoseControlls = 0;
    /// <summary>
    /// Yaw centre for the seek-panel check in Update: a gaze more than 30 degrees to either side of
    /// it counts as looking away.
    /// </summary>
    public float controlActivationAngle = 0;

    [Header("SETTINGS")]
    public GameObject goItemSelected;
    /// <summary>
    /// Hidden and cleared by the playerVideo state once playback has been started.
    /// </summary>
    public GameObject goItemInfoPanelSelected;

    /// <summary>
    /// Shown on screen by InitApp as "v." followed by this value.
    /// </summary>
    public string version = "0.0.3-6";
    /// <summary>
    /// Copied into lingua in Awake; lingua is later passed to Languages.ChangeLanguage after the
    /// menu or a gallery is built.
    /// </summary>
    int _lingua = 1;

    [Header("MENU ITEM PREFABS")]
    public GameObject goMenuContainer;
    public GameObject goResourcesContainer;
    public GameObject goItem1Single;
    public GameObject goItem1Multi;
    public GameObject goItem4Single;
    public GameObject goItem4Multi;
    public GameObject goItemCircle;
    public GameObject goItem2vMulti;
    public GameObject goItem2oMulti;
    public GameObject goItem2vSingle;
    public GameObject goItem2oSingle;

    [Header("GALLERY")]
    public GameObject goGalleryContainer;
    public GameObject goBgdGallery;
    public GameObject goCanvasHallGalleryInfo;
    public TextMeshProUGUI txtGalleryTitle;
    public TextMeshProUGUI txtGalleryDescription;

    /// <summary>
    /// Values the code acts on: loading, noNetwork, scelta, hall, playerVideo, playerImage,
    /// hallgallery, qrcode. Comparisons are exact string matches, so an unknown value makes
    /// SetUIState hide everything and enable nothing.
    /// </summary>
    public string _uiState = "scelta"; //loading - scelta/hall/playerVideo/playerImage/hallgallery - qrcode
    /// <summary>
    /// Gallery id used by the hallgallery state when no item is selected.
    /// </summary>
    public string _galleryCode = string.Empty;
    [HideInInspector]
    public int lingua { get; set; }
    /// <summary>
    /// Requested display mode. The choice buttons and Update write it; Switch_2D_VR applies it.
    /// </summary>
    public bool _isVR { get; set; }

    [Header("COMMON ASSETS")]
    public Sprite[] imgInfoCover;
    public Sprite[] imgItemType;

    /// <summary>
    /// Set with isStreaming by OnBtn_PlayContentSelected before the playerVideo state reads them;
    /// true selects the item's 4k local file.
    /// </summary>
    bool is4k = false;
    bool isStreaming = false;
    /// <summary>
    /// One-shot request. The choice buttons set it, SetUIState runs Switch_2D_VR when it is set,
    /// and Switch_2D_VR clears it first.
    /// </summary>
    bool _useHistory = false;
    bool _switch2dvr = false;

    /// <summary>
    /// Released by OnBtn_TestSelection; InitApp polls it once per frame.
    /// </summary>
    bool isTestDone = false;

    public GameObject goTestSelect;

    [HideInInspector]
    public bool isDeleting4k = false;
    /// <summary>
    /// Resets the player right away, before the state coroutine covers the screen; SetUIState
    /// resets it again afterwards.
    /// </summary>
    public void BackToHome()
    {
        if(VCR_Mgr.instance != null)
            VCR_Mgr.instance.Reset();
        StartCoroutine(SetUIState("hall"));
        goItemSelected = null;
    }

    /// <summary>
    /// Same as BackToHome, but the target is the gallery state, which rebuilds its content from
    /// goItemSelected or _galleryCode.
    /// </summary>
    public void BackToGallery()
    {
        if (VCR_Mgr.instance != null)
            VCR_Mgr.instance.Reset();
        StartCoroutine(SetUIState("hallgallery"));
        goItemSelected = null;
    }

    /// <summary>
    /// Asks for 2D mode. From the choice screen it moves to the hall. From any other state it
    /// re-enters the current state so the switch happens in place: from playerVideo, for example,
    /// the video is opened and started again.
    /// </summary>
    public void OnBtn_SceltaSelect2D()
    {
        _switch2dvr = true;
        _isVR = false;
        if (_uiState == "scelta")
        {
            _uiState = "hall";
        }
        StartCoroutine(SetUIState(_uiState));
    }

    public void OnBtn_SceltaSelectVR()
    {
        _switch2dvr = true;
        _isVR = true;
        if (_uiState == "scelta")
        {
           _uiState = "hall";
        }
        StartCoroutine(SetUIState(_uiState));
    }

    /// <summary>
    /// No mode switch is requested here. From any state other than the choice screen this simply
    /// re-enters the current state.
    /// </summary>
    public void OnBtn_SceltaSelectQR()
    {
        if (_uiState == "scelta")
        {
            _uiState = "qrcode";
        }

        StartCoroutine(SetUIState(_uiState));
    }

    /// <summary>
    /// The flags must be written before the state coroutine starts, because PlayVideoOnPlayer reads
    /// them only after the loading cover. Item types other than video and photosphere, such as
    /// gallery, start no state and are only logged.
    /// </summary>
    public void OnBtn_PlayContentSelected(bool _stream = false, bool _is4k = false)
    {
        isStreaming = _stream;
        is4k = _is4k;

        // Throws if nothing is selected: this method relies on the caller having set
        // goItemSelected.
        string type = goItemSelected.GetComponent<_ItemInteraction>().myItem.type;

		if (type == "video")
        {
            StartCoroutine(SetUIState("playerVideo"));
		}
		else if (type == "photosphere")
        {
            StartCoroutine(SetUIState("playerImage"));
        }

        Debug.Log("Visualizzo un " + type + " in modalità " + (isStreaming ? "streaming" : "locale"));
    }

	/// <summary>
	/// Opens either a local file or a streaming URL in VCR_Mgr's player and starts it. It returns
	/// after one frame; SetUIState then waits separately until playback begins or fails.
	/// </summary>
	IEnumerator PlayVideoOnPlayer()
    {
        // Frees managed memory and unused assets held by earlier content before a large video is
        // opened.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        if (!isStreaming)
        {
            
                if (!System.IO.Directory.Exists(Application.persistentDataPath + "WR/Contents"))
                {
                    System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/WR");
                    System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/WR/Contents");
                }
            
       

            Debug.Log("<color=orange>Faccio il play di </color>" + (is4k ? goItemSelected.GetComponent<_ItemInteraction>().myItem.local_content_4k_path.Replace(".mp4", "_DONE.mp4") : goItemSelected.GetComponent<_ItemInteraction>().myItem.local_content_path.Replace(".mp4", "_DONE.mp4")));


            #region ANALYTICS
    
            		// The local and streaming branches report to different analytics calls, both
            		// with the item id.
            		FireBase_Analytics.instance.OnSelectedVideoLocal(goItemSelected.GetComponent<_ItemInteraction>().myItem.id);
                    Debug.Log("[ANALYTICS] " + goItemSelected.GetComponent<_ItemInteraction>().myItem.id);
            		#endregion


            // Local files are stored with a _DONE suffix, so "a/clip.mp4" is opened as
            // "a/clip_DONE.mp4". The 4k path is used when is4k is set. The final true is AVPro's
            // autoPlay argument.
            VCR_Mgr.instance.PlayingPlayer.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL, is4k? goItemSelected.GetComponent<_ItemInteraction>().myItem.local_content_4k_path.Replace(".mp4", "_DONE.mp4"): goItemSelected.GetComponent<_ItemInteraction>().myItem.local_content_path.Replace(".mp4", "_DONE.mp4"), true);
        }

        else
        {
            #region ANALYTICS
            FireBase_Analytics.instance.OnSelectedVideoStreaming(goItemSelected.GetComponent<_ItemInteraction>().myItem.id);
            Debug.Log("[ANALYTICS] " + goItemSelected.GetComponent<_ItemInteraction>().myItem.id);

            #endregion


                // Streaming plays the URL returned by prepareRequest for the item's
                // remote_contentstr_path rather than a local path.
                VCR_Mgr.instance.PlayingPlayer.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL, AmazonS3Url.instance.prepareRequest(goItemSelected.GetComponent<_ItemInteraction>().myItem.remote_contentstr_path), true);

        }

        Debug.Log(VCR_Mgr.instance.PlayingPlayer.m_VideoPath);
		// Play is also called explicitly, on top of the autoPlay request made when opening.
		VCR_Mgr.instance.PlayingPlayer.Control.Play();

		// Playback starts with only the small menu-controls panel; Update opens and closes the
		// others according to gaze.
		pnlMenuControls.SetActive(true);
		pnlControls.SetActive(false);
		pnlControlSeek.SetActive(false);

        yield return null;
	}

	/// <summary>
	/// Loads a photosphere image into the sphere's material. The remote URL is the default,
	/// replaced by a local file URL when the item is downloaded. Failures are logged and leave the
	/// previous texture on the sphere.
	/// </summary>
	IEnumerator PlayImageOnPlayer()
    {
		if (!System.IO.Directory.Exists(Application.persistentDataPath + "WR/Contents"))
        {
			System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/WR");
			System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/WR/Contents");
		}

        string contentPath = AmazonS3Url.instance.prepareRequest(goItemSelected.GetComponent<_ItemInteraction>().myItem.remote_content_path);

        if (goItemSelected.GetComponent<_ItemInteraction>().myItem.local_content_downloaded)
        {
            contentPath = "file://" + goItemSelected.GetComponent<_ItemInteraction>().myItem.local_content_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg");
        }

        // The request is polled once per frame rather than yielded directly, so the state
        // coroutine resumes on the frame it completes.
        WWW www = new WWW(contentPath);

        while (!www.isDone)
        {
            yield return null;
        }

        // On error the coroutine ends early; SetUIState still continues and removes the loading
        // cover.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Problemi a caricare la texture \n " + www.error + "\n" + www.url);
            yield break;
        }

        Debug.Log("<color=orange>Faccio lo show di </color>" + Application.persistentDataPath + contentPath);

        // Reading Renderer.material gives this renderer its own material instance, so the texture
        // change does not touch the shared asset.
        goSpheraImage.GetComponent<Renderer>().material.mainTexture = www.texture;
    }

    #region GESTIONE DEGLI STATI
    /// <summary>
    /// The single path for every screen change. It covers the screen, resets the player, records
    /// the new state, hides every managed object and enables the set for that state. It then
    /// optionally switches 2D/VR and uncovers. Callers mostly start it without waiting, so code
    /// after StartCoroutine runs before the state is applied.
    /// </summary>
    public IEnumerator SetUIState(string _state)
    {
        // The loading state is itself the cover screen, so it neither shows nor hides the black
        // cover.
        if (_state != "loading")
            yield return _InterfaceCommon.instance.ShowLoading();

        if (VCR_Mgr.instance != null)
            VCR_Mgr.instance.Reset();


        // Written before content loads, so Update already treats the app as being in the new state
        // while the video or gallery is still loading.
        _uiState = _state;

        // Everything is switched off first, so each case below needs only to turn on its own
        // objects.
        pnlLoading.SetActive(false);

        pnlScelta.SetActive(false);
        pnlHall.SetActive(false);
        goHud.SetActive(false);

        goMenuVR.SetActive(false);

        goPlayerVR.SetActive(false);
        goPlayerVideo.SetActive(false);
        goPlayerImage.SetActive(false);

        goMessageNetwork.SetActive(false);

        goMenuContainer.SetActive(false);
        goGalleryContainer.SetActive(false);

        goBgd.SetActive(false);
        goBgdGallery.SetActive(false);

        goCanvasHallPivot.SetActive(false);
        goCanvasHallGalleryPivot.SetActive(false);
        goCanvasHallGalleryInfo.SetActive(false);

        goWebcamPlane.SetActive(false);
        goWebcamPlaneVR.SetActive(false);

        imgVRProfile.SetActive(false);

        switch (_uiState)
        {
            #region LOADING
            // Loading and the choice screens re-enable the 2D camera in case a VR state had turned
            // it off.
            case "loading":
                goCamera2D.SetActive(true);
                pnlLoading.SetActive(true);
                break;
            #endregion

            #region NOT NETWORK
            // Reached from InitApp when the database could not be loaded: the choice panel plus a
            // network message.
            case "noNetwork":
                goCamera2D.SetActive(true);
                pnlScelta.SetActive(true);
                goMessageNetwork.SetActive(true);
                break;
            #endregion

            #region SCELTA
            case "scelta":
                goCamera2D.SetActive(true);
                pnlScelta.SetActive(true);
                break;
            #endregion

            #region HALL
            case "hall":

                // Both the mouse-look camera and head tracking are recentred, so the hall opens
                // facing its front.
                goMainCamera2D.GetComponent<VR2DCameraMouse>().Recenter();
                UnityEngine.VR.InputTracking.Recenter();

                goBgd.SetActive(true);
                goMenuVR.SetActive(true);
                goMenuContainer.SetActive(true);

                goCanvasHallPivot.SetActive(true);
                pnlHall.SetActive(true);
                goHud.SetActive(true);

                goBtnHallMenu.SetActive(true);
                pnlHallMenu.SetActive(false);

                // Update fades the reticle only in player states, so here it is forced to full
                // opacity.
                if (_isVR)
                {
                    recticleMaterial.color = new Color(recticleMaterial.color.r, recticleMaterial.color.g, recticleMaterial.color.b, 1);
                }
                break;
            #endregion

            #region PLAYER VIDEO
            case "playerVideo":

                goPlayerVR.SetActive(true);
                goPlayerVideo.SetActive(true);
                goHud.SetActive(true);

                // Waits for the player setup coroutine to return before closing the info panel and
                // checking playback.
                yield return PlayVideoOnPlayer();

                if (goItemInfoPanelSelected != null)
                {
                    goItemInfoPanelSelected.SetActive(false);
                    goItemInfoPanelSelected = null;
                }

                // The state is finished once the player reports it is playing, or that the file
                // could not be opened.
                while (!VCR_Mgr.instance.PlayingPlayer.Control.IsPlaying() && VCR_Mgr.instance.PlayingPlayer.Control.GetLastError() == RenderHeads.Media.AVProVideo.ErrorCode.None)
                {
                    yield return null;
                }

                break;
            #endregion

            #region PLAYER IMMAGINE
            case "playerImage":
                goPlayerVR.SetActive(true);
                goHud.SetActive(true);
                goPlayerImage.SetActive(true);
                yield return PlayImageOnPlayer();
                break;
            #endregion

            #region HALL GALLERY
            case "hallgallery":

                goMainCamera2D.GetComponent<VR2DCameraMouse>().Recenter();
                UnityEngine.VR.InputTracking.Recenter();

                goBgdGallery.SetActive(true);
                goMenuVR.SetActive(true);
                goGalleryContainer.SetActive(true);

                goCanvasHallGalleryPivot.SetActive(true);
                goCanvasHallGalleryInfo.SetActive(true);
                pnlHall.SetActive(true);
                goHud.SetActive(true);

                // Gallery source in priority order: the selected item's id, then _galleryCode.
                // With neither, nothing is rebuilt and the container stays as it was.
                if (goItemSelected != null)
                {
                    yield return CreaGallery(goItemSelected.GetComponent<_ItemInteraction>().myItem.id);
                }
                else if (!string.IsNullOrEmpty(_galleryCode))
                {
                    yield return CreaGallery(_galleryCode);
                }
                else if(Application.isEditor)
                {
                    Debug.Log("NESSUNA GALLERY...CHE FACCIO? FORSE ESISTE GIA'");
                }

                if (_isVR)
                {
                    recticleMaterial.color = new Color(recticleMaterial.color.r, recticleMaterial.color.g, recticleMaterial.color.b, 1);
                }
                break;
            #endregion

            #region QR CODE
            // The camera started here is stopped by Update's close corner and by the Escape key
            // when leaving.
            case "qrcode":
                goWebcamPlane.SetActive(true);

                WebcamTextureFix.instance.StartCamera();
                break;
            #endregion
        }

        // Runs after the new state's objects are active, so the camera and event-system change
        // applies to them while the cover is still up.
        if (_switch2dvr)
        {
            yield return Switch_2D_VR();
        }

        Debug.Log("<color=yellow>SONO NELLO STATO " + _uiState + "</color>");
        if (_state != "loading")
            yield return _InterfaceCommon.instance.HideBlack();
    }
    #endregion

    /// <summary>
    /// Applies _isVR to the XR device, cameras, event systems and mode icons. It clears the request
    /// flag first, so a state re-entered later does not switch again.
    /// </summary>
    IEnumerator Switch_2D_VR()
    {
        _switch2dvr = false;

        if (_isVR)
        {
            // The device load takes effect on the next frame, so a frame is yielded before VR is
            // enabled and the viewer profile is set.
            UnityEngine.VR.VRSettings.LoadDeviceByName("cardboard");
            yield return null;
            UnityEngine.VR.VRSettings.enabled = true;
            yield return null;
            GvrCardboardHelpers.SetViewerProfile("http://google.com/cardboard/cfg?p=Cg5EaWdpdGFsIE1vc2FpaxIORGlnaXRhbCBNb3NhaWsdMQgsPSWPwnU9KhAAAEhCAABIQgAASEIAAEhCWAA1KVwPPToICtcjPArXI7xQAGAA");
        }
        else
        {
            // An empty device name loads no XR device, which returns rendering to the normal 2D
            // camera.
            UnityEngine.VR.VRSettings.LoadDeviceByName("");
            yield return null;
            UnityEngine.VR.VRSettings.enabled = false;
        }
        // Each mode shows the icon of the other mode.
        img2D.SetActive(_isVR);
        imgVR.SetActive(!_isVR);

        //--- PASSO AL VIDEO EYE E SPOSTO L'INERFACCIA
        if (!_isVR)
        {
            goCameraVR.SetActive(false);
            goCamera2D.SetActive(true);
            // The 2D camera starts level, and mouse look is turned back on.
            goMainCamera2D.transform.localEulerAngles = Vector3.zero;
            goMainCamera2D.GetComponent<VR2DCameraMouse>().enabled = true;
            _CanvasUpdate.instance.UpdateCamera(_isVR);

            // 2D input uses the standard EventSystem and VR uses the Gvr one; only one of them is
            // active at a time.
            goGvrEventSystem.SetActive(false);
            goEventSystem.SetActive(true);
        }

        if (_isVR)
        {
            goCameraVR.SetActive(true);
            goCamera2D.SetActive(false);

            recticleMaterial.color = new Color(recticleMaterial.color.r, recticleMaterial.color.g, recticleMaterial.color.b, 1);

            _CanvasUpdate.instance.UpdateCamera(_isVR);
            goEventSystem.SetActive(false);


            // The Gvr event system is turned off and back on with one-second waits, so a switch to
            // VR takes at least two seconds. The loading cover stays up until it ends.
            yield return new WaitForSeconds(1);
            goGvrEventSystem.SetActive(false);
            yield return new WaitForSeconds(1);
            goGvrEventSystem.SetActive(true);
        }

        menuPanelMgr.instance.SwitchVociMenu();

        SpegniInterfacceDaSwitch();

        yield return null;
        
    }


	/// <summary>
	/// Hides the common info panel after every mode switch.
	/// </summary>
	void SpegniInterfacceDaSwitch()
    {
        pnlInfoCOMMON.SetActive(false);
	}

    #region Unity Methods

    /// <summary>
    /// Sets the singleton and the language, and starts with the Gvr event system active; InitApp
    /// later swaps to the standard one. If the cardboard device is already loaded at launch, the
    /// viewer profile is applied here.
    /// </summary>
    void Awake()
    {
        instance = this;
        lingua = _lingua;

        goEventSystem.SetActive(false);
        goGvrEventSystem.SetActive(true);

        if (UnityEngine.VR.VRSettings.loadedDeviceName == "cardboard")
        {
            GvrCardboardHelpers.SetViewerProfile("http://google.com/cardboard/cfg?p=Cg5EaWdpdGFsIE1vc2FpaxIORGlnaXRhbCBNb3NhaWsdMQgsPSWPwnU9KhAAAEhCAABIQgAASEIAAEhCWAA1KVwPPToIAAAAAAAAAABQAGAA");
        }
    }

    // Use this for initialization
    void Start()
    {
        // InitApp runs as a coroutine; the disk-space log happens at once, without waiting for it.
        StartCoroutine(InitApp());

        GetDiskSpace();
    }

    /// <summary>
    /// Re-runs the whole startup; InitApp clears the hotspot container before rebuilding it.
    /// </summary>
    public void OnBtn_RetryInitApp()
    {
        StartCoroutine(InitApp());
    }

    public void OnBtn_AppQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// 0 selects the test database URL, 1 the prerelease one, and any other value the production
    /// one. Setting isTestDone releases InitApp's wait.
    /// </summary>
    public void OnBtn_TestSelection(int _type)
    {
        if (_type == 0)
            JSONParser.instance.URL_DB_USED = JSONParser.instance.URL_S3_DB_TEST;
        else if (_type == 1)
            JSONParser.instance.URL_DB_USED = JSONParser.instance.URL_S3_DB_PRERELEASE;
        else
            JSONParser.instance.URL_DB_USED = JSONParser.instance.URL_S3_DB;

        isTestDone = true;
    }

    /// <summary>
    /// Startup in order: optional environment choice, UI reset, loading screen, database download,
    /// hotspot build, then the choice screen. It stops at the noNetwork state if the database is
    /// not ready.
    /// </summary>
    IEnumerator InitApp()
    {

		// In the editor the tutorial preference is cleared on every run, so the tutorial always
		// appears there.
		if (Application.isEditor) {
			PlayerPrefs.DeleteKey ("tutorialoff");
		}

        // Keeps the screen on during long playback without touches.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        goGvrEventSystem.SetActive(false);
        goEventSystem.SetActive(true);

        goTestSelect.SetActive(false);
        if (isTest)
        {
            goTestSelect.SetActive(true);

            while (!isTestDone)
            {
                yield return null;
            }
            goTestSelect.SetActive(false);
        }

        //Inizializzazioni
        try
        {
            // Failures in this setup are logged and do not stop startup.
            txtVersion.text = "v." + version;
            mtHomeBgd.mainTexture = imgBgdDefault;
            mtHomeBgdSfera.mainTexture = imgBgdDefault;

            goTutorial.SetActive(true);
            // Players who turned the tutorial off in OnBtn_TutorialOff never see it again.
            if (PlayerPrefs.HasKey("tutorialoff"))
            {
                Destroy(goTutorial);
            }

            Canvas.SetActive(true);
			pnlInfoCOMMON.SetActive(false);
            CanvasInfo.SetActive(false);
            pnlHomeQuitConf.SetActive(false);
            pnlHomeDeleteConf.SetActive(false);

            goBtnHallMenu.SetActive(true);
            pnlHallMenu.SetActive(false);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
        }

        //Variabili Interne
        try
        {
            goCameraVR.SetActive(false);
            // Later hall, gallery, VR and player code writes this material's colour, so it must be
            // in place before those states run.
            recticleMaterial = goRecticle.GetComponent<Renderer>().material;
        }
        catch (System.Exception e2)
        {
            Debug.Log("************************** UI_Mgr * Start\n" + e2.Message);
        }

        HideMessage();
        // The loading state is started without waiting, so the download below runs while it is
        // shown.
        StartCoroutine(SetUIState("loading"));

        // dbReady and myDB are read only after this download coroutine ends.
        yield return JSONParser.instance.DownloadServerData();

        //--------- RICHIESTA E PARSING DEL JSON DAL SERVER REMOTO
        if (!JSONParser.instance.dbReady)
        {
            // Without a database the app stays on the noNetwork screen; OnBtn_RetryInitApp runs
            // the startup again.
            yield return StartCoroutine(SetUIState("noNetwork"));
            Debug.LogError("Nessun DB da parsare");
            yield break;
        }

        // A custom home background is applied in parallel with the menu build.
        if (!JSONParser.instance.myDB.homeBgDefault)
        {
            StartCoroutine(MenuOrdina.instance.ApplyBgdCover());
        }

        //--------- CLEAR MENU 
        foreach (Transform tr in goMenuContainer.transform)
        {
            // Destroy takes effect at the end of the frame, so old panels are removed before the
            // later ordering step.
            Destroy(tr.gameObject);
        }

        foreach (JSONParser.hotspot curHotspots in JSONParser.instance.myDB.hotspots)
        {
            // Hotspots whose id contains RESOURCES get no panel in the main menu.
            if (curHotspots.id.Contains("RESOURCES"))
                continue;

            // The hotspot key is position_priority and id joined by "|", so priority 3 and id "H1"
            // give "3|H1".
            GameObject goHS = MenuOrdina.instance.CreaHotSpot(curHotspots.position_priority + "|" + curHotspots.id);

            GameObject goPanel = null;
            Hotspot_Mgr currHotspotMgr = null;

            // Layout type chooses the prefab. Any unknown type falls back to the circle prefab, so
            // goPanel is always set below.
            if (curHotspots.type == "single-noscroll")
            {
                goPanel = Instantiate(goItem1Single);
            }
            else if (curHotspots.type == "single-scroll")
            {
                goPanel = Instantiate(goItem1Multi);
            }
            else if (curHotspots.type == "multi-noscroll")
            {
                goPanel = Instantiate(goItem4Single);
            }
            else if (curHotspots.type == "multi-scroll")
            {
                goPanel = Instantiate(goItem4Multi);
            }
            else if (curHotspots.type == "2x-horizontal-noscroll")
            {
                goPanel = Instantiate(goItem2oSingle);
            }
            else if (curHotspots.type == "2x-horizontal-scroll")
            {
                goPanel = Instantiate(goItem2oMulti);
            }
            else if (curHotspots.type == "2x-vertical-noscroll")
            {
                goPanel = Instantiate(goItem2vSingle);
            }
            else if (curHotspots.type == "2x-vertical-scroll")
            {
                goPanel = Instantiate(goItem2vMulti);
            }
            else if (curHotspots.type == "circular-single-noscroll")
            {
                goPanel = Instantiate(goItemCircle);

            }
            else
            {
                goPanel = Instantiate(goItemCircle);
            }

            if (goPanel != null)
            {
                goPanel.transform.SetParent(goHS.transform);
                // The panel sits 8 units along the hotspot's local z and inherits its rotation and
                // scale; gallery panels use 9.
                goPanel.transform.localPosition = new Vector3(0, 0, 8);
                goPanel.transform.localEulerAngles = Vector3.zero;
                goPanel.transform.localScale = Vector3.one;

                currHotspotMgr = goPanel.GetComponent<Hotspot_Mgr>();
                currHotspotMgr.txtTitle.text = curHotspots.info_title;

                goPanel.SetActive(true);

                // Registered with Languages so the later ChangeLanguage call also translates this
                // panel's delete confirmation.
                Languages.instance.txtConfermaEliminazioneFile.Add(currHotspotMgr.uiinfomgr.txtConfermaEliminazioneFile);
            }


            // Item index within this hotspot, used as the slot index into myItemInteraction.
            int k = 0;
            foreach (JSONParser.item currItems in curHotspots.items)
            {
                if(curHotspots.type == "single-scroll")
                {
                    // With three items, slot 0 gets myItem = item0 and myItems = [item0, item1,
                    // item2].
                    if(k == 0)
                    {
                        currHotspotMgr.myItemInteraction[k].myItem = currItems;
                        currHotspotMgr.myItemInteraction[k].myItems.Add(currItems);

                        if (currItems.type == "video")
                        {
                            currHotspotMgr.myItemInteraction[k].gameObject.name = "Item" + (k + 1) + "Video";
                            // Sprite index 0 marks video, 1 photosphere and 2 gallery; other item
                            // types keep the prefab's name and sprite.
                            currHotspotMgr.myItemInteraction[k].imgItemPlay.sprite = imgItemType[0];
                        }
                        else if (currItems.type == "photosphere")
                        {
                            currHotspotMgr.myItemInteraction[k].gameObject.name = "Item" + (k + 1) + "Image";
                            currHotspotMgr.myItemInteraction[k].imgItemPlay.sprite = imgItemType[1];
                        }
                        else if (currItems.type == "gallery")
                        {
                            currHotspotMgr.myItemInteraction[k].gameObject.name = "Item" + (k + 1) + "Gallery";
                            currHotspotMgr.myItemInteraction[k].imgItemPlay.sprite = imgItemType[2];
                        }


                        // Each filled slot starts its own cover download, and the build does not
                        // wait for it.
                        StartCoroutine(currHotspotMgr.myItemInteraction[k].DownloadCover());
                    }
                    else
                    {
                        currHotspotMgr.myItemInteraction[0].myItems.Add(currItems);
                    }
                }
                else
                {
                    if (curHotspots.type == "multi-scroll")
                    {
                        // With six items, slots 0 to 3 take items 0 to 3. Item 4 is added to slot
                        // 0's list and item 5 to slot 1's.
                        if (k < 4)
                        {
                            currHotspotMgr.myItemInteraction[k].myItem = currItems;
                            currHotspotMgr.myItemInteraction[k].myItems.Add(currItems);

                            if (currItems.type == "video")
                            {
                                currHotspotMgr.myItemInteraction[k].gameObject.name = "Item" + (k + 1) + "Video";
                                currHotspotMgr.myItemInteraction[k].imgItemPlay.sprite = imgItemType[0];
                            }
                            else if (currItems.type == "photosphere")
                            {
                                currHotspotMgr.myItemInteraction[k].gameObject.name = "Item" + (k + 1) + "Image";
                                currHotspotMgr.myItemInteraction[k].imgItemPlay.sprite = imgItemType[1];
                            }
                            else if (currItems.type == "gallery")
                            {
                                currHotspotMgr.myItemInteraction[k].gameObject.name = "Item" + (k + 1) + "Gallery";
                                currHotspotMgr.myItemInteraction[k].imgItemPlay.sprite = imgItemType[2];
                            }

                            StartCoroutine(currHotspotMgr.myItemInteraction[k].DownloadCover());
                        }
                        else
                        {
                            // Items after the first four go to slot k % 4, so page p of the
                            // panel shows items 4p to 4p + 3.
                            currHotspotMgr.myItemInteraction[k % 4].myItems.Add(currItems);
                        }
                    }
                    else
                    {
                        // Non-scrolling layouts put one item per slot and never fill myItems. The
                        // item count must not exceed the prefab's slots, or the index throws.
                        currHotspotMgr.myItemInteraction[k].myItem = currItems;
                        if (currItems.type == "video")
                        {
                            currHotspotMgr.myItemInteraction[k].gameObject.name = "Item" + (k + 1) + "Video";
                            currHotspotMgr.myItemInteraction[k].imgItemPlay.sprite = imgItemType[0];
                        }
                        else if (currItems.type == "photosphere")
                        {
                            currHotspotMgr.myItemInteraction[k].gameObject.name = "Item" + (k + 1) + "Image";
                            currHotspotMgr.myItemInteraction[k].imgItemPlay.sprite = imgItemType[1];
                        }
                        else if (currItems.type == "gallery")
                        {
                            currHotspotMgr.myItemInteraction[k].gameObject.name = "Item" + (k + 1) + "Gallery";
                            currHotspotMgr.myItemInteraction[k].imgItemPlay.sprite = imgItemType[2];
                        }


                        StartCoroutine(currHotspotMgr.myItemInteraction[k].DownloadCover());
                    }
                }

                k++;
            }
        }

        // The half-second wait lets the cover downloads start and the destroyed panels go before
        // MenuOrdina reads the items.
        yield return new WaitForSeconds(0.5f);
        MenuOrdina.instance.LeggiItems();

        // Covers and language are applied only after the choice screen is up.
        yield return StartCoroutine(SetUIState("scelta"));

        MenuOrdina.instance.ApplyCover();
        Languages.instance.ChangeLanguage(lingua);
    }


    public void GoToQRCode()
    {
        StartCoroutine(SetUIState("qrcode"));
    }

    public void GoToGallery()
    {
        StartCoroutine(SetUIState("hallgallery"));
    }

    public Dictionary<string, Sprite> categoryImage;
    /// <summary>
    /// Builds the gallery scene for an id by collecting every item that lists that gallery. It then
    /// applies the gallery's background, title and description and orders the panels.
    /// </summary>
    IEnumerator CreaGallery(string _id)
    {
        #region ANALYTICS
        Debug.Log("CREO LA GALLERY : " + _id);

        string nameVideo = _id;
        // Only the part after the first "-" is sent to analytics, and only if "-" is not the first
        // character. "APT-12" sends "12", "A-B-C" sends "B", and "-X" is sent whole.
        if(_id.IndexOf("-") > 0)
        {
            nameVideo = _id.Split('-')[1];
        }

        FireBase_Analytics.instance.OnSelectedAPT(nameVideo);
        #endregion


        //--------- CLEAR MENU 
        foreach (Transform tr in goGalleryContainer.transform)
        {
            // Clears the previous gallery's panels; the wait further down runs before
            // GalleryOrdina reads the items.
            Destroy(tr.gameObject);
        }

        
        // Every hotspot is scanned here, RESOURCES ones included, unlike the main menu build.
        foreach (JSONParser.hotspot curHotspots in JSONParser.instance.myDB.hotspots)
        {
            GameObject goHS, goPanel = null;
            Hotspot_Mgr currHotspotMgr = null;

            int k = 0;

            foreach (JSONParser.item currItems in curHotspots.items)
            {
                // The id is trimmed and upper-cased before matching, so " apt1 " matches "APT1".
                if (currItems.item_galleries.Contains(_id.Trim().ToUpper()))
                {

                    // Each matching item gets its own hotspot, keyed by its title, holding a
                    // one-slot panel.
                    goHS = GalleryOrdina.instance.CreaHotSpot(currItems.title);

                    goPanel = Instantiate(goItem1Single);

                    if (goPanel != null)
                    {
                        goPanel.transform.SetParent(goHS.transform);
                        // Gallery panels sit one unit further out than menu panels and have no
                        // title text.
                        goPanel.transform.localPosition = new Vector3(0, 0, 9);
                        goPanel.transform.localEulerAngles = Vector3.zero;
                        goPanel.transform.localScale = Vector3.one;
						goPanel.transform.name = currItems.title;

                        currHotspotMgr = goPanel.GetComponent<Hotspot_Mgr>();
                        currHotspotMgr.txtTitle.text = "";

                        goPanel.SetActive(true);
                        Languages.instance.txtConfermaEliminazioneFile.Add(currHotspotMgr.uiinfomgr.txtConfermaEliminazioneFile);
                    }

                    currHotspotMgr.myItemInteraction[0].myItem = currItems;
                    if (currItems.type == "video")
                    {
                        currHotspotMgr.myItemInteraction[0].gameObject.name = "Item" + (k + 1) + "Video";
                    }
                    else
                    {
                        currHotspotMgr.myItemInteraction[0].gameObject.name = "Item" + (k + 1) + "Image";
                    }


                    StartCoroutine(currHotspotMgr.myItemInteraction[0].DownloadCover());

                }
            }
        }

        // Only the first gallery whose id equals the normalised code is used. If none matches, the
        // title and description keep their previous text.
        foreach (JSONParser.gallery currItems in JSONParser.instance.myDB.gallerys)
        {
            // The gallery whose id is the code.
            if (currItems.id == _id.Trim().ToUpper())
            {
                // The background is applied before the title and description are set.
                yield return StartCoroutine(GalleryOrdina.instance.ApplyBgdCover(currItems.backgroundPath, currItems.backgroundVersion));

                txtGalleryTitle.text = currItems.name.ToUpper();
                txtGalleryDescription.text = currItems.description;

                break;
            }
        }

        // The wait lets the panel build settle before ordering, covers and language are applied.
        yield return new WaitForSeconds(0.5f);
        GalleryOrdina.instance.LeggiItems();
        GalleryOrdina.instance.ApplyCover();
        Languages.instance.ChangeLanguage(lingua);
    }


    // Update is called once per frame
    void Update()
    {
        // Keyboard shortcuts: C opens the gallery state and M shows the deleted-contents message
        // with a duration of 2.
        if(Input.GetKeyDown(KeyCode.C))
        {
            StartCoroutine(SetUIState("hallgallery"));
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            ShowMessage(2, "", "The contents have been deleted", 2);
        }

        // A tap in the bottom-right 100-pixel square toggles 2D/VR everywhere except the choice
        // and QR screens. Screen coordinates start at the bottom-left, so on a 1920-wide screen
        // this means x > 1820 and y < 100.
        if ((_uiState != "scelta" && _uiState != "qrcode"))
        {
            if (Input.mousePosition.x > Screen.width - 100)
            {
                if (Input.mousePosition.y < 100)
                {
                    if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
                    {
                        if (_isVR)
                            OnBtn_SceltaSelect2D();
                        else
                            OnBtn_SceltaSelectVR();
                    }
                }
            }
        }

        // The top-left 100-pixel square acts as the on-screen X, on every screen except the choice
        // screen.
        if (_uiState != "scelta")
        {
            if (Input.mousePosition.x < 100)
            {
                if (Input.mousePosition.y > Screen.height - 100)
                {
                    if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
                    {
                        if (_uiState == "playerVideo" || _uiState == "playerImage")
                        {
                            // The next check still sees playerVideo: SetUIState yields on the
                            // loading cover before it writes _uiState, so the video is stopped and
                            // closed in this same frame.
                            StartCoroutine(SetUIState("hall"));

                            if (_uiState == "playerVideo")
                            {
                                VCR_Mgr.instance.PlayingPlayer.Control.Stop();
                                VCR_Mgr.instance.PlayingPlayer.CloseVideo();
                                VCR_Mgr.instance.PlayingPlayer.Control.Rewind();
                                VCR_Mgr.instance.PlayingPlayer.Stop();
                                VCR_Mgr.instance.PlayingPlayer.Control.CloseVideo();
                            }
                        }
                        else if (_uiState == "hallgallery" || _uiState == "qrcode")
                        {
                            // Leaving the gallery or QR screen returns to the hall and stops the
                            // webcam.
                            StartCoroutine(SetUIState("hall"));
                            WebcamTextureFix.instance.StopCamera();
                        }
                        else if (_uiState == "hall" && _isVR)
                        {                            
                            // In the VR hall the corner leaves VR instead of leaving the hall.
                            OnBtn_SceltaSelect2D();
                        }
                    }
                }
            }
        }

        // In 2D the X label is blank in the hall and shown everywhere else; in VR it is left
        // unchanged.
        if (_uiState == "hall" && !_isVR)
        {
            txtX.text = "";
        }
        else if (_uiState != "hall" && !_isVR)
        {
            txtX.text = "X";
        }

        // In VR player states the controls follow head pitch. Unity's eulerAngles.x between 40 and
        // 70 degrees means looking down toward the controls.
        if (_uiState == "playerVideo" || _uiState == "playerImage")
        {
            if (_isVR)
            {
                // With both control panels closed, looking down shows the menu controls, brings in
                // the reticle and rearms the 4-second timer.
                if (!pnlControls.activeSelf && !pnlControlSeek.activeSelf)
                {
                    if (goMainCameraVR.transform.eulerAngles.x > 40 && goMainCameraVR.transform.eulerAngles.x < 70)
                    {
                        recticleColorAlpah = Mathf.Lerp(recticleColorAlpah, 1, Time.deltaTime * 4);
                        timeToCLoseControlls = 4;
                        pnlMenuControls.SetActive(true);
                    }
                    else
                    {
                        recticleColorAlpah = Mathf.Lerp(recticleColorAlpah, 0, Time.deltaTime * 4);
                        if (!pnlControls.activeSelf && !pnlControlSeek.activeSelf)
                        {
                            pnlMenuControls.SetActive(false);
                        }
                    }
                }
                else if ((pnlControls.activeSelf || pnlControlSeek.activeSelf) && (goMainCameraVR.transform.eulerAngles.x > 40 && goMainCameraVR.transform.eulerAngles.x < 70 && goMainCameraVR.transform.eulerAngles.y > pnlControls.transform.eulerAngles.y - 40 && goMainCameraVR.transform.eulerAngles.y < pnlControls.transform.eulerAngles.y + 40))
                {
                    // While a control panel is open and the gaze stays within 40 degrees of its
                    // yaw, the reticle stays visible.
                    recticleColorAlpah = Mathf.Lerp(recticleColorAlpah, 1, Time.deltaTime * 4);
                }
                else if (pnlControlSeek.activeSelf && (goMainCameraVR.transform.eulerAngles.x < 40 || goMainCameraVR.transform.eulerAngles.x > 70 || goMainCameraVR.transform.eulerAngles.y < controlActivationAngle - 30 || goMainCameraVR.transform.eulerAngles.y > controlActivationAngle + 30))
                {
                    // With the seek panel open and the gaze away, the timer counts down; at zero
                    // both panels close.
                    recticleColorAlpah = Mathf.Lerp(recticleColorAlpah, 0, Time.deltaTime * 4);
                    timeToCLoseControlls -= Time.deltaTime;
                    if (timeToCLoseControlls <= 0)
                    {
                        pnlControls.SetActive(false);
                        pnlControlSeek.SetActive(false);
                    }
                }
                else
                {
                    // Any other case fades the reticle; the menu controls are hidden only once
                    // both panels are closed.
                    recticleColorAlpah = Mathf.Lerp(recticleColorAlpah, 0, Time.deltaTime * 4);
                    if (!pnlControls.activeSelf && !pnlControlSeek.activeSelf)
                    {
                        pnlMenuControls.SetActive(false);
                    }
                }

                // Only the alpha changes, so the reticle keeps its colour.
                recticleMaterial.color = new Color(recticleMaterial.color.r, recticleMaterial.color.g, recticleMaterial.color.b, recticleColorAlpah);
            }
        }


        // The Escape key is also the device Back button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("PREMUTO SU BACK ***********************");
            // Back returns to the hall from any other state; in the hall it leaves VR first, and
            // only the 2D hall quits the app. Leaving the QR screen stops the camera.
            if (_uiState == "qrcode")
                WebcamTextureFix.instance.StopCamera();
            if (_uiState != "hall")
                StartCoroutine(SetUIState("hall"));
            else if (_uiState == "hall" && _isVR)
                OnBtn_SceltaSelect2D();
            else
                Application.Quit();
        }
    }

    /// <summary>
    /// Deletes the downloaded _DONE files of every item, both the normal and the 4k path, then
    /// shows the deleted message. All deletions happen in one frame before the single yield.
    /// </summary>
    public IEnumerator DeleteAllCache()
    {
        foreach (JSONParser.hotspot currHotspots in JSONParser.instance.myDB.hotspots)
        {
            foreach (JSONParser.item currItems in currHotspots.items)
            {
                // Paths get the same _DONE suffix used by the players, so only finished downloads
                // are matched.
                if (System.IO.File.Exists(currItems.local_content_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg")))
				{
                    System.IO.File.Delete(currItems.local_content_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg"));
                }
                if (System.IO.File.Exists(currItems.local_content_4k_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg")))
                {
                    System.IO.File.Delete(currItems.local_content_4k_path.Replace(".mp4", "_DONE.mp4").Replace(".jpg", "_DONE.jpg"));
                }
            }
        }

		ShowMessage(2, "", "The contents have been deleted", 2);

        yield return null;
    }
    #endregion

    #region MESSAGGIO A SCHERMO
    /// <summary>
    /// Arguments go unchanged to _MessagesMgr, and the 3D message panel is shown.
    /// </summary>
    public void ShowMessage(int _type, string _title = "", string _description = "", float _duration = 0.0f)
    {
        _MessagesMgr.instance.SetMessage(_type, _title, _description, _duration);
        pnlMESSAGS3D.SetActive(true);
    }

    public void HideMessage()
    {
        pnlMESSAGS3D.SetActive(false);
    }

    /// <summary>
    /// The preference is saved only when the toggle is on, but the tutorial is destroyed in either
    /// case. With the toggle off it comes back on the next launch.
    /// </summary>
    public void OnBtn_TutorialOff(Toggle _tutorialOff)
    {
        if (_tutorialOff.isOn)
        {
            PlayerPrefs.SetInt("tutorialoff", 1);
        }
        Destroy(goTutorial);
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region GESTIONE SPAZIO NEL CELLULARE
    /// <summary>
    /// Logs available disk space once, at startup.
    /// </summary>
    void GetDiskSpace()
    {
        Debug.Log("*********** " + DiskUtils.CheckAvailableSpace(true) + " *********");
    }
    #endregion

    #region MANAGE ITEM CONTENT SHARE
    /// <summary>
    /// Empty by default, so no share option is hidden.
    /// </summary>
    [SerializeField]
    [Header("Share Sheet Properties")]
    /// <summary> The list of options that will be hidden on Share Sheet.</summary>
    private eShareOptions[] m_excludedOptions = new eShareOptions[0];

    /// <summary>
    /// Method to share a file url using native 'Share Sheet'.
    /// </summary>
    public void ShareURLUsingShareSheet()
    {
        // The share text comes from the database and the logo is attached as the image.
        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.Text = JSONParser.instance.myDB.shareText;
        _shareSheet.AttachImage(imgLogo);
        _shareSheet.ExcludedShareOptions = m_excludedOptions;

        // The popover is anchored at the last touch position, and FinishedSharing is the callback
        // once sharing ends.
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    /// <summary>
    /// This method will be called once share activity finishes.
    /// </summary>
    /// <param name="_result">Share sheet result.</param>
    private void FinishedSharing(eShareResult _result)
    {
        // Logs the result and shows a short toast, whatever the result is.
        Debug.Log("Finished sharing\nShare Result = " + _result);

        NPBinding.UI.ShowToast("Finished sharing!", eToastMessageLength.SHORT);
    }
    #endregion


    /// <summary>
    /// Shows the pause image while the app is paused and hides it on resume.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        goImgPause.SetActive(pause);
    }
}
