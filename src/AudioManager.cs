using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    public AudioSource audioSourceSfx;
    public List<AudioClip> sfxClips; // one per EnumSfx, in its order

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A looping effect replaces the one playing (force restarts the same one); a one-shot plays over it.
    /// </summary>
    public void PlaySfx(EnumSfx sfx, bool loop = false, bool force = false)
    {
        AudioClip clip = (int)sfx < sfxClips.Count ? sfxClips[(int)sfx] : null;
        if (loop && (force || audioSourceSfx.clip != clip || !audioSourceSfx.isPlaying))
        {
            audioSourceSfx.clip = clip;
            audioSourceSfx.loop = loop;
            audioSourceSfx.Play();
        }
        else if (!loop)
        {
            audioSourceSfx.PlayOneShot(clip);
        }
    }
}
