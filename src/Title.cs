/*
 * Drives the title screen: applies the saved music volume, starts music and the intro animation
 * after the first frame, and on Continue loads either the tutorial cutscene scene or the city
 * while a slider shows load progress.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Animator))]
public class Title : MonoBehaviour
{
    public Slider progress;
    AudioSource audio;
    Animator anim;

    void Awake()
    {
        audio = GetComponent<AudioSource>();
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        // Maps a saved 0..1 setting to decibels as -80 + sqrt(v)*80, so 1 gives 0 dB, 0.25 gives
        // -40 dB and 0 gives -80; a missing key counts as 1.
        audio.outputAudioMixerGroup.audioMixer.SetFloat("musicVol",
            -80 + Mathf.Sqrt(PlayerPrefs.HasKey("musicVol") ? PlayerPrefs.GetFloat("musicVol") : 1) * 80);

        StartCoroutine(StartMusic());
    }

    void Update()
    {
        if (progress.gameObject.activeSelf)
        {
            var progress = LevelManager.Instance.progress;

            // Progress is scaled so 0.9 fills the slider (0.45 shows half); exactly 0.9 hides it.
            if (progress == 0.9f)
                this.progress.gameObject.SetActive(false);
            else
                this.progress.value = progress / 0.9f;
        }
    }

    public void Continue()
    {
        // An active slider means a load is already under way, so repeat clicks do nothing.
        if (this.progress.gameObject.activeSelf)
            return;

        if (PlayerManager.needsTutorial)
        {
            LevelManager.Instance.LoadLevel("00CS");
        }
        else
        {
            LevelManager.Instance.LoadLevel("02a_City");
        }

        this.progress.gameObject.SetActive(true);
    }

    IEnumerator StartMusic()
    {
        yield return new WaitForEndOfFrame();

        audio.Play();
        anim.SetTrigger("Start");
    }
}
