/*
 * A gizmo square tied to a PanelCharacterHandler. The rect parents the panel under itself and
 * takes the panel body's center as its own center. Its draw color depends on whether it is active
 * and on the panel's tutorial area or given subject type. Links to neighbors are kept per side,
 * and SetNeighborsState follows them to switch IsActive on nearby rects. Init must supply a panel
 * before Draw, which reads the panel's info whenever the rect is inactive.
 */
using UnityEngine;

[System.Serializable]
public class LevelBlockRect : GizmosRect {
  private PanelCharacterHandler _panel;

  public LevelBlockRect() {
  }

  public PanelCharacterHandler CharacterPanelHandler {
    get { return _panel; }
    // Reads the body of the new panel, so a null value throws. Because of this, the center ends up
    // at the body center rather than at the position passed to base.Init.
    set {
      _panel = value;
      CenterPoint = _panel.Body.CenterPointPosition;
    }
  }

  public bool IsActive { get; set; }

  /// <summary>
  /// Checks run in order: active gives green, then yellow, cyan and magenta by tutorial or subject
  /// type. Anything else keeps the current color.
  /// </summary>
  public override void Draw() {
    var lastColor = Gizmos.color;
    if (IsActive) {
      Gizmos.color = Color.green;
    } else if (CharacterPanelHandler.PanelInfo.TutorialAreaType == TutorialAreaType.OnceStep) {
      Gizmos.color = Color.yellow;
    } else if (CharacterPanelHandler.PanelInfo.TutorialAreaType == TutorialAreaType.DoubleStep) {
      Gizmos.color = Color.cyan;
    } else if (CharacterPanelHandler.PanelInfo.TutorialAreaType == TutorialAreaType.StepOnHeart
               || CharacterPanelHandler.PanelInfo.TutorialAreaType == TutorialAreaType.GatherHeart
               || CharacterPanelHandler.PanelInfo.GivenSumbjectType == GivenSubjectType.Live) {
      Gizmos.color = Color.magenta;
    } else {
      Gizmos.color = lastColor;
    }
    base.Draw();
    Gizmos.color = lastColor;
  }

  /// <summary>
  /// A click outside this rect also updates IsActive, setting it to false.
  /// </summary>
  public override bool ExecuteActionIfContained(Vector2 position) {
    IsActive = base.ExecuteActionIfContained(position);
    return IsActive;
  }

  public void Init(PanelCharacterHandler panel, float side) {
    base.Init(panel.PanelInfo.GlobalPosition, side, side);
    CharacterPanelHandler = panel;
    _panel.transform.parent = transform;
    IsActive = false;
  }

  public override void DeInit() {
    // Destroys the panel object before the base cleanup.
    Object.DestroyImmediate(CharacterPanelHandler.gameObject);
    base.DeInit();
  }

  /// <summary>
  /// Returns false when no panel is set, unlike the other members that read the panel.
  /// </summary>
  public bool IsPanelTypeActive(PanelType type) {
    return _panel != null && _panel.PanelType == type;
  }

  public void DeletePanelObject() {
    Object.DestroyImmediate(_panel.gameObject);
  }

  public void SetNeighborRect(LevelBlockRect rect, LevelBlockRectSide.SideType sideType) {
    // List.Find returns null when no side has this type, and setting a property on it then throws.
    _sidesList.Find(side => side.Type == sideType).NeighborRect = rect;
  }

  /// <summary>
  /// This rect's own state is left unchanged. With offset 2, up to two rects above and two below
  /// are set, and then one rect to the left and one to the right of each of them. With offset 1,
  /// the left and right steps run zero times.
  /// </summary>
  public void SetNeighborsState(bool isAvaliable, int offset = 1) {
    Assert.Test(offset >= 1, "Offset should be more or equal than 1!");
    var rectListSetState = new System.Collections.Generic.List<LevelBlockRect>();
    var above = SetSideNeighborsState(LevelBlockRectSide.SideType.Above, offset, isAvaliable);
    var below = SetSideNeighborsState(LevelBlockRectSide.SideType.Below, offset, isAvaliable);
    rectListSetState.AddRange(above);
    rectListSetState.AddRange(below);
    rectListSetState.ForEach(rect => rect.SetSideNeighborsState(LevelBlockRectSide.SideType.Left, offset - 1, isAvaliable));
    rectListSetState.ForEach(rect => rect.SetSideNeighborsState(LevelBlockRectSide.SideType.Right, offset - 1, isAvaliable));
  }

  /// <summary>
  /// Follows the chain of neighbors in one direction and stops early at the first side that has no
  /// neighbor.
  /// </summary>
  private System.Collections.Generic.List<LevelBlockRect> SetSideNeighborsState(LevelBlockRectSide.SideType type, int offset, bool state) {
    var rectList = new System.Collections.Generic.List<LevelBlockRect>();
    var side = GetSide(type);
    for (var i = 0; i < offset; i++) {
      if (!side.IsHaveNeighbor) {
        break;
      }
      var neighborRect = side.NeighborRect;
      neighborRect.IsActive = state;
      rectList.Add(neighborRect);
      side = neighborRect.GetSide(type);
    }
    return rectList;
  }
  
}
