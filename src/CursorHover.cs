/*
 * Keeps a hover flag, set by the physics mouse callbacks and by the UI pointer enter and exit
 * events, and while it is true asks CursorManager for the hand cursor on every Update and
 * LateUpdate.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public sealed class CursorHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerMoveHandler
{
	bool isMouseOver = false;

	void OnMouseOver()
	{
		isMouseOver = true;
		CursorManager.changeCursorToHand();
	}

	void OnMouseExit()
	{
		isMouseOver = false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		isMouseOver = true;
	}

	public void OnPointerMove(PointerEventData eventData)
	{
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		isMouseOver = false;
	}

	void UpdateHoverState(bool hovered)
	{
	}

	public void Update()
	{
		if (isMouseOver)
		{
			CursorManager.changeCursorToHand();
		}
	}

	public void LateUpdate()
	{
		if (isMouseOver)
		{
			CursorManager.changeCursorToHand();
		}
	}
}
