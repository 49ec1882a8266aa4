/*
 * Revive button that shows how many lives a revive costs. When an info label is set, it also shows
 * either a revive prompt or how many more lives are needed. RefreshReviveLivesLabel updates both,
 * from the cost it is given and the lives count held in the stored session data.
 */
using System.Collections.Generic;
using Assets;
using Assets.Game.Scripts.Services;
using EvdeNex.CUIElements;
using UnityEngine;

 public class UIReviveButton : CButton
 {
   
    [SerializeField] private List<UIReviveButtonIcon>  _icons;

    [SerializeField] private CLabel _infoLabel;

    [SerializeField] Color _reviveTextColor = Color.cyan;
    [SerializeField] Color _needMoreTextColor = Color.yellow;

    public void RefreshReviveLivesLabel(int reviveLivesCount)
    {
       SetIconText(reviveLivesCount);
       SetInfoLabelText(reviveLivesCount);
    }
    
    private void SetIconText(int reviveLivesCount)
    {
        UIReviveButtonIcon.IconType type;
        // Costs of 10 or more use the two-digit icon, e.g. 9 gives one digit and 12 two.
        int tens = reviveLivesCount / 10;
        type = tens < 1
            ? UIReviveButtonIcon.IconType.OneDigit
            : UIReviveButtonIcon.IconType.TwoDigit;

        foreach (var icon in _icons)
        {
            icon.gameObject.SetActive(icon.Type == type);
            // Every icon gets the text, whether it is shown or not; for example, a cost of 3 reads
            // "3 x".
            icon.Label.Text = reviveLivesCount.ToString() + " x";
        } 
    }
    
    private void SetInfoLabelText(int reviveLivesCount)
    {
        // The info label is optional; without it, only the icons change.
        if (_infoLabel == null)
        {
            return;
        }
        
        int currentLivesCount = ServicesLocator.GameStorageService.PlayerProfile.
                GetContainer<GameSessionDataContainer>().LivesNumber;

        // With enough lives the label shows the revive text; otherwise it shows the shortfall, so
        // a cost of 5 with 2 lives asks for 3 more.
        if (reviveLivesCount <= currentLivesCount)
        {
            _infoLabel.Text = LocalizedText.ReviveLabelId;
            _infoLabel.Color = _reviveTextColor;
        }
        else
        {
            int needMoreLivesCount = reviveLivesCount - currentLivesCount;
            _infoLabel.Text = string.Format(LocalizedText.NeedMoreLabelId, needMoreLivesCount);
            _infoLabel.Color = _needMoreTextColor;
        }
    }
 }
