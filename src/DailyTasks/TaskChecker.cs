namespace DailyTasks
{
    //класс - проверяющая задачу, полезная обвязка, на основе цепочки объектов
    public class TaskChecker
    {
        private bool isDone;
        private TaskStrategy taskStrategy;

        //идет для каждого объекта свое обновление информации
        private TaskInfo info = new TaskInfo();

        public TaskInfo Info
        {
            get
            {
                // Refreshes the same TaskInfo object each read, so callers must copy it if they
                // keep the values.
                info.text = taskStrategy.GetDesc();
                info.reward = taskStrategy.Reward;
                info.count = taskStrategy.CurrentCount;
                info.state = taskStrategy.State;
                info.instance = taskStrategy;

                return info;
            }
        }

        //начало действия для задачи
        public void Begin(TaskStrategy taskStrategy)
        {
            this.taskStrategy = taskStrategy;
            taskStrategy.Begin();

            isDone = false;
        }

        //продолжение не изменившейся
        public void Continue(TaskStrategy taskStrategy)
        {
            this.taskStrategy = taskStrategy;

            // A restored Done or collected task receives no more updates.
            isDone = taskStrategy.State != TaskStrategy.StateTask.Executing;
        }

        //действие на старт раунда
        public void OnStartRound()
        {
            // Nothing runs before Begin or Continue sets a strategy.
            if (isDone || taskStrategy == null)
            { 
                return; 
            }

            taskStrategy.StartRound();
        }

        //аналогично для каждого действия
        public void UpdateStep(StepInfo stepInfo)
        {
            if (isDone || taskStrategy == null)
            {
                return;
            }

            // Once true, this checker ignores steps until Begin is called again.
            isDone = taskStrategy.Update(stepInfo);
        }

        //аналогично для каждого ивента
        public void OnEvent(TaskEventInfo eventInfo)
        {
            if (isDone || taskStrategy == null)
            {
                return;
            }

            isDone = taskStrategy.OnEvent(eventInfo);
        }
    }
}
