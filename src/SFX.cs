/*
 * Plays sound effects on the attached AudioSource by index, applying the volume and pitch stored
 * at that same index, so audios and SettingsSounds must line up entry for entry.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFX : MonoBehaviour
{
    AudioSource audioSource;

    [System.Serializable]
    public class SoundSettings
    {
        [Range(0.0f, 1.0f)]
        public float Volumee = 1f;
        [Range(-3.0f, 3.0f)]
        public float Pitchi = 1f;
    }

    public SoundSettings[] SettingsSounds;

    public enum SFXHOMESOUND
    {
        BUTTON_HIT,
        PLAY,
        COINS,
        HEARTS,
        AFTERLEVELSTARS,
        POPUP_OPEN,
        POPUP_CLOSE,
        AFTERLEVEL,
        LEVELCOMPLETED,
        CURRENTLEVEL,
        ANIMLEVEL,
        VICTORY,
        DEFEAT,
        VS,
        TIMEUP
    }

    public AudioClip[] audios;

    void Start ()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void PlaySound(int sound)
    {
        // The clip starts first, and only then are the source's volume and pitch changed to this
        // sound's settings.
        audioSource.PlayOneShot(audios[sound]);
        audioSource.volume = SettingsSounds[sound].Volumee;
        audioSource.pitch = SettingsSounds[sound].Pitchi;
    }
}
