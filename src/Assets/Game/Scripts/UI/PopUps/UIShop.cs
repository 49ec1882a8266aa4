/*
 * Runs the shop popup that gives the player extra lives, either for watching a rewarded video or
 * through an in-app purchase. Awake reads the ad reward from the balance settings. Show refreshes
 * the purchasable life packs, or starts a store connection and finishes the refresh in
 * OnStoreConnectedComplited. The multiplier button cycles through the packs, and the buy button
 * starts a delayed purchase whose callback adds the lives. The ad button attaches the ad service
 * handlers before showing a video, and those handlers move the AdVideoState property, which drives
 * the ad half of the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.PrisaNor.Plugins;
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;
using EvdeNex.CUIElements;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI.PopUps
{
    [Serializable]
    public class UIShop : AnimatedUiElement
    {
        
        /// <summary>
        /// Format for the multiplier button caption; a pack granting 5 lives shows "x5".
        /// </summary>
        private const string MultiplierText = "x{0}";


        [SerializeField] private Animator _shopAnimator;
        [SerializeField] private CButton _showAdsButton;
        [SerializeField] private CButton _multiplierButton;

        [SerializeField] private Image _livesImage;
        [SerializeField] private CLabel _discriptionLabel;

        [SerializeField] private CButton _buyIAPButton;
        [SerializeField] private CLabel _connectingToStoreLabel;
        [SerializeField] private CLabel _adsInformationLabel;
        [SerializeField] private CLabel _labelWatchAd;
        [SerializeField] private CLabel _adsRewardLabel;

        private int _livesIapIndex;
        /// <summary>
        /// Configured lives packs that the store reports as available. It is replaced on every
        /// refresh, and _livesIapIndex points into it.
        /// </summary>
        private List<LivesIAPInfo> _availableLivesIaps = new List<LivesIAPInfo>();

        private AdVideoStateType _adVideoState = AdVideoStateType.Enabled; 

        /// <summary>
        /// Every state except Enabled hides the ad button and the watch label and shows the
        /// information label. Enabled does the reverse and leaves the label text unchanged. A value
        /// outside the enum throws.
        /// </summary>
        private AdVideoStateType AdVideoState
        {

            get { return _adVideoState; }
            set
            {
                _adVideoState = value;
                switch (value)
                {
                    case AdVideoStateType.Disabled: _adsInformationLabel.Text = LocalizedText.AdsUnavaliableId;
                      ChangeAdsUiElementsState(false);
                        break;
                    case AdVideoStateType.Enabled:
                        ChangeAdsUiElementsState(true);
                        break;
                    case AdVideoStateType.Showing:
                        _adsInformationLabel.Text = LocalizedText.RequestAdsDataId;
                        ChangeAdsUiElementsState(false);
                        break;
                    case AdVideoStateType.Closed: _adsInformationLabel.Text = LocalizedText.VideoClosed;
                      ChangeAdsUiElementsState(false);
                        break;
                    case AdVideoStateType.Dissmissed: _adsInformationLabel.Text = LocalizedText.VideoDismissed;
                      ChangeAdsUiElementsState(false);
                        break;
                    // With an ad reward of 3, the label reads the extra-lives text formatted with
                    // 3.
                    case AdVideoStateType.Rewarded: _adsInformationLabel.Text = string.Format(LocalizedText.GetExtraLivesId, adsReward);
                      ChangeAdsUiElementsState(false);
                        break;
                    case AdVideoStateType.Error: _adsInformationLabel.Text = LocalizedText.AdsUnavaliableId;
                        ChangeAdsUiElementsState(false);
                        break;
                    default: throw new ArgumentOutOfRangeException("value", value, null);
                }

            }
        }
        
        public void Awake()
        {
            // The reward must be read here, before the labels below and AdsServiceOnOnReward use
            // it.
            adsReward = ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>().AdsReward;
            _labelWatchAd.Text = string.Format(LocalizedText.WatchAdsId, adsReward);
            _adsRewardLabel.Text = string.Format(LocalizedText.AdsRewardLabel, adsReward);
        }


        public void OnEnable()
        {
            // Shows the purchase controls based only on the store connection. CheckIapAvaliblility
            // in Show also requires at least one available pack.
            ChangeIapUiElementsState(ServicesLocator.IapStoreService.IsStoreConnected);

            AdVideoState = AdVideoStateType.Enabled;

        }

        public override void Show(Action onOpenedCallback = null)
        {
            // The pack refresh and the ad reset run only on a real open, so a Show call on a popup
            // that is already open only goes through to the base class.
            if (!IsOpened)
            {
                CheckIapAvaliblility();

                AdVideoState = AdVideoStateType.Enabled;
            }

            base.Show(onOpenedCallback);
        }

        public void OnByLivesButtonClicked()
        {
            // The ad button stays disabled until OnPurchasedComplitedCallback re-enables it, so an
            // ad cannot start while a purchase is pending.
            _showAdsButton.SetState(EvdeNex.UIStates.Disable);
            _connectingToStoreLabel.Text = LocalizedText.StoreConnectingId;

            // The purchase starts 0.5 s later. Purchase controls are hidden at once, so the
            // connecting label shows and the buy button cannot be tapped again meanwhile, and
            // again at the start, since a shop still opening shows them back.
            ChangeIapUiElementsState(false);
            SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
            {
                ChangeIapUiElementsState(false);

                // Uses the pack currently selected by the multiplier button when the delay ends,
                // not when the button was tapped.
                var currentLivesIapInfo = _availableLivesIaps[_livesIapIndex];

                ServicesLocator.IapStoreService.Purchase(currentLivesIapInfo, OnPurchasedComplitedCallback);

            }, 0.5f, true, false);
        }

        /// <summary>
        /// When connected, the pack list is rebuilt from the settings and the first pack is
        /// selected. Otherwise a connection is requested, and OnStoreConnectedComplited finishes
        /// the work asynchronously. The purchase controls appear only when connected with at least
        /// one pack, so while connecting the connecting label is visible.
        /// </summary>
        private void CheckIapAvaliblility()
        {
            if (ServicesLocator.IapStoreService.IsStoreConnected)
            {
                var iapsSettingsContainer = ServicesLocator.GameStorageService.GameSettings.GetContainer<IAPsSettingsContainer>();

                _availableLivesIaps =
                    iapsSettingsContainer.LivesIAPsConfigs.FindAll(
                        iapInfo => ServicesLocator.IapStoreService.IsIAPAvaliable(iapInfo.StoreId));
                _livesIapIndex = 0;

                UpdateLivesIapButtons();
            }
            else
            {
                Debug.Log("Connect to store");
             
                _connectingToStoreLabel.Text = LocalizedText.StoreConnectingId;

                ServicesLocator.IapStoreService.ConnectToStore(OnStoreConnectedComplited);
            }

            ChangeIapUiElementsState(ServicesLocator.IapStoreService.IsStoreConnected && _availableLivesIaps.Count > 0);
        }

        /// <summary>
        /// Blocks the pack selector and the buy button while a video plays. Closed and Error enable
        /// them again.
        /// </summary>
        private void AdsServiceOnOnAdOpened()
        {
            _multiplierButton.SetState(EvdeNex.UIStates.Disable);
            _buyIAPButton.SetState(EvdeNex.UIStates.Disable);
        }

        /// <summary>
        /// Closed and Error detach the three lifecycle handlers so later ads do not drive this
        /// popup. Reward and dismiss handlers are detached in their own callbacks, and on Error.
        /// </summary>
        private void AdsServiceOnOnAdClosed()
        {
            ServicesLocator.AdsService.OnAdClosed -= AdsServiceOnOnAdClosed;
            ServicesLocator.AdsService.OnAdOpened -= AdsServiceOnOnAdOpened;
            ServicesLocator.AdsService.OnError -= AdsServiceOnOnError;
            
            AdVideoState = AdVideoStateType.Closed;
            
            _multiplierButton.SetState(EvdeNex.UIStates.Enable);
            _buyIAPButton.SetState(EvdeNex.UIStates.Enable);
        }
        
        /// <summary>
        /// Detaches all five handlers, because after an error neither a reward nor a dismissal is
        /// handled for this request.
        /// </summary>
        private void AdsServiceOnOnError()
        {
            ServicesLocator.AdsService.OnAdClosed -= AdsServiceOnOnAdClosed;
            ServicesLocator.AdsService.OnAdOpened -= AdsServiceOnOnAdOpened;
            ServicesLocator.AdsService.OnError -= AdsServiceOnOnError;
            ServicesLocator.AdsService.OnReward -= AdsServiceOnOnReward;
            ServicesLocator.AdsService.OnDissmiss -= AdsServiceOnOnDissmiss;
            
            AdVideoState = AdVideoStateType.Error;
            
            _multiplierButton.SetState(EvdeNex.UIStates.Enable);
            _buyIAPButton.SetState(EvdeNex.UIStates.Enable);
        }

        /// <summary>
        /// After the delay, each handler is removed before it is added, so repeated clicks leave
        /// every handler attached once. The state moves to Showing first, which hides the ad button
        /// while the video loads.
        /// </summary>
        public void OnShowAdsButtonClicked()
        {
            SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
            {
                AdVideoState = AdVideoStateType.Showing;

                ServicesLocator.AdsService.OnReward -= AdsServiceOnOnReward;
                ServicesLocator.AdsService.OnDissmiss -= AdsServiceOnOnDissmiss;
                
                ServicesLocator.AdsService.OnReward += AdsServiceOnOnReward;
                ServicesLocator.AdsService.OnDissmiss += AdsServiceOnOnDissmiss;
                ServicesLocator.AdsService.OnAdClosed -= AdsServiceOnOnAdClosed;
                ServicesLocator.AdsService.OnAdOpened -= AdsServiceOnOnAdOpened;
                ServicesLocator.AdsService.OnError -= AdsServiceOnOnError;
                
                ServicesLocator.AdsService.OnAdClosed += AdsServiceOnOnAdClosed;
                ServicesLocator.AdsService.OnAdOpened += AdsServiceOnOnAdOpened;
                ServicesLocator.AdsService.OnError += AdsServiceOnOnError;

                ServicesLocator.AnalyticService.ShowVideoRequested();
                 
                ServicesLocator.AdsService.ShowVideo();
            } , 0.5f, false, false);
        }

        /// <summary>
        /// Reward and dismiss are alternatives for one video. Whichever fires first detaches both
        /// handlers, so the other cannot fire afterwards.
        /// </summary>
        private void AdsServiceOnOnDissmiss()
        {
            ServicesLocator.AdsService.OnReward -= AdsServiceOnOnReward;
            ServicesLocator.AdsService.OnDissmiss -= AdsServiceOnOnDissmiss;

            AdVideoState = AdVideoStateType.Dissmissed;
        }

        private void AdsServiceOnOnReward()
        {
            ServicesLocator.AdsService.OnReward -= AdsServiceOnOnReward;
            ServicesLocator.AdsService.OnDissmiss -= AdsServiceOnOnDissmiss;
            
            var gameSession = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
            // Adds the configured reward to the stored lives count; with a reward of 3, 5 lives
            // become 8. The new total and the reward are then reported to analytics.
            gameSession.LivesNumber = gameSession.LivesNumber + adsReward;

            ServicesLocator.AnalyticService.HeartNumberChanged(ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber, adsReward);
            
            AdVideoState = AdVideoStateType.Rewarded;
        }

        /// <summary>
        /// The ad button with its label and the information label are shown in turn, never
        /// together.
        /// </summary>
        private void ChangeAdsUiElementsState(bool isAdsAvaliable)
        {
            _showAdsButton.gameObject.SetActive(isAdsAvaliable);
            _labelWatchAd.gameObject.SetActive(isAdsAvaliable);
            
            _adsInformationLabel.gameObject.SetActive(!isAdsAvaliable);
        }

        /// <summary>
        /// The buy controls and the connecting label are shown in turn. The connecting label also
        /// carries the store error text.
        /// </summary>
        private void ChangeIapUiElementsState(bool isStoreConnected)
        {
            Debug.Log("UIShop.ChangeIapUiElementsState " + isStoreConnected);
            
            _buyIAPButton.gameObject.SetActive(isStoreConnected);
            _multiplierButton.gameObject.SetActive(isStoreConnected);
            _livesImage.gameObject.SetActive(isStoreConnected);
            _discriptionLabel.gameObject.SetActive(isStoreConnected);
            _connectingToStoreLabel.gameObject.SetActive(!isStoreConnected);
        }

        /// <summary>
        /// The open and close animations and their checks all use the single animator bool
        /// "IsShopOpened". A closing check is true whenever the bool is false.
        /// </summary>
        protected override void PlayOpenAnimation()
        {
            _shopAnimator.SetBool("IsShopOpened",true);
        }

        protected override void PlayCloseAnimation()
        {
            _shopAnimator.SetBool("IsShopOpened",false);
        }

        protected override bool IsClosingAnimation()
        {
            return _shopAnimator.GetBool("IsShopOpened") == false;
        }

        protected override bool IsOpeningAnimation()
        {
            return _shopAnimator.GetBool("IsShopOpened");
        }
        
        /// <summary>
        /// Advances the selected pack and wraps to the start; with 3 packs, index 2 becomes 3,
        /// equals the count and resets to 0.
        /// </summary>
        public void OnMultiplierButtonClicked()
        {
            _livesIapIndex++;

            if (_availableLivesIaps.Count == _livesIapIndex)
            {
                _livesIapIndex = 0;
            }

            UpdateLivesIapButtons();
        }

        /// <summary>
        /// Shows the selected pack's life count on the multiplier button and the store's formatted
        /// price on the buy button, matched by StoreId. With no packs, it writes the store error
        /// text to the connecting label instead.
        /// </summary>
        private void UpdateLivesIapButtons()
        {
            if (_availableLivesIaps.Count > 0)
            {
                var currentLivesIpInfo = _availableLivesIaps[_livesIapIndex];

                _multiplierButton.Text =
                    string.Format(MultiplierText, currentLivesIpInfo.PurchasedLives);

                var iapInfo =
                    ServicesLocator.IapStoreService.AvaliablePurchases.Find(
                        iap => iap.StoreId == currentLivesIpInfo.StoreId);

                _buyIAPButton.Text = iapInfo.FormattedPrice;
            }
            else
            {
                _connectingToStoreLabel.Text = LocalizedText.StoreConnectErrorId;
                Debug.Log("Store: No available lives iaps");
            }
        }

        /// <summary>
        /// On success, it filters the packs as CheckIapAvaliblility does and shows the controls
        /// only if at least one pack is left. On failure, the controls stay hidden and the
        /// connecting label shows the error text.
        /// </summary>
        private void OnStoreConnectedComplited(bool isSuceess, List<StoreIapInfo> avaliableIaps)
        {
            Debug.Log("OnStoreConnectedComplited with success=" + isSuceess);

            if (isSuceess)
            {
                var iapsSettingsContainer =
                    ServicesLocator.GameStorageService.GameSettings.GetContainer<IAPsSettingsContainer>();

                Debug.Log("Check iap availability for: " +
                          string.Join(" ",
                              iapsSettingsContainer.LivesIAPsConfigs.Select(x => x.StoreId).ToArray()));

                _availableLivesIaps =
                    iapsSettingsContainer.LivesIAPsConfigs.FindAll(
                        iapInfo => ServicesLocator.IapStoreService.IsIAPAvaliable(iapInfo.StoreId));
                _livesIapIndex = 0;

                ChangeIapUiElementsState(_availableLivesIaps.Count != 0);

                UpdateLivesIapButtons();
            }
            else
            {
                _connectingToStoreLabel.Text = LocalizedText.StoreConnectErrorId;
            }
        }

        private void OnPurchasedComplitedCallback(StoreIapInfo iapInfo, PurchaseResultType result)
        {
            Debug.Log("OnPurchasedComplitedCallback " + result);

            // A success adds the lives of the pack whose StoreId matches the purchased item and
            // shows the controls again. A cancel only shows them again. Failed, restored and
            // connection-failed results keep the controls hidden and show the error text.
            switch (result)
            {
                    case PurchaseResultType.PurchaseSuccessfull:
                    var purchasedLivesInfo = _availableLivesIaps.Find(liveIapInfo => liveIapInfo.StoreId == iapInfo.StoreId);
                    var gameSession = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
                    gameSession.LivesNumber = (int)gameSession.LivesNumber + (int)purchasedLivesInfo.PurchasedLives;

                    ServicesLocator.AnalyticService.HeartNumberChanged((int)ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber, (int)purchasedLivesInfo.PurchasedLives);
                        ChangeIapUiElementsState(true);
                        break;
                    case PurchaseResultType.PurchaseCanceled:
                        ChangeIapUiElementsState(true);
                        break;
                    case PurchaseResultType.PurchaseFailed:
                    case PurchaseResultType.PurchaseRestored:
                    case PurchaseResultType.ConnectingFailed:
                        _connectingToStoreLabel.Text = LocalizedText.StoreConnectErrorId;
                        break;
                default:
                    throw new ArgumentOutOfRangeException("result", result, null);
            }
            
            // Reached for every handled result and skipped only when an unknown result throws, so
            // the ad button disabled in OnByLivesButtonClicked comes back.
            _showAdsButton.SetState(EvdeNex.UIStates.Enable);
        }

        /// <summary>
        /// Amount of lives granted per rewarded video, held as an anti-cheat ObscuredInt. It is set
        /// once in Awake.
        /// </summary>
        private ObscuredInt adsReward;

        private enum AdVideoStateType
        {
            Disabled,
            Enabled,
            Showing,
            Closed,
            Dissmissed,
            Rewarded,
            Error
        }
    }
   
}
