using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On the NPC dialogue's text (PanelRPCMessage.goTextRPC): a click on a link hands its index and id to the panel.
/// </summary>
public class TextLinkClick : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        TMP_Text text = GetComponent<TMP_Text>();
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(text, eventData.position, eventData.pressEventCamera);
        if (linkIndex != -1)
        {
            PanelRPCMessage.Instance.OnClickLink(linkIndex, text.textInfo.linkInfo[linkIndex].GetLinkID());
        }
    }
}
