/*
 * Easy task that finishes when two consecutive steps both carry the world-rotation bonus; the flag
 * remembers only the previous step.
 */
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    //Реализация легкой задачи - поворот мира 2 раза подряд
    public class DoubleRotateWorldTask : EasyTaskStrategy
    {
        private bool isLastStepRotated;

        public override void Begin()
        {
            base.Begin();

            isLastStepRotated = false;
        }

        /// <summary>
        /// Each round start calls Begin, clearing the flag, so both rotations must fall in the same
        /// round.
        /// </summary>
        public override void StartRound()
        {
            Begin();
        }

        public override bool Update(StepInfo stepInfo)
        {
            if (isLastStepRotated && stepInfo.rotateWorldBonus)
            {
                Finish();
                return true;
            }
            else
            {
                // A plain step between two rotations clears the flag again.
                isLastStepRotated = stepInfo.rotateWorldBonus;
            }
            return false;
        }

        public override string GetDesc()
        {
            return Assets.LocalizedText.DoubleRotateWorldTaskId;
        }
    }
}
