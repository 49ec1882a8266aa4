using Assets.Game.Scripts.Services;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using DailyTasks;
/// <summary>
/// Кнопка в виде сердечка, Обозначает - выполнено ли задание, или какое задание еще не выполнено
/// на основе обвязок, кнопки при нажатии перекрывает задачи, при нажатии на сердечек , сердечек загорается и выполняется задача
///  
/// </summary>
public class BtnShowDailyTasks : MonoBehaviour {

    //Кнопка сердечко
    [SerializeField]
    private Text timerTxt;//время в виде текста
    [SerializeField]
    private Image closeImg;//закрыть
    [SerializeField]
    private Image iconImg;//иконка сердечка
    //кнопка переключения, работает на основе триггеров - 2 состояния
    [SerializeField]
    private CToggleButton btnLink;
    [SerializeField]
    private Animator readyAnimator;//анимация при готовности [выполнении задачи]
    [SerializeField]
    private Color readyColor;// цвет сердечка при готовности/ задачи выполнены
    private Color defaultColor;//обычный цвет иконки сердечка [задачи не закончились, не выполнены]

    //состояния сердечка 4 штуки [закругленные цвета]
    private enum BtnState
    {
        /// <summary>
        /// Any task Done beats all other states except Close.
        /// </summary>
        TakingReward,//Выполнена задача, ждем награду
        ExecutingTasks,//Выполняется задача
        WaitingNewTasks,//ждем обновления задач
        Close//закрыть задачи
    }

    private TaskInfo[] infos;//иногда используем эти инфы
    private BtnState _lastState;//прошлое состояние

    //текущие состояния на основе завершенности задач, активности задач
    private BtnState State
    {
        get
        {
            //беру инфу о задачах
            TaskInfo easyInfo = DailyTasksManager.Instance.Observer.GetTaskInfo(DailyTasksManager.TASK_EASY_TYPE);
            TaskInfo hardInfo = DailyTasksManager.Instance.Observer.GetTaskInfo(DailyTasksManager.TASK_HARD_TYPE);

            //проверка - инициализация
            if (easyInfo == null || hardInfo == null)
            {
                return BtnState.ExecutingTasks;
            }

            //проверка на состояние кнопки - открыты ли задачи
            if (btnLink != null ? btnLink.IsPressed : DailyTasksManager.Instance.IsOpenedAllTasks)
            {
                return BtnState.Close;
            }
            //проверка на состояние задач
            if (easyInfo.state == TaskStrategy.StateTask.Done || hardInfo.state == TaskStrategy.StateTask.Done)
            {
                return BtnState.TakingReward;
            }

            // The timer shows only when both tasks are collected.
            if (easyInfo.state == TaskStrategy.StateTask.RewardTaked && hardInfo.state == TaskStrategy.StateTask.RewardTaked)
            {
                return BtnState.WaitingNewTasks;
            }

            return BtnState.ExecutingTasks;
        }
    }
        /*
            * Реализация сердечка кнопка, 4 состояния
         * TakingReward - молния    
         * ExecutingTasks а - сердечко
            * WaitingNewTasks - Таймер
         * Close - Закрыть - Крестик

        */ 
	private void ChangeState()
    {
        //проверка - если менеджер задач не проинициализирован
        if (!DailyTasksManager.IsInit)
        {
            return;// ничего не делаем
        }

        //текущее состояние задач
        BtnState lastState = State;

        // State is read again here, so the switch may act on a state that differs from lastState.
        switch (State)
        {
                //если [задачи] выполнены, т.е. иконка обвести в рамку

            case BtnState.TakingReward:
                //прячем не нужные иконки, выделяем важные
                closeImg.enabled = false;
                timerTxt.enabled = false;

                //запускаем анимацию на кнопке - сердечко
                Color col = readyColor;
                // Alpha is kept because the toggle animation controls it.
                col.a = iconImg.color.a;
                iconImg.color = col;

                iconImg.enabled = true;
                readyAnimator.enabled = true;

                break;
                //если задачи выполняются
            case BtnState.ExecutingTasks:
                closeImg.enabled = false;
                timerTxt.enabled = false;
                //выделяем сердечко

                col = defaultColor;
                col.a = iconImg.color.a;
                iconImg.color = col;

                iconImg.enabled = true;
                readyAnimator.enabled = false;

                break;

                //задачи закончены
            case BtnState.WaitingNewTasks:
                //ставим время 
                timerTxt.text = DailyTasksManager.Instance.GetFastestLastTime();
                //не показываем крестик
                closeImg.enabled = false;
                //вывводим тектовое время
                timerTxt.enabled = true;
                //не показываем сердечко
                iconImg.enabled = false;
                break;
                //случай - если игрок листает задачи( нажал на кнопку) обводим его интересы - задачи
            case BtnState.Close:
                //будем показывать на кнопке крестик, при нажатии она закроется
                closeImg.enabled = true;
                timerTxt.enabled = false;
                iconImg.enabled = false;
                break;
                //для ошибок
            default:
                Debug.Log("State of BtnShowDailyTasks  is unknown");
                break;
        }

        _lastState = lastState;
    }

    private void Awake()
    {
        //подключение на нажатие и на смену цветов для кнопки обвязки
        if (btnLink != null)
        {
            btnLink.PressedEvent += OnClickToggle;
            btnLink.OnButtonColorChanged += OnIconColorChanged;
        }
        //массив задач 2 штуки простой
        infos = new TaskInfo[2];

        //при старте отображаем дефолтный цвет , т.е. ничего не оживает, готовность задания неизвестно.
        defaultColor = iconImg.color;
    }

    private void OnEnable()
    {
        NextTime();
        ChangeState();
    }

    //смена состояний после старта
    private void Start()
    {
        ChangeState();
    }

    //Метод для обновления состояния кнопки, при смене состояния кнопки -  next time время следующей проверки
    private void NextTime()
    {
        // Rechecks once per second instead of every frame.
        nextTime = Time.time + 1;
    }

    private float nextTime;

    private void Update(){

        //события будут срабатывать редко, но метод смены состояния практически вызывается в каждом Update
        // этого недостает в реализации.
        // проще обновить через наст. время, nextTime

        if (nextTime > Time.time)
        {
            return;
        }

        ChangeState();
        NextTime();
	}

    //событие которое может вызывать любой метод любого кода, по сути нажатие на кнопку
    public void OnClickBtn()
    {
        //если уже открыт
        if (DailyTasksManager.Instance.IsOpenedAllTasks) {
            //убираем задачи
            DailyTasksManager.Instance.CloseView();
        }
        else
        {
            //показываем задачи
            DailyTasksManager.Instance.ShowView();
        }
        ChangeState();
    }
    /*
     * ВАЖНО - простой метод обвязки, который проигрывает анимацию, просто проигрываем анимацию перетекания цвета на кнопку
     * В классе CToggleButton реализованна анимации используя 3 цвета цвет на кнопке, цвет на нажатии есть, и переход к покою
     * 
        */

    //Метод для переключения кнопки
    public  void OnClickToggle(CToggleButton btn)
    {//анимация переключения
        if (!btn.IsPressed)
        {
            //получаем цвет на кнопке
            if (btn.ButtonColor.r > 0.9f && iconImg.color.a > 0.9f)
            {
                //переводим кнопку в очень бледный цвет
                SetIconsAlpha(0.0f);
                SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
                {
                    //затем ставим обычный цвет
                    SetIconsAlpha(1.0f);

                }, 0.3f, false, false);
            }
            else
            {
                //иначе ставим цвет кнопки
                SetIconsAlpha(btn.ButtonColor.r);
            }
        }

        ChangeState();
    }

    //метод в котором устанавливаем цвет кнопки 
    private void OnIconColorChanged()
    {
        //если есть обвязка, деламе как обычно
        if (btnLink != null)
        {
            // The red channel of the button colour is used as the icon alpha.
            SetIconsAlpha(btnLink.ButtonColor.r);
        }
    }
    //метод смены прозрачности кнопок
    private void SetIconsAlpha(float a)
    {
        Color color = timerTxt.color;
        color.a = a;
        timerTxt.color = color;

        color = iconImg.color;
        color.a = a;
        iconImg.color = color;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            // Losing focus is handled like quitting, since the app may be killed in the
            // background.
            OnApplicationQuit();
        }
    }

    private void OnApplicationQuit()
    {
        if (gameObject.activeInHierarchy)
        {
            ChangeState();
        }
    }
}
