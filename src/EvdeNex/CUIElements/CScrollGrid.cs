/*
 * Builds a horizontal, paged scroll list on a ScrollRect. Init creates a Content child sized to
 * the items plus empty padding slots at both ends. The InitWithItems overloads fill it with cells,
 * either from one template or from given cells. A drag stops any snap and unfocuses the current
 * cell. When the drag ends, a coroutine waits for the fling to slow, RoundWithStep picks the
 * nearest cell, makes it current and highlights it, and the position is eased onto it. DeInit must
 * run before the grid is initialised again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvdeNex.CUIElements
{
    [RequireComponent(typeof(RectTransform), typeof(ScrollRect))]
    public class CScrollGrid : BaseUIElement, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Number of cells the viewport is wide. Each cell is the grid width divided by this, and
        /// half of it, by integer division, is the padding slot count at each end.
        /// </summary>
        [SerializeField] private int _elementsOnScreen = 2;
        [SerializeField] private RectTransform _contentElementTransform;
        [SerializeField] private int _minScrollVelocity = 750;

        private ScrollRect _scrollRect;

        protected List<CScrollListElement> _cells = new List<CScrollListElement>();
        /// <summary>
        /// Item ids in display order; _cells holds one cell per id at the same index.
        /// </summary>
        private List<string> _elementsIds = new List<string>();

        private RectTransform _contentTransform;
        private Vector2 _contentElementSize;

        private int _paddingElements;

        private bool _isDragging;
        private float _percentPerElement;
        private float _startOffset;

        /// <summary>
        /// Index into both _cells and _elementsIds of the centred cell; only RoundWithStep and
        /// DeInit change it.
        /// </summary>
        protected int _currecntSelectedElementIndex;
        private Coroutine _curentCoroutine;
        private GameObject _contengGO;
        private bool _isInited;

        public event Action EventStartScrolling;
        public event Action<CScrollListElement> EventScrolledToItem;
        public event Action<CScrollListElement> EventLostFocusItem;

        public virtual void InitWithItems(List<string> items)
        {
            Init(items);
            InstantinateElementsByDefaultContentElement(_elementsIds.Count);
        }

        public void InitWithItems(List<CScrollListElement> items)
        {
            // The given cells serve as prefabs for InstantinateElementsByElementsList; only their
            // ids are passed to Init.
            var ids = items.Select(item => item.ElementId).ToList();
            Init(ids);
            InstantinateElementsByElementsList(items);
        }

        private void Init(List<string> items)
        {
            // A second Init without a DeInit in between fails this check.
            Assert.Test(!_isInited, "Scrolllist already have been inited!");

            _elementsIds = items;
            _scrollRect = GetComponent<ScrollRect>();

            UISetup();

            _isInited = true;
        }

        public virtual void DeInit()
        {
            _currecntSelectedElementIndex = 0;
            _isInited = false;
            // A snap still waiting for the fling to slow down would index the cleared cells.
            if (_curentCoroutine != null)
            {
                StopCoroutine(_curentCoroutine);
                _curentCoroutine = null;
            }
            _cells.Clear();
            // Cells were parented under the content object in InitCell, so destroying it also
            // removes them.
            Destroy(_contengGO);        
        }

        private void UISetup()
        {

            _contengGO = new GameObject("Content");
            _contengGO.transform.SetParent(gameObject.transform);

            _contentTransform = _contengGO.AddComponent<RectTransform>();
            _contentTransform.pivot = new Vector2(0f, 0.5f);
            _contentTransform.anchorMin = Vector2.zero;
            _contentTransform.anchorMax = new Vector2(0, 1);
            _contentTransform.offsetMin = new Vector2(_contentTransform.offsetMin.x, 0);
            _contentTransform.offsetMax = new Vector2(_contentTransform.offsetMax.x, 0);
            _contentTransform.anchoredPosition = Vector2.zero;

            _contentTransform.localScale = Vector3.one;

            var sizeDelta = GetComponent<RectTransform>().sizeDelta;
            _contentElementSize = new Vector2(sizeDelta.x/_elementsOnScreen, sizeDelta.y);
            _paddingElements = _elementsOnScreen/2;

            // Scrollable length in cells: content of Count + 2*padding cells minus a viewport of
            // _elementsOnScreen cells. With the default 2 on screen, padding is 1, and 5 ids give
            // 5 - 2 + 2 = 5, so one cell is 0.2 of the normalized position.
            var hidedElements = _elementsIds.Count - _elementsOnScreen + _paddingElements*2;
            _percentPerElement = 1f/hidedElements;

            _scrollRect.content = _contentTransform;
            _scrollRect.horizontal = true;
            _scrollRect.vertical = false;
        }

        public void ShowCellAtIndex(int index, bool animated = true)
        {
            var nextSelectedElementIndex = Clamp(index, 0, _elementsIds.Count - 1);
            // Asking for the cell that is already current does nothing, not even a re-highlight.
            if (nextSelectedElementIndex == _currecntSelectedElementIndex)
            {
                return;
            }

            if (_curentCoroutine != null)
            {
                StopCoroutine(_curentCoroutine);
                _curentCoroutine = null;
            }

            // The item centred so far loses its highlight before the new one gets it.
            ResetCell(CurrentCell, animated);

            var hidedElements = _elementsIds.Count - _elementsOnScreen + _paddingElements * 2;
            var percentPerElement = 1f / hidedElements;

            // A tenth of a step is added so the truncation in RoundWithStep does not fall one cell
            // short when the product lands just under a multiple. For example, index 3 at step 0.2
            // gives 0.62, which rounds to 3, and the position is set to 0.6 at once, without
            // easing.
            _scrollRect.horizontalNormalizedPosition = RoundWithStep((percentPerElement*nextSelectedElementIndex) + percentPerElement*0.1f, percentPerElement, 0);
        }

        public void ShowCellAtElementId(string elementId, bool animated = true)
        {
            // An id not among the cells gives -1, which ShowCellAtIndex clamps to the first cell.
            var index = _cells.FindIndex(cell => cell.ElementId == elementId);

            ShowCellAtIndex(index, animated);
        }

        private void InstantinateElementsByDefaultContentElement(int elements)
        {
            _contentTransform.sizeDelta = new Vector2(_contentElementSize.x*(elements+_paddingElements*2), 0);

            // Loop indices are slot positions starting after the left padding; subtracting
            // _paddingElements gives the id index.
            for (var i = _paddingElements; i < elements+_paddingElements; i++)
            {
                var element = CzUnityUtils.InstantiateObjectByPrefab<CScrollListElement>(_contentElementTransform.gameObject, false);
                InitCell(element, i);
                element.UpdateData(_elementsIds[i - _paddingElements]);
                _cells.Add(element);
            }
        }

        private void InstantinateElementsByElementsList(List<CScrollListElement>  elements)
        {
            _contentTransform.sizeDelta = new Vector2(_contentElementSize.x * (elements.Count + _paddingElements * 2), 0);

            for (var i = _paddingElements; i < elements.Count + _paddingElements; i++)
            {
                var prefab = elements[i - _paddingElements].gameObject;
                var element = CzUnityUtils.InstantiateObjectByPrefab<CScrollListElement>(prefab, false);
                InitCell(element, i);
                element.UpdateData(element.ElementId);
                _cells.Add(element);
            }
        }

        private void InitCell(CScrollListElement element, int i)
        {
            var go = element.gameObject;
            var goRect = go.GetComponent<RectTransform>();
            go.transform.SetParent(_contentTransform.transform);
            goRect.anchorMax = Vector2.zero;
            goRect.anchorMin = Vector2.zero;
            goRect.pivot = Vector2.zero;
            go.transform.localScale = Vector3.one;
            // Cells are anchored and pivoted at bottom-left, so slot i starts i cell widths from
            // the content's left edge, and the padding slots stay empty.
            goRect.anchoredPosition = new Vector2(_contentElementSize.x*i, 0);
            goRect.sizeDelta = new Vector2(_contentElementSize.x, _contentElementSize.y);
        }

        private void Update()
        {
            if (_isDragging && Math.Abs(_scrollRect.horizontalNormalizedPosition - _startOffset) >= _percentPerElement/2)
            {
                _isDragging = false;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _isDragging = true;
            _startOffset = _scrollRect.horizontalNormalizedPosition;

            if (_curentCoroutine != null)
            {
                StopCoroutine(_curentCoroutine);
                _curentCoroutine = null;
            }

            // The centred cell loses focus as soon as a drag begins, firing EventLostFocusItem.
            ResetCell(CurrentCell);

            EventStartScrolling.SafeInvoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _isDragging = false;

            _curentCoroutine = StartCoroutine(ScrollToPosition(1f));

        }

       protected virtual void HighlightSelected(CScrollListElement selectedElement, bool isAnimated = true)
        {
            CurrentCell.Highlight(isAnimated);
            EventScrolledToItem.SafeInvoke(selectedElement);
        }

        protected virtual void ResetCell(CScrollListElement unSelectedElememt, bool isAnimated = true)
        {
            unSelectedElememt.Reset(isAnimated);
            EventLostFocusItem.SafeInvoke(unSelectedElememt);
        }

        /// <summary>
        /// Snaps value to a multiple of step. As a side effect, it makes that cell current, clamped
        /// to the item range, and highlights it. With scrollSide 0, the only value passed here, it
        /// rounds half up: at step 0.2, 0.55 gives 2 with 0.15 left over, at least half a step, so
        /// it becomes 3 and 0.6; 0.45 leaves 0.05 and stays at 2, giving 0.4.
        /// </summary>
        private float RoundWithStep(float value, float step, int scrollSide)
        {
            var halfStep = step/2;
            var correctorlValue = (int)(value/step);

            if (value - correctorlValue*step >= halfStep)
            {
                if (scrollSide <= 0)
                {
                    correctorlValue++;
                }
            }
            else
            {
                if (scrollSide < 0)
                {
                    correctorlValue++;
                }
            }


            _currecntSelectedElementIndex = Clamp(correctorlValue, 0, _elementsIds.Count - 1);
            HighlightSelected(CurrentCell);


            return (_currecntSelectedElementIndex * step);
        }

        private int Clamp(int value, int min, int max)
        {
            return value <= min ? min : value >= max ? max : value;
        }

        private IEnumerator ScrollToPosition(float time)
        {
            // The check runs once per frame, at its end, so inertia carries the content until its
            // horizontal speed drops to _minScrollVelocity.
            while (Math.Abs(_scrollRect.velocity.x) > _minScrollVelocity)
            {
                yield return new WaitForEndOfFrame();
            }

            var hidedElements = _elementsIds.Count - _elementsOnScreen + _paddingElements * 2;
            var percentPerElement = 1f / hidedElements;

            var currentOffset = _scrollRect.horizontalNormalizedPosition;
            // The target cell is chosen, made current and highlighted here, before the easing
            // starts.
            var nextOffset = RoundWithStep(currentOffset, percentPerElement, 0);
            var elapsedTime = 0f;
            while (elapsedTime < time)
            {
                // DeInit during the easing ends the coroutine before it touches the ScrollRect
                // again.
                if (!_isInited)
                {
                    yield break;
                }
                // Each frame moves the elapsed/time fraction of the remaining distance, so the
                // steps grow as time runs out.
                _scrollRect.horizontalNormalizedPosition = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition, nextOffset, elapsedTime / time);
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        public List<string> Model
        {
            get { return _elementsIds; }
        }

        public ScrollRect ScrollRect
        {
            get { return _scrollRect; }
        }

        protected CScrollListElement CurrentCell
        {
            // Throws when there are no cells, for instance before InitWithItems or after DeInit.
            get { return _cells[_currecntSelectedElementIndex]; }
        }
    }

}
