/*
 * Shows a share preview of the current character with the player's best score, then starts a share
 * with a screenshot, the text and the app link. The preview is built when parameters change,
 * highlighted when appearing and destroyed when disappearing. Once the popup has appeared a
 * cheating profile closes it at once; otherwise the share starts after half a second, and its
 * result may grant a one-time reward of lives before the popup closes.
 */
using System;
using Assets;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using UnityEngine.UI;

public class ShareScreenPopup : BasePopup
{
    [SerializeField] private GameObject _previewObject;
    [SerializeField] private CLabel _shareTextLabel;
    [SerializeField] private Image _borgerImage;

    private GameSessionDataContainer _gameSessionDataContainer;
    private CharacterPrewievElement _characterPreviewElement;

    protected override void OnParametersChangedAction()
    {
        base.OnParametersChangedAction();

        var playerCharacters =
            ServicesLocator.GameStorageService.GameSettings.GetContainer<PlayerCharactersSettingsContainer>()
                .CharatersConfigs;
        var curId = (string) ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>()
            .CurrentCharacterId;
        // The character config is matched by the profile's current character id.
        var setting = playerCharacters.Find(info => info.Id == curId);

        Assert.Test(setting != null, "Can't find character settings for id: " + curId);

        // The config's preview prefab is instantiated and reparented under the preview object,
        // with its background hidden.
        _characterPreviewElement = CzUnityUtils.InstantiateObjectByPrefab<CharacterPrewievElement>(setting.PreviewObject.gameObject, false);
        _characterPreviewElement.ShowBackground(false);
        _characterPreviewElement.transform.parent = _previewObject.transform;
        _characterPreviewElement.GetComponent<RectTransform>().SetPosition(0, -20);
        _characterPreviewElement.transform.localScale = Vector2.one;

        _gameSessionDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();

        // The share text is a format string filled with InfiniteLevelBestScore.
        _shareTextLabel.Text = string.Format(LocalizedText.ShareTextId, _gameSessionDataContainer.InfiniteLevelBestScore);
    }

    public override void StartingAppearingAction(bool isAnimated = true)
    {
        base.StartingAppearingAction(isAnimated);

        _shareTextLabel.TextScript.enabled = _borgerImage.enabled = true;
        _characterPreviewElement.Highlight(true);
    }

    public override void OnAppearedAction()
    {
        base.OnAppearedAction();

        if (ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsCheater)
        {
            NavigationController.CloseCurrentPopUp();
            return;
        }

        // The share call runs half a second after the popup has appeared.
        DelaysManager.Instance.ScheduleAction(() =>
        {
            ServicesLocator.GeneralShareService.ShareTextAndUrlWithScreenshot(_shareTextLabel.Text, ServicesLocator.IapStoreService.ApplicationURI, OnShareComplitedAction);
        }, 0.5f);
    }

    public override void StartingDisappearingAction(bool isAnimated = true)
    {
        base.StartingDisappearingAction(isAnimated);

        _shareTextLabel.TextScript.enabled = _borgerImage.enabled = false;

        // Destroys the preview created in OnParametersChangedAction.
        Destroy(_characterPreviewElement.gameObject);
    }

    private void OnShareComplitedAction(ShareResultType result, ShateActivityType activityType)
    {
        switch (result)
        {
            case ShareResultType.Successfull:
                // A reward needs all three: a rewarded share requested, no reward yet this
                // session, and an activity other than Other. Both session flags are then updated,
                // so a second share in the session pays nothing.
                if (!GameSceneHandler.IsRewardShareUsedInSession && GameSceneHandler.IsRewardedShare && activityType != ShateActivityType.Other)
                {
                    ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().LastRewardShareDate = DateTime.UtcNow;

                    ObscuredInt shareLives = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ShareRewardLivesNumber;
                    ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber += shareLives;
                    ServicesLocator.AnalyticService.HeartNumberChanged(ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber, shareLives);
                    ServicesLocator.AnalyticService.SocialShare();

                    GameSceneHandler.IsRewardShareUsedInSession = true;
                    GameSceneHandler.IsRewardedShare = false;
                }
                break;
            case ShareResultType.Canceled:
                break;
            case ShareResultType.CanceledFromView:
                break;
            default:
                Assert.Log("Undefine share result type: " + result);
                break;
        }

        // Every result, including a cancel, closes the popup.
        NavigationController.CloseCurrentPopUp();
    }
}
