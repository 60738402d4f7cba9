/*
 * Shows a smoothed frame rate on the Text component of the same object, and the F key shows or
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VRStandardAssets.Utils
{
    public class VRFPSCounter : MonoBehaviour
    {
        private const float k_SmoothingCoef = 0.1f;
        private float m_DeltaTime;

        private Text m_Text;


        private void Start()
        {
            m_Text = GetComponent<Text>();
        }
        private void Update()
        {
            // Each frame moves the average a tenth of the way toward the new frame time, so 0.02
            // and a 0.03 s frame give 0.021; because the average starts at zero, the first
            // readings run high.
            m_DeltaTime += (Time.deltaTime - m_DeltaTime) * k_SmoothingCoef;
            float fps = 1.0f / m_DeltaTime;
            m_Text.text = Mathf.FloorToInt(fps) + " fps";

            if(Input.GetKeyDown(KeyCode.F))
            {
                m_Text.enabled = !m_Text.enabled;
            }
        }
    }
}
