using UnityEngine;

public class QuitMe : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // GetKey stays true on every frame the key is held down.
        if (Input.GetKey(KeyCode.Escape))
        {
        }
    }

}
