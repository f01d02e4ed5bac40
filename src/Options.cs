/*
 * Drives an options panel that shows and stores the felt color and the music and sound volumes
 * kept in SettingsManager. It fills swatches from a fixed color list and from random muted tints,
 * and swaps visibility with the escape menu's other UI. Start copies the saved settings into the
 * controls before clearing init, so slider callbacks fired during that setup are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class Options : MonoBehaviour
{
    public Color[] premadeColors;
    public Image[] patches;
    public Image[] randomizedPatches;
    public Image selectedPatch;
    public Slider musicSlider;
    public Slider soundSlider;
    public AudioMixerGroup musicMixerGroup;
    public AudioMixerGroup sFXMixerGroup;
    [SerializeField] private EscapeMenu menu;
    private Color[] randomColors;
    private AudioSource source;
    private bool init = true;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    private void Start()
    {
        selectedPatch.color = SettingsManager.feltColor;
        musicSlider.value = SettingsManager.musicVol;
        soundSlider.value = SettingsManager.soundVol;
        // Stops at the shorter array, so any extra swatches keep their editor color.
        for (int i = 0; i < premadeColors.Length && i < patches.Length; i++)
        {
            patches[i].color = premadeColors[i];
        }
        RandomizePatches();
        init = false;
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            gameObject.SetActive(false);
            foreach (GameObject obj in menu.otherUI)
            {
                if (obj != null)
                {
                    obj.SetActive(true);
                }
            }
        }
    }

    public void RandomizePatches()
    {
        // Sized by premadeColors, so randomizedPatches needs at least as many entries or the loop
        // throws.
        randomColors = new Color[premadeColors.Length];
        for (int i = 0; i < randomColors.Length; i++)
        {
            // Each channel lies between 0.25 and 0.5, giving muted, mid-dark colors.
            randomColors[i] = new Color(Random.Range(.25f, .5f), 
                                            Random.Range(.25f, .5f), 
                                            Random.Range(.25f, .5f));
            randomizedPatches[i].color = randomColors[i];
        }
    }
    
    public void SelectPremadePatch(int index)
    {
        SettingsManager.feltColor = premadeColors[index];
        selectedPatch.color = premadeColors[index];
    }

    public void SelectRandomPatch(int index)
    {
        SettingsManager.feltColor = randomColors[index];
        selectedPatch.color = randomColors[index];
    }

    public void SetMusicVolume(float volume)
    {
        if (init) { return; }
        SettingsManager.musicVol = volume;
        // Only stores the value and routes the source to the music group; nothing plays here.
        source.outputAudioMixerGroup = musicMixerGroup;
    }

    public void SetSoundVolume(float volume)
    {
        if (init) { return; }
        SettingsManager.soundVol = volume;
        source.outputAudioMixerGroup = sFXMixerGroup;
        // Plays the attached clip as a preview of the new sound level.
        source.Play();
    }

    public void ResetData()
    {
        // Wipes all saved preferences, rereads player data from the emptied store, then restarts
        // at the splash scene.
        PlayerPrefs.DeleteAll();
        PlayerManager.ReadPlayerData();
        LevelManager.Instance.LoadLevel("00a_Splash");
    }

    public void ToggleOptions()
    {
        foreach (GameObject obj in menu.otherUI)
        {
            if (obj != null)
            {
                // Other UI takes the panel's state before it flips, so the two end up opposite:
                // opening the panel hides them, closing shows them.
                obj.SetActive(gameObject.activeSelf);
            }
        }
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
