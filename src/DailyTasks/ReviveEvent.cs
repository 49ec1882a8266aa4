namespace DailyTasks
{

    //Событие - ивент
    //когда игрок возрождается
    public class ReviveEvent : TaskEventInfo
    {
        /// <summary>
        /// Shared instance so each revive report does not allocate; strategies only test the type.
        /// </summary>
        public static ReviveEvent instance = new ReviveEvent();

    }
}
