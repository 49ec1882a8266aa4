using UnityEngine;
using Assets.Game.Scripts.Services;
using System.Xml.Serialization;

public class TimeGameLevelPathHandler : LevelPathHandler
{
    protected override LevelBlock GetGameBlock()
    {
        // Calls the base only for its side effects; its null result is discarded.
        base.GetGameBlock();

        // Steps through the block list in order and then repeats the last block.
        if (_testBlockIndex < _blocksList.Count - 1 && _blocksList.Count != 1)
            _testBlockIndex++;

        return _blocksList[_testBlockIndex];
    }

    public override bool IsTestLevel
    {
        get
        {
            return base.IsTestLevel;
        }
    }
}
