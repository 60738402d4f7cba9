/*
 * Drives one UI button that can be activated by a click or by gazing at it in VR, and routes the
 * activation to a handler chosen by the GameObject's name. Gaze sets _playme through SetOver, then
 * Update fills a progress image at _speedLoading per second and calls Action once the fill reaches
 * 1. The handlers play a click sound and animation, and most then check whether a modal panel is
 * open before doing anything else. They then toggle panels on the UI_Mgr singleton, drive video
 * playback through VCR_Mgr, or start item coroutines on the selected _ItemInteraction.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class _ControlInteraction : MonoBehaviour
{
    /// <summary>
    /// The Image on this same GameObject, cached in Awake; handlers that swap sprites and Update's
    /// sprite sync expect it to exist.
    /// </summary>
    Image myImageInteractive;

    /// <summary>
    /// While this canvas is active, Update turns off raycasts on this button so it cannot be gazed
    /// at or clicked.
    /// </summary>
    public GameObject goCanvasInfo;

    /// <summary>
    /// Optional gaze-progress pair; when imgProgressBgd is null, Update skips all gaze timing, so
    /// the button never fires by gaze.
    /// </summary>
    public Image imgProgressBgd;
    public Image imgProgressColor;

    /// <summary>
    /// True while the VR gaze rests on the button; many handlers clear it, and Update then resets
    /// the fill on the next frame.
    /// </summary>
    bool _playme;
    /// <summary>
    /// Alpha shared by both progress images; it rises at 5 per second while gazed, so it is visible
    /// after about 0.2 s, and it snaps to 0 when gaze leaves.
    /// </summary>
    float _alphaProgress;
    /// <summary>
    /// Gaze fill from 0 to 1, used as imgProgressColor.fillAmount; crossing 1 triggers Action.
    /// </summary>
    float _progressValue;

	public Image imgButtonMenu;
	/// <summary>
	/// Set by SetOverMenu; Update fades imgButtonMenu in while it is true and out while it is
	/// false.
	/// </summary>
	bool _nearMenu;

    /// <summary>
    /// Two-state sprites: index 0 is the normal or playing look, index 1 the toggled look (paused,
    /// muted, or speed active).
    /// </summary>
    public Sprite[] imgButton;

    Animator myAnim;

    /// <summary>
    /// Fill added per second of gaze; at 1 a button fires after about 1 s, at 0.5 after about 2 s.
    /// </summary>
    public float _speedLoading = 1;

    /// <summary>
    /// Receives the paging calls from the items up and down buttons.
    /// </summary>
    public Hotspot_Mgr myHS;

    /// <summary>
    /// Chooses the handler by exact name in the first chain; several names, such as btnControlPlay
    /// and btnControlPlayPause, share a handler.
    /// </summary>
    void Action()
    {
        if (gameObject.name == "btnControlHome")
        {
            OnBtn_ControlHome();
        }
        else if (gameObject.name == "btnControlPlayPause")
        {
            OnBtn_ControlPlayPause();
        }
        else if (gameObject.name == "btnControlPlay")
        {
            OnBtn_ControlPlayPause();
        }
        else if (gameObject.name == "btnShare")
        {
            OnBtn_HallShare();
        }
        else if (gameObject.name == "btnQRCode")
        {
            OnBtn_HallQRCode();
        }
        else if (gameObject.name == "btnHallMenu")
        {
            OnBtn_HallMenu();
        }
        else if (gameObject.name == "btnHallMenuClose")
        {
            OnBtn_HallMenuClose();
        }
        else if (gameObject.name == "btnInfo")
        {
            OnBtn_HallInfo();
        }
        else if (gameObject.name == "btnBack")
        {
            OnBtn_HallInfoClose();
        }
        else if (gameObject.name == "btnItemDownload")
        {
            OnBtn_ItemDownload();
        }
        else if (gameObject.name == "btnItemStopDownload")
        {
            OnBtn_ItemStopDownload();
        }
        else if (gameObject.name == "btnItemDelete")
        {
            OnBtn_ItemDelete(false);
        }
        else if (gameObject.name == "btnItemDeleteNO")
        {
            OnBtn_ItemDeleteNo();
        }
        else if (gameObject.name == "btnItemDeleteYES")
        {
            OnBtn_ItemDeleteYes();
        }
        else if (gameObject.name == "btnItemPlay")
        {
            OnBtn_ItemPlay();
        }
        else if (gameObject.name == "btnItemPlayStream")
        {
            OnBtn_ItemPlayStream();
        }
        else if (gameObject.name == "btnItemClose")
        {
            OnBtn_ItemClose();
        }
        else if (gameObject.name == "btnItem4KDownload")
        {
            OnBtn_Item4KDownload();
        }
        else if (gameObject.name == "btnItem4KStopDownload")
        {
            OnBtn_Item4KStopDownload();
        }
        else if (gameObject.name == "btnItem4KDelete")
        {
            OnBtn_ItemDelete(true);
        }
        else if (gameObject.name == "btnItem4KPlay")
        {
            OnBtn_Item4KPlay();
        }

        // A separate check and a second if/else chain follow, so a name is tested against both
        // chains; the Mute, VideoSeek, SeekVideo, FFW and BBW branches match by substring, so
        // suffixed names such as numbered seek buttons also dispatch.
        if (gameObject.name == "btnItemsDown")
        {
            OnBtn_ItemDown();
        }
        if (gameObject.name == "btnItemsUp")
        {
            OnBtn_ItemUp();
        }
        else if (gameObject.name == "btnMenuControl")
        {
            OnBtn_ControlMenu();
        }
        else if (gameObject.name == "btnControlBackToVideo")
        {
            OnBtn_ControlBackToVideo();
        }
        else if (gameObject.name.Contains("btnControlMute"))
        {
            OnBtn_ControlVolumeOnOff();
        }
        else if (gameObject.name.Contains("btnControlVideoSeek"))
        {
            OnBtn_ControlVideoSeekPanel();
        }
        else if (gameObject.name.Contains("btnSeekVideo"))
        {
            OnBtn_ControlVideoSeek();
        }
        else if (gameObject.name.Contains("btnControlVideoFFW"))
        {
            OnBtn_ControlVideoFFW();
        }
        else if (gameObject.name.Contains("btnControlVideoBBW"))
        {
            OnBtn_ControlVideoBBW();
        }
        else if (gameObject.name == "btnQuit")
        {
            OnBtn_HallQuit();
        }
        else if (gameObject.name == "btnQuitYES")
        {
            OnBtn_HallQuitYes();
        }
        else if (gameObject.name == "btnQuitNO")
        {
            OnBtn_HallQuitNo();
        }
        else if (gameObject.name == "btnDeleteAllCache")
        {
            OnBtn_HallDeleteAllCache();
        }
        else if (gameObject.name == "btnDeleteAllNO")
        {
            OnBtn_HallDeleteAllNo();
        }
        else if (gameObject.name == "btnDeleteAllYES")
        {
            OnBtn_HallDeleteAllYes();
        }
    }


    /// <summary>
    /// The click sound and animation play before the guards, so a press that a modal panel blocks
    /// is still heard.
    /// </summary>
    public void OnBtn_HallShare()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        // The same three guards appear in most hall handlers: nothing happens while the quit
        // confirmation, the delete-all confirmation or the common info panel is open.
        if (UI_Mgr.instance.pnlHomeQuitConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlHomeDeleteConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlInfoCOMMON.activeSelf == true)
            return;

		UI_Mgr.instance.ShareURLUsingShareSheet();
    }

    public void OnBtn_HallQRCode()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        if (UI_Mgr.instance.pnlHomeQuitConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlHomeDeleteConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlInfoCOMMON.activeSelf == true)
            return;


        UI_Mgr.instance.GoToQRCode();
    }

    /// <summary>
    /// Shows the hall menu and hides its opening button; OnBtn_HallMenuClose does the reverse, so
    /// exactly one of the two is visible.
    /// </summary>
    public void OnBtn_HallMenu()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        if (UI_Mgr.instance.pnlHomeQuitConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlHomeDeleteConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlInfoCOMMON.activeSelf == true)
            return;

        UI_Mgr.instance.pnlHallMenu.SetActive(true);
        UI_Mgr.instance.goBtnHallMenu.SetActive(false);
    }
    public void OnBtn_HallMenuClose()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        if (UI_Mgr.instance.pnlHomeQuitConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlHomeDeleteConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlInfoCOMMON.activeSelf == true)
            return;

        UI_Mgr.instance.goBtnHallMenu.SetActive(true);
        UI_Mgr.instance.pnlHallMenu.SetActive(false);
    }

    public void OnBtn_HallInfo()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        if (UI_Mgr.instance.pnlHomeQuitConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlHomeDeleteConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlInfoCOMMON.activeSelf == true)
            return;

        UI_Mgr.instance.pnlInfoCOMMON.SetActive(true);
        UI_Mgr.instance.CanvasInfo.SetActive(true);

        // Sets the info panel's yaw to the active camera's (VR or 2D), with pitch and roll zeroed,
        // so it opens in front of the viewer.
        UI_Mgr.instance.pnlInfoCOMMON3D.transform.localEulerAngles = new Vector3(0,
                            (UI_Mgr.instance._isVR) ? UI_Mgr.instance.goMainCameraVR.transform.localEulerAngles.y :
                                                        UI_Mgr.instance.goMainCamera2D.transform.localEulerAngles.y,
                                                0);
    }
    /// <summary>
    /// Has no pnlInfoCOMMON guard, because it is the way out of that panel; it also hides its own
    /// parent, so this button is expected to sit inside the panel it closes.
    /// </summary>
    public void OnBtn_HallInfoClose()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        if (UI_Mgr.instance.pnlHomeQuitConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlHomeDeleteConf.activeSelf == true)
            return;

        _playme = false;
        _progressValue = 0;
        transform.parent.gameObject.SetActive(false);
        UI_Mgr.instance.CanvasInfo.SetActive(false);
        UI_Mgr.instance.pnlInfoCOMMON.SetActive(false);
    }

    /// <summary>
    /// Opens the delete-all confirmation facing the camera; the matching Yes and No handlers close
    /// it.
    /// </summary>
    public void OnBtn_HallDeleteAllCache()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        if (UI_Mgr.instance.pnlHomeQuitConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlHomeDeleteConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlInfoCOMMON.activeSelf == true)
            return;

        UI_Mgr.instance.pnlHomeDeleteConf.SetActive(true);
        UI_Mgr.instance.pnlHomeDeleteConf.transform.localEulerAngles = new Vector3(0,
                            (UI_Mgr.instance._isVR) ? UI_Mgr.instance.goMainCameraVR.transform.localEulerAngles.y :
                                                        UI_Mgr.instance.goMainCamera2D.transform.localEulerAngles.y,
                                                0);

        // In 2D mode, mouse-look is turned off while the confirmation is up; both the Yes and No
        // handlers turn it back on.
        if (UI_Mgr.instance._isVR == false)
            UI_Mgr.instance.goMainCamera2D.GetComponent<VR2DCameraMouse>().enabled = false;


    }
    /// <summary>
    /// Starts the cache deletion as a coroutine on this button's MonoBehaviour, then closes the
    /// confirmation and restores 2D mouse-look.
    /// </summary>
    public void OnBtn_HallDeleteAllYes()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        StartCoroutine(UI_Mgr.instance.DeleteAllCache());
        UI_Mgr.instance.pnlHomeDeleteConf.SetActive(false);

        if (UI_Mgr.instance._isVR == false)
            UI_Mgr.instance.goMainCamera2D.GetComponent<VR2DCameraMouse>().enabled = true;
    }
    /// <summary>
    /// Also clears this button's gaze state so the fill does not keep running after the panel
    /// closes.
    /// </summary>
    public void OnBtn_HallDeleteAllNo()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        _progressValue = 0;

        UI_Mgr.instance.pnlHomeDeleteConf.SetActive(false);

        if (UI_Mgr.instance._isVR == false)
            UI_Mgr.instance.goMainCamera2D.GetComponent<VR2DCameraMouse>().enabled = true;
    }

    /// <summary>
    /// Opens the quit confirmation facing the camera, with the same guards and 2D mouse-look
    /// handling as delete-all.
    /// </summary>
    public void OnBtn_HallQuit()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        if (UI_Mgr.instance.pnlHomeQuitConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlHomeDeleteConf.activeSelf == true)
            return;
        if (UI_Mgr.instance.pnlInfoCOMMON.activeSelf == true)
            return;

        UI_Mgr.instance.pnlHomeQuitConf.SetActive(true);
        UI_Mgr.instance.pnlHomeQuitConf.transform.localEulerAngles = new Vector3(0,
                            (UI_Mgr.instance._isVR) ? UI_Mgr.instance.goMainCameraVR.transform.localEulerAngles.y :
                                                        UI_Mgr.instance.goMainCamera2D.transform.localEulerAngles.y,
                                                0);

        if (UI_Mgr.instance._isVR == false)
            UI_Mgr.instance.goMainCamera2D.GetComponent<VR2DCameraMouse>().enabled = false;
    }
    public void OnBtn_HallQuitYes()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        // Application.Quit ends the player build; it has no effect inside the Unity editor.
        Application.Quit();
    }
    public void OnBtn_HallQuitNo()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");


        _playme = false;
        _progressValue = 0;

        UI_Mgr.instance.pnlHomeQuitConf.SetActive(false);

        if (UI_Mgr.instance._isVR == false)
            UI_Mgr.instance.goMainCamera2D.GetComponent<VR2DCameraMouse>().enabled = true;
    }

    /// <summary>
    /// Refused while either the common info panel or the selected item's info panel is open; it
    /// resets the fill and its alpha before paging, so the next gaze starts from empty.
    /// </summary>
    public void OnBtn_ItemUp()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        if (CheckAvailable() == false)
            return;

        if (CheckInfoPanelAvailable() == false)
            return;

        _progressValue = 0;
        _alphaProgress = 0;



        myHS.OnBtn_NextImage();
    }

    public void OnBtn_ItemDown()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        if (CheckAvailable() == false)
            return;

        if (CheckInfoPanelAvailable() == false)
            return;

        _progressValue = 0;
        _alphaProgress = 0;

        myHS.OnBtn_PrewImage();
    }

    /// <summary>
    /// The three play handlers differ only in the two flags passed to UI_Mgr: (false, false) here,
    /// true first for the stream button, and true second for the 4K button.
    /// </summary>
    public void OnBtn_ItemPlay()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        UI_Mgr.instance.OnBtn_PlayContentSelected(false, false);
    }
    public void OnBtn_ItemPlayStream()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        UI_Mgr.instance.OnBtn_PlayContentSelected(true, false);
    }
    public void OnBtn_Item4KPlay()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        UI_Mgr.instance.OnBtn_PlayContentSelected(false, true);
    }
    /// <summary>
    /// The download coroutine runs on this button's MonoBehaviour, so it stops if this button's
    /// GameObject is deactivated or destroyed.
    /// </summary>
    public void OnBtn_ItemDownload()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        StartCoroutine(UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().DownloadContentNet());
    }
    public void OnBtn_ItemStopDownload()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        Debug.Log("<color=red>Stoppo il download</color>");

        UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().StopDownloadContentNet();
    }
    /// <summary>
    /// Records on UI_Mgr which variant is being deleted, because the YES button is a different
    /// handler call and reads isDeleting4k later; this must run before OnBtn_ItemDeleteYes.
    /// </summary>
    public void OnBtn_ItemDelete(bool _isDeleting4K)
    {
        UI_Mgr.instance.isDeleting4k = _isDeleting4K;

        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().uiInfoMgr.pnlDeleteConf.SetActive(true);
    }

    public void OnBtn_Item4KDownload()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        StartCoroutine(UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().DownloadContentNet_4k());
    }
    public void OnBtn_Item4KStopDownload()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        Debug.Log("<color=red>Stoppo il download</color>");

        UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().StopDownloadContentNet_4k();
    }

    public void OnBtn_ItemDeleteNo()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().uiInfoMgr.pnlDeleteConf.SetActive(false);
    }
    /// <summary>
    /// Deletes the variant chosen by the earlier delete button, then hides the confirmation.
    /// </summary>
    public void OnBtn_ItemDeleteYes()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        StartCoroutine(UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().DeleteContent(UI_Mgr.instance.isDeleting4k));
        UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().uiInfoMgr.pnlDeleteConf.SetActive(false);
    }

    /// <summary>
    /// Closes the item's info panel, turns 2D mouse-look back on, and hides any pending delete
    /// confirmation.
    /// </summary>
    public void OnBtn_ItemClose()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        UI_Mgr.instance.goItemInfoPanelSelected.SetActive(false);
        UI_Mgr.instance.goMainCamera2D.GetComponent<VR2DCameraMouse>().enabled = true;

        UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().uiInfoMgr.pnlDeleteConf.SetActive(false);
    }

    /// <summary>
    /// Goes back to the home screen from the hall gallery state and to the gallery from any other
    /// state.
    /// </summary>
    public void OnBtn_ControlHome()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        Debug.Log("************ TORNO ALLA HOME?");

		if (UI_Mgr.instance._uiState == "hallgallery")
        {            
            UI_Mgr.instance.BackToHome();
        }
        else
        {
            UI_Mgr.instance.BackToGallery();
        }
    }

    /// <summary>
    /// Stores the VR camera's current yaw in controlActivationAngle, whatever the display mode,
    /// when the control panel opens.
    /// </summary>
    public void OnBtn_ControlMenu()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        UI_Mgr.instance.pnlControls.SetActive(true);
        UI_Mgr.instance.pnlMenuControls.SetActive(false);
        UI_Mgr.instance.pnlControlSeek.SetActive(false);
        UI_Mgr.instance.controlActivationAngle = UI_Mgr.instance.goMainCameraVR.transform.localEulerAngles.y ;
    }
    public void OnBtn_ControlPlayPause()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;

        // Playing at normal rate pauses; playing at another rate (2 or -2 from FFW or BBW) first
        // returns to rate 1 and keeps playing; stopped resumes.
        if (VCR_Mgr.instance.PlayingPlayer.Control.IsPlaying())
        {
            if (VCR_Mgr.instance.playbackrate == 1)
            {
                VCR_Mgr.instance.PlayingPlayer.Control.Pause();
                myImageInteractive.sprite = imgButton[1];
            }
            else
            {
                VCR_Mgr.instance.SetPlaybackRate(1);
                myImageInteractive.sprite = imgButton[0];
            }            
        }
        else
        {
            VCR_Mgr.instance.PlayingPlayer.Control.Play();
            myImageInteractive.sprite = imgButton[0];
        }
    }

    /// <summary>
    /// Toggles mute on the playing player and shows sprite 1 when muted and sprite 0 otherwise.
    /// </summary>
    public void OnBtn_ControlVolumeOnOff()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        if (!VCR_Mgr.instance.PlayingPlayer.Control.IsMuted())
        {
            VCR_Mgr.instance.PlayingPlayer.Control.MuteAudio(true);
            myImageInteractive.sprite = imgButton[1];
        }
        else
        {
            VCR_Mgr.instance.PlayingPlayer.Control.MuteAudio(false);
            myImageInteractive.sprite = imgButton[0];
        }

    }

    public void OnBtn_ControlVideoSeekPanel()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        UI_Mgr.instance.pnlControls.SetActive(false);
        UI_Mgr.instance.pnlControlSeek.SetActive(true);
    }
    /// <summary>
    /// The parent's name is the seek target in percent of the duration: for parent "25" and a
    /// 120000 ms video it seeks to 30000 ms; a name that float.Parse cannot read throws
    /// FormatException.
    /// </summary>
    public void OnBtn_ControlVideoSeek()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        float _duration = VCR_Mgr.instance.PlayingPlayer.Info.GetDurationMs();
        VCR_Mgr.instance.PlayingPlayer.Control.SeekFast(float.Parse(transform.parent.name) * _duration / 100);

    }
    /// <summary>
    /// Toggles between rate 2 and rate 1; from rate -2, a press jumps straight to 2.
    /// </summary>
    public void OnBtn_ControlVideoFFW()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;

        if (VCR_Mgr.instance.playbackrate != 2)
        {
            VCR_Mgr.instance.SetPlaybackRate(2);
        }
        else
        {
            VCR_Mgr.instance.SetPlaybackRate(1);
        }
    }


    /// <summary>
    /// Mirror of FFW: toggles between rate -2 and rate 1, and from rate 2 it jumps to -2.
    /// </summary>
    public void OnBtn_ControlVideoBBW()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;

        if (VCR_Mgr.instance.playbackrate != -2)
        {
            VCR_Mgr.instance.SetPlaybackRate(-2);
        }
        else
        {
            VCR_Mgr.instance.SetPlaybackRate(1);
        }

        
    }

    /// <summary>
    /// Returns from the control or seek panels to the small menu panel.
    /// </summary>
    public void OnBtn_ControlBackToVideo()
    {
        SoundsMgr.instance.sndClick.Play();
        if (myAnim != null)
            myAnim.Play("btnClick");

        _playme = false;
        UI_Mgr.instance.pnlControls.SetActive(false);
        UI_Mgr.instance.pnlMenuControls.SetActive(true);
        UI_Mgr.instance.pnlControlSeek.SetActive(false);
    }


    /// <summary>
    /// A null selected panel counts as available; only an open item info panel blocks.
    /// </summary>
    bool CheckInfoPanelAvailable()
    {
        if (UI_Mgr.instance.goItemInfoPanelSelected != null &&
            UI_Mgr.instance.goItemInfoPanelSelected.activeSelf == true)
            return false;

        return true;
    }
    /// <summary>
    /// Blocks while the common info panel is open.
    /// </summary>
    bool CheckAvailable()
    {
        if (UI_Mgr.instance.pnlInfoCOMMON.activeSelf == true)
            return false;

        return true;
    }


    /// <summary>
    /// Caches components before Start; the Animator may be missing, which is why every handler
    /// null-checks myAnim.
    /// </summary>
    void Awake()
    {
        myImageInteractive = GetComponent<Image>();
        myAnim = GetComponent<Animator>();
    }

    /// <summary>
    /// Makes the progress images and the menu image fully transparent while keeping their colours;
    /// imgProgressColor is assumed set whenever imgProgressBgd is.
    /// </summary>
    void Start ()
    {
        _playme = false;
        if (imgProgressBgd != null)
        {
            imgProgressBgd.color = new Color(imgProgressBgd.color.r, imgProgressBgd.color.g, imgProgressBgd.color.b, 0);
            imgProgressColor.color = new Color(imgProgressColor.color.r, imgProgressColor.color.g, imgProgressColor.color.b, 0);
        }

        if (imgButtonMenu != null)
        {
            imgButtonMenu.color = new Color(imgButtonMenu.color.r, imgButtonMenu.color.g, imgButtonMenu.color.b, 0);
        }
    }


    /// <summary>
    /// Only VR gaze arms the button; in 2D mode it returns at once, and the handlers must be called
    /// directly.
    /// </summary>
    public void SetOver(bool gazedAt)
    {       
        if (UI_Mgr.instance._isVR == false)
            return;

        // While a selected item is larger than the free disk space, gaze cannot arm its download
        // buttons; leaving a button always disarms it.
        if (gazedAt && (gameObject.name == "btnItemDownload" || gameObject.name == "btnItem4KDownload") && UI_Mgr.instance.goItemSelected != null && UI_Mgr.instance.goItemSelected.GetComponent<_ItemInteraction>().myItem.info_mb > SimpleDiskUtils.DiskUtils.CheckAvailableSpace(true))
            return;

        // The paging buttons, named as in the dispatcher, ignore gaze while an info panel is open.
        if (gameObject.name == "btnItemsDown" && UI_Mgr.instance.CanvasInfo.activeSelf == true)
            return;
        if (gameObject.name == "btnItemsUp" && UI_Mgr.instance.CanvasInfo.activeSelf == true)
            return;


        // The paging buttons also ignore gaze while an item's info panel is open.
        if (gameObject.name == "btnItemsDown" || gameObject.name == "btnItemsUp")
        {
            if (CheckInfoPanelAvailable() == false)
                return;
        }

        // Any case that reaches here copies gaze on or off directly, and Update resets the fill
        // when it is off.
        _playme = gazedAt;
    }
	/// <summary>
	/// Only VR mode changes the menu fade state.
	/// </summary>
	public void SetOverMenu(bool gazedAt)
	{
		if (UI_Mgr.instance._isVR == false) 
		{
			return;
		}
		
		_nearMenu = gazedAt;
	}

    /// <summary>
    /// Runs every frame: it keeps the toggle sprites in step with the player, fades the menu image,
    /// advances the gaze fill, and updates raycast blocking.
    /// </summary>
    void Update ()
    {
        if (gameObject.name == "btnControlVideoFFW")
        {
            if (VCR_Mgr.instance.playbackrate == 2)
            {
                myImageInteractive.sprite = imgButton[1];
            }
            else
            {
                myImageInteractive.sprite = imgButton[0];
            }
        }
        if (gameObject.name == "btnControlVideoBBW")
        {
            if (VCR_Mgr.instance.playbackrate == -2)
            {
                myImageInteractive.sprite = imgButton[1];
            }
            else
            {
                myImageInteractive.sprite = imgButton[0];
            }
        }

        // Uses an exact name match and reads VCR_Mgr's _mediaPlayer, while the mute handler acts
        // on PlayingPlayer.
        if (gameObject.name == "btnControlMute")
        {
            if (VCR_Mgr.instance._mediaPlayer.Control.IsMuted())
            {
                myImageInteractive.sprite = imgButton[1];
            }
            else
            {
                myImageInteractive.sprite = imgButton[0];
            }
        }

		// Alpha moves by 2 per second, so a full fade in or out takes about 0.5 s; the last step
		// can pass slightly beyond 0 or 1.
		if(imgButtonMenu != null)
		{
			if (_nearMenu == true)
			{
				if (imgButtonMenu.color.a < 1)
				{
					imgButtonMenu.color += new Color(0, 0, 0, Time.deltaTime * 2f);
					
				}
			}
			else
			{
				if (imgButtonMenu.color.a > 0)
				{
					imgButtonMenu.color -= new Color(0, 0, 0, Time.deltaTime * 2f);
					
				}
			}
		}

        // Buttons without progress images stop here, so the code below, including the raycast
        // update, runs only for gaze-timed buttons.
        if (imgProgressBgd == null)
            return;

        if(_playme == true)
        {
            if(_alphaProgress < 1)
                _alphaProgress += (Time.deltaTime * 5f);

            if (_progressValue < 1)
            {
                _progressValue += (Time.deltaTime * _speedLoading);
                // Action fires on the frame the fill crosses 1; after that the fill stays at 1 or
                // more and does not grow, so it cannot fire again until gaze is lost or a handler
                // clears _playme.
                if(_progressValue>=1)
                {
                    Action();
                }
            }
        }
        else
        {
            // Losing gaze hides the progress at once instead of fading it, and restarts the fill
            // from zero.
            if(_alphaProgress > 0)
                _alphaProgress = 0;

            _progressValue = 0;
        }

        imgProgressBgd.color = new Color(imgProgressBgd.color.r, imgProgressBgd.color.g, imgProgressBgd.color.b, _alphaProgress);
        imgProgressColor.color = new Color(imgProgressColor.color.r, imgProgressColor.color.g, imgProgressColor.color.b, _alphaProgress);

        imgProgressColor.fillAmount = _progressValue;


        // While the info canvas is shown, this button stops catching raycasts, so gaze and clicks
        // pass through it.
        if (goCanvasInfo != null)
            myImageInteractive.raycastTarget = !goCanvasInfo.activeSelf;
    }    
}
