/*
 * Wraps a panel Image and RectTransform, exposing the transform and the image alpha as Opacity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EvdeNex.CUIElements
{
    [Serializable]
    public class CPanel : BaseUIElement
    {
        [SerializeField] private Image _imageComponent;
        [SerializeField] private RectTransform _rectTransformScript;

        public RectTransform RectTransformScript
        {
            get { return _rectTransformScript; }
        }

        public float Opacity
        {
            get { return _imageComponent.color.a; }
            set
            {
                // Only the alpha is replaced: red, green and blue are kept, and an unchanged value
                // writes nothing.
                if (value != Opacity)
                {
                    var color = _imageComponent.color;
                    _imageComponent.color = new Color(color.r, color.g, color.b, value);
                }          
            }
        }
    }
}
