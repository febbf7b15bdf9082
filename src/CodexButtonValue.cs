/*
 * Inspector data that CodexButton copies in its Start.
 */
using UnityEngine;

public class CodexButtonValue : MonoBehaviour
{
    public HiddenCollectible codexPage;
    public bool isBackButton;
}
