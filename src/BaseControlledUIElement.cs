/*
 * Stores a list of Unity objects as an element's extra parameters, runs an overridable hook each
 * time the list is replaced, and lets subclasses pick a parameter by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseControlledUIElement : EvdeNex.BaseUIElement
{
    public BaseControlledUIElement() {}

    public List<UnityEngine.Object> AdditionalParams { get; set; }

    public void SetAdditionalParams(List<UnityEngine.Object> additionalParams)
    {
        AdditionalParams = additionalParams;
        OnParametersChangedAction();
    }

    protected virtual void OnParametersChangedAction() { /* Additional action cen be nessesar. */ }

    protected bool TryGetParamByType<T>(out T parameter) where T : UnityEngine.Object
    {
        // Takes the first entry of type T; a null list or no match gives null and false.
        parameter = AdditionalParams != null ? AdditionalParams.OfType<T>().FirstOrDefault() : null;
        return parameter != null;
    }
}
