/*
 * Serializable holder for a list of game objects, editable in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

// rhythm Custom => ModelFX
[System.Serializable]
public class RhythmStepObject
{
    public List<GameObject> gameObjectList = new List<GameObject>();
}
