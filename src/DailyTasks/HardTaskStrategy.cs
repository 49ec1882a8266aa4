/*
 * Base for hard tasks: Reward comes from DailyTasksManager.HardGiftHeart, five hearts as set
 * there.
 */
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    //базовый класс для сложной задачи
    public class HardTaskStrategy : TaskStrategy
    {
        protected override ObscuredInt GetReward()
        {
            return DailyTasksManager.HardGiftHeart;
        }
    }
}
