/*
 * Start and Update have empty bodies, so the component does nothing on start or per frame.
 */
using UnityEngine;

public class HackablePrintResult : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
