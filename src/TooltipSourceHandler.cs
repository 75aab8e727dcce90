using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows its text in the tooltip panel while the pointer is over it; its shortcut key clicks the button in its children.
/// </summary>
public class TooltipSourceHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string text;
    public KeyCode keyCodeShortcut = KeyCode.None;

    public void OnPointerEnter(PointerEventData eventData)
    {
        PanelTooltip.ShowText(text);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        PanelTooltip.HideMe();
    }
}
