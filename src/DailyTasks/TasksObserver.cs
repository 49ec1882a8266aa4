/*
 * Fans game input out to one TaskChecker per task type: OnStartRound, OnEachStep and OnEvent walk
 * all checkers in type order, while ChangeChecker and ContinueChecker address one checker by type.
 * TasksKeeper calls one of those two for each type before tasks receive input; until then a
 * checker holds no strategy and ignores everything.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DailyTasks
{
    //класс наблюдатель за всеми задачами
    public class TasksObserver
    {
        /// <summary>
        /// Fixed at construction; types added to the list later are never visited by the loops.
        /// </summary>
        private int countCheckers;

        /// <summary>
        /// One shared StepInfo is overwritten on each step, so a strategy must not keep it beyond
        /// its Update call.
        /// </summary>
        private StepInfo stepInfo;
        private List<string> typesTask;
        private List<TaskChecker> updateCheckers;
        //словарь всех объектов
        private Dictionary<string, TaskChecker> checkers;

        public TasksObserver(List<string> typesTask)
        {
            this.typesTask = typesTask;
            checkers = new Dictionary<string, TaskChecker>();
            updateCheckers = new List<TaskChecker>();
            //создаем по чекеру на каждый тип задачи
            TaskChecker checker;
            foreach (string type in typesTask)
            {
                checker = new TaskChecker();
                checkers[type] = checker;
                updateCheckers.Add(checker);
            }

            countCheckers = typesTask.Count;
            stepInfo = new StepInfo(false, 0, false, false);
        }

        //метод для действия при смене стратегии задачи
        public void ChangeChecker(string typeTask, TaskStrategy strategy)
        {
            checkers[typeTask].Begin(strategy);
        }

        //метод для действия при продолжении задачи
        public void ContinueChecker(string typeTask, TaskStrategy strategy)
        {
            checkers[typeTask].Continue(strategy);
        }

        //информация о задачах
        public TaskInfo GetTaskInfo(string typeTask)
        {
            // The indexer throws for a type not given to the constructor; the returned TaskInfo is
            // the checker's own object, refreshed on each read, so use CopyFrom to keep a
            // snapshot.
            if (checkers[typeTask] == null)
            {
                return null;
            }
            return checkers[typeTask].Info;
        }

        //действие для объектов - задач на старт раунда
        public void OnStartRound()
        {
            for (int i = 0; i < countCheckers; i++)
            {
                updateCheckers[i].OnStartRound();
            }
        }

        //происходит событие шага
        public void OnEachStep(bool straight = false, int countSteps = 0, bool reverse = false, bool rotate = false)
        {
            ///заполняем информацию
            stepInfo.reversePathBonus = reverse;
            stepInfo.rotateWorldBonus = rotate;
            stepInfo.countSteps = countSteps;
            stepInfo.goStraight = straight;

            // Example: OnEachStep(true, 1) counts for CountStepsTask but resets
            // InRowDoubleStepTask.
            for (int i = 0; i < countCheckers; i++)
            {
                updateCheckers[i].UpdateStep(stepInfo);
            }
        }

        //происходит событие какое-то нетривиальное - ивенты
        public void OnEvent(TaskEventInfo eventInfo)
        {
            for (int i = 0; i < countCheckers; i++)
            {
                updateCheckers[i].OnEvent(eventInfo);
            }
        }
    }
}
