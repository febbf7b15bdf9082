/*
 * Persists unlocked collectibles as JSON in collectibles.json under the persistent data path and
 * answers unlock queries. The unlock methods read the file, return early on a duplicate, append,
 * rewrite the whole file and show CollectiblePopup, so CollectiblePopup.Initialize must have run
 * first. Unlock checks go through a static cache that both overloads share and that is refreshed
 * at most every five seconds of game time. A hidden unlock also recounts the saved list to decide
 * the all-collectibles achievement.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class CollectibleSerialization : MonoBehaviour
{
    private static string path { get { return Application.persistentDataPath; } }
    
    /// <summary>
    /// A null result is stored here too but is never reused, since the check requires a non-null
    /// cache.
    /// </summary>
    private static CollectibleData collectibleDataCache;
    private static float collectibleDataCacheTime;

    public static void Remove()
    {
        File.Delete(path + "/collectibles.json");
    }
    
    public static void UnlockHiddenCollectible(HiddenCollectible collectible)
    {
        // A missing or unreadable file gives null, which starts a fresh record instead.
        var currentData = Read();

        if (currentData != null)
        {
            foreach (var unlockedCollectible in currentData.hiddenCollectibleData)
            {
                if (unlockedCollectible == collectible) return;
            }
        }
        else currentData = new CollectibleData();
        
        currentData.hiddenCollectibleData.Add(collectible);
        
        Write(currentData);
        CollectiblePopup.instance.Show(collectible);
        
        // The total is the number of names in HiddenCollectible; the unlocked count comes from
        // CountUnlockedCollectibles, which re-reads the file just written.
        var totalCollectibles = Enum.GetNames(typeof(HiddenCollectible)).Length;
        var totalUnlocked = CountUnlockedCollectibles();
        
        print("Unlocked: " + totalUnlocked + "/" + totalCollectibles);
        
        if (totalUnlocked >= totalCollectibles)
        {
            print("Achievement ALL_COLLECTIBLES unlocked!");
            
            if (SteamworksManager.Instance)
                SteamworksManager.Instance.UnlockAchievement("ALL_COLLECTIBLES");
        }
    }
    
    public static void UnlockStoryCollectible(StoryCollectible collectible)
    {
        var currentData = Read();

        if (currentData != null)
        {
            foreach (var unlockedCollectible in currentData.storyCollectibleData)
            {
                if (unlockedCollectible == collectible) return;
            }
        }
        else currentData = new CollectibleData();
        
        currentData.storyCollectibleData.Add(collectible);
        
        Write(currentData);
        CollectiblePopup.instance.Show(collectible);
    }

    private static void Write(CollectibleData collectibleData)
    {
        // File.CreateText creates or truncates the file, so each write replaces the whole record.
        using (var file = File.CreateText(path + "/collectibles.json"))
        {
            var serializer = new JsonSerializer();
            serializer.Serialize(file, collectibleData);
        }
    }

    private static CollectibleData Read()
    {
        try
        {
            CollectibleData collectibleData;

            using (var file = new StreamReader(path + "/collectibles.json"))
            using (var reader = new JsonTextReader(file))
            {
                var serializer = new JsonSerializer();
                collectibleData = serializer.Deserialize<CollectibleData>(reader);
            }

            return collectibleData;
        }
        catch
        {
            // Any failure, such as a missing file or malformed JSON, is swallowed and reported as
            // null, and callers treat null as nothing unlocked.
            return null;
        }
    }

    public static CollectibleData GetCollectibleData()
    {
        return Read();
    }

    public static bool CheckIfCollectibleUnlocked(HiddenCollectible collectible)
    {
        CollectibleData collectibleData;
        // Example: a read at Time.time 10 serves every check up to 15, and a check at 15.1 reads
        // the file again, so many objects checking in the same Awake pass share one read.
        if (collectibleDataCache != null && Time.time - collectibleDataCacheTime <= 5)
            collectibleData = collectibleDataCache;
        else
        {
            collectibleData = Read();
            collectibleDataCache = collectibleData;
            collectibleDataCacheTime = Time.time;
        }
        
        // No save file yet means nothing is unlocked.
        if (collectibleData == null) return false;

        foreach (var unlockedCollectible in collectibleData.hiddenCollectibleData)
        {
            if (unlockedCollectible == collectible) return true;
        }

        return false;
    }

    public static bool CheckIfCollectibleUnlocked(StoryCollectible collectible)
    {
        CollectibleData collectibleData;
        if (collectibleDataCache != null && Time.time - collectibleDataCacheTime <= 5)
            collectibleData = collectibleDataCache;
        else
        {
            collectibleData = Read();
            collectibleDataCache = collectibleData;
            collectibleDataCacheTime = Time.time;
        }

        if (collectibleData == null) return false;

        foreach (var unlockedCollectible in collectibleData.storyCollectibleData)
        {
            if (unlockedCollectible == collectible) return true;
        }

        return false;
    }

    public static int CountUnlockedCollectibles()
    {
        // Accumulates names only for the log below.
        string list = string.Empty;
        var collectibleData = Read();
        if (collectibleData == null) return 0;
        // Only members named in the switch are counted; any other value in the list is skipped,
        // and a repeated value adds one each time.
        if (collectibleData.hiddenCollectibleData.Count <= 0) return 0;
        var unlockedCount = 0;
        foreach (var collectible in collectibleData.hiddenCollectibleData)
        {
            switch (collectible)
            {
                case HiddenCollectible.VHSTape:
                case HiddenCollectible.DrinkingBird:
                case HiddenCollectible.ComputerChip:
                case HiddenCollectible.PortraitOfBolsco:
                case HiddenCollectible.ShrinkSerumVial:
                case HiddenCollectible.Slavda:
                case HiddenCollectible.Mycop:
                case HiddenCollectible.LeninStatue:
                case HiddenCollectible.Snowglobe:
                case HiddenCollectible.LaserPointer:
                case HiddenCollectible.DiscoBall:
                    unlockedCount += 1;
                    list = list + collectible.ToString() + " | ";
                    break;
            }
        }
        
        Debug.Log("Unlocked collectibles: " + list);
        return unlockedCount;
    }
}
