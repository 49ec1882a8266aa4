/*
 * Keeps an eye sprite upright and lets it switch between spring-driven wobble and dead looks.
 * Awake records the rest position and default sprite. Start collects the eye's own SpringJoint2D
 * components, so the spring toggles only affect joints after Start has run. Update zeroes the
 * local rotation every frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterEye : MonoBehaviour
    {
        [SerializeField] private Sprite _deadSprite;

        private Vector2 _defaultLocalPosition;
        private SpriteRenderer _spriteRenderer;
        private Sprite _defaultSprite;
        private List<SpringJoint2D> _jointsList = new List<SpringJoint2D>();

        public void Awake()
        {
            _defaultLocalPosition = gameObject.transform.localPosition;
            _spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            _defaultSprite = _spriteRenderer.sprite;
        }

	    public void Start()
	    {
	        _jointsList = GetComponents<SpringJoint2D>().ToList();
	    }

        public void Update()
        {
            transform.localEulerAngles = Vector3.zero;
        }

	    public void ActivateSpringEffect()
	    {
	        _jointsList.ForEach((joint) =>
	        {
	            joint.enabled = true;
	            joint.GetComponent<Rigidbody2D>().isKinematic = false;
            });
	    }

	    public void DeactivateSpringEffect()
	    {
	        _jointsList.ForEach((joint) =>
	        {
	            joint.enabled = false;
	            // Turning the joints off and the eye's own rigidbody kinematic stops the wobble;
	            // the eye then returns to its recorded position.
	            joint.GetComponent<Rigidbody2D>().isKinematic = true;
	        });
            gameObject.transform.localPosition = _defaultLocalPosition;
	    }

	    public void ActivateDeadMode()
	    {
	        _spriteRenderer.sprite = _deadSprite;
	    }

	    public void DeActivateDeadMode()
	    {
	        _spriteRenderer.sprite = _defaultSprite;
	    }

    }
