/*
 * Easy task that counts steps carrying the world-rotation bonus, consecutive or not, and finishes
 * at fifteen; the count is kept across rounds.
 */
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    public class RotateWorldTask : EasyTaskStrategy
    {
        protected override int GetMaxCount()
        {
            return 15;
        }

        public override void Begin()
        {
            base.Begin();

            count = 0;
        }

        public override bool Update(StepInfo stepInfo)
        {
            if (stepInfo.rotateWorldBonus)
            {
                count++;
            }

            // Returning true tells the checker the task is done, so later steps are skipped.
            if (count >= maxCount)
            {
                Finish();
                return true;
            }

            return false;
        }
        public override string GetDesc()
        {
            return Assets.LocalizedText.RotateWorldTaskId;
        }
    }
}
