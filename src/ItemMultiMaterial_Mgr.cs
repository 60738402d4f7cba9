/*
 * Cross-fades an item's material between the images in elencoImages, using two texture slots
 * blended by the shader float "_Blend" and a third slot, _TexMat3, for a selection overlay. The
 * next and previous handlers move itemActivedID with wrap-around, flip _sali and start
 * CambiaTexture, which puts the new image into the slot the blend is heading toward and animates
 * _Blend over about one second. isChanging ignores further presses until the fade ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Versione a 3 immagini con transizione
/// </summary>
public class ItemMultiMaterial_Mgr : MonoBehaviour {
  private _ItemInteraction    myItem;

  public Texture2D imgTrasparente;
  public Texture2D imgSelected;
  public Texture2D imgDefault;

  public List<Texture2D>      elencoImages;
  public int                  itemActivedID;

  private float _time_to_change;
  private float TIME_TO_CHANGE = 2.0f;
  private bool _sali;
  private float _blendValue;

  private bool isChanging;
  private Material myItemMaterial;

  public Hotspot_Mgr          myHP;

  // Use this for initialization
  void Awake () {
    myItem = GetComponent<_ItemInteraction>();
    // Renderer.material gives this renderer its own material instance, so blend and texture
    // changes affect only this item.
    myItemMaterial = GetComponent<Renderer>().material;

    // azzera transizione
    _blendValue = 0;
    myItemMaterial.SetFloat("_Blend", _blendValue);

    // imposta la texture iniziale
    myItemMaterial.SetTexture("_TexMat1", imgDefault);
  }

  // Use this for initialization
  void Start () {
  }
	
	// Update is called once per frame
	void Update () {
	}

  /// <summary>
  /// Cambia texture in sequenza, texture 2, texture 3, texture 1
  /// </summary>
  public void OnBtn_NextImage ()
  {
    if (isChanging) return;
    isChanging = true;

    // Flipping _sali alternates the fade direction: when true the blend rises toward _TexMat2,
    // when false it falls toward _TexMat1, so the slot fading out still shows the previous image.
    _sali = !_sali;

    itemActivedID++;
    // With 3 images, ID 2 wraps to 0; elencoImages must not be empty, because CambiaTexture
    // indexes it.
    if (itemActivedID > elencoImages.Count - 1) itemActivedID = 0;

    StartCoroutine( CambiaTexture("next") );
  }

  public void OnBtn_PrewImage ()
  {
    if (isChanging) return;
    isChanging = true;

    _sali = !_sali;
    itemActivedID--;
    if (itemActivedID < 0) itemActivedID = elencoImages.Count - 1;

    StartCoroutine( CambiaTexture("prew") );
  }

  IEnumerator CambiaTexture (string _direction)
  {
    // se sono in sali, cambio la 2
    if (_sali)
      myItemMaterial.SetTexture("_TexMat2", elencoImages[itemActivedID]);
    else
      myItemMaterial.SetTexture("_TexMat1", elencoImages[itemActivedID]);

    if (_direction == "next")
      this.gameObject.GetComponent<_ItemInteraction>().NextItem();
    else if (_direction == "prew")
      this.gameObject.GetComponent<_ItemInteraction>().PrewItem();

    // k grows by frame time, so the fade lasts about one second at any frame rate; the last value
    // written stays just short of 0 or 1.
    for (float k = 0; k < 1f; k += Time.deltaTime)
    {
      if (_sali)
        _blendValue = k;
      else
        _blendValue = 1-k;

      myItemMaterial.SetFloat("_Blend", _blendValue);

      yield return null;
    }

    isChanging = false;
  }


  public void SetSelected (bool _over)
  {
    myItemMaterial.SetTexture("_TexMat3", _over ? imgSelected : imgTrasparente);
  }
}
