/*
 * Stores felt color and music and sound volumes in PlayerPrefs, falling back to defaults when a
 * key is missing. Setters save the value and apply it at once when a scene instance exists, and
 * Start applies the stored values to that instance's felt and mixer.
 */
using UnityEngine;
using UnityEngine.Audio;
using TMPro;

public class SettingsManager : MonoBehaviour
{
	public static SettingsManager instance;
	public static Color feltColor
	{
		get
		{
			return PlayerPrefs.HasKey("feltColor") ? GetColor(PlayerPrefs.GetString("feltColor")) : new Color(0.235f,0.322f,0.216f);
		}
		set
		{
			// The value is saved as Color.ToString text, which GetColor reads back.
			PlayerPrefs.SetString("feltColor",value.ToString());
			if (instance != null)
			{
				instance.felt.color = value;
			}
		}
	}

	public static float musicVol
	{
		get
		{
			return PlayerPrefs.HasKey("musicVol") ? PlayerPrefs.GetFloat("musicVol") : 1f;
		}
		set
		{
			PlayerPrefs.SetFloat("musicVol",value);
			if (instance != null)
			{
				// The 0–1 value maps to decibels through a square root. A value of 1 gives 0 dB,
				// 0.25 gives -40 dB and 0 gives -80 dB.
				instance.mixer.SetFloat("musicVol",-80f + Mathf.Sqrt(value) * 80f);
			}
		}
	}

	public static float soundVol
	{
		get
		{
			return PlayerPrefs.HasKey("soundVol") ? PlayerPrefs.GetFloat("soundVol") : 1f;
		}
		set
		{
			PlayerPrefs.SetFloat("soundVol",value);
			if (instance != null)
			{
				instance.mixer.SetFloat("soundVol",-80f + Mathf.Sqrt(value) * 80f);
			}
		}
	}

	public ProceduralMaterial felt;

	public AudioMixer mixer;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		if (felt != null)
		{
			felt.color = feltColor;
		}
		if (mixer != null)
		{
			mixer.SetFloat("musicVol",-80f + Mathf.Sqrt(musicVol) * 80f);
			mixer.SetFloat("soundVol",-80f + Mathf.Sqrt(soundVol) * 80f);
		}
	}

	static Color GetColor(string rgba)
	{
		rgba = rgba.Replace("RGBA(",string.Empty);
		rgba = rgba.Replace(")",string.Empty);
		string[] rgbaArray = rgba.Split(',');
		Color color = Color.black;
		for (int i = 0; i < 4; i++)
		{
			// Color.ToString writes a decimal point whatever the culture, so the parse reads it the
			// same way. Any string with fewer than four comma-separated parts will throw.
			color[i] = float.Parse(rgbaArray[i], System.Globalization.CultureInfo.InvariantCulture);
		}
		return color;
	}
}
