/*
 * Turns a drawn path of GizmosLine segments into a LevelBlock's panels and keeps one
 * LevelBlockRect per instantiated panel, forwarding Draw and Tick to each. Init must be given the
 * LevelBlock first. InstantiatePanelsByLevelLines then replaces that block's PanelInfo list,
 * rebuilds every rect and hides the last panel's right arm. Mouse clicks are tested against each
 * rect and reported through EventRectClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelBlockGrid : MonoBehaviour, ITickable
{
	[SerializeField]
	private LevelBlockRect _levelBlockRectPrefab;

	private List<LevelBlockRect> _rectsList = new List<LevelBlockRect>();
	private LevelBlock _levelBlock;

	public event Action<LevelBlockRect> EventRectClicked;

	public void Draw()
	{
		_rectsList.ForEach(rect => rect.Draw());
	}

	public void Tick()
	{
		_rectsList.ForEach(rect => rect.Tick());
	}

	public void Init(LevelBlock levelBlock)
	{
		_levelBlock = levelBlock;

		_rectsList = new List<LevelBlockRect>();
	}

	public bool OnMouseDown(Vector3 coord)
	{
		LevelBlockRect selectedRect = null;

		foreach (var rect in _rectsList)
		{
			if (rect.ExecuteActionIfContained(coord))
			{
				selectedRect = rect;
				// Every rect containing the point raises the event, so overlapping rects each
				// fire; the return value only says whether any matched.
				EventRectClicked.SafeInvoke(selectedRect);
			}
		}

		return selectedRect != null;
	}

	public void InstantiatePanelsByLevelLines(IEnumerable<GizmosLine> linesList)
	{
		_levelBlock.PanelsInfosList = GeneratePanelsInfoListByLevelLines(linesList);
		ConstructPanelsByInfosList();

		// Remove last right hand
		if (_rectsList.Count > 0)
		{
			_rectsList.Last().CharacterPanelHandler.RightArm.gameObject.SetActive(false);
		}
	}

	public void DeInit()
	{
		_rectsList.ForEach(rect => rect.DeInit());
		_rectsList.Clear();
	}

	public void ConstructPanelsByInfosList()
	{
		// Old rects are destroyed immediately so none survive into the rebuilt list.
		_rectsList.ForEach(rect => { rect.DeInit(); DestroyImmediate(rect.gameObject); });
		_rectsList.Clear();

		var panelCharacterHandlersList = _levelBlock.InstantiateLevelBlockPanels();

		foreach (var panelCharacterHandler in panelCharacterHandlersList)
		{
			var newLevelBlockRect = CzUnityUtils.InstantiateObjectByPrefab<LevelBlockRect>(_levelBlockRectPrefab.gameObject, false);
			newLevelBlockRect.Init(panelCharacterHandler, _levelBlock.PanelDistance);
			newLevelBlockRect.transform.parent = transform;

			_rectsList.Add(newLevelBlockRect);
		}
	}

	private List<PanelInfo> GeneratePanelsInfoListByLevelLines(IEnumerable<GizmosLine> linesList)
	{
		// Find point where distance have not passed yet
		float passedDistance = 0f;

		var panelInfosList = new List<PanelInfo>();

		var index = 0;

		foreach (var line in linesList)
		{
			passedDistance += line.Lenght;
			// Line lengths are summed until they reach PanelDistance; the panel goes at the start
			// of the line that crossed it and any excess is dropped on reset. For example, with
			// 3.8 and unit-length lines, a panel is placed every fourth line.
			if (passedDistance >= _levelBlock.PanelDistance)
			{
				// Create new panelInfo
				var panelInfo = new PanelInfo()
				{
					Type = PanelType.Usual,
					GlobalPosition = line.FromPoint
				};

				// Set panelAngle by drawn line
				float angle = (float)CzMathUtils.ConvertRadiansToDegrees(CzMathUtils.CalcAngle(line.FromPoint, line.ToPoint));

				// Adds 180 degrees when the line runs right to left, so the angle follows the
				// drawing direction.
				if (line.FromPoint.x > line.ToPoint.x)
				{
					angle += 180f;
				}

				panelInfo.PanelAngle = angle;

				// Keeps the panel type already at this index; extra panels stay Usual.
				if (index < _levelBlock.PanelsInfosList.Count)
				{
					panelInfo.Type = _levelBlock.PanelsInfosList[index].Type;
				}

				panelInfosList.Add(panelInfo);

				passedDistance = 0f;

				++index;
			}
		}

		return panelInfosList;
	}

	public List<LevelBlockRect> RectsList
	{
		get
		{
			return _rectsList;
		}
	}
}
