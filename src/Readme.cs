/*
 * ScriptableObject asset holding an icon, title and linkable text sections, plus a layout-loaded
 * flag.
 */
using UnityEngine;

public class Readme : ScriptableObject
{
    public Texture2D icon;
    public string title;

    /// <summary>
    /// Serializable so each section saves as an entry in the asset's array.
    /// </summary>
    [System.Serializable]
    public class Section
    {
        public string heading, text, linkText, url;
    }

    public Section[] sections;

    public bool loadedLayout;
}
