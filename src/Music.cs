/*
 * A serializable pair of a music name and its audio clip.
 */
using UnityEngine;

[System.Serializable]
public class Music
{
    public string s_MusicName;
    public AudioClip Audio_Clip;
}
