/*
 * Builds an endless path of panels from data-loaded level blocks and keeps pooled panel objects
 * alive only near the camera's align point. Init and then LoadingLevelBlocksDataAsync must run
 * before Tick does any work. Tick walks the path list, spawning panels that lie inside a radius
 * and despawning those outside it, and appends the next block once the path's last panel enters
 * that area. PathPanelInfo holds each panel's data, heart state and orientation, so a panel can be
 * despawned and later respawned unchanged. Panels are numbered consecutively across blocks, and
 * the range helpers walk these numbers to reorient panels or fetch active ones.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Scripts.Services;
using System.Xml.Serialization;
using EvdeNex.CUIElements;
using EvdeNex;


[System.Serializable]
public class LevelPathHandler : MonoBehaviour, ITickable
{
    /// <summary>
    /// Long-lived record for one path panel; it reapplies its data to a pooled
    /// PanelCharacterHandler each time the panel is activated.
    /// </summary>
    public class PathPanelInfo
    {
        public HeartMonobehaviour.AnimationType heartState;

        public PathPanelInfo(PanelInfo panelInfo, float panelArmLenght)
        {
            _panelArmLenght = panelArmLenght;
            _currentOrientation = PanelCharacterHandler.EmotionsOrientation.Left; //Init emotions orientation
            // A new PanelInfo is built from the block's entry, and GenerateNextBlock then moves
            // and renumbers this instance.
            PanelInfo = new PanelInfo(panelInfo);

            // Heart panels start in IdleDown; the setter saves the live state back on despawn, so
            // a respawn resumes it.
            if (panelInfo.Type == PanelType.Heart)
                heartState = HeartMonobehaviour.AnimationType.IdleDown;
            else
                heartState = HeartMonobehaviour.AnimationType.None;

        }

        private bool _isActive;
        public bool IsActive
        {
            get { return _isActive; }
            // The setter does not compare with the previous value, so ActivatePanel and
            // DeactivatePanel check IsActive first to avoid a second spawn or a despawn of
            // nothing.
            set
            {
                _isActive = value;
                if (_isActive)
                {
                    PanelHandler = (ServicesLocator.ObjectsPoolService.Spawn("Panel")).GetComponent<PanelCharacterHandler>();
                    PanelHandler.ArmsLenght = _panelArmLenght;
                    PanelHandler.PanelInfo = PanelInfo;
                    PanelHandler.InitHeart(heartState);
                    PanelHandler.ChangeByOrientation(_currentOrientation);
                }
                else
                {
                    // The heart state is read before the reset, because the reset and despawn
                    // would otherwise lose it.
                    heartState = PanelHandler.heart.State;
                    PanelHandler.ResetToDefaultSettings();
                    ServicesLocator.ObjectsPoolService.Despawn(PanelHandler.gameObject);
                }

                // Only a spawned handler is switched; a despawned one is left to the pool.
                if (_isActive)
                    PanelHandler.ActivateSimpleMode();
            }
        }

        /// <summary>
        /// Only a spawned handler is updated; an inactive panel picks up the data on its next
        /// activation.
        /// </summary>
        private void RefreshSettings()
        {
            if (IsActive)
            {
                PanelHandler.PanelInfo = PanelInfo;
                PanelHandler.ChangeByOrientation(_currentOrientation);
            }
        }

        public PanelType Type
        {
            set
            {
                PanelInfo.Type = value;
                RefreshSettings();
            }
            get { return PanelInfo.Type; }
        }

        public PanelInfo PanelInfo { get; private set; }
        public PanelCharacterHandler PanelHandler { get; private set; }

        private float _panelArmLenght;

        /// <summary>
        /// Kept while the panel is despawned and applied again on each spawn.
        /// </summary>
        private PanelCharacterHandler.EmotionsOrientation _currentOrientation;

        public PanelCharacterHandler.EmotionsOrientation CurrentEmotionOrientation
        {
            set
            {
                _currentOrientation = value;
                if (IsActive)
                    PanelHandler.ChangeByOrientation(_currentOrientation);
            }
        }
    }

    [SerializeField]
    private LevelBlocksDataHelper.DataGametype _dataGameType;

    #region ACTIONS
    public event Action<Vector2, LevelBlock> EventBlockWillInstanted;
    public event Action<LevelBlock> EventBlockDeactivated;
    public event Action<PanelCharacterHandler> EventPanelActivated;
    public event Action<PanelCharacterHandler> EventPanelWillDeactivated;
    #endregion

    [SerializeField]
    private float _activeAreaRadius = 23f;

    #region INITED DATA
    protected List<LevelBlock> _easyBlocks = new List<LevelBlock>();
    protected List<LevelBlock> _normalBlocks = new List<LevelBlock>();
    protected List<LevelBlock> _hardBlocks = new List<LevelBlock>();
    /// <summary>
    /// The full list loaded from data; the easy, normal and hard lists are subsets filtered by
    /// LevelDifficult.
    /// </summary>
    protected List<LevelBlock> _blocksList;
    private CameraMovementController _cameraController;

    #endregion

    /// <summary>
    /// Order follows _isDirrectConstructing: new handlers are appended when it is true and put
    /// first when it is false.
    /// </summary>
    public List<PanelCharacterHandler> ActivePanels { get; private set; }
    #region GENERATE DATA
    public LevelBlock CurrentLevelBlock { get; private set; }
    private List<PathPanelInfo> _pathPanels = new List<PathPanelInfo>();

    public List<PathPanelInfo> PathPanels { get { return _pathPanels; } }

    #endregion

    private bool _isDirrectConstructing = false;
    /// <summary>
    /// Set only in Init; until then Tick returns at once.
    /// </summary>
    private bool _isBuildingPathStarted = false;
    protected bool _isEasyGenerated = false;
    protected bool _isNormalGenerated = false;
    /// <summary>
    /// Block cursor for test and time games; TimeGameLevelPathHandler reads and advances it too.
    /// </summary>
    protected int _testBlockIndex;

    public virtual bool IsTestLevel { get { return false; } }

    public virtual void Init(CameraMovementController cameraController)
    {
        ActivePanels = new List<PanelCharacterHandler>();
        _cameraController = cameraController;

        _isBuildingPathStarted = _isDirrectConstructing = true;
    }

    /// <summary>
    /// Loads the blocks of this handler's game type, sorts them by difficulty, then calls back.
    /// </summary>
    public virtual IEnumerator LoadingLevelBlocksDataAsync(Action callback = null)
    {
        _blocksList = LevelBlocksDataHelper.LoadBlocksData(_dataGameType, IsTestLevel);
        _easyBlocks = _blocksList.FindAll(block => block.LevelDifficult == (int)LevelDificultType.Easy);
        _normalBlocks = _blocksList.FindAll(block => block.LevelDifficult == (int)LevelDificultType.Normal);
        _hardBlocks = _blocksList.FindAll(block => block.LevelDifficult == (int)LevelDificultType.Hard);
        // Waits one frame before invoking the callback.
        yield return null;
        callback.SafeInvoke();
    }

    public void DestroyPath()
    {
    }

    private Vector2 _distanceVector = new Vector2();

    public void Tick()
    {
        if (!_isBuildingPathStarted)
            return;
        // Only an empty path makes Tick do nothing here, so the first block must be generated from
        // elsewhere.
        for (int i = 0; i < _pathPanels.Count; i++)
        {
            var panelInfo = _pathPanels[i];
            if (IsPanelAtActivationArea(panelInfo.PanelInfo))
            {
                ActivatePanel(panelInfo);

                // Break skips the panels just appended; they are tested on the next Tick.
                if (i == _pathPanels.Count - 1)
                {
                    GenerateNextBlock();
                    break;
                }
            }
            else
            {
                DeactivatePanel(panelInfo);
            }
        }
    }

    private bool IsPanelAtActivationArea(PanelInfo panelInfo)
    {
        _distanceVector.Set(_cameraController.AlignPoint.transform.position.x - panelInfo.GlobalPosition.x, _cameraController.AlignPoint.transform.position.y - panelInfo.GlobalPosition.y);
        // Example: radius 23 gives 529; a panel 20 right and 10 up of the align point gives 400 +
        // 100 = 500, so it is active.
        return _distanceVector.SqrMagnitude() <= _activeAreaRadius * _activeAreaRadius;
    }

    public void ActivatePanel(PathPanelInfo pathPanelInfo)
    {
        if (!pathPanelInfo.IsActive)
        {
            pathPanelInfo.IsActive = true;
            // Raised after the spawn, so subscribers get the live handler.
            EventPanelActivated(pathPanelInfo.PanelHandler);

            if (_isDirrectConstructing)
                ActivePanels.Add(pathPanelInfo.PanelHandler);
            else
                ActivePanels.Insert(0, pathPanelInfo.PanelHandler);
        }
    }

    public void DeactivatePanel(PathPanelInfo pathPanelInfo)
    {
        if (pathPanelInfo.IsActive)
        {
            // Raised before removal and despawn, while the handler is still in use.
            EventPanelWillDeactivated?.Invoke(pathPanelInfo.PanelHandler);
            ActivePanels.Remove(pathPanelInfo.PanelHandler);
            // The body scale is reset to 1 before the handler goes back to the pool.
            pathPanelInfo.PanelHandler.Body.ActiveCharacterBody.transform.localScale = new Vector3(1, 1, 1);
            pathPanelInfo.IsActive = false;
        }
    }

    public void GenerateNextBlock()
    {
        if (CurrentLevelBlock != null)
            EventBlockDeactivated?.Invoke(CurrentLevelBlock);

        // Test levels step through _blocksList in order; otherwise the subclass picks the block.
        CurrentLevelBlock = IsTestLevel ? GetTestGameBlock() : GetGameBlock();

        Vector2 CurrentBlockFirstPanelGlobalPosition = CurrentLevelBlock.PanelsInfosList.First().GlobalPosition;
        Vector2 instantiatingPoint = GetInstantiatingPosition();

        // Subtracting this offset from every panel moves the block's first panel onto the point
        // and keeps the layout. Example: first panel (5,2) and point (30,0) give (-25,2), so a
        // panel at (7,3) lands at (32,1).
        Vector2 instantiatingDiffVector = CurrentBlockFirstPanelGlobalPosition - instantiatingPoint;

        int previousBlockPanelsCount = _pathPanels.Count;

        for (int i = 0; i < CurrentLevelBlock.PanelsInfosList.Count; i++)
        {
            PathPanelInfo pathPanelInfo = new PathPanelInfo(CurrentLevelBlock.PanelsInfosList[i], CurrentLevelBlock.PanelArmLenght);
            var globalPosition = pathPanelInfo.PanelInfo.GlobalPosition;
            pathPanelInfo.PanelInfo.GlobalPosition = new Vector2(
                globalPosition.x - instantiatingDiffVector.x,
                globalPosition.y - instantiatingDiffVector.y
                );
            // Numbers continue from the earlier count: after 12 panels, a block of 10 gets 12 to
            // 21.
            pathPanelInfo.PanelInfo.Number = previousBlockPanelsCount + i;
            _pathPanels.Add(pathPanelInfo);
        }

        // Raised after the panels are added, with the chosen point and block.
        EventBlockWillInstanted?.Invoke(instantiatingPoint, CurrentLevelBlock);
    }

    protected virtual LevelBlock GetTestGameBlock()
    {
        // The cursor advances before the read, so the first call returns block 1 unless there is
        // one block. At the last index it stays there, repeating that block.
        if (_testBlockIndex < _blocksList.Count - 1 && _blocksList.Count != 1)
            _testBlockIndex++;

        return _blocksList[_testBlockIndex];
    }

    protected virtual LevelBlock GetGameBlock()
    {
        return null;
    }

    private Vector2 GetInstantiatingPosition()
    {
        Vector2 instantiatingPoint;
        // With no active panels yet, the block keeps its own position and the camera align point
        // is moved to it.
        if (ActivePanels.Count == 0)
        {

            instantiatingPoint = CurrentLevelBlock.PanelsInfosList.First().GlobalPosition;

            // The last panel whose x lies left of the first panel's x plus RespawnPointDiff.x.
            Vector2 inCameraUIPoint = CurrentLevelBlock.PanelsInfosList.FindLast((panelInfo) =>
              panelInfo.GlobalPosition.x < (instantiatingPoint.x + CurrentLevelBlock.RespawnPointDiff.x)
            ).GlobalPosition;

            _cameraController.AlignPoint.transform.position = new Vector3(inCameraUIPoint.x, inCameraUIPoint.y, _cameraController.AlignPoint.transform.position.z);
            // Places the align point at the ray origin for the camera rect's right edge, at half
            // its height.
            _cameraController.AlignPoint.position = _cameraController.Camera.ViewportPointToRay(new Vector3(_cameraController.Camera.rect.x + _cameraController.Camera.rect.width, (_cameraController.Camera.rect.y + (_cameraController.Camera.rect.height / 2.0f)))).origin;
        }
        else
        {
            PanelCharacterHandler lastActivePanel = ActivePanels.Last();
            Vector2 backwardArmPosition = lastActivePanel.transform.position;
            Vector2 backwardArmEnd = lastActivePanel.RightArm.ConnectPointPosition;
            Vector2 lastPanelBackwardArmVector = backwardArmEnd - backwardArmPosition;

            // The block starts one arm vector past the last active panel's right arm end. Example:
            // panel at (0,0) and arm end (2,0) give (4,0).
            instantiatingPoint = backwardArmEnd + lastPanelBackwardArmVector;
        }
        return instantiatingPoint;
    }



    public void ChangeConstructingDirrection(bool isDirrectConstructing)
    {
        _isDirrectConstructing = isDirrectConstructing;
    }

    public void ChangePanelsOrientaion(bool isLeftOrientation)
    {
        ChangePanelsOrientation(_pathPanels, isLeftOrientation);
    }

    public void ChangePanelsOrientation(List<PathPanelInfo> panels, bool isLeftOrientation)
    {
        PanelCharacterHandler.EmotionsOrientation orientation =
            isLeftOrientation ?
            PanelCharacterHandler.EmotionsOrientation.Left :
            PanelCharacterHandler.EmotionsOrientation.Right;
        panels.ForEach((pathPanelInfo) => pathPanelInfo.CurrentEmotionOrientation = orientation);
    }

    public void ChangePanelsOrientation(int fromPanelNumber, int toPanelNumber, bool isLeftOrientation, bool isIncludeExtremePanels = true)
    {
        List<PathPanelInfo> changingPanelsInfos = GetPanelsInfoRange(fromPanelNumber, toPanelNumber, isIncludeExtremePanels);
        ChangePanelsOrientation(changingPanelsInfos, isLeftOrientation);
    }

    public void ChangePanelsOrientation(int fromPanelNumber, bool isLeftOrientation, bool isIncludeExtremePanels = true)
    {
        // Left orientation runs to the highest panel number, and right orientation runs back to
        // panel 0.
        int toPanelNumber = isLeftOrientation ? _pathPanels.Last().PanelInfo.Number : 0;
        List<PathPanelInfo> changingPanelsInfos = GetPanelsInfoRange(fromPanelNumber, toPanelNumber, isIncludeExtremePanels);
        ChangePanelsOrientation(changingPanelsInfos, isLeftOrientation);
    }

    private List<PathPanelInfo> GetPanelsInfoRange(int fromPanelNumber, int toPanelNumber, bool isIncludeExtremePanels = true)
    {
        List<PathPanelInfo> infoRange = new List<PathPanelInfo>();
        int step = fromPanelNumber < toPanelNumber ? 1 : -1;
        if (isIncludeExtremePanels)
        {
            // Including the ends widens both bounds by one step so the strict loop visits them.
            // Example: 2 to 5 visits 2, 3, 4 and 5 when included, and only 3 and 4 when excluded.
            fromPanelNumber -= step;
            toPanelNumber += step;
        }

        int stepPanelNum = fromPanelNumber + step;
        // If from and to are equal and ends are excluded, the walk starts past the target, so the
        // range is empty.
        while ((toPanelNumber - stepPanelNum) * step > 0)
        {
            // List.Find gives null for a number not in the path, and that null is added.
            PathPanelInfo info = GetPanelInfo(stepPanelNum);
            infoRange.Add(info);
            stepPanelNum += step;
        }
        return infoRange;
    }

    public PathPanelInfo GetPanelInfo(int number)
    {
        return _pathPanels.Find(panel => panel.PanelInfo.Number == number);
    }

    /// <summary>
    /// Same walk as GetPanelsInfoRange but over ActivePanels, so panels that are not spawned come
    /// back as null entries.
    /// </summary>
    public List<PanelCharacterHandler> GetActivePanelsRange(int fromPanelNumber, int toPanelNumber, bool isIncludeExtremePanels = true)
    {
        List<PanelCharacterHandler> panelsRange = new List<PanelCharacterHandler>();
        int step = fromPanelNumber < toPanelNumber ? 1 : -1;
        if (isIncludeExtremePanels)
        {
            fromPanelNumber -= step;
            toPanelNumber += step;
        }

        int stepPanelNum = fromPanelNumber + step;
        while ((toPanelNumber - stepPanelNum) * step > 0)
        {
            PanelCharacterHandler panel = GetActivePanelByNumber(stepPanelNum);
            panelsRange.Add(panel);
            stepPanelNum += step;
        }
        return panelsRange;
    }

    public PanelCharacterHandler GetActivePanelByNumber(int number)
    {
        return ActivePanels.Find(panel => panel.PanelInfo.Number == number);
    }
}
