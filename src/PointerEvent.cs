/*
 * Turns left-button presses and releases on this UI object into events that pass the object
 * itself. Other buttons are ignored, and nothing is raised when no listener is attached.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public event System.Action<GameObject> OnLeftDown;
	public event System.Action<GameObject> OnLeftUp;

	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left && OnLeftDown != null)
		{
			OnLeftDown(gameObject);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left && OnLeftUp != null)
		{
			OnLeftUp(gameObject);
		}
	}
}
