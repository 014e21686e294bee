/*
 * Turns presses and releases of the D, F, J and K keys into lane hits and releases, checking every
 * mapped key once per frame and calling the sound and rhythm managers.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Each key maps to its lane, and the lane value also indexes the push-sound array, so the enum
    /// order must match that array.
    /// </summary>
    private Dictionary<KeyCode, NoteKey> keyMap = new Dictionary<KeyCode, NoteKey>
    {
        { KeyCode.D, NoteKey.D },
        { KeyCode.F, NoteKey.F },
        { KeyCode.J, NoteKey.J },
        { KeyCode.K, NoteKey.K }
    };

    void Update()
    {
        foreach(var keyPair in keyMap)
        {
            // 키보드를 누름
            if(Input.GetKeyDown(keyPair.Key))
            {
                // 키 소리 재생
                SoundManager.instance.SoundPlay(SoundManager.instance.notePush[(int)keyPair.Value]);               
                // The key sound plays before the rhythm manager judges the hit.
                RhythmManager.instance.TryHit(keyPair.Value);
            }

            // 키보드를 땜
            if(Input.GetKeyUp(keyPair.Key))
            {
                RhythmManager.instance.TryRelease(keyPair.Value);
            }
        }        
    }

    public void SetUp()
    {

    }
}
