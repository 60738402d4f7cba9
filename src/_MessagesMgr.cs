/*
 * Configures one message panel and runs its auto-close timer. SetMessage writes the title and
 * description, hides every button and the timeout image, and clears the timer. It then shows the
 * controls for the requested type. Update counts down only for type 2 and hides pnlMessage when
 * the time runs out. SetMessage never activates pnlMessage itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class _MessagesMgr : MonoBehaviour {

    /// <summary>
    /// Set in Awake. With more than one instance in the scene, the one whose Awake ran last is
    /// kept.
    /// </summary>
    public static _MessagesMgr instance;

    [Header( "UI ELEMENTS" )]
    public GameObject pnlMessage;
    public TextMeshProUGUI txtTitle;
    public TextMeshProUGUI txtDescription;
    public GameObject goBtnYes;
    public GameObject goBtnNo;
    public GameObject goBtnCancel;
    public GameObject goImgTimeout;
    public Image imgTimeout;

    // TYPE MESSAGEBOX
    // type 0 -> OK
    // type 1 -> YES/NO
    // type 2 -> AUTOCLOSE
    private int type;

    // duration & durationMax
    // valori usati per il type 2 (messagebox con autoclose)
    // per gestire il timeout dello stesso durante il suo funzionamento
    float duration;
    float durationMax;

    #region[Inizializza]

    void Awake () {

        instance = this;

    }

    #endregion

    #region[Operazioni relative al messaggio]

    public void SetMessage(int _type, string _title = "", string _description = "", float _duration = 0f) {

        txtTitle.text = _title;
        txtDescription.text = _description;
        type = _type;

        goBtnYes.SetActive( false );
        goBtnNo.SetActive( false );
        goBtnCancel.SetActive( false );
        goImgTimeout.SetActive( false );
        imgTimeout.fillAmount = 0f;
        // Clearing the timer stops Update's countdown for types 0 and 1. It also stops it for type
        // 2 when _duration is 0 or less, so that panel never closes on its own.
        duration = 0f;
        durationMax = 0f;

        if( type == 0 ) {

            goBtnCancel.SetActive( true );

        
        
        }else if( type == 1 ) {

            goBtnYes.SetActive(true);
            goBtnNo.SetActive(true);

            
        
        }else if( type == 2 ) {

            goImgTimeout.SetActive(true);
            durationMax = _duration;
            duration = durationMax;
            
        }

    }

    #endregion

    #region[Operazioni di UPDATE]

    void Update() {

        if( type == 2 && goImgTimeout.activeSelf && duration > 0 ) {

            duration -= Time.deltaTime;

            // The fill grows from 0 to 1 as time runs out. For example, durationMax 4 with 1
            // second left gives 0.75.
            imgTimeout.fillAmount = 1 - ( duration / durationMax );

            if( duration <= 0 ) {

                // Only the panel is hidden. Type and the timeout image are left as they are until
                // the next SetMessage.
                pnlMessage.SetActive( false );    

            }

        }

    }

    #endregion

}
