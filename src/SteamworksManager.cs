/*
 * Keeps one persistent object that starts the Steam client, pumps it each frame and disposes it on
 * destroy or quit, and offers achievement checks and unlocks. On start it runs a Workshop query in
 * a coroutine. The query passes the folder of every installed item to LocalizationManager and then
 * asks it to load languages. QueryCompleted then tells other code that those paths have been
 * added.
 */
using System.Collections;
using UnityEngine;
using Facepunch.Steamworks;
using Assets.SimpleLocalization;

public class SteamworksManager : MonoBehaviour
{
    /// <summary>
    /// Set before a second copy destroys itself, so its Start and OnDestroy leave the shared client
    /// alone.
    /// </summary>
    bool duplicate = false;

    Facepunch.Steamworks.Workshop.Query query;
    public static bool QueryCompleted { get; private set; }
    bool queryRunning;

    public static SteamworksManager Instance { get; set; }

    /// <summary>
    /// The first instance claims the static slot and survives scene loads; any later copy is
    /// destroyed at once.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            duplicate = true;
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    // Start is called before the first frame update
    void Start()
    {
        if (duplicate) return;
        Config.ForUnity(Application.platform.ToString());
        Client client = new Client(480);

        // A failed start is detected by Client.Instance staying null.
        if (Client.Instance == null)
        {
            Debug.LogError("Error starting Steam!");
            return;
        }

        GetWorkshopContent();
    }

    // Update is called once per frame
    void Update()
    {
        // The client is pumped once per frame so its pending work, including the Workshop query,
        // can progress.
        if(Client.Instance != null)
            Client.Instance.Update();
    }

    private void OnDestroy()
    {
        if (duplicate) return;
        if (Client.Instance != null)
        {
            print("Dispose client...");
            Client.Instance.Dispose();
        }
    }

    private void OnApplicationQuit()
    {
        if (duplicate) return;
        if (Client.Instance != null)
        {
            print("Dispose client...");
            Client.Instance.Dispose();
        }
    }

    public bool AchievementIsUnlocked(string achievementIdentifier)
    {
        if(Client.Instance != null && Client.Instance.Achievements != null)
        {
            return Client.Instance.Achievements.Find(achievementIdentifier).State;
        }
        else
        {
            Debug.LogError("Not connected to Steam Client!");
            return false;
        }
    }

    public void UnlockAchievement(string achievementIdentifier)
    {
        if (Client.Instance != null && Client.Instance.Achievements != null)
        {
            Client.Instance.Achievements.Trigger(achievementIdentifier);
        }
        else
        {
            Debug.LogError("Not connected to Steam Client!");
        }
    }

    public void GetWorkshopContent()
    {
        // Blocks a second query while one is polling. QueryResult sets the flag before its first
        // yield, and StartCoroutine runs it up to that point, so the flag is already true when
        // this call returns.
        if (queryRunning)
            return;

        if (Client.Instance != null)
        {
            query = Client.Instance.Workshop.CreateQuery();
            // The string must match the coroutine method's name.
            StartCoroutine("QueryResult");
        }
        else
        {
            Debug.LogError("Not connected to Steam Client!");
        }
    }

    IEnumerator QueryResult()
    {
        queryRunning = true;
        query.Run();

        while (query.IsRunning)
            yield return null;

        // Only items installed on disk add a localization path.
        foreach (var item in query.Items)
        {
            if (item.Installed)
                LocalizationManager.AddWorkshopPath(item.Directory.FullName);
        }

        LocalizationManager.GetLanguages();
        queryRunning = false;
        // Set only after GetLanguages has been called with all Workshop paths added.
        QueryCompleted = true;
    }
}
