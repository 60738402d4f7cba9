/*
 * Holds the app's translated UI strings and pushes one language into the assigned text components.
 * Awake builds a four-entry list per string key, where the entry index is the language id. It then
 * applies the language read from UI_Mgr.instance.lingua, and ChangeLanguage can be called again
 * later through the static instance to switch. Entries 0 and 1 hold Italian and English text, and
 * entries 2 and 3 are empty strings. Ids 2 and 3 therefore clear the labels, and any id from 4 up,
 * or below 0, throws while indexing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class Languages : MonoBehaviour
{
    /// <summary>
    /// Set in Awake with no duplicate check, so with several instances the last one to wake is the
    /// one other code reaches.
    /// </summary>
    public static Languages instance;

    //**********************************
    // LISTS REGION
    //**********************************

    public List<string> si { get; set; }
    /// <summary>
    /// Same shape as si: element N is the text for language id N, and the same holds for every list
    /// property below.
    /// </summary>
    public List<string> no { get; set; }
    public List<string> confermaUscita { get; set; }
    public List<string> confermaEliminazione { get; set; }
    public List<string> confermaEliminazioneFile { get; set; }
    public List<string> infoSottotitolo { get; set; }
    public List<string> infoDescrizione { get; set; }
    public List<string> tutorialInizia { get; set; }
    public List<string> tutorialStopTutorial { get; set; }
    public List<string> networkRiprova { get; set; }
    public List<string> networkMancanzaConnessione { get; set; }
    public List<string> networkChiudi { get; set; }
    public List<string> networkNoConnessione { get; set; }
    /// <summary>
    /// ChangeLanguage never writes the three infoAltreInfo lists to a component; they are only
    /// built in Awake and exposed as public properties.
    /// </summary>
    public List<string> infoAltreInfo1 { get; set; }
    public List<string> infoAltreInfo2 { get; set; }
    public List<string> infoAltreInfo3 { get; set; }

    //**********************************
    // REFERENCE REGION
    //**********************************

    [Header("Riferimenti esterni")]

    //CANVAS CONFERMA USCITA
    public TextMeshProUGUI txtConfermaUscita;
    /// <summary>
    /// Every reference ChangeLanguage writes, apart from the two tutorial fields, is used without a
    /// null check. Each must be assigned in the Inspector, or the call throws
    /// NullReferenceException.
    /// </summary>
    public TextMeshProUGUI txtConfermaEliminazione;
    public List<TextMeshProUGUI> txtConfermaEliminazioneFile;
    /// <summary>
    /// txtInfoSottotitolo and txtTutorialInizia are legacy UnityEngine.UI.Text while the other
    /// single labels are TextMeshProUGUI, so each must be linked to a component of the matching
    /// type.
    /// </summary>
    public Text txtInfoSottotitolo;
    public TextMeshProUGUI txtInfoDescrizione;
    public Text txtTutorialInizia;
    public TextMeshProUGUI txtTutorialStopTutorial;
    public TextMeshProUGUI txtNetworkRiprova;
    public TextMeshProUGUI txtNetworkMancanzaConnessione;
    public TextMeshProUGUI txtNetworkChiudi;
    public TextMeshProUGUI txtNetworkNoConnessione;
    /// <summary>
    /// Yes/No labels come in legacy Text arrays (txtSi, txtNo) and TextMeshPro arrays (txtPSi,
    /// txtPNo); all four get the same upper-cased si or no entry.
    /// </summary>
    public Text[] txtSi;
    public Text[] txtNo;
    public TextMeshProUGUI[] txtPSi;
    public TextMeshProUGUI[] txtPNo;

    //**********************************
    // CODE REGION
    //**********************************

    private void Awake()
    {
        instance = this;

        // Each block adds exactly four entries in language-id order. Adding a language means
        // appending to every list at the same index, or ChangeLanguage will index past the end of
        // the shorter list.
        List<string> listSi = new List<string>();
        listSi.Add("SI");
        listSi.Add("YES");
        listSi.Add("");
        listSi.Add(""); //placeholder
        si = listSi;

        List<string> listNo = new List<string>();
        listNo.Add("NO");
        listNo.Add("NO");
        listNo.Add("");
        listNo.Add(""); //placeholder
        no = listNo;

        List<string> listConfermaUscita = new List<string>();
        listConfermaUscita.Add("Sei sicuro di voler uscire?");
        listConfermaUscita.Add("Are you sure you want to leave?");
        listConfermaUscita.Add("");
        listConfermaUscita.Add(""); //placeholder
        confermaUscita = listConfermaUscita;

        List<string> listConfermaEliminazione = new List<string>();
        listConfermaEliminazione.Add("Sei sicuro di voler eliminare\ntutti i contenuti scaricati?");
        listConfermaEliminazione.Add("Are you sure you want to erase\nall the downloaded contents?");
        listConfermaEliminazione.Add("");
        listConfermaEliminazione.Add(""); //placeholder
        confermaEliminazione = listConfermaEliminazione;

        List<string> listConfermaEliminazioneFile = new List<string>();
        listConfermaEliminazioneFile.Add("Sei sicuro di voler eliminare\nquesto contenuto?");
        listConfermaEliminazioneFile.Add("Are you sure you want to erase\nthis content?");
        listConfermaEliminazioneFile.Add("");
        listConfermaEliminazioneFile.Add(""); //placeholder
        confermaEliminazioneFile = listConfermaEliminazioneFile;

        List<string> listInfoSottotitolo = new List<string>();
        listInfoSottotitolo.Add("Il Trentino come non l'avevi mai visto");
        listInfoSottotitolo.Add("Italy like you've never seen before");
        listInfoSottotitolo.Add("");
        listInfoSottotitolo.Add(""); //placeholder
        infoSottotitolo = listInfoSottotitolo;

        List<string> listInfoDescrizione = new List<string>();
        // Entries 0 and 1 are identical. Each already contains both the English and the Italian
        // paragraph, split by a dashed line, with <b> rich-text tags that the TextMeshPro field
        // renders as bold.
        listInfoDescrizione.Add("Italia Virtual Reality is a virtual reality application that allows you to discover the beauties of Italy.\n" +
            "You can choose between two viewing modes: 360 or VR, the VR requires the use of a virtual reality viewer in attached to your smartphone.\n" +
            "Italy Virtual Reality is a project designed by <b>Pixelforge for the Bluehaven Board.</b>\n--------\n" +
            "Italia Virtual Reality è un’applicazione di realtà virtuale che ti trasporta alla scoperta delle bellezze d’Italia.\n" +
            "Puoi scegliere tra due modalità di visione: 360 o VR, quest’ultima richiede l’uso di un visore di realtà virtuale nel quale va inserito lo smartphone.\n" +
            "Italia Virtual Reality è un progetto realizzato da <b>Pixelforge per il Bluehaven Board.</b>");
        listInfoDescrizione.Add("Italia Virtual Reality is a virtual reality application that allows you to discover the beauties of Italy.\n" +
            "You can choose between two viewing modes: 360 or VR, the VR requires the use of a virtual reality viewer in attached to your smartphone.\n" +
            "Italy Virtual Reality is a project designed by <b>Pixelforge for the Bluehaven Board.</b>\n--------\n" +
            "Italia Virtual Reality è un’applicazione di realtà virtuale che ti trasporta alla scoperta delle bellezze d’Italia.\n" +
            "Puoi scegliere tra due modalità di visione: 360 o VR, quest’ultima richiede l’uso di un visore di realtà virtuale nel quale va inserito lo smartphone.\n" +
            "Italia Virtual Reality è un progetto realizzato da <b>Pixelforge per il Bluehaven Board.</b>");
        listInfoDescrizione.Add("");
        listInfoDescrizione.Add(""); //placeholder
        infoDescrizione = listInfoDescrizione;

        List<string> listTutorialInizia = new List<string>();
        listTutorialInizia.Add("INIZIA");
        listTutorialInizia.Add("Start");
        listTutorialInizia.Add("");
        listTutorialInizia.Add(""); //placeholder
        tutorialInizia = listTutorialInizia;

        List<string> listTutorialStopTutorial = new List<string>();
        listTutorialStopTutorial.Add("Non visualizzare il tutorial al prossimo avvio");
        listTutorialStopTutorial.Add("Do not show again");
        listTutorialStopTutorial.Add("");
        listTutorialStopTutorial.Add(""); //placeholder
        tutorialStopTutorial = listTutorialStopTutorial;

        List<string> listNetworkRiprova = new List<string>();
        listNetworkRiprova.Add("RIPROVA");
        listNetworkRiprova.Add("Retry");
        listNetworkRiprova.Add("");
        listNetworkRiprova.Add(""); //placeholder
        networkRiprova = listNetworkRiprova;

        List<string> listNetworkMancanzaConnessione = new List<string>();
        listNetworkMancanzaConnessione.Add("MANCANZA DI CONNESSIONE");
        listNetworkMancanzaConnessione.Add("Lack of connection");
        listNetworkMancanzaConnessione.Add("");
        listNetworkMancanzaConnessione.Add(""); //placeholder
        networkMancanzaConnessione = listNetworkMancanzaConnessione;

        List<string> listNetworkChiudi = new List<string>();
        listNetworkChiudi.Add("CHIUDI");
        listNetworkChiudi.Add("close");
        listNetworkChiudi.Add("");
        listNetworkChiudi.Add(""); //placeholder
        networkChiudi = listNetworkChiudi;

        List<string> listNetworkNoConnessione = new List<string>();
        listNetworkNoConnessione.Add("L'applicazione non puó essere aperta in assenza di connessione. Connettersi a una rete (mobile o WiFi) e riprovare.");
        listNetworkNoConnessione.Add("The app doesn't run without a working connection. Connect to a network (mobile or WiFi) and try again.");
        listNetworkNoConnessione.Add("");
        listNetworkNoConnessione.Add(""); //placeholder
        networkNoConnessione = listNetworkNoConnessione;

        List<string> listInfoAltreInfo1 = new List<string>();
        listInfoAltreInfo1.Add("Spazio insufficiente per il download.");
        listInfoAltreInfo1.Add("Not enough space for download.");
        listInfoAltreInfo1.Add("");
        listInfoAltreInfo1.Add(""); //placeholder
        infoAltreInfo1 = listInfoAltreInfo1;

        List<string> listInfoAltreInfo2 = new List<string>();
        // Contains the literal markers AAA and BBB and ends right after the size label; nothing in
        // this class replaces those markers or appends a value.
        listInfoAltreInfo2.Add("<b>LUOGO:</b> AAA\n<b>DATA:</b> BBB\n<b>DIMENSIONE:</b> ");
        listInfoAltreInfo2.Add("<b>LOCATION:</b> AAA\n<b>DATE:</b> BBB\n<b>SIZE:</b> ");
        listInfoAltreInfo2.Add("");
        listInfoAltreInfo2.Add(""); //placeholder
        infoAltreInfo2 = listInfoAltreInfo2;

        List<string> listInfoAltreInfo3 = new List<string>();
        listInfoAltreInfo3.Add("<b>DURATA:</b> ");
        listInfoAltreInfo3.Add("<b>DURATION:</b> ");
        listInfoAltreInfo3.Add("");
        listInfoAltreInfo3.Add(""); //placeholder
        infoAltreInfo3 = listInfoAltreInfo3;

        // Needs UI_Mgr.instance to be assigned already; if UI_Mgr's Awake has not run first, this
        // line throws NullReferenceException.
        ChangeLanguage(UI_Mgr.instance.lingua);
    }

    /// <summary>
    /// Copies entry id of each list into its linked components. Example: id 1 writes "Are you sure
    /// you want to leave?" to txtConfermaUscita and "YES" to every yes label, while id 2 writes
    /// empty strings everywhere.
    /// </summary>
    public void ChangeLanguage(int id)
    {
        //if you want to set an element with the new language
        txtConfermaUscita.text = confermaUscita[id];
        txtConfermaEliminazione.text = confermaEliminazione[id];
        // One confirmation string is shared by every file-delete dialog label in the list.
        foreach (TextMeshProUGUI t in txtConfermaEliminazioneFile)
        {
            t.text = confermaEliminazioneFile[id];
        }
        foreach (Text t in txtSi)
        {
            // The current si and no entries are already upper case, and ids 2 and 3 are empty, so
            // ToUpper only matters for text added later.
            t.text = si[id].ToUpper();
        }
        foreach (Text t in txtNo)
        {
            t.text = no[id].ToUpper();
        }
        foreach (TextMeshProUGUI t in txtPSi)
        {
            t.text = si[id].ToUpper();
        }
        foreach (TextMeshProUGUI t in txtPNo)
        {
            t.text = no[id].ToUpper();
        }
        txtInfoSottotitolo.text = infoSottotitolo[id];
        txtInfoDescrizione.text = infoDescrizione[id];
        // Only the two tutorial labels are null-checked, so a scene without the tutorial UI can
        // leave them unassigned.
        if(txtTutorialInizia != null)
        {
            txtTutorialInizia.text = tutorialInizia[id];
        }
        if(txtTutorialStopTutorial != null)
        {
            txtTutorialStopTutorial.text = tutorialStopTutorial[id];
        }
        txtNetworkRiprova.text = networkRiprova[id];
        txtNetworkChiudi.text = networkChiudi[id];
        txtNetworkMancanzaConnessione.text = networkMancanzaConnessione[id];
        txtNetworkNoConnessione.text = networkNoConnessione[id];
    }
}
