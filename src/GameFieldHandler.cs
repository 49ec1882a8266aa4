/*
 * Forwards per-frame ticks to the level path handler and destroys its path on DeInit.
 */
using System;
using UnityEngine;
using Random = System.Random;

[Serializable]
public class GameFieldHandler : MonoBehaviour, ITickable
{
    [SerializeField]
    private LevelPathHandler _levelPathHandler;

    public LevelPathHandler LevelPathHandler { get { return _levelPathHandler; } }

    public void Tick()
    {
        _levelPathHandler.Tick();
    }

    public void DeInit()
    {
        _levelPathHandler.DestroyPath();
    }

}
