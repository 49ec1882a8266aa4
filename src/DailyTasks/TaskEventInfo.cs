namespace DailyTasks
{
    //базовый класс события на которое стратегия реагирует
    public class TaskEventInfo
    {
    }
}
