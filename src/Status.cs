/*
 * Counts three need levels down by elapsed seconds once Init has run. Each need is reported while
 * its level is below 1. Each refresh resets its level to 100, which gives about 99 seconds before
 * that need is reported again.
 */
using UnityEngine;

public class Status : MonoBehaviour
{
    public bool NeedsCoffee => coffeeLevel < 1;
    public bool NeedsToilet => toiletLevel < 1;
    public bool NeedsToSmoke => smokingLevel < 1;
    
    private bool active;

    /// <summary>
    /// Levels start at 0, so every need is reported until its first refresh.
    /// </summary>
    private float coffeeLevel;
    private float toiletLevel;
    private float smokingLevel;

    public void Init()
    {
        active = true;
    }
    
    public void MyUpdate()
    {
        if (active)
        {
            coffeeLevel -= Time.deltaTime;
            toiletLevel -= Time.deltaTime;
            smokingLevel -= Time.deltaTime;
        }
    }

    public void RefreshCoffeeLevel()
    {
        coffeeLevel = 100;
    }

    public void RefreshToiletLevel()
    {
        toiletLevel = 100;
    }

    public void RefreshSmokingLevel()
    {
        smokingLevel = 100;
    }
}
