/*
 * Holds Inspector settings for pulling localization sheets: a spreadsheet id, the sheets to fetch
 * and a folder to save into.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.SimpleLocalization
{
    [ExecuteInEditMode]
    public class LocalizationSync : MonoBehaviour
    {
        public string TableId;
        public Sheet[] Sheets;
        public Object SaveFolder;

        /// <summary>
        /// Google Sheets CSV export address with two placeholders, {0} for the spreadsheet id and
        /// {1} for a sheet's gid.
        /// </summary>
        private const string UrlPattern = "https://docs.google.com/spreadsheets/d/{0}/export?format=csv&gid={1}";
    }
}
