/*
 * Caches one player character per id under this object and creates each character from its
 * configured handler prefab on first request. Instantiate builds the pool from a fixed prefab path
 * and optionally parents it. GetCharacterById then returns the cached character, or creates,
 * registers and returns a new one.
 */
using Assets.Game.Scripts.Characters.PlayerCharacter;
using Assets.Game.Scripts.Services;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCharactersPool : MonoBehaviour
{
    private const string PrefabPath = "Prefabs/Characters/PlayerCharactersPool";

    private PlayerCharactersSettingsContainer _charactersSettingsContainer;
    private List<PlayerCharacterHandler> _instantiatedCharacters = new List<PlayerCharacterHandler>();

    void Start()
    {
        _charactersSettingsContainer = ServicesLocator.GameStorageService.GameSettings.GetContainer<PlayerCharactersSettingsContainer>();
    }

    public static PlayerCharactersPool Instantiate(GameObject parent = null)
    {
        var result = CzUnityUtils.InstantiateObjectByPrefabPath<PlayerCharactersPool>(PrefabPath, false);

        if (parent != null)
        {
            // Assigning transform.parent keeps the pool's world position.
            result.transform.parent = parent.transform;
        }

        return result;
    }

    public PlayerCharacterHandler GetCharacterById(string id)
    {
        var character = _instantiatedCharacters.Find(item => item.CharacterId == id);

        if (character == null)
        {
            character = InstantiateCharacterById(id);
            _instantiatedCharacters.Add(character);
        }

        return character;
    }

    private PlayerCharacterHandler InstantiateCharacterById(string id)
    {
        // The container is fetched again here, so lookups also work when a character is requested
        // before Start has run.
        _charactersSettingsContainer = ServicesLocator.GameStorageService.GameSettings.GetContainer<PlayerCharactersSettingsContainer>();
        var characterSettingsConfig = _charactersSettingsContainer.CharatersConfigs.Find(character => character.Id == id);

        Assert.Test(characterSettingsConfig != null, "Cant find character settings with id: " + id);

        var result = CzUnityUtils.InstantiateObjectByPrefab<PlayerCharacterHandler>(characterSettingsConfig.HandlerObject.gameObject, false);
        result.gameObject.transform.parent = transform;
        // Runs once per character, at creation; later lookups return the cached instance without
        // calling it again.
        result.InstantiateBalls();

        return result;
    }

}
