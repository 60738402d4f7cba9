using System;
using UnityEngine;
using VRStandardAssets.Utils;
using System.Collections;

namespace VRStandardAssets.Menu
{
    // This script gets added to any object in the scene that the user
    // should be able to select.
    public class MenuButton : MonoBehaviour
    {

        public event Action<MenuButton> OnButtonSelected;                   // This event is triggered when the selection of the button has finished.

        [SerializeField] private string m_SceneToLoad;                      // This is the name of the scene to load.
        [SerializeField] private VRInteractiveItem m_InteractiveItem;       // Reference to the VRInteractiveItem on this object.


        private bool m_GazeOver;                                            // Whether or not the player is currently looking at the hotspot.

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable means a disabled button ignores gaze and
        /// the handlers are never added twice. m_InteractiveItem must be assigned, or this throws.
        /// </summary>
        private void OnEnable ()
        {
            m_InteractiveItem.OnOver += HandleOver;
            m_InteractiveItem.OnOut += HandleOut;
        }

        private void OnDisable ()
        {
            m_InteractiveItem.OnOver -= HandleOver;
            m_InteractiveItem.OnOut -= HandleOut;
        }

        private void HandleOver()
        {
            // The gaze is over.
            m_GazeOver = true;
        }


        private void HandleOut()
        {
            // The gaze is no longer over.
            m_GazeOver = false;
        }
				
				/// <summary>
				/// Fires only if the gaze is still on the button when the selection bar completes.
				/// </summary>
				private void HandleSelectionComplete()
				{
		    // If the user is still looking at the hotspot after the bar has finished...
		    if (m_GazeOver)            
            StartCoroutine (ActivateButton ());
				}
                

        /// <summary>
        /// StartCoroutine runs this up to the yield at once, so listeners are called in the same
        /// frame as the selection.
        /// </summary>
        private IEnumerator ActivateButton ()
        {
            Debug.Log ("ACTIVATE BUTTON");

            // If the OnButtonSelected delegate isn't null then call it.
            if (OnButtonSelected != null)
                OnButtonSelected (this);
            yield return null;
        }
    }
}
