// Collectibles (CollectableItem, CollectibleStory, CollectibleSerialization, CollectiblePopup) and music
// (MusicManager, VinylRecordPlayer), played in the example's level with the level's collectibles, popup and
// record player added by a small builder, as a level scene would hold them.
using System.IO;
using System.Linq;
using Example;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Xunit;
using static GameFromMenu;
using Object = UnityEngine.Object;

/// <summary>
/// Every test writes or damages collectibles.json before StartGame, so it relies on the cache
/// emptied below for the game to read that file.
/// </summary>
public class CollectibleTests : InLevelTest
{
    public CollectibleTests()
    {
        // A fresh program start: the game's static read cache of collectibles.json is empty.
        SetStaticField(typeof(CollectibleSerialization), "collectibleDataCache", null);
    }

    /// <summary>
    /// Set by Collectibles when StartLevel builds the level with it.
    /// </summary>
    CollectableItem discoBall;
    CollectibleStory bananaNote;

    /// <summary>A hidden collectible and the story item that shows once the bananas' story page is found.</summary>
    void Collectibles()
    {
        // DiscoBall is the one hidden collectible left out of the first test's earlier save, so
        // finding it completes the set.
        discoBall = Item<CollectableItem>("DiscoBall", "Interactable", new Vector3(3, Eyes, 3));
        SetField(discoBall, "hiddenCollectible", HiddenCollectible.DiscoBall);
        SetField(discoBall, "pickupSound", LevelScene.Clip("Pickup", 0.5f));
        bananaNote = Item<CollectibleStory>("BananaNote", "Interactable", new Vector3(4, Eyes, 3));
        // The banana note shows only once the Banana story page is saved: hidden at first, shown
        // after the page is found and the level restarts.
        SetField(bananaNote, "storyCollectible", StoryCollectible.Banana);
    }

    /// <summary>
    /// Reads the file again on each use, so the asserts see what the game wrote to disk, not what
    /// it holds in memory.
    /// </summary>
    static CollectibleData Saved => JsonConvert.DeserializeObject<CollectibleData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "collectibles.json")));

    /// <summary>
    /// The popup animator runs the hidden-collectible popup on layer 1 and the story popup on layer
    /// 2, as the tests check them.
    /// </summary>
    static bool InState(Animator animator, int layer, string state) => animator.GetCurrentAnimatorStateInfo(layer).IsName(state);

    [Fact]
    public void FindingCollectiblesSavesThemShowsThePopupAndUnlocksAllCollectibles()
    {
        // The other ten hidden collectibles were found in earlier levels.
        var earlier = new CollectibleData();
        earlier.hiddenCollectibleData.AddRange(System.Enum.GetValues(typeof(HiddenCollectible)).Cast<HiddenCollectible>().Where(c => c != HiddenCollectible.DiscoBall));
        // Written before StartGame, so the game's first read of collectibles.json finds it.
        File.WriteAllText(Path.Combine(dataPath, "collectibles.json"), JsonConvert.SerializeObject(earlier));
        StartGame();
        StartLevel(Collectibles);
        var popup = Object.FindObjectOfType<CollectiblePopup>();
        Animator animator = popup.GetComponent<Animator>();
        Transform hiddenCanvas = popup.transform.Find("hiddenCollectibleCanvas"), storyCanvas = popup.transform.Find("storyCollectibleCanvas");
        Assert.True(discoBall.gameObject.activeSelf);
        Assert.False(bananaNote.gameObject.activeSelf, "its story page is not found yet");
        Assert.False(hiddenCanvas.gameObject.activeSelf || storyCanvas.gameObject.activeSelf);

        AimAt(discoBall);
        Press("Use");
        Assert.False(discoBall.gameObject.activeSelf);
        // Picking the disco ball up writes it to collectibles.json at once, alongside the entries
        // of the earlier save.
        Assert.Contains(HiddenCollectible.DiscoBall, Saved.hiddenCollectibleData);
        Assert.True(hiddenCanvas.gameObject.activeSelf);
        Assert.Equal("Disco Ball", hiddenCanvas.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(InState(animator, 1, "HiddenCollectiblePopupOpen"));
        Assert.True(AchievementUnlocked("COLLECTIBLE_FOUND"));
        // ALL_COLLECTIBLES unlocks because the disco ball completes the hidden set begun by the
        // earlier save.
        Assert.True(AchievementUnlocked("ALL_COLLECTIBLES"));

        // The bananas' story page, found while the first popup is still open, takes its place.
        Engine.Run(1f);
        // BananaPickup is not built by Collectibles; the test finds it by name in the example
        // level.
        AimAt(GameObject.Find("BananaPickup").transform);
        Press("Use");
        Assert.Contains(StoryCollectible.Banana, Saved.storyCollectibleData);
        Assert.True(storyCanvas.gameObject.activeSelf);
        Assert.Equal("Banana", storyCanvas.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(InState(animator, 2, "StoryCollectiblePopupOpen"));
        // Opening the story popup sends the hidden popup on layer 1 to its close state.
        Assert.True(InState(animator, 1, "HiddenCollectiblePopupClose"));
        // 3.5 s later the story popup is closing on its own.
        Engine.Run(3.5f);
        Assert.True(InState(animator, 2, "StoryCollectiblePopupClose"));

        Engine.Run(3f);
        StartLevel(waitForPlayer: false);
        Assert.False(discoBall.gameObject.activeSelf, "a found collectible stays found");
        Assert.True(bananaNote.gameObject.activeSelf);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ACollectibleFoundOverADamagedFileIsShownAndSaved()
    {
        // Not valid JSON, so no earlier collectibles can be read from it.
        File.WriteAllText(Path.Combine(dataPath, "collectibles.json"), "{ lost");
        StartGame();
        StartLevel(Collectibles);
        var popup = Object.FindObjectOfType<CollectiblePopup>();
        AimAt(discoBall);
        Press("Use");
        // Exactly one entry: the damaged content is replaced, not kept, and the popup still names
        // the find.
        Assert.Equal(new[] { HiddenCollectible.DiscoBall }, Saved.hiddenCollectibleData);
        Assert.Equal("Disco Ball", popup.transform.Find("hiddenCollectibleCanvas").GetComponentInChildren<TextMeshProUGUI>().text);
    }
}

/// <summary>
/// Music is checked through which of MusicManager's four audio sources are playing, with a record
/// player and one guard added to the NPC scene.
/// </summary>
public class MusicTests : InLevelTest
{
    VinylRecordPlayer recordPlayer;
    VinylRecord record;
    PickableItem crate;

    /// <summary>A record player on a table whose trigger takes a record brought to it, a record and a crate on
    /// shelves.</summary>
    void RecordPlayer()
    {
        // A 0.6 m trigger cube onto which a record is put or knocked.
        var box = Add<BoxCollider>("VinylRecordPlayer", new Vector3(-3, 1.2f, 3));
        box.size = Vector3.one * 0.6f;
        box.isTrigger = true;
        box.gameObject.layer = 2; // Ignore Raycast: the targeting ray reaches the record on it.
        recordPlayer = box.gameObject.AddComponent<VinylRecordPlayer>();
        SetField(recordPlayer, "audioSource", box.gameObject.AddComponent<AudioSource>());
        // Private fields of VinylRecordPlayer, set by name; a playing record is parented to
        // RecordPosition.
        SetField(recordPlayer, "recordSpinSpeed", 200f);
        SetField(recordPlayer, "handle", Add<Transform>("Handle", new Vector3(0.2f, 0.1f, 0), box.transform));
        SetField(recordPlayer, "handlePlayPos", 25f);
        SetField(recordPlayer, "vinylRecordPos", Add<Transform>("RecordPosition", new Vector3(0, 0.4f, 0), box.transform));

        record = OnShelf<VinylRecord>("VinylRecord", "Pickable", new Vector3(3, Eyes, 3));
        record.audioClip = LevelScene.Clip("Record", 180);
        crate = OnShelf<PickableItem>("Crate", "Pickable", new Vector3(5, Eyes, 3));
    }

    static MusicManager Music => MusicManager.instance;

    /// <summary>
    /// Names of the playing sources joined by commas in the fixed order normal, alternative,
    /// alerted, gameover; during the alarm's fade-in it reads normal,alerted, and an empty string
    /// means silence.
    /// </summary>
    static string Playing => string.Join(",", new[] { ("normal", Music.normalAudioSource), ("alternative", Music.alternativeAudioSource),
        ("alerted", Music.alertedAudioSource), ("gameover", Music.gameOverAudioSource) }.Where(s => s.Item2.isPlaying).Select(s => s.Item1));

    void StartLevelWithRecordPlayer()
    {
        StartGame();
        // The record player and one ordinary guard are built into NpcScene; RaiseTheAlarm relies
        // on there being only that guard.
        NpcScene.Load(() => { RecordPlayer(); NpcScene.OrdinaryGuard(); });
        NpcScene.WaitForPlayer();
    }

    /// <summary>The player stands six metres before the level's guard until he raises the alarm.</summary>
    static void RaiseTheAlarm()
    {
        // Single throws unless AIDirector knows exactly one NPC.
        BaseNpcController guard = AIDirector.instance.npcs.Single();
        // Six metres along the guard's forward, straight in front of him.
        Player.instance.transform.position = guard.transform.position + guard.transform.forward * 6f;
        Engine.RunUntil(() => AIDirector.instance.AlarmSystem.AlarmActive, 30f);
    }

    /// <summary>The player brings the record to the record player.</summary>
    void PutOnRecord()
    {
        AimAt(record);
        Press("Use");
        // Carry brings the held record into the record player's trigger, which takes it.
        Carry(record, recordPlayer);
    }

    [Fact]
    public void MusicFollowsTheAlarmTheRecordPlayerAndGameOver()
    {
        StartLevelWithRecordPlayer();
        SceneDataSO scenes = Resources.Load<SceneDataSO>("SceneData");
        Assert.Equal("normal", Playing);
        // At level start the normal source plays the level's normalMusic from the SceneData asset.
        Assert.Same(scenes.GetSceneData(Scenes.Level).normalMusic, Music.normalAudioSource.clip);

        PutOnRecord();
        Assert.Equal("alternative", Playing);
        // The record's own clip plays on the alternative source in place of the normal music.
        Assert.Same(record.audioClip, Music.alternativeAudioSource.clip);
        Assert.True(recordPlayer.isPlaying);
        Assert.Same(recordPlayer.transform.Find("RecordPosition"), record.transform.parent);
        Assert.False(PlayerTargetingSystem.instance.carrying);

        // Lifted from close by, the record stays in the record player's trigger, in the player's hands.
        Engine.Run(0.5f);
        // The player stands 1.2 m toward -z from the record and Eyes lower, close enough to lift
        // it.
        Player.instance.transform.position = record.transform.position - new Vector3(0, Eyes, 1.2f);
        Engine.Run(0.2f);
        Press("Use");
        Engine.Run(0.2f);
        Assert.True(PlayerTargetingSystem.instance.carrying && record.isHeld);
        // Lifting the record stops the record player and brings the normal music back.
        Assert.False(recordPlayer.isPlaying);
        Assert.Equal("normal", Playing);

        RaiseTheAlarm();
        // 1.1 s lets the fade to the alerted music end; at 0.3 s both sources still play, as
        // GameOverWhileTheAlarmMusicFadesIn shows.
        Engine.Run(1.1f);
        Assert.Equal("alerted", Playing);

        // 200 damage is expected to kill the player: the game-over menu must exist afterwards.
        Player.instance.playerHealthSystem.TakeDamage(200);
        Engine.Run(1.1f);
        Assert.True(GameOverMenu.Instance);
        Assert.Equal("gameover", Playing);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void GameOverDuringRecordMusicPlaysOnlyTheGameOverMusic()
    {
        StartLevelWithRecordPlayer();
        PutOnRecord();
        Assert.Equal("alternative", Playing);

        Player.instance.playerHealthSystem.TakeDamage(200);
        Engine.Run(1.1f);
        // The record's alternative music stops too; only the game-over source plays.
        Assert.Equal("gameover", Playing);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void GameOverWhileTheAlarmMusicFadesInPlaysOnlyTheGameOverMusic()
    {
        StartLevelWithRecordPlayer();
        RaiseTheAlarm();
        Engine.Run(0.3f);
        Assert.Equal("normal,alerted", Playing);

        Player.instance.playerHealthSystem.TakeDamage(200);
        Engine.Run(1.1f);
        // Both fading sources stop, leaving only the game-over music.
        Assert.Equal("gameover", Playing);
    }

    [Fact]
    public void ARecordReachingThePlayerOnItsOwnLeavesWhatThePlayerCarriesInHand()
    {
        StartLevelWithRecordPlayer();
        AimAt(crate);
        Press("Use");
        Assert.True(crate.isHeld);

        // A record knocked onto the record player.
        record.transform.position = recordPlayer.transform.position;
        Engine.Run(0.1f);
        // A record reaching the trigger on its own starts playing just as a carried one does.
        Assert.True(recordPlayer.isPlaying);
        Assert.Equal("alternative", Playing);
        Assert.True(PlayerTargetingSystem.instance.carrying && crate.isHeld, "the carried crate was dropped");
        Assert.Empty(Debug.errors);
    }
}
