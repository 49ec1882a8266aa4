/*
 * Checks the two daily tasks, Easy and Hard, from their saved prefs to what the player sees. The
 * tests cover rolling, saving and restoring tasks, renewal at the deadline, advancing by steps,
 * hearts, revives and rounds, and claiming rewards. They also check the popup, the tasks panel and
 * the heart button's states. Each test writes task prefs with SaveTask before booting, then reads
 * live state through Info and saved state through ObscuredPrefs. The two-start tests run
 * FirstStart and NextStart in turn over one shared data folder, passing expected values between
 * them as AppDomain data.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.DailyTasks.src.View;
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;
using DailyTasks;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class DailyTaskTests
    {
        /// <summary>
        /// Task types double as ObscuredPrefs key prefixes: a type's strategy id, state, count and
        /// deadline live under type plus "_STRATEGY", "_STRATEGY_STATE", "_STRATEGY_COUNT" and
        /// "_TIME".
        /// </summary>
        private const string Easy = DailyTasksManager.TASK_EASY_TYPE;
        private const string Hard = DailyTasksManager.TASK_HARD_TYPE;

        [Fact]
        public void AFinishedTaskShowsItsPopupCountsForTheAchievementAndIsClaimedInThePanel()
        {
            if (Isolated.Enter()) return;
            Play.Boot(Play.Saved(() =>
            {
                // Easy strategy 0 counts steps, and 299 plus one step makes the 300 the popup
                // shows; Hard strategy 3 is the "Take a heart" task and stays unfinished.
                SaveTask(Easy, 0, count: 299);
                SaveTask(Hard, 3);
                // Nine daily tasks done; finishing this one makes ten, which unlocks
                // shaman_character.
                ObscuredPrefs.SetInt("PlayerProfile_GameDataContainer__madedDailyCount_key", 9);
            }));
            Round.Start();
            Round.Step(0);

            var done = DailyTasksManager.Instance.viewTaskDone;
            Assert.Equal(TaskStrategy.StateTask.Done, Info(Easy).state);
            Assert.True(done.gameObject.activeInHierarchy);
            // The popup's texts are the task line with its count, then the reward, 2.
            Assert.Equal(new[] { "Make 300 steps: 300/300", "2" }, done.GetComponentsInChildren<Text>(true).Select(t => t.text));
            Assert.Equal(10, (int)ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().MadedDailyCount);
            Assert.Contains("shaman_character", Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));

            // Pausing opens the tasks panel: the finished Easy task asks for its claim, while the
            // unfinished Hard task's button cannot be pressed.
            Click(Round.Scene.HudCanvas, "PauseButton");
            Play.Until(() => DailyTasksManager.Instance.IsOpenedAllTasks, "the tasks panel in the pause");
            Assert.Equal("Done! Take your reward", Text(Panel, "TaskEasy", "desc"));
            Assert.Equal("Take a heart", Text(Panel, "TaskHard", "desc"));
            Assert.False(TaskButton("TaskHard").interactable);
            TaskButton("TaskEasy").onClick.Invoke();

            // Claiming adds the reward: the boot's 3 lives plus 2 give 5.
            Assert.Equal(5, (int)Play.Session.LivesNumber);
            Assert.Equal(TaskStrategy.StateTask.RewardTaked, Info(Easy).state);
            Assert.False(TaskButton("TaskEasy").interactable);
            // A claimed task waits for its deadline, and SaveTask's default of one hour left shows
            // as a countdown just under 01:00:00.
            Assert.Matches(@"^Next task in 00:59:\d\d$", Text(Panel, "TaskEasy", "TaskWait"));
        }

        [Fact]
        public void TasksAreRolledAtAFreshStartSavedAndRestoredAtTheNextStart()
        {
            // Both runs share one data folder, so the second start reads what the first saved.
            Play.SharedDataFolder = Play.NewDataFolder();
            Isolated.Enter(nameof(FirstStart));
            Isolated.Enter(nameof(NextStart));
        }

        // Regression: the deadline was saved as text in the device's culture, so a change of region between two
        // starts could not read it, or swapped its day and month.
        [Fact]
        public void TasksAreRestoredAfterTheRegionChangesBetweenStarts()
        {
            Play.SharedDataFolder = Play.NewDataFolder();
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // en-GB writes the day before the month and en-US the month before the day, so the
                // saved deadline must survive that reordering.
                CultureInfo.CurrentCulture = new CultureInfo("en-GB");
                Isolated.Enter(nameof(FirstStart));
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                Isolated.Enter(nameof(NextStart));
            }
            finally
            {
                // Restores the original culture even when an assertion fails, so later tests are
                // not run under en-US.
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// With no saved tasks, both types are rolled fresh: each is executing, with a deadline six
        /// hours after the boot, within the minute the check allows.
        /// </summary>
        private static void FirstStart()
        {
            Play.Boot(Play.SharedDataFolder);
            foreach (var type in new[] { Easy, Hard })
            {
                Assert.Equal(TaskStrategy.StateTask.Executing, Info(type).state);
                Assert.InRange(Deadline(type), DateTime.Now.AddHours(6).AddMinutes(-1), DateTime.Now.AddHours(6));
                // Records each task's strategy class name and raw saved deadline under the task
                // type, for NextStart to compare.
                AppDomain.CurrentDomain.SetData(type, Info(type).instance.GetType().Name + " " + ObscuredPrefs.GetString(type + "_TIME"));
            }
            // At a fresh start the heart button shows its icon only, with no ready animation and
            // no countdown.
            var button = UnityEngine.Object.FindObjectOfType<BtnShowDailyTasks>();
            Assert.True(Part<Image>(button, "iconImg").enabled);
            Assert.False(Part<Animator>(button, "readyAnimator").enabled);
            Assert.False(Part<Text>(button, "timerTxt").enabled);
            // Ends this start before NextStart boots again from the same folder.
            Engine.Shutdown();
        }

        /// <summary>
        /// The same strategies and the same saved deadline text come back, and each deadline still
        /// lies within six hours from now.
        /// </summary>
        private static void NextStart()
        {
            Play.Boot(Play.SharedDataFolder);
            foreach (var type in new[] { Easy, Hard })
            {
                Assert.Equal(AppDomain.CurrentDomain.GetData(type), Info(type).instance.GetType().Name + " " + ObscuredPrefs.GetString(type + "_TIME"));
                Assert.Equal(TaskStrategy.StateTask.Executing, Info(type).state);
                Assert.InRange(Deadline(type), DateTime.Now, DateTime.Now.AddHours(6));
            }
        }

        // Regression: the new task's state and count were not saved, so it came back with the old task's.
        [Fact]
        public void AnUnfinishedOrClaimedTaskRenewsAfterItsSixHoursAsANewTaskWithItsOwnSavedState()
        {
            if (Isolated.Enter()) return;
            Play.Boot(Play.Saved(() =>
            {
                // Both deadlines passed an hour ago: Easy strategy 0 is unfinished at 250, and
                // Hard strategy 1 was already claimed with count 3.
                SaveTask(Easy, 0, count: 250, hoursLeft: -1);
                SaveTask(Hard, 1, TaskStrategy.StateTask.RewardTaked, 3, -1);
            }));

            foreach (var type in new[] { Easy, Hard })
            {
                // Each type restarts as executing with a fresh six-hour deadline, and its saved
                // state and count are reset to 0 for the new task.
                Assert.Equal(TaskStrategy.StateTask.Executing, Info(type).state);
                Assert.InRange(Deadline(type), DateTime.Now.AddHours(6).AddMinutes(-1), DateTime.Now.AddHours(6));
                Assert.Equal(0, ObscuredPrefs.GetInt(type + "_STRATEGY_STATE"));
                Assert.Equal(0, ObscuredPrefs.GetInt(type + "_STRATEGY_COUNT"));
            }
            // The new strategy ids differ from the expired ones, 0 for Easy and 1 for Hard.
            Assert.NotEqual(0, ObscuredPrefs.GetInt(Easy + "_STRATEGY"));
            Assert.NotEqual(1, ObscuredPrefs.GetInt(Hard + "_STRATEGY"));
        }

        // A finished task waits for its claim past the deadline; the claim renews it at once, never as the
        // previous one even when the random pick first falls on it.
        [Fact]
        public void AFinishedTaskPastItsDeadlineRenewsWhenClaimedAndNeverAsThePreviousOne()
        {
            if (Isolated.Enter()) return;
            Play.Boot(Play.Saved(() =>
            {
                // Easy strategy 2 is done, but its deadline passed an hour ago; the assertion
                // below shows it stays Done at boot, waiting for its claim.
                SaveTask(Easy, 2, TaskStrategy.StateTask.Done, 3, -1);
                SaveTask(Hard, 0, count: 7);
            }));
            Assert.Equal(TaskStrategy.StateTask.Done, Info(Easy).state);
            OpenPanelFromTheMenu();

            // Finds the first seed in 0 to 99 whose first Random.Range(0, 4) gives 2, the finished
            // task's own id, so the claim's first pick lands on the previous task.
            int seed = Enumerable.Range(0, 100).First(s =>
            {
                UnityEngine.Random.InitState(s);
                return UnityEngine.Random.Range(0, 4) == 2;
            });
            UnityEngine.Random.InitState(seed);
            TaskButton("TaskEasy").onClick.Invoke();

            // The claim's 2 lives raise the boot's 3 to 5.
            Assert.Equal(5, (int)Play.Session.LivesNumber);
            Assert.NotEqual(2, ObscuredPrefs.GetInt(Easy + "_STRATEGY"));
            Assert.Equal(TaskStrategy.StateTask.Executing, Info(Easy).state);
            Assert.InRange(Deadline(Easy), DateTime.Now.AddHours(6).AddMinutes(-1), DateTime.Now.AddHours(6));
            // The new task's description is its text formatted with a count of 0, and its button
            // stays disabled while the task runs.
            Assert.Equal(string.Format(Info(Easy).text, 0), Text(Panel, "TaskEasy", "desc"));
            Assert.False(TaskButton("TaskEasy").interactable);
        }

        // Regression: the tasks were saved when focus came back, not when it was lost. A round's start restarts
        // the per-round tasks; steps advance the others.
        [Fact]
        public void StepsAndRoundsAdvanceTheTasksWhichAreSavedWhenFocusIsLost()
        {
            if (Isolated.Enter()) return;
            Play.Boot(Play.Saved(() =>
            {
                // Easy strategy 0 counts steps from 10; Hard strategy 2's saved count of 3 is not
                // kept, as it reads 0 right after boot.
                SaveTask(Easy, 0, count: 10);
                SaveTask(Hard, 2, count: 3);
            }));
            Assert.Equal(0, Info(Hard).count);
            Round.Start();
            Round.Step(0);
            // One step takes Easy from 10 to 11 in memory only.
            Assert.Equal(11, Info(Easy).count);

            Engine.Broadcast("OnApplicationFocus", true);
            // Regaining focus writes nothing, so the saved count is still 10.
            Assert.Equal(10, ObscuredPrefs.GetInt(Easy + "_STRATEGY_COUNT"));
            Engine.Broadcast("OnApplicationFocus", false);
            // Losing focus saves the 11, and Hard's count is saved as its 0.
            Assert.Equal(11, ObscuredPrefs.GetInt(Easy + "_STRATEGY_COUNT"));
            Assert.Equal(0, ObscuredPrefs.GetInt(Hard + "_STRATEGY_COUNT"));
        }

        // Regression: nothing raised TakeHeartEvent, so "take a heart" could never be finished.
        [Fact]
        public void AHeartTakenAndAReviveAdvanceTheirTasks()
        {
            if (Isolated.Enter()) return;
            var folder = Play.Saved(() =>
            {
                // Easy strategy 2 has 2 revives and is finished by a third; Hard strategy 3 is
                // "Take a heart".
                SaveTask(Easy, 2, count: 2);
                SaveTask(Hard, 3);
                ObscuredPrefs.SetBool("PlayerProfile_GameDataContainer__isTapOrTwoTutorialComplited_key", true);
                // The tutorial is marked complete so the round plays without it, and
                // heart_eater_character is saved as the selected character.
                ObscuredPrefs.SetString("PlayerProfile_GameSessionDataContainer__currentCharacterId_key", "heart_eater_character");
            });
            UnityEngine.Random.InitState(1); // a heart near the start: a short walk
            Play.Boot(folder);
            Round.Start();
            Assert.Equal(TaskStrategy.StateTask.Executing, Info(Hard).state);
            Round.StepOnto(PanelType.Heart);
            // The heart raises the boot's 3 lives to 4 and finishes the Hard task.
            Assert.Equal(4, (int)Play.Session.LivesNumber);
            Assert.Equal(TaskStrategy.StateTask.Done, Info(Hard).state);

            Round.StepOnto(PanelType.Dead);
            Play.Until(() => Play.IsOpen(PopupType.InfinitGameOver), "the game over");
            Play.Frame();
            Assert.Equal(TaskStrategy.StateTask.Executing, Info(Easy).state);
            Click(NavigationController.CurrentPopup, "ReviveButton");
            // The revive is the third, which finishes the Easy task; the wait lets frames pass
            // before the count is checked.
            Play.Until(() => Info(Easy).state == TaskStrategy.StateTask.Done, "the revive task done");
            Assert.Equal(3, Info(Easy).count);
        }

        [Fact]
        public void TheHeartButtonShowsAClaimWaitingThePanelAndTheCountdownToTheNextTask()
        {
            if (Isolated.Enter()) return;
            Play.Boot(Play.Saved(() =>
            {
                // Easy strategy 1 is done with two hours left; Hard strategy 1 is claimed, with
                // the default one hour left.
                SaveTask(Easy, 1, TaskStrategy.StateTask.Done, hoursLeft: 2);
                SaveTask(Hard, 1, TaskStrategy.StateTask.RewardTaked);
            }));
            Play.Frame();
            var button = UnityEngine.Object.FindObjectOfType<BtnShowDailyTasks>();
            var icon = Part<Image>(button, "iconImg");
            // A claim waiting makes the button show its icon, animated and tinted this color, with
            // neither countdown nor cross.
            Assert.True(icon.enabled && Part<Animator>(button, "readyAnimator").enabled);
            Assert.Equal(new Color(1f, 0.85f, 0.3f, 1f), icon.color);
            Assert.False(Part<Text>(button, "timerTxt").enabled || Part<Image>(button, "closeImg").enabled);

            OpenPanelFromTheMenu();
            // While the panel is open, the button shows its cross instead of the icon.
            Play.Until(() => Part<Image>(button, "closeImg").enabled && !icon.enabled, "the cross on the heart button");
            Assert.Matches(@"^Next task in 00:59:\d\d$", Text(Panel, "TaskHard", "TaskWait"));
            // Claiming Easy leaves both tasks claimed, so once the panel closes the button shows a
            // countdown instead of the icon or the cross.
            TaskButton("TaskEasy").onClick.Invoke();

            Click(NavigationController.CurrentPopup, "TasksButton");
            Play.Until(() => !DailyTasksManager.Instance.IsOpenedAllTasks, "the tasks panel to close");
            var timer = Part<Text>(button, "timerTxt");
            Play.Until(() => timer.enabled, "the countdown on the heart button");
            Assert.False(icon.enabled || Part<Image>(button, "closeImg").enabled);
            // The countdown reads 00:59, matching the Hard task's one hour left rather than the
            // Easy task's two.
            Assert.Matches(@"^00:59:\d\d$", timer.text);
        }

        #region Helpers

        private static TaskInfo Info(string type)
        {
            // Reads the live task through the manager's observer, not the saved prefs.
            return DailyTasksManager.Instance.Observer.GetTaskInfo(type);
        }

        private static DateTime Deadline(string type)
        {
            // Parses the saved deadline text with DateTime.Parse under the current culture.
            return DateTime.Parse(ObscuredPrefs.GetString(type + "_TIME"));
        }

        private static ViewAllTasks Panel
        {
            // Looks the panel up on each use, so it yields whichever ViewAllTasks exists at that
            // moment, or null when none does.
            get { return UnityEngine.Object.FindObjectOfType<ViewAllTasks>(); }
        }

        private static Button TaskButton(string name)
        {
            return Panel.GetComponentsInChildren<Button>(true).First(b => b.gameObject.name == name);
        }

        // The text shown under the named part (a task's "TaskWait", or its "desc" while it runs or is done).
        private static string Text(Component root, string task, string part)
        {
            var view = root.GetComponentsInChildren<TaskView>(true).First(v => v.gameObject.name == task);
            // Only active Text components are searched, and Single throws unless exactly one of
            // them matches by its own name or its parent's.
            var shown = view.GetComponentsInChildren<Text>().Where(t => t.gameObject.name == part || t.transform.parent.name == part);
            return shown.Single().text;
        }

        private static T Part<T>(Component root, string name) where T : Component
        {
            // Includes inactive children, so a hidden part is still found and its enabled state
            // can be checked.
            return root.GetComponentsInChildren<T>(true).First(c => c.gameObject.name == name);
        }

        private static void Click(Component root, string name)
        {
            root.GetComponentsInChildren<Button>(true).First(b => b.gameObject.name == name).onClick.Invoke();
        }

        // The main menu's heart button, until the tasks panel is open.
        private static void OpenPanelFromTheMenu()
        {
            Play.Frame();
            Click(NavigationController.CurrentPopup, "TasksButton");
            Play.Until(() => DailyTasksManager.Instance.IsOpenedAllTasks, "the tasks panel");
        }


        // A saved task of the type: its strategy id, state, count and deadline.
        private static void SaveTask(string type, int id, TaskStrategy.StateTask state = TaskStrategy.StateTask.Executing, int count = 0, double hoursLeft = 1)
        {
            ObscuredPrefs.SetInt(type + "_STRATEGY", id);
            ObscuredPrefs.SetInt(type + "_STRATEGY_STATE", (int)state);
            ObscuredPrefs.SetInt(type + "_STRATEGY_COUNT", count);
            // The deadline is written with DateTime.ToString under the current culture; a negative
            // hoursLeft puts it in the past.
            ObscuredPrefs.SetString(type + "_TIME", DateTime.Now.AddHours(hoursLeft).ToString());
        }

        #endregion
    }
}
