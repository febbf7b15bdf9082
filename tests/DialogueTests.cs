// Dialogue and subtitles: the level's dialogue lines with their subtitles, Audrey's one-liners, skipping,
// and the guards' voices, through the example's TrainScene and its subtitle HUD.
using TMPro;
using UnityEngine;
using Xunit;

public class DialogueTests : InLevelTest
{
    [Fact]
    public void LinesPlayWithSubtitlesOneLinersWaitTheirTurnSkipStopsAndGuardsSpeak()
    {
        // The first objective's entry line, given by the start trigger the player stands in.
        StartLevel(waitForPlayer: false);
        DialogueManager dialogue = DialogueManager.instance;
        AudioSource voice = dialogue.AudioSource;
        TMP_Text subtitle = SubtitleCanvas.instance.subtitleText;
        Engine.Step();
        Assert.True(voice.isPlaying);
        Assert.Equal("Audrey_GrabBananas", voice.clip.name);
        Assert.True(subtitle.gameObject.activeSelf);
        Assert.Equal("Bananas first. Grab them.", subtitle.text);

        // Hurt while she speaks: the one-liner is dropped.
        Player.instance.playerHealthSystem.TakeDamage(1);
        Engine.Step();
        Assert.Equal("Audrey_GrabBananas", voice.clip.name);
        Engine.Run(2.2f);
        Assert.False(subtitle.gameObject.activeSelf);
        Assert.True(dialogue.playing, "a pause follows each line");
        Engine.Run(2f);
        Assert.False(dialogue.playing);
        Player.instance.playerHealthSystem.TakeDamage(1);
        Engine.Step();
        Assert.Equal("Audrey_Ouch", voice.clip.name);
        Assert.True(voice.isPlaying);

        // A line interrupts the one-liner, and the skip button stops it.
        dialogue.PlayDialogue("train.grab_bananas_entry");
        Engine.Step();
        Assert.Equal("Audrey_GrabBananas", voice.clip.name);
        Press("Skip Dialogue");
        Assert.False(voice.isPlaying || dialogue.playing);
        Assert.False(subtitle.gameObject.activeSelf);

        // The guard, silent through its opening chatter (up to 24 s), says its line when it spots the player.
        BaseNpcController guard = AIDirector.instance.npcs[0];
        Engine.RunUntil(() => Time.timeSinceLevelLoad > 24f, 30f);
        Player.instance.transform.position = guard.transform.position + guard.transform.forward * 8f;
        Engine.RunUntil(() => guard.Spotting.IsSpotting, 2f);
        AudioSource guardVoice = guard.EnemyDialogueManager.dialogueAudioSource;
        Assert.Equal("Agent_Huh", guardVoice.clip.name);
        Assert.True(guardVoice.isPlaying);
        Assert.Empty(Debug.errors);
    }
}
