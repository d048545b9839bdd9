/*
 * Checks sounds through the "[sound]" lines that Play.Logged captures from standard error, and
 * through AudioManager's queue and its pool of effect players. Test clips are made in memory with
 * 4410 samples at 44100 Hz, so each lasts a tenth of a second.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The sound log, and the AudioManager's queue and pool of players.</summary>
public class SoundTests {
    static AudioClip Clip(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }

    [Fact]
    public void LevelMusicQueuedEffectsAndImmediateEffectsAreLogged() {
        string log = Play.Logged(() => {
            Play.Scene("Sewers");
            // This route steps onto the plate and raises the pillar, so the plate and pillar
            // sounds should appear in the log.
            Play.Step(0, 1);
            Play.Step(1, 0, 2);
            Play.Step(0, 1);
        });
        Assert.Contains("[sound] Sewer Theme", log);
        Assert.Contains("[sound] Step", log);
        Assert.Contains("[sound] Pillar Rumble", log);
        Assert.Contains("[sound] Plate Click", log);
    }

    [Fact]
    public void QueueHoldsThreeCopiesOfAClipAndDropsTheFirstSecondAndEachTurn() {
        AudioClip early = Clip("Early"), snap = Clip("Snap");
        string log = Play.Logged(() => {
            // This clip is queued during setup, before the objects wake, and must never be played.
            Play.Map(() => Play.One<AudioManager>().QueueSound(early), "##########", "#@.......#",
                "#........#", "#........#", "#........#", "#........#", "#........#", "#........#", "##########");
            AudioManager audio = Play.One<AudioManager>();
            Host.Run(0.1f);
            Assert.Empty(audio.sfxToPlay);
            // Five requests for the same clip leave only three entries in the queue.
            for (int i = 0; i < 5; i++) audio.QueueSound(snap);
            Assert.Equal(3, audio.sfxToPlay.Count);

            // A player step ends the turn and empties the queue. Only one "Snap" line is logged,
            // even though three copies were queued.
            Play.Step(1, 0);
            Assert.Empty(audio.sfxToPlay);
        });
        Assert.DoesNotContain("[sound] Early", log);
        Assert.Single(log.Split('\n'), line => line == "[sound] Snap");
    }

    [Fact]
    public void ImmediateEffectsReuseFinishedPlayers() {
        Play.Scene("Sewers");
        AudioManager audio = Play.One<AudioManager>();
        audio.PlaySoundNow(Clip("One"));
        audio.PlaySoundNow(Clip("Two"));
        // After half a second both 0.1-second clips have finished, so "Three" reuses a player and
        // only two "SFX: " objects exist.
        Host.Run(0.5f);
        audio.PlaySoundNow(Clip("Three"));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(s => s.name.StartsWith("SFX: ")));
    }
}
