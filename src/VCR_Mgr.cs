/*
 * Drives one AVPro MediaPlayer from Unity UI controls, with buttons, toggles and sliders calling
 * the public handlers, which forward to the player's Control. Each frame Update copies the
 * playback position into the seek slider and the two time labels. When the stored rate is
 * negative, Update also emulates reverse play by jumping back in steps. The seek and volume
 * sliders each remember the last value set from code, so their change callbacks don't send that
 * value back to the player. A FinishedPlaying event returns the UI to the gallery.
 */
using RenderHeads.Media.AVProVideo;
using System;
using UnityEngine;
using UnityEngine.UI;

public class VCR_Mgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to whichever instance woke last.
    /// </summary>
    public static VCR_Mgr instance;
    public MediaPlayer.FileLocation _location = MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder;
    public string _folder = "AVProVideoDemos/";
    public string[] _videoFiles = { "BigBuckBunny_720p30.mp4", "SampleSphere.mp4" };
    public MediaPlayer PlayingPlayer { get { return _mediaPlayer; } }
    public MediaPlayer _mediaPlayer;
    public Slider _videoSeekSlider;
    /// <summary>
    /// Written by Update just before it moves the slider, so OnVideoSeekSlider can tell a move made
    /// by code from a user drag.
    /// </summary>
    private float _setVideoSeekSliderValue;
    /// <summary>
    /// Records whether playback was running when a scrub began, so releasing the slider resumes
    /// play only in that case.
    /// </summary>
    private bool _wasPlayingOnScrub;
    public Slider _audioVolumeSlider;
    /// <summary>
    /// Set in Start from the player's volume and on each change, so a callback that repeats the
    /// value last set does nothing.
    /// </summary>
    private float _setAudioVolumeSliderValue;
    public Toggle _MuteToggle;
    public TMPro.TextMeshProUGUI _txtTimeVideo;
    public TMPro.TextMeshProUGUI _txtTimeToFinish;

    private int _VideoIndex;

    private bool _overScrollBar = false;

    public GameObject goBtnSeekVideo;

    public void OnMuteChange()
    {
        if (PlayingPlayer)
        {
            PlayingPlayer.Control.MuteAudio(_MuteToggle.isOn);
        }
    }

    public void OnPlayButton()
    {
        if (PlayingPlayer)
        {
            PlayingPlayer.Control.Play();
        }
    }

    public void OnPauseButton()
    {
        if (PlayingPlayer)
        {
            PlayingPlayer.Control.Pause();
        }
    }

    public void OnVideoSeekSlider()
    {
        // The slider value is a 0–1 fraction of the duration: 0.25 on a 120000 ms video seeks to
        // 30000 ms.
        if (PlayingPlayer && _videoSeekSlider && _videoSeekSlider.value != _setVideoSeekSliderValue)
        {
            PlayingPlayer.Control.Seek(_videoSeekSlider.value * PlayingPlayer.Info.GetDurationMs());
        }
    }

    public void OnVideoSliderDown()
    {
        if (PlayingPlayer)
        {
            _wasPlayingOnScrub = PlayingPlayer.Control.IsPlaying();
            // Pausing while the slider is held stops the advancing position, which Update copies
            // into the slider each frame, from moving under the user's finger.
            if (_wasPlayingOnScrub)
            {
                PlayingPlayer.Control.Pause();
            }
            OnVideoSeekSlider();
        }
    }

    public void OnVideoSliderUp()
    {
        if (PlayingPlayer && _wasPlayingOnScrub)
        {
            PlayingPlayer.Control.Play();
            _wasPlayingOnScrub = false;
        }
    }

    public void OnAudioVolumeSlider()
    {
        if (PlayingPlayer && _audioVolumeSlider && _audioVolumeSlider.value != _setAudioVolumeSliderValue)
        {
            PlayingPlayer.Control.SetVolume(_audioVolumeSlider.value);
            _setAudioVolumeSliderValue = _audioVolumeSlider.value;
        }
    }

    public void OnRewindButton()
    {
        if (PlayingPlayer)
        {
            PlayingPlayer.Control.Rewind();
        }
    }

    /// <summary>
    /// Last rate asked for through SetPlaybackRate; Update treats a negative value as a request to
    /// rewind.
    /// </summary>
    public float playbackrate = 1f;

    public void SetPlaybackRate(float _value)
    {
        if (PlayingPlayer)
        {
            playbackrate = _value;
            // Only positive rates reach the player, so the player keeps its previous rate while a
            // negative one is stored here.
            if (playbackrate > 0)
                PlayingPlayer.Control.SetPlaybackRate(playbackrate);
        }
    }
    
    /// <summary>
    /// Each step has its own try, so a failure such as a missing player doesn't skip the steps
    /// after it. Errors are logged, except those from CloseVideo, which are dropped. Unity also
    /// calls a method with this name in the editor when the component is reset.
    /// </summary>
    public void Reset()
    {
        try
        {
            OnPauseButton();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        try
        {
            OnRewindButton();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        try
        {
            PlayingPlayer.Stop();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        try
        {
            PlayingPlayer.Control.Stop();
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        try
        {
            SetPlaybackRate(1);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        try
        {
            PlayingPlayer.Control.MuteAudio(false);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        try
        {
            PlayingPlayer.CloseVideo();
        }
        catch (Exception)
        {

        }
    }

    public void OnSeekButton(RectTransform _pos)
    {
        // Reparents the button under the given transform and zeroes its local x and z, keeping its
        // height.
        goBtnSeekVideo.transform.parent = _pos.transform;
        goBtnSeekVideo.transform.localPosition = new Vector3(0,goBtnSeekVideo.transform.localPosition.y,0);
    }

    void Awake()
    {
        instance =this;
    }

    void Start()
    {
        if (PlayingPlayer)
        {
            PlayingPlayer.Events.AddListener(OnVideoEvent);
            
            if (_audioVolumeSlider && PlayingPlayer.Control != null)
            {
                float volume = PlayingPlayer.Control.GetVolume();
                _setAudioVolumeSliderValue = volume;
                _audioVolumeSlider.value = volume;
            }
        }
    }

    private float timeToBBW = .5f;
    void Update()
    {
        // Runs only once a positive duration is known, which also keeps the division below from
        // dividing by zero.
        if (PlayingPlayer && PlayingPlayer.Info != null && PlayingPlayer.Info.GetDurationMs() > 0f)
        {
            float time = PlayingPlayer.Control.GetCurrentTimeMs();
            float value = time / PlayingPlayer.Info.GetDurationMs();
            // Set before the slider so the slider callback ignores this move instead of seeking.
            _setVideoSeekSliderValue = value;
            _videoSeekSlider.value = value;
            _txtTimeVideo.text = msToString(PlayingPlayer.Control.GetCurrentTimeMs());
            _txtTimeToFinish.text = msToString(PlayingPlayer.Info.GetDurationMs() - PlayingPlayer.Control.GetCurrentTimeMs());

            // Emulated rewind: every 0.5 s of frame time it jumps 10 s back, and under 10 s it
            // restores rate 1. Starting at 25 s, it goes to 15 s, then to 5 s, then back to normal
            // speed.
            if (playbackrate < 0)
            {
                if (PlayingPlayer.Control.GetCurrentTimeMs() > 10000)
                {
                    timeToBBW -= Time.deltaTime;
                    if(timeToBBW <= 0)
                    {
                        timeToBBW = .5f;
                        PlayingPlayer.Control.SeekFast(PlayingPlayer.Control.GetCurrentTimeMs() - 10000);
                        if (PlayingPlayer.Control.GetCurrentTimeMs() < 10000)
                        {
                            playbackrate = 1;
                            SetPlaybackRate(1);
                        }
                    }
                }
                else
                {
                    playbackrate = 1;
                    SetPlaybackRate(1);
                }
            }
        }
    }

    /// <summary>
    /// Formats milliseconds as mm:ss and adds an unpadded hour part only from one hour up: 3725000
    /// ms gives "1:02:05" and 65000 ms gives "01:05".
    /// </summary>
    string msToString(float _time)
    {
        string time = string.Empty;

        float timesec = _time * 0.001f;

        float hours = Mathf.Floor(timesec / (60 * 60));
        float minutes = Mathf.Floor(timesec / 60 % 60);
        float seconds = Mathf.Floor(timesec % 60);

        //Add hour if has hour
        time += ((hours > 0) ? hours + ":" : string.Empty);

        //Adding zero
        time += ((minutes < 10) ? "0" : string.Empty) + minutes + ":";
        time += ((seconds < 10) ? "0" : string.Empty) + seconds;

        return time;
    }

    public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:
                break;
            case MediaPlayerEvent.EventType.Started:
                break;
            case MediaPlayerEvent.EventType.FirstFrameReady:
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                // Only FinishedPlaying acts; every event, listed or not, is logged below.
                UI_Mgr.instance.BackToGallery();
                break;
        }
        Debug.Log("Event: " + et.ToString());
    }
}
