/*
 * Forwards 2D trigger enter and exit events for this object to subscribed callbacks, and caches
 * the object's Collider2D after the first lookup.
 */
using UnityEngine;
using System;

public class TouchArea : MonoBehaviour {

    public Action<Collider2D> EventTrigger;
    public Action<Collider2D> EventTriggerExit;

	private Collider2D _collider2d;

	private void OnTriggerEnter2D(Collider2D collider)
	{
	    EventTrigger.SafeInvoke(collider);
	}

    private void OnTriggerExit2D(Collider2D collider)
    {
        EventTriggerExit.SafeInvoke(collider);
    }

	public Collider2D collider2D{
		get {
			return _collider2d ?? ( _collider2d = GetComponent<Collider2D>());
		}
	}
}
