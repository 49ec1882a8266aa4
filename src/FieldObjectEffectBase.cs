using System;
using UnityEngine;
using Assets.Game.Scripts.Services;
using Assets.Plugins.ValdariaUtils;

/// <summary>
/// Базовый тип объекта эффектов.
/// </summary>
[Serializable]
public abstract class FieldObjectEffectBase : MonoBehaviour
{
    /// <summary>
    /// Вызывается при начале применения эффекта.
    /// </summary>
    public event Action<FieldObjectEffectBase> EventApplyingStarted;

    /// <summary>
    /// Тип эффекта.
    /// </summary>
    [SerializeField] private EffectType _type;

    /// <summary>
    /// Выключен ли эффект.
    /// </summary>
    [SerializeField] protected bool _isTestDisabled = false;

    /// <summary>
    /// Был ли уже использован эффект.
    /// </summary>
    protected bool _isUsed = false;

    /// <summary>
    /// Действие при успешном использовании.
    /// </summary>
    private Action<FieldObjectEffectBase, bool> _complitedCallback;

    /// <summary>
    /// Выводит лог метода эффекта.
    /// </summary>
    protected void Log(string method, string message = null)
    {
        // A null message is passed through as is.
        CzDebug.RegistredLog(message, GetType(), method);
    }

    /// <summary>
    /// Применяет эффект.
    /// </summary>
    public void Apply(FieldObject fieldObject, PlayerCharacterHandler characterHandler, Action<FieldObjectEffectBase, bool> complitedCallback)
    {
        Log("Apply");
        // Raised even when the effect then declines, so listeners see every attempt.
        EventApplyingStarted.SafeInvoke(this);

        // A used, disabled or test-disabled effect reports failure at once and does not touch the
        // stored callback.
        if (_isUsed || IsDisabled || _isTestDisabled)
        {
            complitedCallback.SafeInvoke(this, false);
            return;
        }

        // Stored before Execute because subclasses may complete later from Update or a delayed
        // action.
        _complitedCallback = complitedCallback;
        // Blocks re-entry until a subclass calls one of the completion methods.
        _isUsed = true;
        Execute(fieldObject, characterHandler);
    }

    /// <summary>
    /// Выполняет действие.
    /// </summary>
    protected abstract void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler);

    /// <summary>
    /// Возвращает тип эффекта.
    /// </summary>
    public EffectType Type
    {
        get { return _type; }
    }

    /// <summary>
    /// Сбрасывает параметры эффекта.
    /// </summary>
    public void Reset()
    {
        // Clears only the counter, not _isUsed or the stored callback.
        UsedCount = 0;
    }

    /// <summary>
    /// При успешном выполнии.
    /// </summary>
    protected void OnSuccessfullyComplitedAction()
    {
        // The callback runs before the reset, so it still sees _isUsed true and the old UsedCount.
        _complitedCallback.SafeInvoke(this, true);
        _isUsed = false;
        UsedCount++;
    }

    /// <summary>
    /// При неуспешном выполнии.
    /// </summary>
    protected void OnUnSuccessfullyComplitedAction()
    {
        // Failure does not raise UsedCount.
        _complitedCallback.SafeInvoke(this, false);
        _isUsed = false;
    }

    #region Instance properties

    /// <summary>
    /// Сколько раз был выполнен эффект.
    /// </summary>
    public int UsedCount { get; private set; }

    /// <summary>
    /// Выключен ли эффект.
    /// </summary>
    public bool IsDisabled { get; set; }

    #endregion
}
