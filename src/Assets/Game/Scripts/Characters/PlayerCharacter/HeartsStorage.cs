/*
 * Counts hearts picked up during the current level while also adding each one to the persisted
 * lives total in the session data container. Add increments both counts, reports to analytics and
 * daily tasks, and raises the update event. Free removes the level's hearts from that total and
 * resets the level count.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using Assets.Game.Scripts.Services;
using DailyTasks;

namespace Assets.Game.Scripts.Characters.PlayerCharacter
{
  public class HeartsStorage
  {
    public delegate void UpdateGatheredOnLevel(int newValue);
    
    private readonly GameSessionDataContainer _dataContainer;

    public ObscuredInt GatheredOnLevel { get; private set; }

    public event UpdateGatheredOnLevel UpdateGatheredOnLevelEvent;

    public HeartsStorage()
    {
      GatheredOnLevel = 0;

      _dataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
    }

    public void Add()
    {
      GatheredOnLevel++;
     
      _dataContainer.LivesNumber++;
      ServicesLocator.AnalyticService.HeartNumberChanged(_dataContainer.LivesNumber, 1);
      DailyTasksManager.Instance.Observer.OnEvent(new TakeHeartEvent());

      if (UpdateGatheredOnLevelEvent != null)
      {
        UpdateGatheredOnLevelEvent(GatheredOnLevel);
      }
    }

    public int Free()
    {
      int gatheredOnLevel = GatheredOnLevel;
      // Clamp so lives never go negative: for example, 5 gathered with 3 lives subtracts 3,
      // leaving 0.
      if (GatheredOnLevel > _dataContainer.LivesNumber)
      {
        GatheredOnLevel = _dataContainer.LivesNumber;
      }
      _dataContainer.LivesNumber -= GatheredOnLevel;
      if (GatheredOnLevel > 0)
      {
        ServicesLocator.AnalyticService.HeartNumberChanged(_dataContainer.LivesNumber, -GatheredOnLevel);
      }
      GatheredOnLevel = 0;
   
      if (UpdateGatheredOnLevelEvent != null)
      {
        UpdateGatheredOnLevelEvent(GatheredOnLevel);
      }

      // Returns the count from before clamping, so 5 in that example, not 3.
      return gatheredOnLevel;
    }
  }
}
