using Assets.DailyTasks.src.View;
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;
using DailyTasks;

namespace DailyTasks
{
    //класс для работы с заданиями, нужен сингл паттерн
    public class DailyTasksManager
    {
        //период времени на который выдается задача
        //360 минут = 6 часов
        public const int NextTimePeriod = 360;

        //задачи бывают 2х типов легкие и сложные 
        public const string TASK_EASY_TYPE = "TASK_EASY";
        /// <summary>
        /// Type names are also the prefixes of the ObscuredPrefs keys, so renaming one orphans the
        /// saved task of that type.
        /// </summary>
        public const string TASK_HARD_TYPE = "TASK_HARD";

        //размер подарка ( кол-во сердечек ) за задания
        public static ObscuredInt EasyGiftHeart = 2;
        /// <summary>
        /// Read through GetReward at the moment of reading, so changing these values also changes
        /// the reward shown for tasks already running.
        /// </summary>
        public static ObscuredInt HardGiftHeart = 5;


        private static DailyTasksManager _instance;
        //признак того, что менеджер инициализирован
        private bool isInited;

        //Типы задач и сложности, список - для просто удобства
        private List<string> taskTypes;
        //наблюдатель за задачами
        private TasksObserver observer;
        //класс для работы с состоянием задачи
        private TasksKeeper keeper;

        //Юи части
        private ViewAllTasks _viewAllTasks;
        /// <summary>
        /// Public because strategies reach it through Instance when a task finishes.
        /// </summary>
        public ViewDoneTask viewTaskDone;


        public event Action<bool> ShowHideAllTasksStateChanged;

        private GameObject rootGameObj;

        //список всех задач каждого типа
        private Dictionary<string, List<TaskStrategy>> taskStrategies;

        //реализация сингла
        public static DailyTasksManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Init runs before the views exist, so nothing in Init or in the TasksKeeper
                    // constructor may touch the views.
                    _instance = new DailyTasksManager();
                    //класс не моно, поэтому не можем сами добавить на сцену компонент
                    // потому создаем пустышку, сохраняем ее при переходе между сценами и даем ему на управление этого компонента
                    _instance.Init();
                    // DailyTaskRoot keeps this object across scene loads and saves the tasks when
                    // focus is lost or the app quits.
                    _instance.rootGameObj = new GameObject("DailyTaskRoot");
                    _instance.rootGameObj.AddComponent<DailyTaskRoot>();

                    // Cast throws if the resource is missing or not a GameObject; the name must
                    // match the prefab under Resources.
                    GameObject viewAllTasksObj = (GameObject)GameObject.Instantiate(Resources.Load("AllDailyTasksCanvas"));
                    viewAllTasksObj.transform.SetParent(_instance.rootGameObj.transform);
                    _instance._viewAllTasks = viewAllTasksObj.GetComponent<ViewAllTasks>();

                    GameObject viewTaskDoneObj = (GameObject)GameObject.Instantiate(Resources.Load("DoneDailyTaskCanvas"));
                    viewTaskDoneObj.transform.SetParent(_instance.rootGameObj.transform);
                    _instance.viewTaskDone = viewTaskDoneObj.GetComponent<ViewDoneTask>();
                }
                return _instance;
            }
        }

        //простая проверка, нужна чтобы запустить все задачи
        public static bool IsInit
        {
            get
            {
                // False until Instance has been read once, so callers can test readiness without
                // creating the manager.
                return _instance != null && _instance.isInited;
            }
        }

        //наблюдатель реализован просто - оболочка
        public TasksObserver Observer
        {
            get
            {
                return observer;
            }
        }

        //инициилизация 
        private void Init()
        {
            if (isInited)
            {
                return;
            }

            //в этом массиве будем инициилизировать, нал - очень легко расширяется, 
            //следует добавить только тип задачи и стратегию для нее, больше ничего не меняем, т.е. легко добавить сложность задачи
            taskTypes = new List<string>();
            taskTypes.Add(TASK_EASY_TYPE);
            taskTypes.Add(TASK_HARD_TYPE);

            taskStrategies = new Dictionary<string, List<TaskStrategy>>();
            //главное добавить тип задачи
            foreach (string taskType in taskTypes)
            {
                taskStrategies[taskType] = new List<TaskStrategy>();
            }

            //А также конкретную реализацию задачи
            taskStrategies[TASK_EASY_TYPE].Add(new CountStepsTask());
            taskStrategies[TASK_EASY_TYPE].Add(new DoubleRotateWorldTask());
            taskStrategies[TASK_EASY_TYPE].Add(new ReviveTask());
            taskStrategies[TASK_EASY_TYPE].Add(new RotateWorldTask());

            taskStrategies[TASK_HARD_TYPE].Add(new BackStepsTask());
            taskStrategies[TASK_HARD_TYPE].Add(new InRowDoubleStepTask());
            taskStrategies[TASK_HARD_TYPE].Add(new ReversesRoundTask());
            taskStrategies[TASK_HARD_TYPE].Add(new TakeHeartTask());

            observer = new TasksObserver(taskTypes);
            keeper = new TasksKeeper(observer, taskTypes, taskStrategies);

            isInited = true;
        }

        //сохраняет состояние задач ( вызывается наружу, для того чтобы соббытия типа ухода игрока из игры не включали сохранение
        //тем более, что точка входа может быть любой. Вызывается всегда перед выключением приложения
        public void SaveTasks()
        {
            keeper.SaveTasks();
        }

        //Показывет все 2 задачи, вызов интуитивно понятен
        public void ShowView(Action onOpenedCallback = null)
        {
            // Show is called on the view only after it is active, otherwise the view could not run
            // its own show logic.
            if (!_viewAllTasks.gameObject.activeInHierarchy)
            {
                _viewAllTasks.gameObject.SetActive(true);
            }
            _viewAllTasks.Show(onOpenedCallback);
        }

        //скрывает все задачи
        public void CloseView(Action onClosedCallback = null)
        {
            _viewAllTasks.Hide(onClosedCallback);
        }

        //Флаг -Показаны ли задачи(полностью)
        public bool IsOpenedAllTasks
        {
            get
            {
                return _viewAllTasks.gameObject.activeInHierarchy && _viewAllTasks.IsShow;
            }
        }

        //получить оставшееся время для задачи 1-го вида HH:mm:ss
        public string GetLastTime(string taskType)
        {
            return keeper.GetLastTime(taskType);
        }

        //Получить дату  когда задача изменится
        public DateTime GetNextTime(string taskType)
        {
            return keeper.GetNextTime(taskType);
        }

        //Получить минимальное кол-во времени до смены одной из задач
        public string GetFastestLastTime()
        {
            return keeper.GetFastestLastTime();
        }

        //метод для отображения выполненной задачи, для каждой она своя, источник - вызов из самих задач
        public void ShowDoneTask(TaskStrategy taskStrategy)
        {
            // The description is a format string; {0} takes the current count capped at the task
            // maximum.
            viewTaskDone.Show(string.Format(taskStrategy.GetDesc(), taskStrategy.CurrentCount), taskStrategy.Reward.ToString());
        }

        //метод для обновления задач.  true - новые задачи созданные
        public bool CheckOnCreateTask()
        {
            return keeper.CheckOnCreateTask();
        }

    }
}
