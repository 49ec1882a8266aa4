/*
 * Describes one background option read from storage. It reads string and int values under keys
 * prefixed with Key, then resolves a sprite and an emitter config prefab through Resources.
 */
using Assets.Game.Scripts.Services;
using System.Linq;
using UnityEngine;

public class GameBackgroundSettingInfo : StorageDataVariableBase
{
    public enum BackgroundType
    {
        Bubbles,
        WaterBubbles,
        Fuzz,
        Flowers,
        Blowballs,
    }

    private string _backgroundSpritePath;
    private string _emmiterConfigPath;
    private int _typeNumber;

    public GameBackgroundSettingInfo()
        : base("GameBackgroundInfo")
    {

    }

    public GameBackgroundSettingInfo(string name)
        : base(name)
    {

    }

    public Sprite BackgroundSprite { get; set; }

    public BackgroundEmitterConfig EmmiterConfig { get; set; }

    /// <summary>
    /// Stored as an int in enum order, so 0 is Bubbles and 4 is Blowballs.
    /// </summary>
    public BackgroundType Type { get { return ((BackgroundType)_typeNumber); } set { _typeNumber = (int)value; } }

    public override void SaveToStorage(StorageBase storage)
    {

    }

    public override bool LoadFromStorage(StorageBase storage)
    {
        string spriteName;

        // result stays true only while every read succeeds. &= does not short-circuit, so later
        // reads still run after a failure.
        var result = storage.GetSimpleValue(Key + "background_sprite_path", out _backgroundSpritePath);
        result &= storage.GetSimpleValue(Key + "background_sprite_name", out spriteName);

        // The sprite is looked up only when both path and name were read; it is the sprite with
        // that name among all sprites loaded at the path.
        if (result)
        {
            BackgroundSprite = Resources.LoadAll<Sprite>(_backgroundSpritePath).ToList().Find(sprite => sprite.name == spriteName);
            Assert.Test(BackgroundSprite != null, "Can't find sprite by path: " + _backgroundSpritePath);
        }

        result &= storage.GetSimpleValue(Key + "type", out _typeNumber);
        result &= storage.GetSimpleValue(Key + "emmiter_config_path", out _emmiterConfigPath);

        // Loads only when every read so far succeeded, including the sprite keys; a missing prefab
        // leaves the config null.
        if (result)
        {
            EmmiterConfig = Resources.Load<GameObject>(_emmiterConfigPath)?.GetComponent<BackgroundEmitterConfig>();
            Assert.Test(EmmiterConfig != null, "Can't find asset by path: " + _emmiterConfigPath);
        }

        return result;
    }

    public override void ResetToDefault()
    {

    }

}
