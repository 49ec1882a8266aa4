/*
 * Runs a character picker popup over a scroll list of preview objects built from the character
 * settings. Once the popup appears, each scroll event sets the current item and decides whether
 * Play, a priced Buy button or a store status label is shown. Locked characters also show
 * achievement progress. Buying matches the character's IAP config to a live store product, locks
 * navigation for the purchase, and on success adds the character to the profile's opened list.
 * Play stores the chosen id, closes the popup and loads the game scene. StartingDisappearingAction
 * removes the event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.PrisaNor.Plugins;
using Assets.Game.Scripts.Characters.PlayerCharacter;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using EvdeNex.NavigationController.Scene;
using UnityEngine;

namespace Assets.Game.Scripts.UI.PopUps
{
  public class CharacterSelectionPopup : BasePopup
  {
    [SerializeField]
    private CharacterSelectionScrollList _scrollGrid;
    [SerializeField]
    private CButton _playButton;
    [SerializeField]
    private CButton _buyButton;
    [SerializeField]
    private CLabel _storeInfoLabel;
    [SerializeField]
    private CButton _backButton;
    [SerializeField]
    private CLabel _characterNameLabel;
    [SerializeField]
    private CLabel _characterDescriptionLabel;
    [SerializeField]
    private CLabel _characterSpecLabel;
    [SerializeField]
    private CLabel _countLabel;
    private CharacterPrewievElement _currentCharacterItem;
    private GameSceneHandler _gameSceneHandler;
    private PlayerCharactersSettingsContainer _charactersSettingsContainer;

    /// <summary>
    /// Everything that depends on the selection or on store state starts hidden. OnAppearedAction
    /// and the scroll handler reveal these elements later.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();
      _scrollGrid.gameObject.SetActive(false);
      _playButton.gameObject.SetActive(false);
      _buyButton.gameObject.SetActive(false);
      _storeInfoLabel.gameObject.SetActive(false);
      _characterNameLabel.transform.parent.gameObject.SetActive(false);
      _characterDescriptionLabel.transform.parent.gameObject.SetActive(false);
    }

    public override void Init()
    {
      base.Init();
      PlayerCharactersSettingsContainer container = ServicesLocator.GameStorageService.GameSettings.GetContainer<PlayerCharactersSettingsContainer>();
      // Preview elements are created in the same order as the configs in the settings container.
      _scrollGrid.InitElements(container.CharatersConfigs.Select(config => config.PreviewObject).ToList());
    }

    public override void Deinit()
    {
      base.Deinit();
      _scrollGrid.DeInit();
    }

    protected override void OnParametersChangedAction()
    {
      base.OnParametersChangedAction();
      // A GameSceneHandler parameter is required. The assert reports it by name when it is
      // missing.
      Assert.Test(TryGetParamByType<GameSceneHandler>(out _gameSceneHandler), string.Format("Can't find parameter of type {0}", typeof(GameSceneHandler)));
      if (!ServicesLocator.IapStoreService.IsStoreConnected)
      {
        _storeInfoLabel.Text = LocalizedText.StoreConnectingId;
        // This subscription is removed only in StartingDisappearingAction.
        ServicesLocator.IapStoreService.EventConnectedToStore += OnStoreConnectedComplited;
        ServicesLocator.IapStoreService.ConnectToStore();
      }
      _charactersSettingsContainer = ServicesLocator.GameStorageService.GameSettings.GetContainer<PlayerCharactersSettingsContainer>();
      UpdateOpenedCharactersCountLabel();
    }

    /// <summary>
    /// Without a current item there is nothing to update, since no scroll event has yet chosen a
    /// character.
    /// </summary>
    private void OnStoreConnectedComplited(bool isSuccess, List<StoreIapInfo> avaliableIaps)
    {
      if (_currentCharacterItem == null)
        return;
      // Any other outcome, including a successful connection while the current item is already
      // unlocked, writes the error text and leaves the label's visibility unchanged.
      if (isSuccess && !_currentCharacterItem.IsActiveInScrollList)
        TryActivateBuyButton(_currentCharacterItem.CharacterId);
      else
        _storeInfoLabel.Text = LocalizedText.StoreConnectErrorId;
    }

    public override void OnAppearedAction()
    {
      base.OnAppearedAction();
      _scrollGrid.gameObject.SetActive(true);
      // The subscription is made before RefreshData, so the scroll to the current character can
      // report the initial item through OnScrolledToItem.
      _scrollGrid.EventScrolledToItem += OnScrolledToItem;
      GameSessionDataContainer container = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
      _scrollGrid.RefreshData(container.OpenedCharactersIDsList, container.CurrentCharacterId);
      _characterNameLabel.transform.parent.gameObject.SetActive(true);
      _characterDescriptionLabel.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows opened characters over all configured characters, for example 3 opened of 10 configs
    /// gives "3 / 10".
    /// </summary>
    private void UpdateOpenedCharactersCountLabel()
    {
      PlayerCharactersSettingsContainer charactersSettingsContainer = ServicesLocator.GameStorageService.GameSettings.GetContainer<PlayerCharactersSettingsContainer>();
      GameSessionDataContainer gameSessionDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
      _countLabel.Text = gameSessionDataContainer.OpenedCharactersIDsList.Count.ToString() + " / " + charactersSettingsContainer.CharatersConfigs.Count.ToString();
    }

    public override void StartingDisappearingAction(bool isAnimated = true)
    {
      base.StartingDisappearingAction(isAnimated);
      _playButton.gameObject.SetActive(false);
      _buyButton.gameObject.SetActive(false);
      _storeInfoLabel.gameObject.SetActive(false);
      ServicesLocator.IapStoreService.EventConnectedToStore -= OnStoreConnectedComplited;
      _scrollGrid.EventScrolledToItem -= OnScrolledToItem;
      _scrollGrid.gameObject.SetActive(false);
      _characterNameLabel.transform.parent.gameObject.SetActive(false);
      _characterDescriptionLabel.transform.parent.gameObject.SetActive(false);
    }

    public void OnPlayButtonClicked()
    {
      if (IsDisappearing)
        return;
      ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().CurrentCharacterId = _currentCharacterItem.CharacterId;
      // The close is delayed by 0.5 seconds. IsDisappearing only blocks later clicks once the
      // close has started.
      SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
      {
        NavigationController.CloseCurrentPopUp(true, OnCloseBeforeInfinitGameAction, false);
      }, 0.5f, false);
    }

    /// <summary>
    /// This runs after the popup has closed. It subscribes before LoadScene, so the loaded event is
    /// not missed.
    /// </summary>
    protected virtual void OnCloseBeforeInfinitGameAction(EvdeNex.BaseUIElement popUp)
    {
      NavigationController.EventSceneLoaded += OnGameSceneLoaded;
      NavigationController.LoadScene(SceneType.InfinitGame);
    }

    protected void OnGameSceneLoaded(BaseScene sceneHandler)
    {
      // Unsubscribing first makes the handler one-shot. The HUD is shown only for a
      // GameSceneHandler whose level is not a test level.
      NavigationController.EventSceneLoaded -= OnGameSceneLoaded;
      GameSceneHandler gameSceneHandler = sceneHandler as GameSceneHandler;
      if (!(gameSceneHandler != null) || gameSceneHandler.GameFieldHandler.LevelPathHandler.IsTestLevel)
        return;
      gameSceneHandler.HudCanvas.gameObject.SetActive(true);
    }

    public void OnBackButtonClicked()
    {
      if (IsDisappearing)
        return;
      NavigationController.CloseCurrentPopUp();
    }

    public void OnBuyButtonClicked()
    {
      if (IsDisappearing)
        return;
      StoreIapInfo iapInfo = null;
      // There are two lookups: the character's IAP config by game id, then the store's available
      // product with the same store id. If either is missing, iapInfo stays null and only an error
      // is logged.
      CharacterIAPInfo iap = ServicesLocator.GameStorageService.GameSettings.GetContainer<IAPsSettingsContainer>().CharactersIAPsConfigs.Find(x => x.PurchasedProductGameId == _currentCharacterItem.CharacterId);
      if (iap != null)
        iapInfo = ServicesLocator.IapStoreService.AvaliablePurchases.Find(purchase => purchase.StoreId == iap.StoreId);
      if (iapInfo == null)
      {
        Debug.LogError("Unavalianle character iap with id: " + _currentCharacterItem.CharacterId);
      }
      else
      {
        // Back is disabled at once, before the 0.5 second delay, so the popup cannot be closed
        // while the purchase is being set up or is running.
        _backButton.SetState(EvdeNex.UIStates.Disable);
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
          _buyButton.gameObject.SetActive(false);
          _characterDescriptionLabel.gameObject.SetActive(false);
          // Scrolling is locked so that the current item, which the purchase callback reads, stays
          // on the character being bought.
          _scrollGrid.ScrollRect.enabled = false;
          _storeInfoLabel.Text = LocalizedText.StoreConnectingId;
          _storeInfoLabel.gameObject.SetActive(true);
          ServicesLocator.IapStoreService.Purchase(iapInfo, OnPurchasedComplitedCallback);
        }, 0.5f);
      }
    }

    private void OnPurchasedComplitedCallback(IapInfo iapInfo, PurchaseResultType result)
    {
      CharacterIAPInfo iap = ServicesLocator.GameStorageService.GameSettings.GetContainer<IAPsSettingsContainer>().CharactersIAPsConfigs.Find(x => x.StoreId == iapInfo.StoreId);
      // For an unknown store id only the error is logged. The scroll rect and back button keep the
      // state that OnBuyButtonClicked set.
      if (iap == null)
      {
        Debug.LogError("CharacterSelectionPopup: OnPurchasedComplitedCallback: StoreId not found" + iapInfo.StoreId);
      }
      else
      {
        Debug.Log("CharacterSelectionPopup: OnPurchasedComplitedCallback" + iap.PurchasedProductGameId + " " + (object) result);
        if (result == PurchaseResultType.PurchaseSuccessfull || result == PurchaseResultType.PurchaseRestored)
        {
          _storeInfoLabel.gameObject.SetActive(false);
          _characterDescriptionLabel.gameObject.SetActive(false);
          // All returns true for an empty list, so the first purchase is always added. Restores of
          // a character that is already opened do not add it twice or reopen its achievement.
          if (ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().OpenedCharactersIDsList.All(x => x != iap.PurchasedProductGameId))
          {
            ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().OpenedCharactersIDsList.Add(iap.PurchasedProductGameId);
            ServicesLocator.AchivementService.OpenAchievementByCharacterId(iap.PurchasedProductGameId);
          }
          _currentCharacterItem.IsActiveInScrollList = true;
          _playButton.gameObject.SetActive(true);
          UpdateOpenedCharactersCountLabel();
        }
        else
        {
          // On failure or cancel the Buy button or error label is rebuilt from the current store
          // data, and the description returns.
          TryActivateBuyButton(_currentCharacterItem.CharacterId);
          _characterDescriptionLabel.gameObject.SetActive(true);
        }
        _scrollGrid.ScrollRect.enabled = true;
        _backButton.SetState(EvdeNex.UIStates.Enable);
      }
    }

    /// <summary>
    /// An element of another type leaves the current item null and changes no UI.
    /// </summary>
    private void OnScrolledToItem(CScrollListElement element)
    {
      _currentCharacterItem = element as CharacterPrewievElement;
      if (_currentCharacterItem == null)
        return;
      _playButton.gameObject.SetActive(_currentCharacterItem.IsActiveInScrollList);
      RefreshName(_currentCharacterItem);
      RefreshDescription(_currentCharacterItem);
      // Unlocked characters hide both Buy and the label. Locked ones get a priced Buy button when
      // the store is connected. Otherwise the label is shown with whatever text it last had, such
      // as the connecting text.
      if (_currentCharacterItem.IsActiveInScrollList)
      {
        _buyButton.gameObject.SetActive(false);
        _storeInfoLabel.gameObject.SetActive(false);
      }
      else if (ServicesLocator.IapStoreService.IsStoreConnected)
        TryActivateBuyButton(_currentCharacterItem.CharacterId);
      else
        _storeInfoLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only locked characters show a description: the achievement text, then a second line with the
    /// percent formatted by the AchievementPercentDone pattern and trimmed.
    /// </summary>
    private void RefreshDescription(CharacterPrewievElement previewElement)
    {
      _characterDescriptionLabel.gameObject.SetActive(!previewElement.IsActiveInScrollList);
      if (previewElement.IsActiveInScrollList)
        return;
      PlayerCharacterSettingInfo characterSettingInfo = _charactersSettingsContainer.CharatersConfigs.Find(info => info.Id == previewElement.CharacterId);
      string description;
      double percent;
      try
      {
        description = ServicesLocator.AchivementService.GetDescription(characterSettingInfo.AchievementId);
        percent = ServicesLocator.AchivementService.GetPercent(characterSettingInfo.AchievementId);
      }
      catch (ArgumentOutOfRangeException)
      {
        _characterDescriptionLabel.gameObject.SetActive(false);
        return;
      }
      _characterDescriptionLabel.Text = description;
      _characterDescriptionLabel.Text = _characterDescriptionLabel.Text + "\n" + string.Format(LocalizedText.AchievementPercentDone, percent).Trim();
    }

    private void RefreshName(CharacterPrewievElement previewElement)
    {
      PlayerCharacterSettingInfo characterSettingInfo = _charactersSettingsContainer.CharatersConfigs.Find(info => info.Id == previewElement.CharacterId);
      // Two localization keys come from one id, for example "knight" and "knight_descr".
      _characterNameLabel.Text = characterSettingInfo.Id.Localize();
      _characterSpecLabel.Text = (characterSettingInfo.Id + "_descr").Localize();
    }

    /// <summary>
    /// Exactly one of Buy and the store label ends up visible. Buy shows the store's formatted
    /// price, and the label shows the connection error text.
    /// </summary>
    private void TryActivateBuyButton(string characterId)
    {
      StoreIapInfo iapInfo = null;
      CharacterIAPInfo iap = ServicesLocator.GameStorageService.GameSettings.GetContainer<IAPsSettingsContainer>().CharactersIAPsConfigs.Find(x => x.PurchasedProductGameId == characterId);
      if (iap != null)
        iapInfo = ServicesLocator.IapStoreService.AvaliablePurchases.Find(purchase => purchase.StoreId == iap.StoreId);
      _buyButton.gameObject.SetActive(iapInfo != null);
      _storeInfoLabel.gameObject.SetActive(iapInfo == null);
      if (iapInfo != null)
        _buyButton.Text = iapInfo.FormattedPrice;
      else
        _storeInfoLabel.Text = LocalizedText.StoreConnectErrorId;
    }
  }
}
