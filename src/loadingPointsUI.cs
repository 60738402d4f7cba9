/*
 * Cycles the Image on this object through imgSprites so one full loop takes speed seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Image))]
public class loadingPointsUI : MonoBehaviour {

    public List<Sprite> imgSprites;

    [Tooltip("Secondi per ciclo")]
    public float speed = 1f;

    float timeOut;
    int index;

    Image imgLoading;

    void Awake() {

        imgLoading = GetComponent<Image>();

    }

    void Start () {

        // Each sprite lasts speed divided by the sprite count. For example, speed 1 with 4 sprites
        // switches every 0.25 seconds.
        timeOut = speed / imgSprites.Count;
        index = 0;

	}
	
	void Update () {

        timeOut -= Time.deltaTime;

        if( timeOut <= 0f ) {

            timeOut = speed / imgSprites.Count;
            index++;

            if (index >= imgSprites.Count) {

                index = 0;

            }

            // The first swap shows index 1. Index 0 appears only after wrapping.
            imgLoading.sprite = imgSprites[index];

        }

	}

}
