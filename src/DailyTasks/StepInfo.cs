/*
 * Data for one step, passed to each task strategy's Update; TasksObserver keeps a single instance
 * and overwrites its fields on every step.
 */
using UnityEngine;

namespace DailyTasks
{
    public class StepInfo
    {
        //полезные значения шага
        public bool reversePathBonus;//бонус разворота пути
        public bool rotateWorldBonus;//бонус поворота мира
        public int countSteps;// кол-во шагов

        public bool goStraight;//шаг вперед

        public StepInfo(bool straight = false, int steps = 0, bool reverse = false, bool rotate = false) {

            reversePathBonus = reverse;
            rotateWorldBonus = rotate;
            countSteps = steps;
            goStraight = straight;
        }

        /// <summary>
        /// Lists the four fields by name, for readable logging of a step.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[StepInfo: reversePathBonus={0}, rotateWorldBonus={1}, countSteps={2}, goStraight={3}]", reversePathBonus, rotateWorldBonus, countSteps, goStraight);
        }
    }
}
