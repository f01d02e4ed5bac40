using UnityEngine;
using UnityEngine.Audio;

/*
  Manager for all sounds in the game
*/
public class SoundsManager : MonoBehaviour
{

  /// <summary>
  /// Singleton assigned in Awake. PlaySound dereferences it, so it must not be called before this
  /// component has awoken.
  /// </summary>
  public static SoundsManager instance;

  /*
    Helmet bonking sounds
  */
  public AudioClip[] helmetAttackSounds;
  
  /*
    Torso impact sounds
  */
  public AudioClip[] torsoAttackSounds;

  /*
    Foot squishing sounds
  */
  public AudioClip[] bootAttackSounds;
  
  /*
    Shield clanking sounds
  */
  public AudioClip[] shieldAttackSounds;
  
  /*
    Sword slashing sounds
  */
  public AudioClip[] swordOnSwordSounds;
  
  /*
    Sword clanking sounds
  */
  public AudioClip[] swordOnShieldSounds;

  /*
    Sword ding sounds
  */
  public AudioClip[] swordOnArmorSounds;

  /*
    Sword net sounds
  */
  public AudioClip[] swordOnFleshSounds;
  
  /*
    d6 clacking sounds
  */
  public AudioClip[] dieOnDieSounds;

  /*
    d6 rolling sounds
  */
  public AudioClip[] dieOnFeltSounds;

  /*
    d6 falling into hole sound
  */
  public AudioClip[] dieDeathSounds;

  /*
    The face of a die breaking
  */
  public AudioClip[] armorBreakSounds;

  /*
    Sound effect for equipping armor cards
  */
  public AudioClip[] equipArmorSounds;

  /*
    Sound effect for equipping weapon cards
  */
  public AudioClip[] equipWeaponSounds;

  public AudioMixerGroup sFXMixerGroup;

  [MinMaxRange(0f, 2f)]
  public MinMaxRange pitchRange;

  /*
    Sets the static singleton
  */
  private void Awake() {
    instance = this;
  }

  /*
    Plays a sound at position with a random pitch in the pitch range of the SoundsManager.
    Returns the adjast sound length with regards to pitch.
  */
  public static float PlaySound(AudioClip[] clips, Vector3 position) {
    // An empty clip list plays nothing and reports zero length, so callers waiting on the result
    // continue at once.
    if (clips.Length == 0) {
      return 0;
    }
    AudioClip clip = clips[Random.Range(0, clips.Length)]; // gets a random audio clip from the list
    float pitch = instance.pitchRange.GetRandomValue(); // decide on a pitch value
    
    // the sound comes from its own object in the space so we can use Unity's positional audio
    var soundObj = new GameObject();
    var source = soundObj.AddComponent<AudioSource>();
    soundObj.transform.SetParent(instance.transform);
    soundObj.transform.position = position;
    source.outputAudioMixerGroup = instance.sFXMixerGroup;
    source.pitch = pitch;
    source.PlayOneShot(clip);
    // Length is scaled by pitch: a 2 s clip at pitch 0.5 lasts 4 s, and at pitch 2 it lasts 1 s.
    // The same value is returned so callers can wait for the sound to finish.
    Destroy(soundObj, clip.length / pitch); // it's destroyed once the sound is finished playing

    return clip.length / pitch;
  }

}
