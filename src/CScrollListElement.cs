/*
 * A scroll-grid cell button: UpdateData stores the id and, when a text component is set, shows it
 * as the label. OnClicked raises EventClicked with this cell. Highlight and Reset do nothing here
 * and exist to be overridden for focus visuals.
 */
using System;
using EvdeNex.CUIElements;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CScrollListElement : CButton
{
    public event Action<CScrollListElement> EventClicked;
    [SerializeField] private string _elementId;

    public virtual void UpdateData(string elementId)
    {
        if (_textScript != null)
        {
            _textScript.text = elementId;
        }

        ElementId = elementId;
    }

    public void OnClicked()
    {
        EventClicked.SafeInvoke(this);
    }

    public virtual void Highlight(bool isAnimated = true)
    {
        
    }
    public virtual void Reset(bool isAnimated = true)
    {
        
    }

    public string ElementId
    {
        get { return _elementId; }
        private set { _elementId = value; }
    }
}
