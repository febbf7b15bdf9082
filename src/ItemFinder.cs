using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Just handles all item finding within the map for things like where to go on a coffee break etc
/// </summary>
public class ItemFinder : MonoBehaviour
{
    /// <summary>
    /// Filled once in Init; objects added to the scene later are not seen.
    /// </summary>
    private List<AlarmBox> alarmBoxes = new List<AlarmBox>();
    private List<SearchPoint> searchPoints = new List<SearchPoint>();
    private List<SmokingArea> smokingAreas = new List<SmokingArea>();
    private List<Toilet> toilets = new List<Toilet>();
    private List<CoffeeMaker> coffeeMakers = new List<CoffeeMaker>();

    private AIDirector aiDirector;
    
    /// <summary>
    /// Finds all items instead of using references from the editor which is a pain. This is also a problem because
    /// it doesn't iterate dynamically creating scalability problems... that are easily solved by just creating new items
    /// manually.
    /// </summary>
    /// <param name="aiDirector"></param>
    public void Init(AIDirector aiDirector)
    {
        this.aiDirector = aiDirector;
        // Alarm boxes get their director here, so this must run before any box raises the alarm.
        FindAlarmBoxes();
        FindSearchPoints();
        FindSmokingAreas();
        FindToilets();
        FindCoffeeMakers();
    }
    
    private void FindAlarmBoxes()
    {
        alarmBoxes = FindObjectsOfType<AlarmBox>().ToList();

        foreach (AlarmBox alarmBox in alarmBoxes)
        {
            alarmBox.Init(aiDirector);
        }
    }

    private void FindSearchPoints()
    {
        searchPoints = FindObjectsOfType<SearchPoint>().ToList();
    }

    private void FindSmokingAreas()
    {
        smokingAreas = FindObjectsOfType<SmokingArea>().ToList();
    }
    
    private void FindToilets()
    {
        toilets = FindObjectsOfType<Toilet>().ToList();
    }
    
    private void FindCoffeeMakers()
    {
        coffeeMakers = FindObjectsOfType<CoffeeMaker>().ToList();
    }
    
    public AlarmBox GetClosestAlarmBox(Vector3 myPosition)
    {
        // Closest by squared distance; null when the list is empty.
        return alarmBoxes.OrderBy(x => (x.transform.position - myPosition).sqrMagnitude).FirstOrDefault();
    }
    
    // Random as it doesn't really matter. The actual search is done by the searchPoints
    public SearchPoint GetRandomNonFilteredSearchPoint()
    {
        // Throws when the scene holds no search points.
        return searchPoints[Random.Range(0, searchPoints.Count)];
    }
    
    public SmokingArea GetClosestSmokingArea(Vector3 myPosition)
    {
        return smokingAreas.OrderBy(x => (x.transform.position - myPosition).sqrMagnitude).FirstOrDefault();
    }
    
    /// <summary>
    /// Picks the closest toilet that has no reserver; null when all are taken.
    /// </summary>
    public Toilet GetClosestAvailableToilet(Vector3 myPosition)
    {
        return toilets.Where(x => !x.Reserver).OrderBy(x => (x.transform.position - myPosition).sqrMagnitude).FirstOrDefault();
    }

    public CoffeeMaker GetClosestCoffeeMaker(Vector3 myPosition)
    {
        return coffeeMakers.OrderBy(x => (x.transform.position - myPosition).sqrMagnitude).FirstOrDefault();
    }
}
