/*
 * Shows the localized string for LocalizationKey in the attached Text, set on Start and refreshed
 * on every LocalizationChanged event until destruction.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.SimpleLocalization
{
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        public string LocalizationKey;

        public void Start()
        {
            Localize();
            LocalizationManager.LocalizationChanged += Localize;
        }

        public void OnDestroy()
        {
            // Removing the handler stops the static event from reaching this destroyed component.
            LocalizationManager.LocalizationChanged -= Localize;
        }

        private void Localize()
        {
            gameObject.GetComponent<Text>().text = LocalizationManager.Localize(LocalizationKey);
        }
    }
}
