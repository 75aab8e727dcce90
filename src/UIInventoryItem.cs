/*
 * Shows one inventory cell. Setup fills in the item, count, sprite, background and durability bar
 * and resets the tooltip cache. SetupAvailability then adds a needed count and dims the sprite
 * when the held count falls short, and SetupButtonAction wires both action buttons to one
 * callback. Hovering builds tooltip text from the item settings and reuses it until quantity,
 * needed count or durability changes. Visibility comes from cached PanelBase and CanvasGroup
 * components on the path to the root; Update rechecks it every 0.1 s of real time and hides the
 * tooltip when a hovered cell becomes hidden.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIInventoryItem : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
    /// <summary>
    /// True while this cell has shown the tooltip for the pointer; each path that clears it while
    /// set also calls OnMouseExit, so the tooltip is hidden when the hover ends.
    /// </summary>
    private bool isMouseOver = false;
    private RectTransform rectTransform;
    private Canvas canvas;

    // Visibility cache to avoid repeated parent traversals
    private bool _cachedVisibility = true;
    private float _lastVisibilityCheck = -1f;
    private const float VISIBILITY_CHECK_INTERVAL = 0.1f;

    
    /// <summary>
    /// Built by Setup from the type, quantity and sprite id; while it is null OnMouseOver shows no
    /// tooltip.
    /// </summary>
    private SkChestGain _SkChestGain;

    private int _quantity;
    private int _quantityNeeded;
    private string _metadata;

    public GameObject goTextQuantity;
    public GameObject goTextQuantityNeeded;
    public GameObject goSpriteItem;

    public GameObject goBg;

    public GameObject goButtonAction;
    public GameObject goSpriteActionIcon;
    
    public GameObject goDurabilityBarContainer;
    public GameObject goDurabilityBar;

    public GameObject goButtonActionWithText;

    public GameObject goIconCoins;

    /// <summary>
    /// Tooltip text built by OnMouseOver, together with the values it was built from; the empty
    /// string and the -1 values force the next hover to rebuild it.
    /// </summary>
    private string _cachedTooltipText = "";
    private int _lastCachedQuantity = -1;
    private int _lastCachedQuantityNeeded = -1;
    private float _lastCachedDurability = -1f;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        if (rectTransform == null) rectTransform = GetComponentInParent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        // OnEnable runs before Start, so its visibility result was computed with canvas still null
        // and came out false; Update corrects it at its next check.
        InitializeVisibilityCache();
    }

    private void Update()
    {
        // _lastVisibilityCheck starts at -1, so the first Update always checks. The time is
        // unscaled, so the check repeats while Time.timeScale is 0 too.
        if (Time.realtimeSinceStartup - _lastVisibilityCheck >= VISIBILITY_CHECK_INTERVAL)
        {
            _lastVisibilityCheck = Time.realtimeSinceStartup;
            bool _wasVisible = _cachedVisibility;
            _cachedVisibility = IsVisibleCached();
            // Acts only on a change from visible to hidden while hovered, so the tooltip goes away
            // even though the pointer never left the cell.
            if (!_cachedVisibility && _wasVisible && isMouseOver)
            {
                isMouseOver = false;
                OnMouseExit();
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // A hover over a cell on a hidden panel or under a zero-alpha group leaves isMouseOver
        // false and shows nothing.
        if (!IsVisibleCached()) return;
        isMouseOver = true;
        OnMouseOver();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        try
        {
            // If the pointer moved onto a child of this cell, the exit is ignored and the tooltip
            // stays. Any exception while reading the raycast is swallowed and treated as a real
            // exit.
            if (eventData.pointerCurrentRaycast.gameObject != null)
            {
                if (eventData.pointerCurrentRaycast.gameObject.transform.IsChildOf(transform))
                {
                    return;
                }
            }
        }
        catch { }

        isMouseOver = false;
        OnMouseExit();
    }

    /// <summary>
    /// Cache panel hierarchy references to avoid repeated GetComponent calls
    /// </summary>
    private void InitializeVisibilityCache()
    {
        // Walks from this object up to the root and keeps every PanelBase and CanvasGroup found.
        // The arrays reflect the hierarchy at call time, so reparenting is only seen once OnEnable
        // calls this again.
        var panelBases = new System.Collections.Generic.List<PanelBase>();
        var canvasGroups = new System.Collections.Generic.List<CanvasGroup>();

        Transform current = transform;
        while (current != null)
        {
            var panel = current.GetComponent<PanelBase>();
            if (panel != null) panelBases.Add(panel);

            var group = current.GetComponent<CanvasGroup>();
            if (group != null) canvasGroups.Add(group);

            current = current.parent;
        }

        _cachedPanelBases = panelBases.ToArray();
        _cachedCanvasGroups = canvasGroups.ToArray();
        _cacheInitialized = true;
    }

    /// <summary>
    /// Visibility check using cached references
    /// </summary>
    private bool IsVisibleCached()
    {
        if (!gameObject.activeInHierarchy) return false;
        if (canvas == null || !canvas.gameObject.activeInHierarchy || !canvas.enabled) return false;
        if (rectTransform == null) return false;

        // Check cached panels
        if (_cacheInitialized)
        {
            for (int i = 0; i < _cachedPanelBases.Length; i++)
            {
                // Null entries, such as components destroyed since caching, are skipped rather
                // than treated as hidden.
                if (_cachedPanelBases[i] != null && _cachedPanelBases[i].IsHidden())
                    return false;
            }

            for (int i = 0; i < _cachedCanvasGroups.Length; i++)
            {
                // Only an alpha of exactly 0 hides the cell; a group faded to 0.01 still counts as
                // visible.
                if (_cachedCanvasGroups[i] != null && _cachedCanvasGroups[i].alpha == 0)
                    return false;
            }
        }
        else
        {
            // Fallback to original method if cache not initialized
            return IsVisible();
        }

        return true;
    }

    private bool IsVisible()
    {
        if (!gameObject.activeInHierarchy) return false;

        if (canvas == null || !canvas.gameObject.activeInHierarchy || !canvas.enabled) return false;

        if (rectTransform == null) return false;

        // Check for hidden parent panels using PanelBase
        Transform current = transform;
        while (current != null)
        {
            PanelBase panelBase = current.GetComponent<PanelBase>();
            if (panelBase != null && panelBase.IsHidden()) return false;

            CanvasGroup canvasGroup = current.GetComponent<CanvasGroup>();
            if (canvasGroup != null && canvasGroup.alpha == 0) return false;

            current = current.parent;
        }

        return true;
    }

    public SkChestGain GetSkChestGain()
    {
        return _SkChestGain;
    }

    /// <summary>
    /// Hides the needed count and shows both action buttons, each calling funcButtonAction with
    /// this cell's GameObject. The callback's bool result is ignored, and the sprite goes only to
    /// the icon button.
    /// </summary>
    public void SetupButtonAction(Sprite RessourcesManager_SPRITE_, System.Func<GameObject, bool> funcButtonAction, string textButtonAction)
    {
        goTextQuantityNeeded.SetActive(false);

        goButtonAction.SetActive(true);
        goButtonAction.GetComponent<Button>().onClick.RemoveAllListeners(); // a cell set up again acts once, for its new item
        goButtonAction.GetComponent<Button>().onClick.AddListener(() =>
        {
            funcButtonAction(gameObject);
        });
        goSpriteActionIcon.GetComponent<Image>().sprite = RessourcesManager_SPRITE_;

        goButtonActionWithText.SetActive(true);
        goIconCoins.SetActive(true);
        goButtonActionWithText.GetComponentInChildren<TextMeshProUGUI>().text = textButtonAction;
        goButtonActionWithText.GetComponent<Button>().onClick.RemoveAllListeners(); // a cell set up again acts once, for its new item
        goButtonActionWithText.GetComponent<Button>().onClick.AddListener(() =>
        {
            funcButtonAction(gameObject);
        });
    }

    public void Setup(string SkChestGain_TYPE_, int quantity, int spriteId, bool hasBackground = true)
    {
        Setup(SkChestGain_TYPE_, quantity, spriteId, null, hasBackground);
    }

    public void Setup(string SkChestGain_TYPE_, int quantity, int spriteId, string metadata, bool hasBackground = true)
    {
        _quantity = quantity;
        _quantityNeeded = 0;
        _metadata = metadata;

        // Resets the tooltip cache so the next hover rebuilds text for the new item, even if its
        // counts match the old ones.
        _cachedTooltipText = "";
        _lastCachedQuantity = -1;
        _lastCachedQuantityNeeded = -1;
        _lastCachedDurability = -1f;

        goButtonAction.SetActive(false);

        goButtonActionWithText.SetActive(false);
        goIconCoins.SetActive(false);

        goTextQuantityNeeded.SetActive(false);
        if (SkChestGain_TYPE_ != "resource")
        {
            Debug.LogError("Setup(string type, int quantity, int spriteId) { type " + SkChestGain_TYPE_ + " not supported ");
        }
        // The sprite id is stored as a string in Value; OnMouseOver parses it back with int.Parse
        // to look up the item's settings.
        _SkChestGain = new SkChestGain
        {
            Type = SkChestGain_TYPE_,
            Quantity = quantity,
            Value = spriteId.ToString()
        };
        goTextQuantity.SetActive(false);
        goTextQuantity.GetComponent<TextMeshProUGUI>().text = quantity.ToString();
        if (quantity > 1)
        {
            goTextQuantity.SetActive(true);
        }

        goSpriteItem.SetActive(false);
        Sprite sprite = InventoryItemsManager.GetSpriteByTypeAndItemId(SkChestGain_TYPE_, spriteId);
        if (sprite != null)
        {
            goSpriteItem.SetActive(true);
            goSpriteItem.GetComponent<Image>().sprite = sprite;
        }
        goBg.SetActive(false);
        if (hasBackground)
        {
            goBg.SetActive(true);
        }

        SetupDurabilityBar(metadata);
    }

    /// <summary>
    /// Call after Setup, which sets _quantity. With _quantity 3 and quantityNeeded 5, "/5" is shown
    /// and the sprite is drawn at alpha 0.35. With quantityNeeded 0 the "/0" text stays hidden and
    /// the sprite stays opaque, since 3 &gt;= 0.
    /// </summary>
    public void SetupAvailability(int quantityNeeded)
    {
        _quantityNeeded = quantityNeeded;

        if (_lastCachedQuantityNeeded != quantityNeeded)
        {
            _cachedTooltipText = "";
            _lastCachedQuantityNeeded = quantityNeeded;
        }

        goTextQuantity.SetActive(true);
        goTextQuantityNeeded.SetActive(quantityNeeded > 0);
        goTextQuantityNeeded.GetComponent<TextMeshProUGUI>().text = "/" + quantityNeeded;
        if (_quantity >= quantityNeeded)
        {
            goSpriteItem.GetComponent<Image>().color = Color.white;
        }
        else
        {
            goSpriteItem.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.35f);
        }
    }

    private void SetupDurabilityBar(string metadata)
    {
        if (goDurabilityBarContainer != null)
            goDurabilityBarContainer.SetActive(false);

        if (string.IsNullOrEmpty(metadata)) return;

        float durability = (float)GdbCharacterInventoryItem.ReadMetadataIfExists(metadata, "durability", MetadataValueType.Float);
        // A negative value keeps the bar hidden, as does null or empty metadata above.
        if (durability < 0) return;

        if (goDurabilityBarContainer != null)
            goDurabilityBarContainer.SetActive(true);

        if (goDurabilityBar != null)
        {
            Image barImage = goDurabilityBar.GetComponent<Image>();
            if (barImage != null)
            {
                // Durability is read on a 0 to 100 scale: 75 becomes fill 0.75, and anything above
                // 100 fills the bar.
                float fillAmount = Mathf.Clamp01(durability / 100f);
                barImage.fillAmount = fillAmount;
            }
        }
    }

    private void OnMouseOver()
    {
        // A hidden cell ends the hover; a cell with no item yet simply shows nothing.
        if (!IsVisibleCached() || _SkChestGain == null)
        {
            if (!IsVisibleCached() && isMouseOver)
            {
                isMouseOver = false;
                OnMouseExit();
            }
            return;
        }

        // -1 means no durability. It stays so when metadata is empty, and only a value of 0 or
        // more adds a tooltip line or takes part in the rebuild test.
        float currentDurability = -1f;
        if (!string.IsNullOrEmpty(_metadata))
        {
            currentDurability = (float)GdbCharacterInventoryItem.ReadMetadataIfExists(_metadata, "durability", MetadataValueType.Float);
        }

        // Durability counts as changed only beyond 0.1, so a cached 50 is reused for 50.05 but
        // rebuilt at 50.2; a durability that drops to -1 does not force a rebuild.
        bool needsRebuild = _cachedTooltipText == ""
            || _lastCachedQuantity != _quantity
            || _lastCachedQuantityNeeded != _quantityNeeded
            || (currentDurability >= 0 && Mathf.Abs(_lastCachedDurability - currentDurability) > 0.1f);

        if (!needsRebuild && !string.IsNullOrEmpty(_cachedTooltipText))
        {
            PanelTooltip.ShowText(_cachedTooltipText);
            return;
        }

        string tooltipText = "";
        int itemSpriteId = int.Parse(_SkChestGain.Value);

        InventoryItemSetting inventoryItemSetting = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId(_SkChestGain.Type, itemSpriteId);

        string name = inventoryItemSetting != null ? inventoryItemSetting.Name.ToString() : "Unknown Item";
        tooltipText = "<b>" + name + "</b>";

        if (_quantity > 1)
        {
            tooltipText += string.Format("\nQuantity: <b>{0}</b>", _quantity);
        }

        if (_quantityNeeded > 0)
        {
            tooltipText += string.Format("\nCost: <b>{0}</b>", _quantityNeeded);

            // Both operands are ints, so the division already truncates: 7 held at a cost of 3
            // gives 2 crafts, while 2 held gives 0 and adds no note. The enclosing check keeps the
            // divisor above zero.
            int qtyPerCraft = Mathf.FloorToInt(_quantity / _quantityNeeded);
            if (qtyPerCraft > 0)
            {
                tooltipText += string.Format(" (enough for up to <b>x{0}</b> crafts)", qtyPerCraft);
            }
        }

        if (currentDurability >= 0)
        {
            // F0 rounds to whole percent, so 72.6 shows as 73%.
            tooltipText += string.Format("\nDurability: <b>{0:F0}%</b>", currentDurability);
        }

        _cachedTooltipText = tooltipText;
        _lastCachedQuantity = _quantity;
        _lastCachedQuantityNeeded = _quantityNeeded;
        _lastCachedDurability = currentDurability;

        if (!string.IsNullOrEmpty(tooltipText))
        {
            PanelTooltip.ShowText(tooltipText);
        }
    }

    private void OnMouseExit()
    {
        PanelTooltip.HideMe();
    }

    /// <summary>
    /// Hides the tooltip if this cell was hovered; OnEnable and OnDestroy do the same, so a
    /// disabled or destroyed cell leaves no tooltip up from its hover.
    /// </summary>
    private void OnDisable()
    {
        if (isMouseOver)
        {
            isMouseOver = false;
            OnMouseExit();
        }
    }

    private void OnEnable()
    {
        if (isMouseOver)
        {
            isMouseOver = false;
            OnMouseExit();
        }

        // Rebuilds the parent cache each time the cell is enabled, catching any reparenting while
        // it was disabled.
        _cacheInitialized = false;
        InitializeVisibilityCache();
        _cachedVisibility = IsVisibleCached();
        _lastVisibilityCheck = Time.realtimeSinceStartup;
    }

    private void OnDestroy()
    {
        if (isMouseOver)
        {
            isMouseOver = false;
            OnMouseExit();
        }
    }

    /// <summary>
    /// Filled by InitializeVisibilityCache; until _cacheInitialized is true, IsVisibleCached falls
    /// back to the uncached IsVisible walk.
    /// </summary>
    private PanelBase[] _cachedPanelBases;
    private CanvasGroup[] _cachedCanvasGroups;
    private bool _cacheInitialized = false;

}
