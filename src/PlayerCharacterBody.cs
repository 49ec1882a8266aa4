/*
 * Keeps exactly one ball type object visible at a time. Init hides every entry of the serialized
 * list, then activates the start type. ChangeType hides the current entry and activates the first
 * list entry whose Type matches.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Класс отвечающий за отображение типов персонажа
/// </summary>
[Serializable]
public class PlayerCharacterBody : MonoBehaviour {
	[SerializeField]
	private List<PlayerCharacterBallTypeBase> _ballsTypesList;
	
	public List<PlayerCharacterBallTypeBase> BallsTypesList { get { return _ballsTypesList;  } }
	public PlayerCharacterBallTypeBase ActiveBallType { get; private set; }

	public void Init(BallType startType) {
		BallsTypesList.ForEach(type => type.gameObject.SetActive(false));
		ChangeType(startType);
	}

	public void ChangeType(BallType type) {
        if (ActiveBallType != null) {
            ActiveBallType.gameObject.SetActive(false);
        }
        // The list must hold an entry of the requested type, because Find returns null when none
        // matches and the next line would then throw.
        ActiveBallType = BallsTypesList.Find(ballType => ballType.Type == type);
        ActiveBallType.gameObject.SetActive(true);
    }
}
