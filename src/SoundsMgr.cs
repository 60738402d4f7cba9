using UnityEngine;

public class SoundsMgr : MonoBehaviour {

  /// <summary>
  /// Set in Awake; the last SoundsMgr to wake up is the one reached.
  /// </summary>
  public static SoundsMgr  instance;

  public AudioSource       sndClick;

  // Use this for initialization
  void Awake () {
    instance = this;
  }
}
