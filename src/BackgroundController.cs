/*
 * Picks one background setting at random, keeps it in a static property shared by every instance,
 * and puts its sprite on the renderer. RefreshBackground must run before Init, because
 * CurrentBackgroundInfo is only assigned there. Tick then keeps the background on the camera each
 * frame.
 */
using UnityEngine;
using Assets.Game.Scripts.Services;

[System.Serializable]
public class BackgroundController : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _backgroundRenderer;

    [SerializeField]
    private Transform _cameraObject;

    [SerializeField]
    private BackgroundEmitter _backgroundEmitter;

    [SerializeField]
    private Vector3 _cameraOffset = Vector3.zero;

    public static GameBackgroundSettingInfo CurrentBackgroundInfo { get; private set; }

    public BackgroundEmitter BackgroundEmitter { get { return _backgroundEmitter; } }

    public void Init()
    {
        _backgroundRenderer.sprite = CurrentBackgroundInfo.BackgroundSprite;
    }

    /// <summary>
    /// Copies the camera position plus the offset and clears rotation, so the background follows
    /// the camera but does not turn with it. With no camera assigned it stays where it is.
    /// </summary>
    public void Tick()
    {
        if (_cameraObject != null)
        {
            transform.position = _cameraObject.position + _cameraOffset;
            transform.rotation = Quaternion.identity;
        }
    }
    
    public static GameBackgroundSettingInfo RefreshBackground()
    {
        GameBackgroundSettingInfo.BackgroundType type = GameBackgroundSettingInfo.BackgroundType.Flowers;

        // Next(0, 3) yields 0, 1 or 2 with equal odds: 0 picks Blowballs, 1 picks WaterBubbles,
        // and 2 keeps the Flowers default.
        switch (new System.Random().Next(0, 3))
        {
            case 0:
                type = GameBackgroundSettingInfo.BackgroundType.Blowballs;
                break;
            case 1:
                type = GameBackgroundSettingInfo.BackgroundType.WaterBubbles;
                break;
        }

        var backgroundInfos = ServicesLocator.GameStorageService.GameSettings.GetContainer<GameBackgroundsSettingsContainer>().BackgroundConfigs;
        // Find returns the first config of that type, or null if there is none; the static
        // property is assigned in either case.
        CurrentBackgroundInfo = backgroundInfos.Find(backgroundConfig => backgroundConfig.Type == type);

        Assert.Test(CurrentBackgroundInfo != null, string.Format("Can't find background info for {0} background type!", type));

        return CurrentBackgroundInfo;
    }
}
