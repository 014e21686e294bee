/*
 * Plays clips one-shot through a single AudioSource, falling back to the one on its own object
 * when none was assigned; a null clip or source plays nothing.
 */
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    public AudioSource audioSource;
    public AudioClip[] notePush;   // NoteKey 순서
    public AudioClip[] noteJudge;  // JudgeType 순서

    private void Awake()
    {
        base.Awake();

        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();
    }

    public void SoundPlay(AudioClip clip)
    {
        if (clip != null && audioSource != null)
            audioSource.PlayOneShot(clip);
    }
}
