/*
 * Describes one level block as data (name, difficulty, appearance percentage, grid size, panel
 * spacing and a list of PanelInfo) and turns that list into a chain of panel characters.
 * InstantiateLevelBlockPanels places the first panel at its stored position and each later one so
 * its left arm meets the previous panel's right arm. It then writes the resulting positions back
 * into the infos.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelBlock
{
	private LevelDificultType _levelDifficult;
	private int _appearancePersentage = 100;
	private List<PanelInfo> _panelsInfosList = new List<PanelInfo>();

	public LevelBlock()
	{
		GridSize = new Vector2(40f, 40f);
		PanelDistance = 3.8f;
	}

	public LevelBlock(LevelBlock levelBlock) : this()
	{
		Name = levelBlock.Name;
		LevelDifficult = levelBlock.LevelDifficult;
		AppearansePersentage = levelBlock.AppearansePersentage;
		GridSize = levelBlock.GridSize;
		PanelsInfosList = new List<PanelInfo>();
		// Each PanelInfo is rebuilt through its copy constructor, so the two blocks never share
		// the same list.
		levelBlock.PanelsInfosList.ForEach(panelInfo => PanelsInfosList.Add(new PanelInfo(panelInfo)));
		PanelDistance = levelBlock.PanelDistance;
		PanelArmLenght = levelBlock.PanelArmLenght;
		RespawnPointDiff = levelBlock.RespawnPointDiff;
	}

	public List<PanelCharacterHandler> InstantiateLevelBlockPanels(GameObject parentGameObject = null)
	{
		if (PanelsInfosList.Count == 0)
		{
			return new List<PanelCharacterHandler>();
		}

		var panelCharacterHandlersList = new List<PanelCharacterHandler>();
		float? calculatedArmLenght = null;

		for (var i = 0; i < PanelsInfosList.Count; i++)
		{
			var panelInfo = PanelsInfosList[i];

			var panelCharacter = PanelCharacterHandler.InstantiateByInfo(panelInfo, parentGameObject);

			// And set current lenght to arms
			if (!calculatedArmLenght.HasValue)
			{
				// Arm length is derived once, from the first panel: half the panel spacing minus
				// the shoulder-to-body-centre distance, e.g. 3.8 / 2 − 0.5 = 1.4. Two shoulder
				// offsets plus two arms then add up to PanelDistance.
				calculatedArmLenght = PanelDistance / 2 - CzMathUtils.LineLenght(panelCharacter.RightArm.ShoulderObject.transform.position, panelCharacter.Body.CenterPointPosition);
				PanelArmLenght = calculatedArmLenght.Value;
			}

			panelCharacter.ArmsLenght = PanelArmLenght;

			var targetPosition = i == 0 ? PanelsInfosList.First().GlobalPosition : panelCharacterHandlersList.Last().RightArm.ConnectPointPosition;

			// And set position of panel by prevois Connect point
			panelCharacter.SetPositionByLeftArm(targetPosition);
			// Stored back so the info holds where the panel actually ended up after arm alignment.
			panelInfo.GlobalPosition = panelCharacter.transform.position;

			panelCharacterHandlersList.Add(panelCharacter);
		}

		return panelCharacterHandlersList;
	}

	// **** Properties ***** //

	public string Name { get; set; }

	public int LevelDifficult
	{
		get
		{
			return (int)_levelDifficult;
		}
		set
		{
			_levelDifficult = (LevelDificultType)value;
		}
	}

	public int AppearansePersentage
	{
		get
		{
			return _appearancePersentage;
		}
		set
		{
			_appearancePersentage = value;
		}
	}


	public Vector2 GridSize { get; set; }

	public List<PanelInfo> PanelsInfosList
	{
		get
		{
			return _panelsInfosList;
		}
		set
		{
			_panelsInfosList = value;
		}
	}

	public Vector2 RespawnPointDiff { get; set; }

	public float PanelDistance { get; set; }

	public float PanelArmLenght { get; set; }

}
