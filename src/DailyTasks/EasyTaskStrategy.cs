/*
 * Base for easy tasks: Reward comes from DailyTasksManager.EasyGiftHeart, two hearts as set there.
 */
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    //базовый класс для легкой задачи
    public class EasyTaskStrategy : TaskStrategy
    {

        protected override ObscuredInt GetReward()
        {
            return DailyTasksManager.EasyGiftHeart;
        }

    }
}
