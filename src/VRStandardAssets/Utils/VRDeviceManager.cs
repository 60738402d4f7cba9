using UnityEngine;
using UnityEngine.VR;

namespace VRStandardAssets.Utils
{
    public class VRDeviceManager : MonoBehaviour
    {
        private static VRDeviceManager s_Instance;                  // Singleton style access property.

		[SerializeField] private float m_RenderScale = 1.4f;        // The render scale.

        // When accessing the singleton interface through code the first access
        // will cache the object reference locally in a static variable
        public static VRDeviceManager Instance
        {
            get
            {
                // The first access searches the scene and keeps the object it finds across scene
                // loads.
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<VRDeviceManager>();
                    DontDestroyOnLoad(s_Instance.gameObject);
                }

                return s_Instance;
            }
        }


        private void Awake ()
        {
            // This class implements a traditional Singleton pattern and hence only
            // allows one instance in the current scene. If there is already an
            // instance then this new one will be removed, which can cause some
            // confusion if object references are specified elsewhere.
            //
            // Reference: http://wiki.unity3d.com/index.php/Singleton
            if (s_Instance == null)
            {
                s_Instance = this;
                DontDestroyOnLoad(this);
            }
            else if (this != s_Instance)
            {
                Destroy(this.gameObject);
            }

            // Runs even on a duplicate, since Destroy takes effect only at the end of the frame.
            SetupVR();
         }

        private void SetupVR()
        {
            // VR rendering is turned on for the whole app as soon as this component wakes.
            UnityEngine.VR.VRSettings.enabled = true;
        }
    }
}
