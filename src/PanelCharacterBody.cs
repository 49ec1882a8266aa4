/*
 * Switches a character panel between several body variants and forwards the active variant's
 * touch-area trigger events, with that variant attached. ChangeType deactivates every variant,
 * disabling its collider and unhooking its events, then activates the variant whose type matches;
 * Init does the same for the starting type. Given objects are UI objects shown or hidden by type.
 * The center point, aligning point, record star and a cached Rigidbody2D are exposed to other
 * code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PanelCharacterBody : MonoBehaviour
{
    [Serializable]
    public class GivenObject
    {
        [SerializeField]
        private GameObject _uiObject;
        [SerializeField]
        private GivenSubjectType _type;

        public void Activate()
        {
            _uiObject.gameObject.SetActive(true);
        }

        public void DeActivate()
        {
            _uiObject.gameObject.SetActive(false);
        }

        public GivenSubjectType Type{get { return _type; }}
    }
    
    /// <summary>
    /// Raised with the active body and the collider that entered or left its touch area; ChangeType
    /// controls which body feeds these events.
    /// </summary>
    public Action<PanelCharacterBase, Collider2D> EventTouchAreaTrigger;
    public Action<PanelCharacterBase, Collider2D> EventTouchAreaTriggerExit;

    [SerializeField]
    private RecordStar _recordStar;
    [SerializeField]
    private GameObject _centerPointObject;
	[SerializeField]
    private List<PanelCharacterBase> _charactersTypesList;
    [SerializeField]
    private AligningPoint _aligningPoint;
    [SerializeField]
    private List<GivenObject> _givenObjectsList;

    private Rigidbody2D _rigidBodyComponent;
    
    public void Init(PanelType startType)
    {
        DeactivateBodyTypes();
        ChangeType(startType);
    }

    public void ChangeType(PanelType type)
    {
        // Deactivating every variant first removes all existing subscriptions, so the += in
        // activation never attaches a handler twice, even when the same type is chosen again.
        DeactivateBodyTypes();
        // List.Find returns the first variant whose type matches.
        ActiveCharacterBody = CharactersTypesList.Find((panel) => { return panel.Type == type; });
        ActicateBodyType(ActiveCharacterBody);
    }

    private void ActicateBodyType(PanelCharacterBase bodyType)
    {
        bodyType.gameObject.SetActive(true);
        bodyType.TouchArea.EventTrigger += OnTouchTrigger;
        bodyType.TouchArea.EventTriggerExit += OnTouchTriggerExit;
        bodyType.TouchArea.collider2D.enabled = true;

    }

    private void DeacticateBodyType(PanelCharacterBase bodyType)
    {
        bodyType.TouchArea.collider2D.enabled = false;
        bodyType.TouchArea.EventTrigger -= OnTouchTrigger;
        bodyType.TouchArea.EventTriggerExit -= OnTouchTriggerExit;
        bodyType.gameObject.SetActive(false);
    }

    void OnTouchTrigger(Collider2D collider)
    {
        EventTouchAreaTrigger.SafeInvoke(ActiveCharacterBody, collider);
    }

    void OnTouchTriggerExit(Collider2D collider)
    {
        EventTouchAreaTriggerExit.SafeInvoke(ActiveCharacterBody, collider);
    }

    private void DeactivateBodyTypes()
    {
        foreach (var characterType in CharactersTypesList)
        {
            DeacticateBodyType(characterType);
        }
    }


    public Vector2 CenterPointPosition
    {
        get { return _centerPointObject.transform.position; }
    }

    public List<PanelCharacterBase> CharactersTypesList
    {
        get { return _charactersTypesList; }
    }

    public PanelCharacterBase ActiveCharacterBody { get; private set; }
    
    public AligningPoint AligningPoint
    {
        get
        {
            return _aligningPoint;
        }
    }

    public void ActivategivenObject(GivenSubjectType givenObjectType)
    {
        // Only the first entry with this type is toggled, and a type with no entry is ignored.
        var givenObject = _givenObjectsList.Find((entry) => { return entry.Type == givenObjectType; });
        if (givenObject != null)
        {
            givenObject.Activate();
        }
        
    }

    public void DeactivateGivenObject(GivenSubjectType givenObjectType)
    {
        var givenObject = _givenObjectsList.Find((entry) => { return entry.Type == givenObjectType; });
        if (givenObject != null)
        {
            givenObject.DeActivate();
        }
    }

    public RecordStar RecordStar
    {
        get { return _recordStar; }
    }

    public Rigidbody2D rigidbody2D
    {
        get
        {
            return _rigidBodyComponent ?? (_rigidBodyComponent = GetComponent<Rigidbody2D>());
        }
    }
}
