/*
 * Hard task with no counter: the first TakeHeartEvent finishes it and earns the hard reward; steps
 * are ignored, since Update is not overridden.
 */
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    public class TakeHeartTask : HardTaskStrategy
    {
        public override string GetDesc()
        {
            return Assets.LocalizedText.TakeHeartTaskId;
        }

        //получаем ивент о взятии сердечек
        public override bool OnEvent(TaskEventInfo eventInfo)
        {
            if (eventInfo is TakeHeartEvent)
            {
                Finish();
                return true;
            }
            return false;
        }
    }

}
