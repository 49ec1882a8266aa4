/*
 * UI row for one running task, showing its description, its reward and a heart, with the text and
 * heart tinted in a given color.
 */
using UnityEngine;
using UnityEngine.UI;
//просто класс на отображение  выполняющихся задач
namespace DailyTasks
{
    public class TaskExecuting : MonoBehaviour
    {
        [SerializeField]
        private Text desc;
        [SerializeField]
        private Text reward;
        [SerializeField]
        private Image heartIcon;
        [SerializeField]
        private Animator activeAnim;

        public void Show(string desc, int count, int reward, Color color)
        {
            // desc is a format string; its {0} receives count.
            this.desc.text = string.Format(desc, count);
            this.reward.text = reward.ToString();
            this.desc.color = color;
            heartIcon.color = color;
        }

        public void SetAnimated(bool active)
        {
            if (activeAnim != null)
            {
                activeAnim.enabled = active;
                // Scale is reset to one so toggling the animator leaves the row at normal size.
                activeAnim.transform.localScale = Vector3.one;
            }
        }
    }
}
