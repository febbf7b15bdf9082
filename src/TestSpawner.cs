/*
 * Instantiates obj at this transform every frequency seconds. The interval is a whole number of
 * seconds, and the timer resets to zero so extra time is dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TestSpawner : MonoBehaviour
{
    public GameObject obj;
    public int frequency;
    
    float timer;

    void Update()
    {
        timer += Time.deltaTime;
        if(timer > frequency)
        {
            timer = 0;
            Instantiate(obj, transform.position, transform.rotation);
        }
    }
}
