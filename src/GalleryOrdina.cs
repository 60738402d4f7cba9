using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GalleryOrdina : MonoBehaviour {
  public static GalleryOrdina   instance;

  public List<GameObject>       listaItems;

  private GameObject goGalleryContainer;

  // Use this for initialization
  void Awake () {
    instance = this;
  }

  /// <summary>
  /// Nella scena di gallery ci sono vari hotspot.
  /// Essi hanno però sempre lo stesso oggetto.
  /// Questo metodo crea un oggetto per contenere i múltiparticle.
  /// </summary>
  /// <returns>The hot spot.</returns>
  /// <param name="_name">Name.</param>
  public GameObject CreaHotSpot (string _name)
  {
    // Each call creates a new container and overwrites goGalleryContainer. Earlier containers stay
    // parented here, 3 units below this object.
    goGalleryContainer = new GameObject();
    goGalleryContainer.transform.SetParent( this.transform );
    goGalleryContainer.transform.localPosition = new Vector3(0, -3, 0);
    goGalleryContainer.transform.localEulerAngles = Vector3.zero;
    goGalleryContainer.transform.localScale = Vector3.one;
    goGalleryContainer.name = _name;

    return goGalleryContainer;
  }

  /// <summary>
  /// Fans the direct children around Y, 50 degrees apart and centred on zero. With 3 children
  /// middle is 1, giving -50, 0, 50; with 4 it is 1.5, giving -75, -25, 25, 75.
  /// </summary>
  public void LeggiItems()
  {
    listaItems = new List<GameObject>();
    // Only direct children, in hierarchy order, so containers must already exist when this runs.
    foreach (Transform tr in transform)
    {
      listaItems.Add( tr.gameObject );
    }
    float angleBtw = 50;
    float middle = (listaItems.Count - 1) / 2f;
    int id = 0;
    foreach (GameObject go in listaItems)
    {
      go.transform.localEulerAngles = new Vector3(0, id*angleBtw - middle*angleBtw, 0);
      id++;
    }
  }

  /// <summary>
  /// Uses listaItems as last built; children added since then do not receive the message.
  /// </summary>
  public void ApplyCover ()
  {
    foreach (GameObject go in listaItems)
    {
      go.BroadcastMessage("SetDownloadCover", SendMessageOptions.DontRequireReceiver);
    }
  }

  /// <summary>
  /// Downloads when the version stored for this path differs or the cached file is missing;
  /// otherwise it loads the copy cached in WR/Bgds. On any error both gallery materials get
  /// imgBgdDefault, and the stored version is left unchanged.
  /// </summary>
  public IEnumerator ApplyBgdCover (string _bgdPath, string _backgroundVersion)
  {
    string backgroundVersion = PlayerPrefs.GetString( _bgdPath,"0" );
    string local_folder = Application.persistentDataPath + "/WR/Bgds/";
    if (!System.IO.Directory.Exists (local_folder))
    {
      System.IO.Directory.CreateDirectory (local_folder);
    }
    // Only the file name is kept, so two paths ending in the same name share one cached file.
    string file_name = _bgdPath.Split (char.Parse("/"))[_bgdPath.Split (char.Parse("/")).Length - 1];

    WWW www;
    if (backgroundVersion != _backgroundVersion || !System.IO.File.Exists (local_folder + file_name))
    {
      www = new WWW (AmazonS3Url.instance.prepareRequest(_bgdPath));
    }
    else
    {
      www = new WWW ("file://" + local_folder + file_name);
    }

    yield return www;

    if (!string.IsNullOrEmpty (www.error))
    {
      Debug.LogError ("[ApplyBgdCover] " + www.error);
      UI_Mgr.instance.mtHomeBgdGallery.mainTexture = UI_Mgr.instance.imgBgdDefault;
      UI_Mgr.instance.mtHomeBgdGallerySfera.mainTexture = UI_Mgr.instance.imgBgdDefault;
      yield break;
    }

    Texture bgd = www.texture;
    UI_Mgr.instance.mtHomeBgdGallery.mainTexture = bgd;
    UI_Mgr.instance.mtHomeBgdGallerySfera.mainTexture = bgd;

    // The version is saved only after the file is written, so a failed write leaves the next call
    // downloading again.
    System.IO.File.WriteAllBytes (local_folder + file_name, www.bytes);
    PlayerPrefs.SetString( _bgdPath, _backgroundVersion );
  }
}
