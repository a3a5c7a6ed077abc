// Scene 4: the sound effects and the texts. Music (src/Music.cs) is used by no script, so it has no object.
using System.Linq;
using UnityEngine;

public static class ServicesScene
{
    public static readonly string[] soundNames = { "tp", "unlockSkin", "bounce", "coin", "death", "boost1", "boost2", "boost3", "canon", "grip", "landing", "button", "piece_menu", "wheel" };

    public static void Build()
    {
        var sound = Kit.Add<SC_SoundManager>("SoundManager");
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
        sound.li_SoundEffects = soundNames.Select(n => new SoundEffect { s_SoundEffectName = n, Audio_Clip = AudioClip.Create(n, 4410, 1, 44100, false) }).ToList();
        Kit.Set(Kit.Add<SC_LanguageManager>("LanguageManager"), "textAsset_texts", Kit.Data("Texts.txt"));
    }
}
