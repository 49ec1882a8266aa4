namespace DailyTasks
{
    //Событие - ивент
    //игроком получено сердечко
    public class TakeHeartEvent : TaskEventInfo
    {
    }
}
