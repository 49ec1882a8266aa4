/*
 * Adds _addingTime seconds to the end-game timer of the scene's TimeGameSceneHandler, looked up on
 * every use, then reports success.
 */
using UnityEngine;

public class AddTimeEffect : FieldObjectEffectBase
{
    [SerializeField] private float _addingTime = 5f;
    private TimeGameSceneHandler _gameSceneHundler;
    protected override void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler)
    {
        _gameSceneHundler = FindObjectOfType<TimeGameSceneHandler>();
        _gameSceneHundler.EndGameTimer.AddTime(_addingTime);
        OnSuccessfullyComplitedAction();
    }
}
