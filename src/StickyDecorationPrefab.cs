using UnityEngine;

/// <summary>
/// Composant pour les sticky decorations placées sur le terrain.
/// Gère le drag and drop et la validation de position.
/// </summary>
public class StickyDecorationPrefab : MonoBehaviour
{
    public GameObject goStickyDecoration;
    public GameObject goConfirmPositionButton;
    public GameObject goRotateButton;
    public GameObject goIndicator;
    public GameObject goMoveButton;

    private string decorationId;
    private int spriteId;
    private string username;
    private System.DateTime? placedDate;
    private bool isDragEnabled = false;
    private bool isDragging = false;
    private Vector3 offset;
    private Camera mainCamera;
    private Collider2D myCollider;
    private bool isRotateButtonPressed = false;
    private bool isEditorEnabled;
    private float lastRotationTime = 0f;
    private float buttonPressStartTime = 0f;
    private bool hasRotatedWhileHeld = false;
    private const float ROTATION_INTERVAL = 0.1f; // Rotation toutes les 0.1 secondes quand maintenu
    private const float MIN_CLICK_TIME = 0.1f; // Temps minimum pour considérer un clic
    private const float ROTATION_AMOUNT_CLICK = 45f; // Rotation d'un clic court (en degrés)
    private const float ROTATION_AMOUNT_HOLD = 9f; // Rotation continue (en degrés par intervalle)

    private bool isMouseOver = false;

    private void Start()
    {
        // S'assurer qu'on trouve la caméra correcte (y compris dans le dungeon)
        mainCamera = Camera.main;
        if (mainCamera == null)
        {
            mainCamera = FindFirstObjectByType<Camera>();
        }

        // Chercher le collider sur cet objet ou ses enfants
        myCollider = GetComponent<Collider2D>();
        if (myCollider == null)
        {
            myCollider = GetComponentInChildren<Collider2D>();
        }

        // Vérifier que le collider est bien activé
        if (myCollider == null)
        {
            Debug.LogWarning($"StickyDecorationPrefab: Aucun Collider2D trouvé! Le drag and drop ne fonctionnera pas. Ajoutez un PolygonCollider2D ou BoxCollider2D.");
        }
        else if (!myCollider.enabled)
        {
            Debug.LogWarning($"StickyDecorationPrefab: Le Collider2D est désactivé! Le drag and drop ne fonctionnera pas.");
        }
        else
        {
            Debug.Log($"StickyDecorationPrefab: Collider2D trouvé et activé: {myCollider.GetType().Name}");
        }

        // Configurer les boutons UI pour long press
        // Utiliser EventTrigger pour capturer PointerDown/PointerUp
        if (goRotateButton != null && goRotateButton.GetComponentInChildren<UnityEngine.UI.Button>() != null)
        {
            UnityEngine.EventSystems.EventTrigger eventTrigger = goRotateButton.GetComponent<UnityEngine.EventSystems.EventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = goRotateButton.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            }

            // PointerDown
            UnityEngine.EventSystems.EventTrigger.Entry pointerDownEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
            pointerDownEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
            pointerDownEntry.callback.AddListener((data) => { OnRotateButtonDown(); });
            eventTrigger.triggers.Add(pointerDownEntry);

            // PointerUp
            UnityEngine.EventSystems.EventTrigger.Entry pointerUpEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
            pointerUpEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;
            pointerUpEntry.callback.AddListener((data) => { OnRotateButtonUp(); });
            eventTrigger.triggers.Add(pointerUpEntry);

            // PointerExit (si la souris sort du bouton)
            UnityEngine.EventSystems.EventTrigger.Entry pointerExitEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
            pointerExitEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerExit;
            pointerExitEntry.callback.AddListener((data) => { OnRotateButtonUp(); });
            eventTrigger.triggers.Add(pointerExitEntry);
        }

        if (goConfirmPositionButton != null)
        {
            UnityEngine.UI.Button confirmButton = goConfirmPositionButton.GetComponentInChildren<UnityEngine.UI.Button>();
            if (confirmButton != null)
            {
                confirmButton.onClick.AddListener(() => OnConfirmPositionButtonClicked());
            }
        }

        // Configurer le bouton Move
        if (goMoveButton != null)
        {
            UnityEngine.EventSystems.EventTrigger moveEventTrigger = goMoveButton.GetComponent<UnityEngine.EventSystems.EventTrigger>();
            if (moveEventTrigger == null)
            {
                moveEventTrigger = goMoveButton.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            }

            // PointerDown
            UnityEngine.EventSystems.EventTrigger.Entry moveDownEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
            moveDownEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
            moveDownEntry.callback.AddListener((data) => { OnMoveButtonDown(); });
            moveEventTrigger.triggers.Add(moveDownEntry);

            // PointerUp
            UnityEngine.EventSystems.EventTrigger.Entry moveUpEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
            moveUpEntry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;
            moveUpEntry.callback.AddListener((data) => { OnMoveButtonUp(); });
            moveEventTrigger.triggers.Add(moveUpEntry);
        }
    }
    public void SetEditorModeEnabled(bool isEditorEnabled)
    {
        this.isEditorEnabled = isEditorEnabled;
        if (isEditorEnabled)
        {
            // Rendre visibles les colliders des autres décorations collantes et inactives
            StickyDecorationCollider.ShowAllStickyDecorationColliders(true);

            goConfirmPositionButton.SetActive(true);
            goRotateButton.SetActive(true);
            goIndicator.SetActive(true);
            if (goMoveButton != null)
            {
                goMoveButton.SetActive(true);
            }
            SetDragEnabled(true);
        }
        else
        {
            // Cacher les colliders des autres décorations collantes
            StickyDecorationCollider.ShowAllStickyDecorationColliders(false);

            goConfirmPositionButton.SetActive(false);
            goRotateButton.SetActive(false);
            goIndicator.SetActive(false);
            if (goMoveButton != null)
            {
                goMoveButton.SetActive(false);
            }
            SetDragEnabled(false);
        }
    }

    /// <summary>
    /// Initialise la stickyDecoration avec ses données.
    /// </summary>
    public void Setup(string id, int spriteId, float x, float y, string username, float rotation = 0f, System.DateTime? placedDate = null)
    {
        this.decorationId = id;
        decorationId = CTSCharacterPlaceStickyDecoration.GeneratePredictableUuidFromData(new CTSCharacterPlaceStickyDecoration()
        {
            spriteId = spriteId,
            x = x,
            y = y,
            username = username,
            rotation = rotation
        });
        this.spriteId = spriteId;
        this.username = username;
        this.placedDate = placedDate ?? System.DateTime.UtcNow;

        // Positionner l'objet selon les coordonnées
        transform.position = new Vector3(x, y, 0f);

        // Appliquer la rotation (sur goStickyDecoration si présent, sinon sur le transform principal)
        if (goStickyDecoration != null)
        {
            goStickyDecoration.transform.rotation = Quaternion.Euler(0f, 0f, rotation);
        }
        else
        {
            transform.rotation = Quaternion.Euler(0f, 0f, rotation);
        }

        // Trouver le sprite via le sprite atlas
        if (goStickyDecoration != null)
        {
            SpriteRenderer spriteRenderer = goStickyDecoration.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                Sprite sprite = InventoryItemsManager.GetSpriteByTypeAndItemId("resource", spriteId);
                if (sprite != null)
                {
                    spriteRenderer.sprite = sprite;
                }
                else
                {
                    Debug.LogWarning($"StickyDecorationPrefab: Could not find sprite for decoration type 'decoration' with sprite ID {spriteId}");
                }
            }
            else
            {
                Debug.LogWarning("StickyDecorationPrefab: goStickyDecoration does not have a SpriteRenderer component");
            }
        }
        else
        {
            Debug.LogWarning("StickyDecorationPrefab: goStickyDecoration is not assigned");
        }
    }

    /// <summary>
    /// Retourne l'ID de la décoration.
    /// </summary>
    public string GetDecorationId()
    {
        return decorationId;
    }

    /// <summary>
    /// Retourne le sprite ID.
    /// </summary>
    public int GetSpriteId()
    {
        return spriteId;
    }

    /// <summary>
    /// Retourne le username.
    /// </summary>
    public string GetUsername()
    {
        return username;
    }

    private void OnMouseOver()
    {
        if (!string.IsNullOrEmpty(username))
        {
            string tooltipText = $"Placed by <b>{username}</b>";
            if (placedDate.HasValue)
            {
                string dateTimeStr = placedDate.Value.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
                tooltipText += $"\non <b>{dateTimeStr}</b>";
            }
            PanelTooltip.ShowText(tooltipText);
        }
    }

    private void OnMouseExit()
    {
        PanelTooltip.HideMe();
    }

    private void OnDisable()
    {
        // Si l'objet est désactivé pendant qu'il est survolé, cacher le tooltip
        if (isMouseOver)
        {
            isMouseOver = false;
            OnMouseExit();
        }
    }

    private void OnDestroy()
    {
        // Si l'objet est détruit pendant qu'il est survolé, cacher le tooltip
        if (isMouseOver)
        {
            isMouseOver = false;
            OnMouseExit();
        }
    }

    /// <summary>
    /// Active ou désactive le drag and drop pour cette décoration.
    /// </summary>
    public void SetDragEnabled(bool enabled)
    {
        isDragEnabled = enabled;
        // Log pour déboguer
        Debug.Log($"StickyDecorationPrefab: SetDragEnabled({enabled})");

        // Vérifier que le collider est toujours activé
        Collider2D col = GetComponent<Collider2D>();
        if (col == null)
        {
            col = GetComponentInChildren<Collider2D>();
        }
        if (enabled && col == null)
        {
            Debug.LogError($"StickyDecorationPrefab: SetDragEnabled(true) mais aucun Collider2D trouvé! Le drag ne fonctionnera pas.");
        }
    }

    /// <summary>
    /// Replace la décoration sur le point le plus proche à l'intérieur d'un collider.
    /// </summary>
    private void SnapToClosestCollider()
    {
        Vector2 correctedPosition = StickyDecorationCollider.GetClosestPointInsideAnyCollider(new Vector2(transform.position.x, transform.position.y));
        transform.position = new Vector3(correctedPosition.x, correctedPosition.y, transform.position.z);
    }

    private void BeginDragFromMouse()
    {
        if (!isDragEnabled || isDragging || mainCamera == null)
            return;

        isDragging = true;

        // Calculer l'offset entre la position de la souris et la position de l'objet
        float distanceToCamera = Mathf.Abs(mainCamera.transform.position.z - transform.position.z);
        if (distanceToCamera == 0)
        {
            // Si l'objet est au même z que la caméra, utiliser une distance par défaut
            distanceToCamera = 10f;
        }

        Vector3 mousePos = mainCamera.ScreenToWorldPoint(new Vector3(
            Input.mousePosition.x,
            Input.mousePosition.y,
            distanceToCamera
        ));
        mousePos.z = transform.position.z;
        offset = transform.position - mousePos;

        Debug.Log($"StickyDecorationPrefab: Drag started. Offset: {offset}");
    }

    private void ContinueDragFromMouse()
    {
        if (!isDragEnabled || !isDragging || mainCamera == null)
            return;

        // Convertir la position de la souris en position mondiale
        // Utiliser la distance Z entre la caméra et l'objet
        float distanceToCamera = Mathf.Abs(mainCamera.transform.position.z - transform.position.z);
        if (distanceToCamera == 0)
        {
            distanceToCamera = 10f; // Distance par défaut
        }

        Vector3 mousePos = mainCamera.ScreenToWorldPoint(new Vector3(
            Input.mousePosition.x,
            Input.mousePosition.y,
            distanceToCamera
        ));
        mousePos.z = transform.position.z;

        // Nouvelle position avec offset pour éviter que l'objet saute
        Vector3 newPosition = mousePos + offset;
        transform.position = newPosition;
    }

    private void EndDrag()
    {
        if (!isDragging)
            return;

        isDragging = false;

        SnapToClosestCollider();
        Debug.Log($"StickyDecorationPrefab: Drag ended");
    }

    private void OnMouseDown()
    {
        Debug.Log($"StickyDecorationPrefab OnMouseDown - isDragEnabled: {isDragEnabled}, isDragging: {isDragging}");
        BeginDragFromMouse();
    }

    private void OnMouseDrag()
    {
        ContinueDragFromMouse();
    }

    private void OnMouseUp()
    {
        EndDrag();
    }

    /// <summary>
    /// Alternative: utiliser Update pour détecter les clics si OnMouseDown ne fonctionne pas
    /// </summary>
    private void Update()
    {
        // Détection du hover manuelle si OnMouseOver/OnMouseExit ne fonctionnent pas correctement
        if (myCollider != null && myCollider.enabled && mainCamera != null)
        {
            Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(new Vector3(
                Input.mousePosition.x,
                Input.mousePosition.y,
                mainCamera.nearClipPlane
            ));
            mouseWorldPos.z = 0;

            bool isOver = myCollider.OverlapPoint(mouseWorldPos);
            if (isOver && !isMouseOver)
            {
                isMouseOver = true;
                OnMouseOver();
            }
            else if (!isOver && isMouseOver)
            {
                isMouseOver = false;
                OnMouseExit();
            }
            else if (isOver && isMouseOver)
            {
                // Continuer à afficher le tooltip si on reste dessus
                OnMouseOver();
            }
        }

        // Alternative: démarrage du drag via Update si OnMouseDown ne fonctionne pas
        if (isDragEnabled && !isDragging && Input.GetMouseButtonDown(0))
        {
            if (myCollider != null && myCollider.enabled)
            {
                Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(new Vector3(
                    Input.mousePosition.x,
                    Input.mousePosition.y,
                    mainCamera.nearClipPlane
                ));
                mouseWorldPos.z = 0;

                if (myCollider.OverlapPoint(mouseWorldPos))
                {
                    Debug.Log($"StickyDecorationPrefab: Click détecté via Update() - démarrage du drag");
                    BeginDragFromMouse();
                }
            }
        }

        // Gérer le drag continu via Update si OnMouseDrag ne fonctionne pas
        if (isDragEnabled && isDragging && Input.GetMouseButton(0))
        {
            if (mainCamera != null)
            {
                ContinueDragFromMouse();
            }
        }

        // Arrêter le drag si le bouton de la souris est relâché
        if (isDragging && Input.GetMouseButtonUp(0))
        {
            EndDrag();
        }

        // Gérer la rotation continue si le bouton est maintenu
        if (isRotateButtonPressed)
        {
            float currentTime = Time.time;
            if (currentTime - lastRotationTime >= ROTATION_INTERVAL)
            {
                RotateDecoration(ROTATION_AMOUNT_HOLD);
                hasRotatedWhileHeld = true;
                lastRotationTime = currentTime;
            }
        }
    }

    /// <summary>
    /// Appelé quand le bouton de rotation est appuyé (début du long press).
    /// </summary>
    private void OnRotateButtonDown()
    {
        isRotateButtonPressed = true;
        hasRotatedWhileHeld = false;
        buttonPressStartTime = Time.time;
        lastRotationTime = Time.time; // Initialiser pour éviter une rotation immédiate
    }

    /// <summary>
    /// Appelé quand le bouton de rotation est relâché (fin du long press).
    /// </summary>
    private void OnRotateButtonUp()
    {
        if (!isRotateButtonPressed) return; // a pointer exit after the release: the press is over
        isRotateButtonPressed = false;

        // Si l'utilisateur n'a pas fait de rotation continue, c'est un clic court
        float buttonHoldDuration = Time.time - buttonPressStartTime;
        if (!hasRotatedWhileHeld && buttonHoldDuration < MIN_CLICK_TIME)
        {
            // C'est un clic court : rotation de 45°
            RotateDecoration(ROTATION_AMOUNT_CLICK);
        }
    }

    /// <summary>
    /// Appelé quand le bouton de déplacement est appuyé (début du drag).
    /// </summary>
    private void OnMoveButtonDown()
    {
        BeginDragFromMouse();
    }

    /// <summary>
    /// Appelé quand le bouton de déplacement est relâché (fin du drag).
    /// </summary>
    private void OnMoveButtonUp()
    {
        EndDrag();
    }

    /// <summary>
    /// Rotation de la décoration sur l'axe Z.
    /// </summary>
    /// <param name="rotationAmount">Montant de rotation en degrés</param>
    private void RotateDecoration(float rotationAmount)
    {
        // Si goStickyDecoration existe, faire la rotation dessus, sinon sur le transform principal
        if (goStickyDecoration != null)
        {
            goStickyDecoration.transform.Rotate(0, 0, rotationAmount);
        }
        else
        {
            transform.Rotate(0, 0, rotationAmount);
        }
    }

    /// <summary>
    /// Appelé quand le bouton de confirmation est cliqué.
    /// Envoie le message CTSCharacterPlaceStickyDecoration et désactive le drag.
    /// </summary>
    private void OnConfirmPositionButtonClicked()
    {
        // Récupérer la position actuelle
        float currentX = transform.position.x;
        float currentY = transform.position.y;

        // Récupérer la rotation actuelle depuis goStickyDecoration
        float currentRotation = 0f;
        if (goStickyDecoration != null)
        {
            currentRotation = goStickyDecoration.transform.eulerAngles.z;
        }
        else
        {
            currentRotation = transform.eulerAngles.z;
        }

        Engine.Main.SendClass(new CTSCharacterPlaceStickyDecoration()
        {
            spriteId = spriteId,
            x = currentX,
            y = currentY,
            rotation = currentRotation,
            username = username
        });

        // Désactiver le mode editor
        SetEditorModeEnabled(false);

        // Détruire l'objet après l'envoi du message
        Destroy(gameObject);
    }

    /// <summary>
    /// Crée un nouveau sticky decoration à partir du prefab.
    /// </summary>
    public static GameObject CreateStickyDecoration(string decorationId, int spriteId, float x, float y, string username = "", float rotation = 0f, System.DateTime? placedDate = null)
    {
        if (RessourcesManager.Main.StickyDecorationPrefab == null)
        {
            Debug.LogWarning("StickyDecorationPrefab is not assigned in RessourcesManager");
            return null;
        }

        GameObject stickyDecorationObj = Instantiate(RessourcesManager.Main.StickyDecorationPrefab);
        StickyDecorationPrefab stickyDecorationScript = stickyDecorationObj.GetComponentInChildren<StickyDecorationPrefab>();

        if (stickyDecorationScript != null)
        {
            stickyDecorationScript.Setup(decorationId, spriteId, x, y, username, rotation, placedDate);
            stickyDecorationScript.SetEditorModeEnabled(false);
        }
        else
        {
            Debug.LogWarning("StickyDecorationPrefab component not found on instantiated prefab");
            Destroy(stickyDecorationObj);
        }

        return stickyDecorationObj;
    }

    /// <summary>
    /// Supprime un sticky decoration par son ID.
    /// </summary>
    public static void RemoveStickyDecoration(string decorationId)
    {
        StickyDecorationPrefab[] allStickyDecorations = FindObjectsByType<StickyDecorationPrefab>();

        foreach (StickyDecorationPrefab stickyDecoration in allStickyDecorations)
        {
            if (stickyDecoration.GetDecorationId() == decorationId)
            {
                Destroy(stickyDecoration.gameObject);
                break;
            }
        }
    }
}
