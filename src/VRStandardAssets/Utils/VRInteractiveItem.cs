using System;
using UnityEngine;

namespace VRStandardAssets.Utils
{
    // Goes on any object the gaze can point at: the VR pointer calls Over when the gaze
    // enters it and Out when it leaves, and listeners such as MenuButton hear both.
    public class VRInteractiveItem : MonoBehaviour
    {
        public event Action OnOver;             // Called when the gaze moves over this object
        public event Action OnOut;              // Called when the gaze leaves this object

        public void Over()
        {
            if (OnOver != null)
                OnOver();
        }

        public void Out()
        {
            if (OnOut != null)
                OnOut();
        }
    }
}
