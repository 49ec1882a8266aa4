/*
 * Easy task driven by events, not steps: each ReviveEvent adds one, and three finish it; the count
 * carries across rounds since StartRound is not overridden.
 */
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    //Реализация легкой задачи  - возродиться 3 раза
    public class ReviveTask : EasyTaskStrategy
    {

        protected override int GetMaxCount()
        {
            return 3;
        }

        public override void Begin()
        {
            base.Begin();

            count = 0;
        }

        public override bool OnEvent(TaskEventInfo eventInfo)
        {
            //слушаем ивет о возрождении
            if (eventInfo is ReviveEvent)
            {
                count++;
            }
            // This check runs on every event, so other event types still return false while the
            // count stays below three.
            if (count >= maxCount)
            {
                Finish();
                return true;
            }
            return false;
        }

        public override string GetDesc()
        {
            return Assets.LocalizedText.ReviveTaskId;
        }
    }
}
