/*
 * Forwards pointer and selection events from Unity's event system to one delegate per event, and
 * passes this GameObject to each delegate. A mask flag decides whether the inherited EventTrigger
 * handlers also run before the delegate, and with them any triggers set up on the component.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
	public delegate void VoidDelegate (GameObject go);
	
	public VoidDelegate onClick;
	public VoidDelegate onDown;
	public VoidDelegate onEnter;
	public VoidDelegate onExit;
	public VoidDelegate onUp;
	public VoidDelegate onSelect;
	public VoidDelegate onUpdateSelect;

    private bool m_bMask = true;
    /// <summary>
    /// Reuses a listener already on go or adds one, so repeated calls share one component and its
    /// delegates; every call overwrites the mask with bMask.
    /// </summary>
    public static EventTriggerListener Get(GameObject go,bool bMask = true)
	{
		EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
		if (listener == null) listener = go.AddComponent<EventTriggerListener>();
        listener.m_bMask = bMask;
        return listener;
	}
	
	public override void OnPointerClick (PointerEventData eventData)
	{
        // While the mask is on, which is the default, the base handler is skipped; the same test
        // guards each override below.
        if (!m_bMask)
            base.OnPointerClick(eventData);

        if (onClick != null) onClick(gameObject);
    }
	
	public override void OnPointerDown (PointerEventData eventData)
	{
        if (!m_bMask)
            base.OnPointerDown(eventData);
        if (onDown != null) onDown(gameObject);
    }
	
	public override void OnPointerEnter (PointerEventData eventData)
	{
        if (!m_bMask)
            base.OnPointerEnter(eventData);
        if (onEnter != null) onEnter(gameObject);
    }
	
	public override void OnPointerExit (PointerEventData eventData)
	{
        if (!m_bMask)
            base.OnPointerExit(eventData);
        if (onExit != null) onExit(gameObject);
    }
	
	public override void OnPointerUp (PointerEventData eventData)
	{
        if (!m_bMask)
            base.OnPointerUp(eventData);
        if (onUp != null) onUp(gameObject);
    }
	
	public override void OnSelect (BaseEventData eventData)
	{
        if (!m_bMask)
            base.OnSelect(eventData);
        if (onSelect != null) onSelect(gameObject);
    }
	
	public override void OnUpdateSelected (BaseEventData eventData)
	{
        if (!m_bMask)
            base.OnUpdateSelected(eventData);
        if (onUpdateSelect != null) onUpdateSelect(gameObject);
    }
}
