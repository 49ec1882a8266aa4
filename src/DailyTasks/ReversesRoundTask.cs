/*
 * Hard task that counts steps with the path-reversal bonus and finishes at four; StartRound calls
 * Begin, so all four must come in one round.
 */
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    public class ReversesRoundTask : HardTaskStrategy
    {
        protected override int GetMaxCount()
        {
            return 4;
        }

        public override string GetDesc()
        {
            return Assets.LocalizedText.ReversesRoundTaskId;
        }

        public override void Begin()
        {
            base.Begin();

            count = 0;
        }

        public override void StartRound()
        {
            Begin();
        }

        public override bool Update(StepInfo stepInfo)
        {
            if (stepInfo.reversePathBonus)
            {
                count++;
            }

            // Reaching four calls Finish and returns true, after which the checker stops
            // forwarding steps.
            if (count >= maxCount)
            {
                Finish();
                return true;
            }

            return false;
        }
    }
}
