/*
 * Serves blocks in list order: it returns the block at the cursor and then advances, so block 0
 * comes first and the last block repeats. The base call's result is discarded.
 */
using UnityEngine;
using Assets.Game.Scripts.Services;
using System.Xml.Serialization;

public class TimeGameLevelPathHandler : LevelPathHandler
{
    protected override LevelBlock GetGameBlock()
    {
        base.GetGameBlock();

        var block = _blocksList[_testBlockIndex];
        if (_testBlockIndex < _blocksList.Count - 1 && _blocksList.Count != 1)
            _testBlockIndex++;

        return block;
    }

    public override bool IsTestLevel
    {
        get
        {
            return base.IsTestLevel;
        }
    }
}
