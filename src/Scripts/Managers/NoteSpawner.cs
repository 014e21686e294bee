/*
 * Places pooled note objects at their lane's spawn point and initializes them with note data.
 */
using UnityEngine;

public class NoteSpawner : MonoBehaviour
{
    public GameObject note;
    public Transform noteBox; // 노트 오브젝트 보관하는 공간 (생성된 노트들의 부모 오브젝트)

    private Vector3 spawnPoint; // 노트 생성 위치


    // Sequencer
    public void SetUp()
    {}

    public void SetSpawnPoint(NoteKey noteKey)
    {
        // The lane value indexes NoteManager.spawnPointList. The field is set just before each
        // spawn.
        spawnPoint = NoteManager.instance.spawnPointList[(int)noteKey].transform.position;
    }

    public Note SpawnNote(NoteData noteData)
    {
        SetSpawnPoint(noteData.noteKey);

        // When the pool returns nothing, this logs and returns null, and NoteManager then skips
        // adding the note.
        GameObject noteObj = ObjectPoolManager.instance.GetObject("RhythmNote", noteBox);
        if (noteObj == null)
        {
            Debug.LogError("NoteSpawner - Failed to get RhythmNote from pool.");
            return null;
        }

        noteObj.transform.position = spawnPoint;
        noteObj.transform.rotation = Quaternion.identity;

        Note note = noteObj.GetComponent<Note>();
        // Note.SetUp starts the note moving, so the position is set before it.
        note.SetUp(noteData);
        return note;
    }
}
