/*
 * Fans the menu's child entries out around the Y axis. Start records every direct child.
 * SwitchVociMenu then shows or hides the children whose name contains _notVR to match VR mode,
 * collects the active ones and rotates them. SwitchVociMenu relies on Start having filled
 * elencoVociMenu first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class menuPanelMgr : MonoBehaviour {

    public static menuPanelMgr instance;
    
    public List<GameObject> elencoVociMenu;
    public List<GameObject> elencoVociMenuAttive;

    void Awake() {

        instance = this;

    }

    void Start() {

        elencoVociMenu = new List<GameObject>();
        elencoVociMenuAttive = new List<GameObject>();

        foreach (Transform child in gameObject.transform) {

            elencoVociMenu.Add(child.gameObject);

        }

    }

    public void SwitchVociMenu() {

        foreach(GameObject go in elencoVociMenu) {

            // Only entries tagged by name are toggled. Others keep whatever active state they
            // already had.
            if(go.name.Contains("_notVR")) {

                go.SetActive(!UI_Mgr.instance._isVR);

            }
        
        }

        CaricaVociAttive();

    }

    void CaricaVociAttive() {

        // Rebuilt on each call so that hidden entries drop out and the remaining ones get
        // consecutive angles.
        elencoVociMenuAttive = new List<GameObject>();

        foreach(GameObject go in elencoVociMenu) {

            if(go.activeSelf) {

                elencoVociMenuAttive.Add(go);

            }

        }

        OrdinaVoci();

    }

    void OrdinaVoci() {

        int count = 0;

        // Angles are assigned over the active children by their position in that list: the first
        // keeps its angle, the second gets 18, the third 30, then 12 more per child.
        foreach(GameObject go in elencoVociMenuAttive) {

            if (count == 1) {

                go.transform.localEulerAngles = new Vector3(0, 18, 0);

            }
 
            if(count > 1) {

                // For example, count 3 gives 18 + 2 * 12 = 42 degrees.
                go.transform.localEulerAngles = new Vector3(0, 18 + ((count - 1) * 12), 0);

            }

            count++;

        }

    }

    void Update() {



    }

}
