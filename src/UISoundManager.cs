/*
 * Plays an accept or cancel clip through the one AudioSource on this object, which Awake routes to
 * the chosen mixer group.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Guarantees the GetComponent call in Awake finds a source.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class UISoundManager : MonoBehaviour {
  [SerializeField]
  private AudioClip acceptSound;

  [SerializeField]
  private AudioClip cancelSound;

  [SerializeField]
  private AudioMixerGroup sFXMixerGroup;

  private AudioSource soundSource;

  private void Awake() {
    soundSource = GetComponent<AudioSource>();
    soundSource.outputAudioMixerGroup = sFXMixerGroup;
  }

  public void AcceptPlay() {
    // Reusing one source means a new Play cuts off any clip still playing.
    soundSource.clip = acceptSound;
    soundSource.Play();
  }

  public void CancelPlay() {
    soundSource.clip = cancelSound;
    soundSource.Play();
  }

}
