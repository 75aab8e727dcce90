using UnityEngine;
using UnityEngine.EventSystems;

public class ResizeAnchor : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Tooltip("Which corner this anchor is at. Determines resize direction.")]
    public ResizeCorner corner;

    private PanelBase panelBase;
    private RectTransform rectTransform;
    private Canvas canvas;
    private Vector2 originalLocalPointerPosition;
    private Vector2 originalPanelSize;
    private Vector2 initialPanelSize; // Initial panel size set when made visible
    private bool isResizing = false;
    private Vector3 originalPanelPosition;
    private Vector2 originalAnchorLocalPosition; // Store anchor's original local position
    private RectTransform panelRect;
    private Vector2 oppositeCornerCanvasPos; // Corner that stays fixed while resizing
    private Camera eventCamera;

    public enum ResizeCorner
    {
        BottomRight,
        BottomLeft,
        TopRight,
        TopLeft
    }

    public void Initialize(PanelBase parentPanel)
    {
        panelBase = parentPanel;
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();

        // Ensure this anchor has a RectTransform
        if (rectTransform == null)
        {
            rectTransform = gameObject.AddComponent<RectTransform>();
        }

        // Ensure it has an Image component to detect clicks
        if (GetComponent<UnityEngine.UI.Image>() == null)
        {
            var img = gameObject.AddComponent<UnityEngine.UI.Image>();
            img.color = new Color(1, 1, 1, 0.01f); // Increased alpha for better click detection
        }

        // Store the initial panel size when this component is initialized
        RectTransform panelRect = parentPanel.GetComponent<RectTransform>();
        if (panelRect != null && initialPanelSize == Vector2.zero)
        {
            initialPanelSize = panelRect.sizeDelta;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (panelBase == null || canvas == null)
        {
            return;
        }
        
        isResizing = true;

        panelRect = panelBase.GetComponent<RectTransform>();
        originalPanelSize = panelRect.sizeDelta;
        originalPanelPosition = panelRect.localPosition;
        originalAnchorLocalPosition = rectTransform.anchoredPosition;
        eventCamera = eventData.pressEventCamera;
        oppositeCornerCanvasPos = GetOppositeCornerCanvasPosition();

        // Convert screen point to local point in canvas
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, eventData.position, eventData.pressEventCamera, out originalLocalPointerPosition);
    }

    public void OnDrag(PointerEventData eventData)
    {

        if (!isResizing || panelBase == null || canvas == null || panelRect == null)
        {
            return;
        }

        Vector2 localPointerPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, eventData.position, eventData.pressEventCamera, out localPointerPosition))
        {
            // Distance from the fixed opposite corner to the pointer
            Vector2 rawSizeDelta = localPointerPosition - oppositeCornerCanvasPos;

            // Increase sensitivity by applying a multiplier (15% increase)
            float sensitivityMultiplier = 1.15f;
            rawSizeDelta *= sensitivityMultiplier;

            float newWidth, newHeight;

            switch (corner)
            {
                case ResizeCorner.BottomRight:
                    // Panel grows when mouse moves right and down from bottom-right anchor
                    newWidth = rawSizeDelta.x;
                    newHeight = -rawSizeDelta.y; // Invert Y for bottom corners
                    break;
                case ResizeCorner.BottomLeft:
                    // Panel grows when mouse moves left and down from bottom-left anchor
                    newWidth = -rawSizeDelta.x;
                    newHeight = -rawSizeDelta.y; // Invert Y for bottom corners
                    break;
                case ResizeCorner.TopRight:
                    // Panel grows when mouse moves right and up from top-right anchor
                    newWidth = rawSizeDelta.x;
                    newHeight = rawSizeDelta.y;
                    break;
                case ResizeCorner.TopLeft:
                    // Panel grows when mouse moves left and up from top-left anchor
                    newWidth = -rawSizeDelta.x;
                    newHeight = rawSizeDelta.y;
                    break;
                default:
                    newWidth = Mathf.Abs(rawSizeDelta.x);
                    newHeight = Mathf.Abs(rawSizeDelta.y);
                    break;
            }

            // Always enforce minimum size to 100% of initial size
            newWidth = Mathf.Max(newWidth, initialPanelSize.x > 0 ? initialPanelSize.x : 200f); // Fallback to 200 if no initial size
            newHeight = Mathf.Max(newHeight, initialPanelSize.y > 0 ? initialPanelSize.y : 150f); // Fallback to 150 if no initial size

            // Calculate the change in panel size since the drag began, as the position is set from the original one
            Vector2 actualSizeDelta = new Vector2(newWidth, newHeight) - originalPanelSize;

            // Calculate position adjustment to keep the opposite corner fixed
            Vector3 positionDelta = CalculatePositionDelta(actualSizeDelta, rawSizeDelta);

            // Apply the size and position changes
            panelRect.sizeDelta = new Vector2(newWidth, newHeight);
            panelRect.localPosition = originalPanelPosition + positionDelta;
        }
    }

    /// <summary>
    /// Returns the panel corner opposite to this anchor, in canvas local space
    /// </summary>
    private Vector2 GetOppositeCornerCanvasPosition()
    {
        // World corners order: bottom-left, top-left, top-right, bottom-right
        Vector3[] corners = new Vector3[4];
        panelRect.GetWorldCorners(corners);
        RectTransform canvasRect = canvas.GetComponent<RectTransform>();
        Camera cam = eventCamera; // null on a screen-space overlay canvas, whose corners are already in screen points

        Vector3 oppositeCorner;
        switch (corner)
        {
            case ResizeCorner.BottomRight:
                oppositeCorner = corners[1];
                break;
            case ResizeCorner.BottomLeft:
                oppositeCorner = corners[2];
                break;
            case ResizeCorner.TopRight:
                oppositeCorner = corners[0];
                break;
            case ResizeCorner.TopLeft:
                oppositeCorner = corners[3];
                break;
            default:
                oppositeCorner = corners[0];
                break;
        }

        Vector2 localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, RectTransformUtility.WorldToScreenPoint(cam, oppositeCorner), cam, out localPosition);
        return localPosition;
    }

    /// <summary>
    /// Calculates the position adjustment needed to keep the opposite corner anchored while the dragged corner moves with the mouse
    /// </summary>
    private Vector3 CalculatePositionDelta(Vector2 sizeDelta, Vector2 rawSizeDelta)
    {
        switch (corner)
        {
            case ResizeCorner.BottomRight:
                // Top-left corner stays fixed, no position change
                return Vector3.zero;

            case ResizeCorner.BottomLeft:
                // Top-right corner stays fixed, panel shifts left by the width change
                return new Vector3(-sizeDelta.x, 0, 0);

            case ResizeCorner.TopRight:
                // Bottom-left corner stays fixed, panel shifts down by the height change
                return new Vector3(0, -sizeDelta.y, 0);

            case ResizeCorner.TopLeft:
                // Bottom-right corner stays fixed, panel shifts left and down
                return new Vector3(-sizeDelta.x, -sizeDelta.y, 0);

            default:
                return Vector3.zero;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isResizing = false;
    }
}
