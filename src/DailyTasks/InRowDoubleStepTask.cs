/*
 * Hard task that needs five steps in a row within a round, each with countSteps above one; any
 * single step, or a round start, resets progress to zero.
 */
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    public class InRowDoubleStepTask : HardTaskStrategy
    {

        private bool isLastDouble;


        protected override int GetMaxCount()
        {
            return 5;
        }

        public override string GetDesc()
        {
            return Assets.LocalizedText.InRowDoubleStepId;
        }

        public override void Begin()
        {
            base.Begin();

            count = 0;
            isLastDouble = false;
        }

        public override void StartRound()
        {
            Begin();
        }

        /// <summary>
        /// Trace: countSteps 2, 3, 2 gives count 3; a following 1 calls StartRound, which runs
        /// Begin and resets the count to 0 and the state to Executing.
        /// </summary>
        public override bool Update(StepInfo stepInfo)
        {
            if (stepInfo.countSteps > 1)
            {
                if (count == 0)
                {
                    count++;
                    isLastDouble = true;
                }
                else if (isLastDouble)
                {
                    count++;
                    isLastDouble = true;
                }
                else
                {
                    StartRound();
                }
            }
            else
            {
                StartRound();
            }

            // The fifth such step reaches GetMaxCount and finishes the task.
            if (count >= maxCount)
            {
                Finish();
                return true;
            }

            return false;
        }
    }
}
