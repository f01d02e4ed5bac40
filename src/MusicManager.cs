using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the clip set for each scene through the music mixer group. The first instance is kept
/// across scene loads; a copy that a later scene brings gives way to it.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
    [System.Serializable]
    public class SceneMusic
    {
        public string scene;
        public AudioClip clip;
    }

    public static MusicManager Instance { get; private set; }

    public SceneMusic[] music;
    public AudioMixerGroup musicMixerGroup;

    AudioSource source;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        source = GetComponent<AudioSource>();
        source.outputAudioMixerGroup = musicMixerGroup;
        source.loop = true;
    }

    void Start()
    {
        if (Instance == this)
            SwitchScene(SceneManager.GetActiveScene());
    }

    /// <summary>
    /// Scenes with no clip set are silent.
    /// </summary>
    public void SwitchScene(Scene scene)
    {
        foreach (SceneMusic entry in music)
        {
            if (string.Equals(entry.scene, scene.name, System.StringComparison.OrdinalIgnoreCase))
            {
                if (source.clip == entry.clip && source.isPlaying)
                    return;
                source.clip = entry.clip;
                source.Play();
                return;
            }
        }
        Stop();
    }

    public void Stop()
    {
        source.Stop();
    }
}
