using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An on-screen button that is held down (move and jump on touch screens).
/// </summary>
public class UIButtonPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool Pressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        Pressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Pressed = false;
    }
}
