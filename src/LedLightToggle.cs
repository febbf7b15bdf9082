/*
 * Shows an on/off light through emission: Start caches the Renderer, and both Toggle overloads
 * update isOn and then reapply the colour.
 */
using UnityEngine;

public class LedLightToggle : MonoBehaviour
{
        public bool  isOn;
        public Color color;
        private Renderer rend;
        
        private void Start()
        {
                rend = GetComponent<Renderer>();
                SetRendColor();
        }

        public void Toggle()
        {
                isOn = !isOn;
                SetRendColor();
        }
        public void Toggle(bool isOn)
        {
                this.isOn = isOn;
                SetRendColor();
        }

        /// <summary>
        /// Emission is the full color when on and black when off.
        /// </summary>
        void SetRendColor() => rend.material.SetColor("_EmissionColor", color * Mathf.LinearToGammaSpace(isOn ? 1 : 0));
}
