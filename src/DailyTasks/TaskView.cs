/*
 * Renders one daily task as either its progress view or a countdown until the next task, and sets
 * whether its own button can be pressed.
 */
using Assets.Game.Scripts.Services;
using UnityEngine;
using UnityEngine.UI;

namespace DailyTasks
{
    public class TaskView : MonoBehaviour
    {
        [SerializeField] private Color colorBlue;

        [SerializeField] private TaskExecuting taskExecuting;
        [SerializeField] private TaskWait taskWait;

        private Button btn;

        private Button Btn
        {
            // The Button on the same object is looked up once and cached.
            get { return btn ?? (btn = gameObject.GetComponent<Button>()); }
        }

        public void Show(TaskInfo info, string timeLast, System.DateTime nextTime)
        {
            // Only a task whose reward was already taken switches to the countdown; every other
            // state shows the progress view.
            var wait = info.state == TaskStrategy.StateTask.RewardTaked;
            taskExecuting.gameObject.SetActive(!wait);
            taskWait.gameObject.SetActive(wait);

            switch (info.state)
            {
                // A finished task shows the reward prompt in blue with animation and is the only
                // state that leaves the button clickable.
                case TaskStrategy.StateTask.Done:
                    taskExecuting.Show(Assets.LocalizedText.GetYourRewardId, info.count, info.reward, colorBlue);
                    taskExecuting.SetAnimated(true);
                    Btn.interactable = true;
                    break;
                case TaskStrategy.StateTask.RewardTaked:
                    taskWait.Show(Assets.LocalizedText.NextTaskInId, nextTime);
                    Btn.interactable = false;
                    break;
                default:
                    taskExecuting.Show(info.text, info.count, info.reward, Color.white);
                    taskExecuting.SetAnimated(false);
                    Btn.interactable = false;
                    break;
            }
        }
    }
}
