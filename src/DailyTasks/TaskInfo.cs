namespace DailyTasks
{
    //класс описывает задачу
    // ссылка на задачу, текст, кол-во раз выполнения, состояние, награда
    public class TaskInfo
    {
        public string text;
        public int reward;
        public int count;
        public TaskStrategy.StateTask state;
        public TaskStrategy instance;

        public void CopyFrom(TaskInfo info)
        {
            text = info.text;
            reward = info.reward;
            count = info.count;
            state = info.state;
            instance = info.instance;
        }
    }
}
