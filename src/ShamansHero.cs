/*
 * Hero granting timed immortality. A 10-second budget is spent only while the ShamanButton is
 * toggled on, with a coroutine on the button counting down and updating the timer image. While
 * immortal, both balls become Spirit balls, and NeedEffect blocks effects on panels numbered above
 * 3, or every effect when no panel is given. The latest instance and the button are static, so the
 * button's click and Hide reach it without a reference.
 */
using UnityEngine;
using System.Collections;

public class ShamansHero : Hero
{
  private const float MaxTime = 10f;

  private static ShamansHero instance;
  public static ShamanButton btn;
  private WaitForEndOfFrame waitForEndOfFrame;
  private PlayerCharacterHandler player;
  private static bool isImmortal;
  private float time;

  public ShamansHero(PlayerCharacterHandler playerCharacterHandler)
  {
    waitForEndOfFrame = new WaitForEndOfFrame();
    instance = this;
    player = playerCharacterHandler;
    Restart();
  }

  public static void OnClick()
  {
    if (instance != null) instance.OnBtnClick();
  }

  public static void Hide()
  {
    if (instance != null) instance.HideBtn();
  }

  public override bool NeedEffect(PanelCharacterHandler panel, FieldObjectEffectBase effect, PlayerCharacterHandler player)
  {
    bool needEffect = false;

    if( panel == null )
      needEffect = !isImmortal;
    else
      needEffect = !(isImmortal && panel.PanelInfo.Number > 3);

    return needEffect;
  }

  private void HideBtn()
  {
    if (btn == null)
    {
      return;
    }
    if (!btn.gameObject.activeInHierarchy)
    {
      return;
    }
    btn.StopAllCoroutines();
    // The countdown is stopped, so it ends the immortality here (a character of a scene since
    // left is gone with its balls).
    if (isImmortal && player != null)
    {
      SetImmortal(false);
    }
    btn.gameObject.SetActive(false);
  }

  public void Restart()
  {
    // btn must already be set by ShamanButton.Awake; the budget returns to the full 10 seconds.
    btn.gameObject.SetActive(true);
    btn.StopAllCoroutines();
    btn.StartLevel();
    time = MaxTime;
    isImmortal = false;
  }

  IEnumerator Immortalling()
  {
    while (time > 0)
    {
      // Time can end slightly below zero; ViewTimer clamps the negative fill.
      time -= Time.deltaTime;
      btn.ViewTimer(time / MaxTime);
      yield return waitForEndOfFrame;
    }

    SetImmortal(false);
    btn.ViewAll(false);
  }

  private void OnBtnClick()
  {
    // A second click pauses and keeps the remaining time: stopping at 6.5 s shows a 0.65 fill, and
    // the next click resumes from there.
    if (isImmortal)
    {
      if (btn.gameObject.activeInHierarchy)
      {
        btn.StopAllCoroutines();
      }
      SetImmortal(false);
      btn.ViewTimer(time / MaxTime);
    }
    else 
    {
      // Ignored while both balls already report IsImmortal.
      if ((player.MovingBall.IsImmortal) && (player.JoggingBall.IsImmortal))
      {
        return;
      }
      // Budget used up: the button is greyed out and disabled instead.
      if (time <= 0)
      {
        btn.ViewAll(false);
      }
      else
      {
        SetImmortal(true);
        
        Debug.Log("Immortal start");
        btn.StartCoroutine(Immortalling());  
      }      
    }
  }

  private void SetImmortal(bool value)
  {    
    isImmortal = value;
    if (value)
    {
      player.JoggingBall.ChangeTypeAsync( BallType.Spirit, 1.1f );
      player.MovingBall.ChangeTypeAsync( BallType.Spirit, 1.1f );
    }
    else
    {
      player.JoggingBall.ChangeTypeAsync( BallType.Usual, 1.1f );
      player.MovingBall.ChangeTypeAsync( BallType.Usual, 1.1f );
    }
  }
}
