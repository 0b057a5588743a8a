/*
 * Holds an ordered array of room stages and a current index, where -1 means there is no current
 * stage. Launch starts the first stage, and LaunchStage stops the current one before launching
 * another. StopAllExcept launches one index and stops the rest. CurrentStage, NextStage and the
 * indexer return null instead of throwing when out of range.
 */
using System;
using UnityEngine;

[Serializable]
class StageChain
{
    [SerializeField]
    private RoomStage[] _stages;

    private int _currentStageNum = -1;
    
    public void Init(params RoomStage[] stages)
    {
        _stages = stages;
        _currentStageNum = -1;
    }

    public void Launch()
    {
        _currentStageNum = 0;

        // Needs at least one stage: with an empty array CurrentStage is null and this call throws.
        CurrentStage.Launch();
    }

    public void SetStage(RoomStage stage, int index)
    {
        _stages[index] = stage;
    }

    internal void StopAllExcept(int id)
    {
        _stages.Enumerated().Each(x =>
                                 {
                                     if (x.index == id)
                                     {
                                         x.item.Launch();
                                     }
                                     else
                                     {
                                         // Stop runs on every other stage, including ones that
                                         // were never launched.
                                         x.item.Stop();
                                     }
                                 });
    }
    
    public void LaunchStage(RoomStage stage)
    {
        if (CurrentStage != null)
        {
            CurrentStage.Stop();
        }

        int index = Array.IndexOf(_stages, stage);
        if (index >= 0)
        {
            _currentStageNum = index;
        }
        else
        {
            // A stage outside the chain still launches, but CurrentStage becomes null and
            // NextStage points at the first stage.
            _currentStageNum = -1;
        }

        stage.Launch();
    }

    public RoomStage CurrentStage
    {
        get
        {
            if (_currentStageNum >= 0 && _currentStageNum <= _stages.Length - 1)
            {
                return _stages[_currentStageNum];
            }
            return null;
        }
    }

    public RoomStage NextStage
    {
        get
        {
            if (_currentStageNum >= -1 && _currentStageNum <= _stages.Length - 2)
            {
                return _stages[_currentStageNum + 1];
            }
            return null;
        }
    }

    public RoomStage this[int idx]
    {
        get
        {
            if (idx <= _stages.Length - 1 && idx>=0)
            {
                return _stages[idx];
            }
            return null;
        }
        // The setter has no range check, so an index outside the array throws from SetStage.
        set { SetStage(value, idx); }
    }

    public int GetLength()
    {
        return _stages.Length;
    }

    public int GetIndex(RoomStage stage)
    {
        return Array.IndexOf(_stages, stage);
    }
}
