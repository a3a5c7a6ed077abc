/*
 * Serializable pairing of a sound effect name with its clip.
 */
using UnityEngine;

[System.Serializable]
public class SoundEffect
{
    public string s_SoundEffectName;
    public AudioClip Audio_Clip;
}
