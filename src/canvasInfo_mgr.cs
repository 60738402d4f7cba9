/*
 * Positions an item detail canvas and toggles its 4K panel every frame. Update keeps x and y and
 * pushes the canvas to local z -3 in VR or -4.6 otherwise. It shows pnl4K only when Video4K_Mgr
 * reports it is done and compatible, and myItem has a non-empty remote_content_4k_path. Start
 * hides the delete confirmation panel. None of the fields is assigned here, and myItem is only
 * read.
 */
using UnityEngine;
using UnityEngine.UI;
using static JSONParser;
using TMPro;

public class canvasInfo_mgr : MonoBehaviour {

    public item myItem;

    public Image imgPreview;
    public Text txtTitolo;
    public Text txtSottotitolo;
    public Text txtDescrizione;
    public Text txtAltreInfo;
    public Text txtAltreInfoSize;
    public Text txtAltreInfoDuration;

    public Image imgBtnPlay;
    public GameObject goBtnDownload;
    public GameObject goBtnPlay;
    public GameObject goBtnPlayStream;
    public GameObject goBtnDelete;
    public GameObject goBtnStopDownload;

    public GameObject pnlStream;

    public Image imgBtn4KPlay;
    public TextMeshProUGUI txt4KDownloadProgress;
    public GameObject goBtn4KDownload;
    public GameObject goBtn4KPlay;
    public GameObject goBtn4KDelete;
    public GameObject goBtn4KStopDownload;

    public TMP_Text txtDownloadProgress;
    public TextMeshProUGUI txtConfermaEliminazioneFile;
    public GameObject pnlDeleteConf;

    public Image imgInfoCategory;
    public TMP_Text txtInfoCategory;

    public GameObject pnl4K;

    void Update() {

        if(UI_Mgr.instance._isVR) {

            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -3);

        }else {

            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -4.6f);

        }


        // With no item or no 4K panel assigned, the panel's state is left untouched.
        if(myItem != null && pnl4K != null) {

            if(Video4K_Mgr.instance.isDone) {

                pnl4K.SetActive(Video4K_Mgr.instance.isCompatible && !string.IsNullOrEmpty(myItem.remote_content_4k_path));

            }else {

                // Until the 4K check finishes, the panel stays hidden, even for items that have a
                // 4K path.
                pnl4K.SetActive(false);

            }

        }

    }

    void Start() {

        if(pnlDeleteConf != null) {

            pnlDeleteConf.SetActive(false);

        }

    }

}
