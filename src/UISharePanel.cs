/*
 * Shows or hides a share panel through an Animator flag and displays how many lives a share
 * rewards.
 */
using Assets.Game.Scripts.Services;
using EvdeNex.CUIElements;
using UnityEngine;

public class UISharePanel : MonoBehaviour
{
    private const string ActivePanelParamAnimationName = "IsActive";

    [SerializeField] private Animator _animator;
    [SerializeField] private CLabel _bonusLivesLabel;

    public bool IsActive { get; set; }

    public void Awake()
    {
        // The reward count is read once, when Awake runs.
        _bonusLivesLabel.Text =
            ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ShareRewardLivesNumber.ToString();
    }

    public void Show()
    {
        _animator.SetBool(ActivePanelParamAnimationName, true);
        IsActive = true;
    }

    public void Hide()
    {
        _animator.SetBool(ActivePanelParamAnimationName, false);
        IsActive = false;
    }
}
