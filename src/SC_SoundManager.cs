/*
 * Plays a named sound effect as a one-shot on a shared AudioSource; the static call goes through
 * the instance set in Awake and uses the first effect whose name matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class SC_SoundManager : MonoBehaviour
{
    static SC_SoundManager _instance;

    public AudioSource audioSource;
    public List<SoundEffect> li_SoundEffects;

    void Awake()
    {
        _instance = this;
    }

    // The sound setting is applied through AudioListener.volume by UIManager.
    public static void PlaySoundEffect(string _s_name, float _f_volume)
    {
        SoundEffect _sound = _instance.li_SoundEffects.Find(s => s.s_SoundEffectName == _s_name);
        _instance.audioSource.PlayOneShot(_sound.Audio_Clip, _f_volume);
    }
}
