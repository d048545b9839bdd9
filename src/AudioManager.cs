/*
 * Plays sound effects through a pool of AudioSource objects made from a prefab, and plays level or
 * boss music on its own AudioSource. QueueSound collects clips, and a looping coroutine plays one
 * random queued clip at a time after random pauses. PlaySoundNow skips the queue.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

    public List<AudioClip> sfxToPlay = new List<AudioClip>();

    public int maxSameSfx;
    public float minWait;
    public float maxWait;

    public GameObject audioPlayerPrefab;

    public AudioClip levelMusic;
    public AudioClip bossMusic;

    public bool isPlayingMusic = false;

    AudioSource musicPlayer;
    List<AudioSource> idleAudioPlayers = new List<AudioSource>();
    List<AudioSource> workingAudioPlayers = new List<AudioSource>(); 

    void Awake() {
        OnStart();
    }

    public void OnStart() {
        // Stopping coroutines first keeps a repeated OnStart from running two playback loops at
        // once.
        StopAllCoroutines();

        StartCoroutine(StartAudioPlayer());
        musicPlayer = GetComponent<AudioSource>();

        // Music is started only on the first OnStart.
        if (!isPlayingMusic) {
            PlayMusic(true);
            isPlayingMusic = true;
        }
    }

    IEnumerator StartAudioPlayer() {
        yield return new WaitForSeconds(1);
        // Anything queued during the first second is thrown away before playback begins.
        sfxToPlay.Clear();
        StartCoroutine(AudioPlayer());
    }

    IEnumerator AudioPlayer() {
        while (sfxToPlay.Count == 0) {
            yield return null;
        }

        // After shuffling, the clip at index 0 is played and removed, so the order of play is
        // random rather than first in, first out.
        sfxToPlay.ShuffleList();
        PlaySoundNow(sfxToPlay[0], 0.7f);
        sfxToPlay.RemoveAt(0);
        // Random.Range with floats can return either bound. The loop then starts a fresh coroutine
        // and this one ends.
        yield return new WaitForSeconds(Random.Range(minWait, maxWait));
        StartCoroutine(AudioPlayer());
    }

    public void NewTurn() {
        sfxToPlay.Clear(); 
    }

    public void QueueSound(AudioClip sfx) {
        if (sfx != null) {
            int snaps = 0;
            foreach (AudioClip existing in sfxToPlay) {
                // Clips are matched by name, so different clip assets with the same name count
                // together.
                if (sfx.name == existing.name) {
                    snaps++;
                }
            }
            // Because the test is <=, up to maxSameSfx + 1 copies can be queued. For example,
            // maxSameSfx 1 allows two.
            if (snaps <= maxSameSfx)
                sfxToPlay.Add(sfx);
        }
    }

    public void PlaySoundFullVolume(AudioClip sfx) {
        PlaySoundNow(sfx, 1f);
    }

    public void PlaySoundNow(AudioClip sfx, float vol = 0.7f) {
        if (sfx == null) return;

        UpdateAudioPlayers();
        AudioSource player;
        // An idle pooled source is reused when there is one. A new one is instantiated at the
        // origin only when all are busy.
        if (idleAudioPlayers.Count > 0) {
            player = idleAudioPlayers[0];
            idleAudioPlayers.Remove(player);
        }
        else {
            GameObject player_GO = Instantiate(audioPlayerPrefab, Vector2.zero, Quaternion.identity);
            player = player_GO.GetComponent<AudioSource>();
        }

        player.PlayOneShot(sfx, vol);
        player.name = "SFX: " + sfx.name;
        // Every source that has just started goes into the working list. UpdateAudioPlayers
        // returns it to the idle list once it stops playing.
        workingAudioPlayers.Add(player);
    }

    void UpdateAudioPlayers() {
        for (int i = workingAudioPlayers.Count - 1; i >= 0; i--) {
            AudioSource workingPlayer = workingAudioPlayers[i];
            if (!workingPlayer.isPlaying) {
                idleAudioPlayers.Add(workingPlayer);
                workingAudioPlayers.RemoveAt(i);
            }
        }

        foreach (AudioSource workingPlayer in workingAudioPlayers) {
            if (!workingPlayer.isPlaying) {
                idleAudioPlayers.Add(workingPlayer);
                workingAudioPlayers.Remove(workingPlayer);
            }
        }
    }

    public void PlayMusic(bool isLevel) {
        // Both clips must be set, even when only one is requested.
        if (levelMusic != null && bossMusic != null) {
            musicPlayer.clip = (isLevel) ? levelMusic : bossMusic;
            musicPlayer.Play();
        }
        else Debug.LogWarning("AudioManager has no music");
    }
}
