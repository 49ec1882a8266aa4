/*
 * Runs a popup panel showing an easy and a hard daily task. Show checks the task manager for new
 * tasks, renders both TaskView children from its observer and times, then lets the base class open
 * the panel through the animator overrides below. The reward handlers grant lives for a finished
 * task, report them to analytics and redraw that task.
 */
using System;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI.PopUps;
using CodeStage.AntiCheat.ObscuredTypes;
using DailyTasks;
using UnityEngine;

namespace Assets.DailyTasks.src.View
{
    public class ViewAllTasks : AnimatedUiElement
    {
        [SerializeField] private TaskView taskEasy;
        [SerializeField] private TaskView taskhard;
        [SerializeField] private Animator animator;
        public bool IsShow { get; private set; }

        /// <summary>
        /// Starts inactive so the panel stays hidden until Show is called.
        /// </summary>
        public void Awake()
        {
            gameObject.SetActive(false);
        }

        protected override void PlayOpenAnimation() 
        {
            animator.SetBool("IsActive", true);
        }

        protected override void PlayCloseAnimation() 
        {
            animator.SetBool("IsActive", false);
        }

        protected override bool IsClosingAnimation() 
        {
            return animator.GetCurrentAnimatorStateInfo(0).IsName("PanelPopupClose");
        }

        /// <summary>
        /// Both the appear state and the idle state after it on layer 0 count as opening.
        /// </summary>
        protected override bool IsOpeningAnimation() 
        {
            return animator.GetCurrentAnimatorStateInfo(0).IsName("PanelPopupIdle")
                || animator.GetCurrentAnimatorStateInfo(0).IsName("PanelPopupAppear");
        }

        public override void Show(Action onOpenedCallback = null)
        {
            IsShow = true;

            // Called before either view reads task info, so both render from the state after this
            // check.
            DailyTasksManager.Instance.CheckOnCreateTask();
            taskEasy.Show(DailyTasksManager.Instance.Observer.GetTaskInfo("TASK_EASY"),
                DailyTasksManager.Instance.GetLastTime("TASK_EASY"), DailyTasksManager.Instance.GetNextTime("TASK_EASY"));

            taskhard.Show(DailyTasksManager.Instance.Observer.GetTaskInfo("TASK_HARD"),
                DailyTasksManager.Instance.GetLastTime("TASK_HARD"), DailyTasksManager.Instance.GetNextTime("TASK_HARD"));
            
            base.Show(onOpenedCallback);
        }

        public override void Hide(Action onClosedCallback = null)
        {
            IsShow = false;
            base.Hide(onClosedCallback);
        }

        public void OnTakeRewardEasy()
        {
            TakeReward("TASK_EASY", taskEasy);
        }

        public void OnTakeRewardHard()
        {
            TakeReward("TASK_HARD", taskhard);
        }

        static void TakeReward(string typeTask, TaskView taskView)
        {
            var info = DailyTasksManager.Instance.Observer.GetTaskInfo(typeTask);
            // Only a Done task pays out; for any other state the tap changes nothing.
            if (info.instance.State == TaskStrategy.StateTask.Done)
            {
                var heart = info.instance.TakeReward();
                var gameSessionData = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
                // For example, 3 stored lives and a reward of 2 give 5, and analytics receives 5
                // and 2.
                gameSessionData.LivesNumber = gameSessionData.LivesNumber + heart;
                ServicesLocator.AnalyticService.HeartNumberChanged(
                ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber,
                heart);
                
                // When this check returns true the info is fetched again, so the view is redrawn
                // from the observer's current entry rather than the one read before the reward.
                if (DailyTasksManager.Instance.CheckOnCreateTask())
                {
                    info = DailyTasksManager.Instance.Observer.GetTaskInfo(typeTask);
                }
                taskView.Show(info, DailyTasksManager.Instance.GetLastTime(typeTask), DailyTasksManager.Instance.GetNextTime(typeTask));
            }
        }
    }
}
