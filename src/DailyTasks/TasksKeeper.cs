using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DailyTasks
{
    //класс, который наблюдаетет за выдачей часто меняющихся задач на основе случайностей
    //на основе использует защищенные настройки Unity (ObscuredPrefs)
    public class TasksKeeper
    {
        private List<string> taskTypes;
        private TasksObserver observer;
        private Dictionary<string, List<TaskStrategy>> taskStrategies;

        /*
         *  На -вход - список типов задач, наблюдатель, и список всех задач для типов
         *  осуществляет проверку,  задачи gрериодичны.
         *  либо задачи не существуют 
         *  если задачи существуют и время действия задачи не истекло, продолжает задачи, которые выбраны
         *  а если время истекло, то выбирает новую задачу отлично от других. т.е.  выборка
         * 
         * */
        public TasksKeeper(TasksObserver observer, List<string> taskTypes, Dictionary<string, List<TaskStrategy>> taskStrategies)
        {
            this.taskStrategies = taskStrategies;
            this.observer = observer;
            this.taskTypes = taskTypes;

            // For each type: restore the saved task, or roll a new one when none is saved or the
            // old one expired.
            for (int i = 0; i < taskTypes.Count; i++)
            {
                string typeTask = taskTypes[i];
                //проверка
                if (ObscuredPrefs.HasKey(GetNameTimeByTypeTask(typeTask)))
                {
                    //загружаем сохраненную задачу
                    TaskStrategy loadedStrategy = LoadTask(typeTask);

                    //время вышло и задача не ожидает получения награды
                    if (TimeOfTaskIsFinished(typeTask) && loadedStrategy.State != TaskStrategy.StateTask.Done)
                    {
                        // ничего не осталось, создание новой задачи, описанная в методе  CreateNewTask
                        CreateNewTask(typeTask);
                    }
                    else
                    {
                        //продлеваем оставшуюся задачу
                        ContinueTask(typeTask, loadedStrategy);
                    }
                }
                else
                {
                    // иначе создание задачи
                    CreateNewTask(typeTask);
                }
            }
        }

        //метод возвращает основное ключ для задачи определенного типа
        private string GetNameTimeByTypeTask(string type)
        {
            // Holds the expiry time as text, written in the round-trip format ("o"), which
            // DateTime.Parse reads the same under any culture.
            return string.Format("{0}_TIME", type);
        }

        //метод возвращает основное ключ для реализации задачи определенного типа
        private string GetNameStrategyByTypeTask(string type)
        {
            return string.Format("{0}_STRATEGY", type);
        }

        //метод возвращает основное ключ для состояния задачи определенного типа
        private string GetStateStrategyByTypeTask(string type)
        {
            return string.Format("{0}_STRATEGY_STATE", type);
        }

        //метод возвращает основное ключ для счетчика выполнения задачи определенного типа
        private string GetCountDoneByTypeTask(string type)
        {
            return string.Format("{0}_STRATEGY_COUNT", type);
        }

        //взвращает - были ли новые созданные задачи
        public bool CheckOnCreateTask()
        {
            bool ret = false;
            //метод на основе методов выше
            for (int i = 0; i < taskTypes.Count; i++)
            {
                string typeTask = taskTypes[i];
                // Throws if the checker never got a strategy.
                TaskStrategy loadedStrategy = observer.GetTaskInfo(typeTask).instance;
                //проверка
                if (TimeOfTaskIsFinished(typeTask) && loadedStrategy.State != TaskStrategy.StateTask.Done)
                {
                    //создание задачи
                    CreateNewTask(typeTask);
                    ret = true;
                }
            }
            return ret;
        }

        //сохраняет состояние задач
        public void SaveTasks()
        {
            // Only state and count are written here; strategy id and expiry are written when a
            // task is created.
            foreach (string taskType in taskTypes)
            {
                TaskInfo currentTaskInfo = observer.GetTaskInfo(taskType);
                //состояние задачи
                ObscuredPrefs.SetInt(GetStateStrategyByTypeTask(taskType), (int)currentTaskInfo.state);
                //кол-во выполненных ивентов (шагов, развоторотов и т.д.)
                ObscuredPrefs.SetInt(GetCountDoneByTypeTask(taskType), currentTaskInfo.count);
            }
        }

        //проверка - закончилось ли время у задачи
        private bool TimeOfTaskIsFinished(string typeTask)
        {
            // UnbiasedTime resists clock changes by the device user; Parse throws if the saved
            // text is not a date.
            return UnbiasedTime.Instance.Now() > DateTime.Parse(ObscuredPrefs.GetString(GetNameTimeByTypeTask(typeTask)));
        }

        //создание новой задачи
        private void CreateNewTask(string typeTask)
        {
            // Holds the previous id, then gets reused for the new pick, which is what gets saved.
            int strategyId = -1;
            TaskStrategy prevTaskStrategy = null;
            TaskStrategy newStrategy = null;
            //блок ниже - поиск предыдущей задачи
            if (ObscuredPrefs.HasKey(GetNameStrategyByTypeTask(typeTask)))
            {
                strategyId = ObscuredPrefs.GetInt(GetNameStrategyByTypeTask(typeTask));
                //находим по сохраненным с обследования
                if (taskStrategies[typeTask].Count > strategyId && strategyId >= 0)
                {
                    prevTaskStrategy = taskStrategies[typeTask][strategyId];
                }
                else
                {
                    Debug.LogWarningFormat("Strange ID for task strategy  = {0} from type {1}", strategyId, typeTask);
                }
            }
            int countStrategy = taskStrategies[typeTask].Count;

            //Идет рандомом порядка стратегий, пока не получим другую стратегию 
            while (prevTaskStrategy == newStrategy || newStrategy == null)
            {
                strategyId = UnityEngine.Random.Range(0, countStrategy);
                //угадываем новую случайную стратегию
                if (strategyId < taskStrategies[typeTask].Count && strategyId >= 0)
                {
                    newStrategy = taskStrategies[typeTask][strategyId];
                }
                else
                {
                    Debug.LogWarningFormat(" STRANGE BUG FROM NED) - Cant find ID for task strategy, id = {0}, type {1}", strategyId, typeTask);
                }
                //если совпало - продолжаем, пока не получим новую задачу отличную от предыдущей
            }

            //observer - наблюдатель задач описанный ниже, сообщаем что задача изменилась
            observer.ChangeChecker(typeTask, newStrategy);
            ObscuredPrefs.SetInt(GetNameStrategyByTypeTask(typeTask), strategyId);

            DateTime nextDate = UnbiasedTime.Instance.Now();
            // Deadline is now plus 360 minutes, e.g. 12:00 gives 18:00.
            nextDate = nextDate.AddMinutes(DailyTasksManager.NextTimePeriod);
            //подсчет времени след смены задачи
            ObscuredPrefs.SetString(GetNameTimeByTypeTask(typeTask), nextDate.ToString("o"));
            ObscuredPrefs.SetInt(GetStateStrategyByTypeTask(typeTask), newStrategy.StateId);
            ObscuredPrefs.SetInt(GetCountDoneByTypeTask(typeTask), newStrategy.CurrentCount);
            // Flushes now so the new pick and deadline survive a crash before SaveTasks runs.
            ObscuredPrefs.Save();
        }

        //загружаем задачу, по стратегии и ее состоянию
        private TaskStrategy LoadTask(string typeTask)
        {
            int currentTaskStrategy = ObscuredPrefs.GetInt(GetNameStrategyByTypeTask(typeTask));
            // A saved id out of range throws here, unlike the guarded lookup in CreateNewTask.
            TaskStrategy loadedStrategy = taskStrategies[typeTask][currentTaskStrategy];
            loadedStrategy.StateId = ObscuredPrefs.GetInt(GetStateStrategyByTypeTask(typeTask));
            loadedStrategy.CurrentCount = ObscuredPrefs.GetInt(GetCountDoneByTypeTask(typeTask));
            return loadedStrategy;
        }

        private void ContinueTask(string typeTask, TaskStrategy loadedStrategy)
        {
            observer.ContinueChecker(typeTask, loadedStrategy);
        }

        //время до смены задачи - а именно в строку возвращает число, форматирование
        public string GetLastTime(string taskType)
        {
            return GetTimeLeft(GetNextTime(taskType));
        }

        //получить дату смены задачи
        public DateTime GetNextTime(string taskType)
        {
            return DateTime.Parse(ObscuredPrefs.GetString(GetNameTimeByTypeTask(taskType)));
        }

        //метод для подсчета время осталось
        public static string GetTimeLeft(DateTime nextTime)
        {
            TimeSpan timeSpan = nextTime.Subtract(UnbiasedTime.Instance.Now());
            if (timeSpan.TotalSeconds > 0)
            {
                // Hours drop whole days, so a span of 25 h shows 01:00:00.
                return string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else
            {
                return "00:00:00";
            }
        }

        //метод возвращает время самой быстрой смены задачи
        public string GetFastestLastTime()
        {
            DateTime nextTimeEasy = DateTime.Parse(ObscuredPrefs.GetString(GetNameTimeByTypeTask(DailyTasksManager.TASK_EASY_TYPE)));
            TimeSpan timeSpanEasy = nextTimeEasy.Subtract(UnbiasedTime.Instance.Now());
            DateTime nextTimeHard = DateTime.Parse(ObscuredPrefs.GetString(GetNameTimeByTypeTask(DailyTasksManager.TASK_HARD_TYPE)));
            TimeSpan timeSpanHard = nextTimeHard.Subtract(UnbiasedTime.Instance.Now());

            // Picks the smaller remaining span; the value is clamped to zero once either deadline
            // has passed.
            TimeSpan timeSpan = timeSpanEasy.TotalSeconds > timeSpanHard.TotalSeconds ? timeSpanHard : timeSpanEasy;
            if (timeSpan.TotalSeconds > 0)
            {
                return string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            else
            {
                return "00:00:00";
            }
        }
    }
}
