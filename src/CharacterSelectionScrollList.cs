/*
 * Extends a grid scroll list for character previews. InitElements builds the base cells from
 * prefabs and keeps a typed copy of them. RefreshData marks which previews are opened and scrolls
 * to the active one. The highlight and reset overrides shift every preview to the left or right of
 * the selected index. InitElements must run before RefreshData, since the typed list is empty
 * until then.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Scripts.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using EvdeNex.CUIElements;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectionScrollList : CScrollGrid
{
    /// <summary>
    /// Filled from the base _cells in InitElements; a cell of another type is added as null.
    /// </summary>
    private readonly List<CharacterPrewievElement> _characterPrewievCells =
        new List<CharacterPrewievElement>();

    public void InitElements(List<CharacterPrewievElement> charactersPrefabs)
    {
        InitWithItems(
            charactersPrefabs.Select(element => (CScrollListElement) element
            ).ToList());
        // Cleared so that repeated InitElements calls don't append duplicates.
        _characterPrewievCells.Clear();
        _cells.ForEach(cell =>
        {
            _characterPrewievCells.Add(cell as CharacterPrewievElement);
        });
    }
    
    public void RefreshData(
        List<ObscuredString> openedElementsIds,
        ObscuredString activeElementId)
    {
        foreach (var characterPrewievCell in _characterPrewievCells)
        {
            characterPrewievCell.gameObject.SetActive(true);
            // True only when some opened id equals this preview's ElementId; every cell is made
            // visible first regardless.
            characterPrewievCell.IsActiveInScrollList =
                openedElementsIds.Find(
                    id => (id == characterPrewievCell.ElementId)) != null;
        }

        ShowCellAtElementId(activeElementId, true);
        HighlightSelected(CurrentCell);
    }

    protected override void HighlightSelected(
        CScrollListElement selectedElement,
        bool isAnimated = true)
    {
        base.HighlightSelected(selectedElement, isAnimated);
        for (var i = 0; i < _characterPrewievCells.Count; i++)
        {
            // Previews below the selected index shift left, while the selected one and those after
            // it shift right. For example, with selected index 2 of 5, previews 0 and 1 go left
            // and previews 2, 3 and 4 go right.
            _characterPrewievCells[i].Shif(i < _currecntSelectedElementIndex
                ? CharacterPrewievElement.ShiftType.FromCenterToLeft
                : CharacterPrewievElement.ShiftType.FromCenterToRight);
        }
    }

    protected override void ResetCell(
        CScrollListElement unSelectedElememt,
        bool isAnimated = true)
    {
        base.ResetCell(unSelectedElememt, isAnimated);
        for (var i = 0; i < _characterPrewievCells.Count; i++)
        {
            // Mirrors the highlight shift, moving each preview back to center from the side it
            // went to.
            _characterPrewievCells[i].Shif(i < _currecntSelectedElementIndex
                ? CharacterPrewievElement.ShiftType.FromLeftToCenter
                : CharacterPrewievElement.ShiftType.FromRightToCenter);
        }
    }
}
