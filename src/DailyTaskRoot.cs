using Assets.Game.Scripts.Services;
using UnityEngine;
using DailyTasks;
//заглушка, чтобы объекты не стирались при переходе
public class DailyTaskRoot : MonoBehaviour {

	private void Awake () {
		//при переходе не стирается
		DontDestroyOnLoad(gameObject);
	}
	
	private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            OnApplicationQuit();
        }
    }

    private  void OnApplicationQuit()
    {
        // Saving here also covers focus loss, so progress survives the app being killed in the
        // background.
        DailyTasksManager.Instance.SaveTasks();
    }
}
