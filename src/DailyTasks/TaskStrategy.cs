using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;

namespace DailyTasks
{
    //базовый класс для реализации конкретной задачи
    /*
    * Содержит состояние, кол-во выполнения, кол-во награды, максимальное выполнение,
    * Состояние задач
    * 
    * */
    public class TaskStrategy
    {
        public enum StateTask
        {
            /// <summary>
            /// Values are saved as ints, so the order of members must not change.
            /// </summary>
            Executing,
            Done,
            RewardTaked
        }

        protected StateTask state;
        protected int count;

        public int StateId
        {
            get
            {
                return (int)state;
            }
            set
            {
                // No range check; a saved value outside 0..2 becomes an unnamed enum value.
                state = (StateTask)value;
            }
        }

        public StateTask State
        {
            get
            {
                return state;
            }
        }

        public int CurrentCount
        {
            get
            {
                // Clamped only on read; the stored count may exceed the maximum, e.g. 301 steps
                // read as 300.
                if (count > maxCount)
                {
                    return maxCount;
                }
                return count;
            }

            set
            {
                count = value;
            }
        }


        //Скрытое кол-во максимальных выполнений задачи, реализовывается для любого класса отдельно
        protected int maxCount { get { return GetMaxCount(); } }

        protected virtual int GetMaxCount()
        {
            return 0;
        }

        //скрытая награда для задачи, вычисляется для любой задачи отдельно
        protected virtual ObscuredInt GetReward()
        {
            return 0;
        }
        //получить описание для задачи
        public virtual string GetDesc()
        {
            return string.Empty;
        }

        //Реализация атрибута
        public int Reward { get { return GetReward(); } }

        //метод действия при старте задачи 
        public virtual void Begin()
        {
            // Base does not reset count; each subclass that counts resets it itself.
            state = StateTask.Executing;
        }
        //метод действия при старте раунда 
        public virtual void StartRound()
        {

        }

        /*
            * Метод действия на событие шага
            * 
            * bool - выполнил ли за это событие задачу
            *
        */
        public virtual bool Update(StepInfo stepInfo)
        {
            return false;
        }

        /*
        * Метод действия на нетривиальное событие - события бывают возможны нетривиальные, неопределенные с кратким описанием и признаком задачи
        * 
        * bool - выполнил ли за это событие задачу
        *
        */
        public virtual bool OnEvent(TaskEventInfo eventInfo)
        {
            return false;
        }

        //метод для обработки выполнения задачи
        protected void Finish()
        {
            //переводит состояние задачи в 2-е состояния 
            state = StateTask.Done;
            //данный класс отвечает за кол-во выполненых 
            GameDataContainer playerProfile = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>();
            // Counts every finish in the player profile, separate from reward collection.
            playerProfile.MadedDailyCount++;
            //отображает выполнение задачи
            DailyTasksManager.Instance.ShowDoneTask(this);
        }

        // метод реализует зачисление награды игроку
        public int TakeReward()
        {
            //переводит состояние задачи
            state = StateTask.RewardTaked;

            // The state moves to RewardTaked before the amount is returned, so a second call
            // returns the amount again.
            return GetReward();
        }

    }
}
