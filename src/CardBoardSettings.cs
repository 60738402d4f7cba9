/*
 * Applies a fixed Cardboard viewer profile at Awake, but only when the loaded VR device name is
 * exactly "cardboard"; Update does nothing.
 */
using UnityEngine;
using UnityEngine.VR;


public class CardBoardSettings : MonoBehaviour
{
    void Awake()
    {
        if (VRSettings.loadedDeviceName == "cardboard")
        {
            GvrCardboardHelpers.SetViewerProfile("http://google.com/cardboard/cfg?p=Cg5EaWdpdGFsIE1vc2FpaxIORGlnaXRhbCBNb3NhaWsdMQgsPSWPwnU9KhAAAEhCAABIQgAASEIAAEhCWAA1KVwPPToIAAAAAAAAAABQAGAA");
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
