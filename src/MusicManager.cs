/*
 * Plays named sound effects through one AudioSource on the "GameController" object. Clips are
 * loaded once at construction, and a mute flag is kept across sessions in PlayerPrefs. A "Sound"
 * message toggles the flag, and Play stays silent while it is off.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicManager
{
    public static MusicManager Instance => Singleton<MusicManager>.Instance;

    Dictionary<string, AudioClip> audioDic;

    AudioSource audio;

    public bool soundOpen { get; private set; }

    public MusicManager()
    {
        audioDic = new Dictionary<string, AudioClip>();

        //Add All Music
        LoadAllMusic();

        // Throws here if the object carries no AudioSource, since every later Play depends on it.
        audio = GameObject.Find("GameController").GetComponent<AudioSource>();
        if(audio == null)
        {
            throw new System.Exception("GameController No Found");
        }

        //音效初始化
        int music = PlayerPrefs.GetInt("Music");
        // A stored 1 means muted; a missing key reads as 0, so sound starts on.
        if (music == 1)
            soundOpen = false;
        else
            soundOpen = true;

        //Sound Button
        Singleton<MessageManager>.Instance.AddMsgListener("Sound", p =>
        {
            SoundCtrl();
        });
    }

    void LoadAllMusic()
    {
        // Dictionary.Add throws on a repeated key, so this list is filled only once, from the
        // constructor.
        audioDic.Add("button_click", Resources.Load<AudioClip>("Sound/button_click"));
        audioDic.Add("click", Resources.Load<AudioClip>("Sound/click"));
        audioDic.Add("shuffle", Resources.Load<AudioClip>("Sound/shuffle"));
        audioDic.Add("tap", Resources.Load<AudioClip>("Sound/tap"));
        audioDic.Add("tile_click", Resources.Load<AudioClip>("Sound/tile_click"));
        audioDic.Add("tile_match", Resources.Load<AudioClip>("Sound/tile_match"));
        audioDic.Add("win", Resources.Load<AudioClip>("Sound/win"));
    }

    public void Play(string key)
    {
        if (audioDic.ContainsKey(key) && soundOpen)
        {
            // Reassigning the clip cuts off any sound still playing on this single source.
            audio.clip = audioDic[key];
            audio.Play();
        }
    }

    void SoundCtrl()
    {
        soundOpen = !soundOpen;

        // The flag is flipped before this check so the confirming click plays only when sound is
        // turned on, never when it is turned off.
        if (soundOpen)
        {
            Play("button_click");
            PlayerPrefs.SetInt("Music", 0);
        }
        else
            PlayerPrefs.SetInt("Music", 1);
    }
}
