/*
 * Hard task that counts steps taken without going straight and finishes at 30; the count survives
 * round starts, because StartRound is not overridden.
 */
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    //Реализация сложной задачи -пройти 30 шагов назад
    public class BackStepsTask : HardTaskStrategy
    {
        protected override int GetMaxCount()
        {
            return 30;
        }

        public override void Begin()
        {
            base.Begin();

            count = 0;
        }

        //как всегда на событие шага
        public override bool Update(StepInfo stepInfo)
        {
            if (!stepInfo.goStraight)
            {
                count++;
            }

            // Finish marks the task Done and shows it; returning true makes the checker skip every
            // later step.
            if (count >= maxCount)
            {
                Finish();
                return true;
            }

            return false;
        }
        public override string GetDesc()
        {
            return Assets.LocalizedText.BackStepsTaskId;
        }
    }
}
