/*
 * Replaces a Dropdown's option and caption texts with localized strings, once on Start and again
 * whenever LocalizationManager raises LocalizationChanged, until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.SimpleLocalization
{
    [RequireComponent(typeof(Dropdown))]
    public class LocalizedDropdown : MonoBehaviour
    {
        public string[] LocalizationKeys;

        public void Start()
        {
            Localize();
            LocalizationManager.LocalizationChanged += Localize;
        }

        public void OnDestroy()
        {
            // Without this the static event would keep invoking Localize on a destroyed component.
            LocalizationManager.LocalizationChanged -= Localize;
        }

        private void Localize()
        {
            var dropdown = GetComponent<Dropdown>();
            // Keys match options by index, so key i labels option i; LocalizationKeys must not be
            // longer than the options list.
            for (int i = 0; i < LocalizationKeys.Length; i++)
            {
                dropdown.options[i].text = LocalizationManager.Localize(LocalizationKeys[i]);
            }

            // The caption is set separately because it shows the selected entry; dropdown.value
            // indexes the keys, e.g. value 2 shows LocalizationKeys[2].
            dropdown.captionText.text = LocalizationManager.Localize(LocalizationKeys[dropdown.value]);
        }
    }
}
