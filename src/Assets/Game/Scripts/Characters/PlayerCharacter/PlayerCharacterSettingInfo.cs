/*
 * Holds one playable character's settings, read from storage under keys prefixed with the
 * inherited Key. LoadFromStorage reads the id, handler prefab path, preview prefab path and
 * achievement id in that order. It turns each path into a component with Resources.Load, so
 * HandlerObject and PreviewObject are only filled after a successful load.
 */
using Assets.Game.Scripts;
using Assets.Game.Scripts.UI;
using UnityEngine;

namespace Assets.Game.Scripts.Characters.PlayerCharacter
{
    public class PlayerCharacterSettingInfo : StorageDataVariableBase
    {
        private string _id;
        private string _previewObjectPath;
        private string _handlerObjectPath;
        private string _achievementId;
        // this objects load in runtime 
        private PlayerCharacterHandler _handlerObject = null;
        private CharacterPrewievElement _previewObject = null;

        public PlayerCharacterSettingInfo()
            : this("PlayerCharacter")
        { }

        public PlayerCharacterSettingInfo(string name)
            : base(name)
        {
        }

        public override void ResetToDefault()
        {
            
        }

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string AchievementId
        {
            get { return _achievementId; }
            set { _achievementId = value; }
        }

        public CharacterPrewievElement PreviewObject
        {
            get { return _previewObject; }
            set { _previewObject = value; }
        }

        public PlayerCharacterHandler HandlerObject
        {
            get { return _handlerObject; }
            set { _handlerObject = value; }
        }

        public override void SaveToStorage(StorageBase storage)
        {
        }

        public override bool LoadFromStorage(StorageBase storage)
        {
            // Each read is combined with non-short-circuiting &=, so every GetSimpleValue call
            // still runs after an earlier failure and fills its out field, while isSucceed stays
            // false.
            bool isSucceed = storage.GetSimpleValue<string>(Key + "id", out _id);
            isSucceed &= storage.GetSimpleValue<string>(Key + "handler_path", out _handlerObjectPath);
            // The handler prefab is resolved only when both the id and the handler path were read.
            if (isSucceed)
            {
                // A bad path makes Resources.Load return null, which the assert reports.
                _handlerObject = Resources.Load<GameObject>(_handlerObjectPath)?.GetComponent<PlayerCharacterHandler>();
                Assert.Test(_handlerObject != null, "Can't find asset by path: " + _handlerObjectPath);
            }

            // Because isSucceed carries earlier failures, a missing id or handler path also skips
            // loading the preview. For example, with no "id" key neither prefab loads and the
            // method returns false.
            isSucceed &= storage.GetSimpleValue<string>(Key + "preview_path", out _previewObjectPath);
            if (isSucceed)
            {
                _previewObject = Resources.Load<GameObject>(_previewObjectPath)?.GetComponent<CharacterPrewievElement>();
                Assert.Test(_previewObject != null, "Can't find asset by path: " + _previewObjectPath);
            }

            // The achievement id is read in every case, but it only affects the returned result.
            isSucceed &= storage.GetSimpleValue<string>(Key + "achievement_id", out _achievementId);

            return isSucceed;
        }
    }
}
