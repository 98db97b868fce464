/*
 * Copies the sources and clip arrays assigned in the inspector into static fields during Awake.
 * Other code can then call PlayVoice or PlaySound without holding a reference. Each call picks one
 * clip at random from the given array and plays it once on the voice or effects source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{

    public AudioSource voiceAudioSource;
    public AudioSource sfxAudioSource;
    public AudioSource loopAudioSource;

    public AudioClip[] shootSound;
    public AudioClip[] hitSound;
    public AudioClip[] splashSound;

    public AudioClip[] penguinIntroSound;
    public AudioClip[] penguinHit;
    public AudioClip[] penguinDeath;
    public AudioClip[] penguinAimSmackTalk;
    public AudioClip[] penguinHitSmack;
    public AudioClip[] penguinMissSmack;
    public AudioClip waterLoop;

    public static AudioClip[] ShootSound;
    public static AudioClip[] HitSound;
    public static AudioClip[] SplashSound;
    public static AudioClip WaterLoop;


    public static AudioClip[] PenguinIntroSound;
    public static AudioClip[] PenguinHit;
    public static AudioClip[] PenguinDeath;
    public static AudioClip[] PenguinAimSmackTalk;
    public static AudioClip[] PenguinHitSmack;
    public static AudioClip[] PenguinMissSmack;


    static AudioSource VoiceAudioSource;
    static AudioSource SFXAudioSource;
    public static AudioSource LoopAudioSource;

    void Awake()
    {
        // The statics hold whatever the most recently woken instance assigned. Calling the static
        // methods before any Awake finds them null.
        LoopAudioSource = loopAudioSource;
        VoiceAudioSource = voiceAudioSource;
        SFXAudioSource = sfxAudioSource;

        ShootSound = shootSound;
        HitSound = hitSound;
        SplashSound = splashSound;
        
        PenguinIntroSound = penguinIntroSound;
        PenguinHit = penguinHit;
        PenguinDeath = penguinDeath;
        PenguinAimSmackTalk = penguinAimSmackTalk;
        PenguinHitSmack = penguinHitSmack;
        PenguinMissSmack = penguinMissSmack;
    }

    public static void PlayVoice(AudioClip[] tempClip)
    {
        // The integer overload of Random.Range excludes its maximum, giving indices 0 to Length -
        // 1. An empty array gives Range(0, 0), which returns 0, so the index is out of range.
        VoiceAudioSource.PlayOneShot(tempClip[Random.Range(0, tempClip.Length)]);
    }

    public static void PlaySound(AudioClip[] tempClip)
    {
        SFXAudioSource.PlayOneShot(tempClip[Random.Range(0, tempClip.Length)]);
    }
}
