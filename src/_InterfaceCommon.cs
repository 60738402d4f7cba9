using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Dissolvenza a nero che ogni cambio di stato attende: ShowLoading copre lo schermo, HideBlack lo
/// scopre. isLoading resta true dall'inizio della copertura alla fine della scopertura.
/// </summary>
public class _InterfaceCommon : MonoBehaviour {

    public static _InterfaceCommon instance;

    public bool isLoading;

    // Copertura nera a schermo intero
    public Image imgBlack;

    // Secondi di ogni dissolvenza
    public float fadeTime = 0.3f;

    void Awake () {
        instance = this;
    }

    public IEnumerator ShowLoading () {
        isLoading = true;
        imgBlack.gameObject.SetActive(true);
        yield return Fade(0f, 1f);
    }

    public IEnumerator HideBlack () {
        yield return Fade(1f, 0f);
        imgBlack.gameObject.SetActive(false);
        isLoading = false;
    }

    IEnumerator Fade (float _from, float _to) {
        for (float t = 0; t < fadeTime; t += Time.deltaTime) {
            imgBlack.color = new Color(0, 0, 0, Mathf.Lerp(_from, _to, t / fadeTime));
            yield return null;
        }
        imgBlack.color = new Color(0, 0, 0, _to);
    }
}
