using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the game's named sounds playing. A single audio plays once at a time: asking for it again
/// while it plays does not start it twice, and StopSingleAudio ends it. The engine stand-in has no
/// audio output, so playing is the record kept here.
/// </summary>
public class GameAudioManager : MonoBehaviour
{
    private static GameAudioManager instance;
    public static GameAudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameAudioManager>();
                if (instance == null)
                {
                    instance = new GameObject("GameAudioManager").AddComponent<GameAudioManager>();
                }
            }
            return instance;
        }
    }

    private readonly HashSet<string> playing = new HashSet<string>();

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void SingleAudio(string audioName)
    {
        if (string.IsNullOrEmpty(audioName))
        {
            return;
        }
        Instance.playing.Add(audioName);
    }

    public void StopSingleAudio(string audioName)
    {
        if (audioName != null)
        {
            playing.Remove(audioName);
        }
    }
}
