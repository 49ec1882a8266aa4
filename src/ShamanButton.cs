/*
 * UI button for the shaman hero's immortality: Awake stores it in ShamansHero's static btn field,
 * and clicks go to ShamansHero.OnClick. ShamansHero sets its look through ViewAll and ViewTimer.
 * The button starts inactive until ShamansHero.Restart shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShamanButton : MonoBehaviour
{
  [SerializeField]
  private Color colorDisabled;
  [SerializeField]
  private Color colorEnabled;
  [SerializeField]
  private Image icon;
  [SerializeField]
  private Image timer;

  private Button btn;

  private void Awake()
  {
    btn = GetComponent<Button>();
    ShamansHero.btn = this;
  }

  private void Start()
  {
    gameObject.SetActive(false);
  }

  public void ViewAll(bool value)
  {
    if (btn == null)
    {
      return;
    }
    if (value)
    {
      icon.color = colorEnabled;
      timer.enabled = true;
      btn.enabled = true;
    }
    else
    {
      icon.color = colorDisabled;
      timer.enabled = false;
      btn.enabled = false;
    }
  }

  public void StartLevel()
  {
    ViewAll(true);
    ViewTimer(1.0f);
  }

  public void ViewTimer(float value)
  {
    // The countdown can end slightly below zero, so negative fill is clamped to 0.
    if (value < 0)
    {
      value = 0;
    }
    timer.fillAmount = value;
  }

  public void OnClick()
  {
    ShamansHero.OnClick();
  }
}
