/*
 * Runs actions after a delay, counted either in game frame time or in wall-clock time. Each Update
 * ticks the repeated list and then the non-repeated list; an entry whose timer has dropped below
 * zero is removed, and its action is invoked once. The two lists differ only in scheduling: the
 * repeated list accepts any number of entries for one action, while the non-repeated list keeps at
 * most one entry per action, and scheduling that action again resets its timer. UncheduleAction
 * removes every entry for an action from both lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public class DelaysManager : SingletonGameObject<DelaysManager>
{
    private class PlanAction
    {
        public Action Action
        {
            get; 
            private set;
        }

        public float Timer
        {
            get; 
            set;
        }

        public PlanAction(Action action, float timer, bool isUseUnityTume = false)
        {
            Action = action;
            Timer = timer;
            // _count is shared by all instances, so ids follow creation order.
            _id = _count;
            _count ++;
            _isUseUnityTime = isUseUnityTume;
        }

        public bool Tick()
        {
            return _isUseUnityTime ? UnityTimeTick() : RealTimeTick();
        }

        public bool RealTimeTick()
        {
            // The test is strictly below zero, so a timer of 0 first ticks to a negative value and
            // fires on a later Update; NextTickAction usually runs its action on the second Update
            // after scheduling.
            if (Timer < 0)
            {
                return true;
            }
            
            // _lastTickTime starts at construction, so the first tick also counts the time since
            // scheduling.
            Timer -= (float)(DateTime.Now - _lastTickTime).TotalSeconds;
            _lastTickTime = DateTime.Now;
            
            return false;
        }

        public bool UnityTimeTick ()
        {
            if (Timer < 0)
            {
                return true;
            }
            
            Timer -= Time.deltaTime;
            return false;
        }

        public override string ToString ()
        {
            return string.Format("Plan: \nId: {0};\nTimer: {1};\nAction: {2};", _id, Timer, Action.Method.Name);
        }

        private static int _count = 0;
        private int _id;
        private DateTime _lastTickTime = DateTime.Now;
        private bool _isUseUnityTime = false;
    }

    private List<PlanAction> _notRepeatedTasksList = new List<PlanAction>();
    private List<PlanAction> _tasksList = new List<PlanAction>();

    /// <summary>
    /// Calls to this method compile away unless DEBUG_DELAYED_CONTROLLER is defined.
    /// </summary>
    [Conditional("DEBUG_DELAYED_CONTROLLER")]
    private static void Log(string message)
    {
        UnityEngine.Debug.Log("DelayedController " + message);
    }

    private void TickPlanList (List<PlanAction> planList)
    {
        if (planList.Count <= 0)
        {
            return;
        }

        for (int indexer = 0; indexer < planList.Count; indexer ++)
        {
            if (planList [indexer].Tick ())
            {
                var curAction = planList [indexer];
                // Removing before invoking lets the action schedule itself again without the new
                // entry being removed; stepping the index back keeps the next entry from being
                // skipped.
                planList.RemoveAt(indexer);
                curAction.Action.Invoke();
                indexer --;
            }
        }
    }

    public void Update ()
    {
        TickPlanList (_tasksList);
        TickPlanList (_notRepeatedTasksList);
    }

    public void NextTickAction (Action action, bool isRepeated = true)
    {
        ScheduleAction (action, 0, isRepeated);
    }

    public void ScheduleAction (Action action, float time, bool isRepeated = true, bool isUseUnityTime = false)
    {
        if (isRepeated)
        {
            _tasksList.Add(new PlanAction(action, time, isUseUnityTime));
        }
        else
        {
            var newPlanAction = new PlanAction(action, time, isUseUnityTime);

            // Matching uses delegate equality, meaning the same method and target; on a match only
            // the timer is reset, and the entry built above is dropped.
            foreach (var notRepAction in _notRepeatedTasksList.Where(notRepAction => notRepAction.Action == action))
            {
                notRepAction.Timer = time;
                return;
            }
            
            _notRepeatedTasksList.Add(newPlanAction);
        }
    }

    public void UncheduleAction (Action action)
    {
        var toRemoveActions = new List<PlanAction>(2);

        // Matches are gathered first because removing inside the foreach would break the
        // enumeration.
        foreach (var notRepAction in _notRepeatedTasksList.Where(notRepAction => notRepAction.Action == action))
        {
            toRemoveActions.Add(notRepAction);
        }

        foreach (var toRemoveAction in toRemoveActions)
        {
            _notRepeatedTasksList.Remove(toRemoveAction);
        }

        toRemoveActions.Clear();

        foreach (var repAction in _tasksList.Where(repAction => repAction.Action == action))
        {
            toRemoveActions.Add(repAction);
        }

        foreach (var toRemoveAction in toRemoveActions)
        {
            _tasksList.Remove(toRemoveAction);
        }
    }
}
