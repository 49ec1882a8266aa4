using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    //Реализация легкой задачи - пройти заданное кол-во шагов
    public class CountStepsTask : EasyTaskStrategy
    {
        protected override int GetMaxCount()
        {
            // 300 forward steps.
            return 300;
        }

        public override void Begin()
        {
            base.Begin();

            count = 0;
        }

        //при совершении шага - имеем дело только с шагами 
        public override bool Update(StepInfo stepInfo)
        {
            //если прямо
            if (stepInfo.goStraight)
            {
                // Counts only forward steps, one per report whatever countSteps says.
                count++;
            }

            // Checked on every step, so a count already at the maximum finishes on the next
            // report.
            if (count >= maxCount)
            {
                Finish();
                return true;
            }

            return false;
        }

        public override string GetDesc()
        {
            return Assets.LocalizedText.CountStepsTaskId;
        }
    }
}
