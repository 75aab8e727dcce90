using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup))]
public class PanelBase : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	private bool isDraggable = true;
	private Image dragImage;
	private RectTransform rectTransform;
	private Canvas canvas;
	private Vector2 originalLocalPointerPosition;
	private Vector3 originalPanelLocalPosition;
	private bool isDragging = false;
	private Transform maxZIndexPanelsTransform;
	private int originalSiblingIndex = -1;

	// Panel analytics: track views/dwell/clicks by panel name.
	// Subclasses can disable via TrackPanelAnalytics=false.
	private bool _analyticsHasShown = false;

	public virtual void OnHide()
	{
		if (TrackPanelAnalytics && _analyticsHasShown)
		{
			GameAnalytics.Record("panel_hide", new object[]
			{
				"panel", gameObject.name
			});
		}
	}

	public virtual void OnShow()
	{
		if (ShouldPlaySfxOnShow())
		{
			AudioManager.Instance?.PlaySfx(EnumSfx.OPEN_PANEL);
		}
		if (TrackPanelAnalytics)
		{
			_analyticsHasShown = true;
			GameAnalytics.Record("panel_show", new object[]
			{
				"panel", gameObject.name
			});
		}
	}

	protected virtual bool ShouldPlaySfxOnShow()
	{
		return true;
	}

	protected virtual bool TrackPanelAnalytics
	{
		get
		{
			return true;
		}
	}

	protected virtual void Awake()
	{
		Hide();
		InitButtonClose();
		InitResizeAnchors();
		
		rectTransform = GetComponent<RectTransform>();
		dragImage = GetComponent<Image>();
		canvas = GetComponentInParent<Canvas>();
		
		// Find the ___MaxZIndexPanels GameObject to track maximum z-index
		FindMaxZIndexPanels();
	}
	
	private void FindMaxZIndexPanels()
	{
		GameObject maxZPanels = GameObject.Find("___MaxZIndexPanels");
		if (maxZPanels != null)
		{
			maxZIndexPanelsTransform = maxZPanels.transform;
		}
	}

	private void InitButtonClose()
	{
		ButtonClose[] buttons = GetComponentsInChildren<ButtonClose>();
		foreach (ButtonClose button in buttons)
		{
			button.gameObject.GetComponentInChildren<Button>().onClick.AddListener(() =>
			{
				Hide();
			});
		}
	}

	private void InitResizeAnchors()
	{
		ResizeAnchor[] anchors = GetComponentsInChildren<ResizeAnchor>();
		foreach (ResizeAnchor anchor in anchors)
		{
			anchor.Initialize(this);
		}
	}

	public void Toggle()
	{
		if (IsHidden())
		{
			Show();
		}
		else
		{
			Hide();
		}
	}

	public void Hide()
	{
		GetComponent<CanvasGroup>().alpha = 0;
		GetComponent<CanvasGroup>().interactable = false;
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		OnHide();
	}

	public void Show()
	{
		GetComponent<CanvasGroup>().alpha = 1;
		GetComponent<CanvasGroup>().interactable = true;
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		BringToFront();
		OnShow();
	}

	public bool IsHidden()
	{
		return GetComponent<CanvasGroup>().alpha == 0;
	}

	public void OnBeginDrag(PointerEventData data)
	{
		if (!isDraggable) return;
		
		GameObject hitObject = data.pointerCurrentRaycast.gameObject;
		if (hitObject == null) return;
		
		// Allow dragging if clicking on the panel background
		if (hitObject == this.gameObject)
		{
			Image clickedImage = hitObject.GetComponent<Image>();
			if (clickedImage != null && clickedImage == dragImage)
			{
				isDragging = true;
				originalPanelLocalPosition = rectTransform.localPosition;
				
				RectTransformUtility.ScreenPointToLocalPointInRectangle(
					canvas.transform as RectTransform, 
					data.position, 
					data.pressEventCamera, 
					out originalLocalPointerPosition
				);
				
				// Bring to front when starting to drag
				BringToFront();
				return;
			}
		}
		
		// Allow dragging if clicking on non-interactive elements (text, images, etc.)
		if (hitObject.transform.IsChildOf(this.transform))
		{
			// Check if it's not an interactive element
			if (IsDraggableChild(hitObject))
			{
				isDragging = true;
				originalPanelLocalPosition = rectTransform.localPosition;
				
				RectTransformUtility.ScreenPointToLocalPointInRectangle(
					canvas.transform as RectTransform, 
					data.position, 
					data.pressEventCamera, 
					out originalLocalPointerPosition
				);
				
				// Bring to front when starting to drag
				BringToFront();
			}
		}
	}
	
	private void BringToFront()
	{
		// If we don't have the reference, try to find it again
		if (maxZIndexPanelsTransform == null)
		{
			FindMaxZIndexPanels();
		}
		
		// Store original sibling index if not already stored
		if (originalSiblingIndex == -1)
		{
			originalSiblingIndex = transform.GetSiblingIndex();
		}
		
		// Set to just below the max z-index panels (so it's visible but not above their interactive elements)
		if (maxZIndexPanelsTransform != null)
		{
			int maxZSiblingIndex = maxZIndexPanelsTransform.GetSiblingIndex();
			// Place directly below (sibling index - 1) so it can be above other normal panels but below the max z-index ones
			int targetIndex = Mathf.Max(0, maxZSiblingIndex - 1);
			transform.SetSiblingIndex(targetIndex);
		}
		else
		{
			// Fallback to regular behavior if max z-index panels not found
			transform.SetAsLastSibling();
		}
	}
	
	
	private bool IsDraggableChild(GameObject obj)
	{
		// Check if it's a close button, resize anchor, or other interactive elements
		Transform current = obj.transform;
		while (current != null && current != this.transform)
		{
			if (current.GetComponent<ButtonClose>() != null || 
				current.GetComponent<Button>() != null ||
				current.GetComponent<InputField>() != null)
			{
				return false;
			}
			current = current.parent;
		}
		return true;
	}

	public void OnDrag(PointerEventData data)
	{
		if (!isDraggable || !isDragging) return;
		
		Vector2 localPointerPosition;
		
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
			canvas.transform as RectTransform, 
			data.position, 
			data.pressEventCamera, 
			out localPointerPosition
		))
		{
			Vector3 pointerDelta = localPointerPosition - originalLocalPointerPosition;
			rectTransform.localPosition = originalPanelLocalPosition + pointerDelta;
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		isDragging = false;
	}

	public void DisableDraggable()
	{
		isDraggable = false;
	}

	public void EnableDraggable()
	{
		isDraggable = true;
	}

	/// <summary>
	/// Moves the panel to the center of the screen
	/// </summary>
	public void MoveToScreenCenter()
	{
		if (rectTransform == null || canvas == null)
			return;
			
		// Get the canvas RectTransform
		RectTransform canvasRect = canvas.GetComponent<RectTransform>();
		if (canvasRect == null)
			return;
			
		// Set the panel position to center (0,0) in local canvas coordinates
		rectTransform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Resizes the panel by the specified pixel amount
	/// </summary>
	/// <param name="deltaSize">Size change in pixels (x, y)</param>
	/// <param name="deltaPosition">Position change in pixels (x, y, z) to move the panel while resizing</param>
	public void OnResize(Vector2 deltaSize, Vector3 deltaPosition = default)
	{
		if (rectTransform == null)
			return;
			
		// Apply the size change
		Vector2 newSize = rectTransform.sizeDelta + deltaSize;
		
		// Set minimum size to prevent panel from becoming too small
		float minWidth = 200f;
		float minHeight = 150f;
		
		newSize.x = Mathf.Max(newSize.x, minWidth);
		newSize.y = Mathf.Max(newSize.y, minHeight);
		
		rectTransform.sizeDelta = newSize;
		
		// Apply position change if specified
		if (deltaPosition != Vector3.zero)
		{
			rectTransform.localPosition += deltaPosition;
		}
	}
}
