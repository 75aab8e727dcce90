using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using TMPro;
using System.Collections.Generic;

public class UIMapElementActionProgress : MonoBehaviour
{
    /// <summary>
    /// Key used by FindOrCreate, so there is at most one progress bar per source through that path.
    /// </summary>
    internal GameObject gameObjectSource; // NPC or element that is linked to this Element Action Progress

    public GameObject gameObjectProgressBar;
    public GameObject gameObjectProgressText;
    public GameObject gameObjectProgressIcon;
    public GameObject gameObjectIndicatorBottom;
    public GameObject gameObjectContainerProgressBar;
    public GameObject gameObjectContainerIconTools;

    private Transform target; // NPC character to follow

    private System.Func<bool> funcAction;
    private Coroutine gatherCoroutine;
    private System.Action onGatherComplete;
    private bool isGathering = false;

    private static List<UIMapElementActionProgress> All = new List<UIMapElementActionProgress>();

    public static UIMapElementActionProgress FindOrCreate(GameObject gameObjectTarget, bool IsAutoCreateIfNotFoundEnabled = false)
    {
        var result = All.Find(item => item.gameObjectSource == gameObjectTarget);

        // Unity's null check also treats a destroyed instance as missing, though OnDestroy already
        // removes it from All.
        if (!result && IsAutoCreateIfNotFoundEnabled)
        {
            var createdGameObject = Instantiate(RessourcesManager.Main.UIMapElementActionProgress);
            result = createdGameObject.GetComponentInChildren<UIMapElementActionProgress>();

            result.gameObjectSource = gameObjectTarget;

            All.Add(result);
        }

        return result;
    }

    void Start()
    {
    }

    void Update()
    {
        // target is only set by SetActionAndShow, so a new instance that has not received it
        // before its first Update destroys itself.
        if (target == null || gameObjectSource == null)
        {
            Destroy(gameObject);

            return;
        }

        RefreshPosition();
    }

    private void RefreshPosition()
    {
        // Screen-space placement: the bar sits 115 pixels below the target's screen point, e.g. a
        // target at (400,600) puts it at (400,485), with z always 0.
        Vector3 screenPosition     = Camera.main.WorldToScreenPoint(target.position);
        Vector3 barPosition        = new Vector3(screenPosition.x, screenPosition.y);

        gameObjectIndicatorBottom.SetActive(true);
        barPosition.y              = screenPosition.y - 115f;
        
        transform.position         = new Vector3(barPosition.x,barPosition.y,0);
    }

    public void SetActionAndShow(System.Func<bool> onClickFunction, Transform transformTarget, Sprite spriteToolused = null)
    {
        target = transformTarget;

        // Reparented under the game panel so screen coordinates apply, and the scale is reset to
        // undo any change the reparenting introduced.
        transform.SetParent(PanelUIGame.Instance.transform);
        transform.localScale = new Vector3(1f, 1f, 1f);

        RefreshPosition();

        if (spriteToolused != null)
        {
            gameObjectProgressIcon.SetActive(true);
            gameObjectProgressIcon.GetComponent<Image>().sprite = spriteToolused;
        } else
        {
            gameObjectProgressIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Starts a gathering progress animation with the specified duration.
    /// </summary>
    /// <param name="gatherTime">Total time in seconds for the gathering progress to complete</param>
    /// <param name="onComplete">Optional callback to execute when gathering completes</param>
    /// <param name="spriteToolused">Optional sprite to display in the tool icon</param>
    public void StartGathering(float gatherTime, System.Action onComplete, Sprite spriteToolused = null)
    {
        // Stop any existing gathering animation
        if (isGathering)
        {
            // A restart drops the previous callback, so only the latest onComplete can fire.
            StopGathering();
        }

        isGathering = true;
        onGatherComplete = onComplete;

        // Set up the tool icon if provided
        if (spriteToolused != null && gameObjectProgressIcon != null)
        {
            gameObjectProgressIcon.SetActive(true);
            gameObjectProgressIcon.GetComponent<Image>().sprite = spriteToolused;
        }
        else if (gameObjectProgressIcon != null)
        {
            gameObjectProgressIcon.SetActive(false);
        }

        // Reset progress bar to 0
        UpdateProgress(0f);

        // Stop any existing coroutine
        if (gatherCoroutine != null)
        {
            StopCoroutine(gatherCoroutine);
        }

        // Start the gathering coroutine
        gatherCoroutine = StartCoroutine(GatheringCoroutine(gatherTime));
    }

    private IEnumerator GatheringCoroutine(float gatherTime)
    {
        float elapsedTime = 0f;

        // If gatherTime is zero or negative the loop is skipped and the completion callback runs
        // synchronously inside StartGathering.
        while (elapsedTime < gatherTime)
        {
            elapsedTime += Time.deltaTime;
            // The last frame usually overshoots; for example gatherTime 2 with elapsed 2.03 gives
            // 1.015, clamped to 1.
            float progress = Mathf.Clamp01(elapsedTime / gatherTime);
            
            UpdateProgress(progress);
            
            yield return null;
        }

        // Ensure exact completion
        UpdateProgress(1f);

        // Done before the callback, which may start another gather on this bar
        isGathering = false;
        gatherCoroutine = null;

        // Call completion callback
        if (onGatherComplete != null)
        {
            onGatherComplete();
        }
    }

    private void UpdateProgress(float progress)
    {
        // Update progress bar fill amount
        if (gameObjectProgressBar != null)
        {
            var progressImage = gameObjectProgressBar.GetComponent<Image>();
            if (progressImage != null)
            {
                progressImage.fillAmount = progress;
            }
        }

        // Update progress text
        if (gameObjectProgressText != null)
        {
            // TextMeshPro is preferred; the legacy Text component is only looked up when it is
            // absent. Example: 0.456 is displayed as "46%".
            var progressText = gameObjectProgressText.GetComponent<TextMeshProUGUI>();
            if (progressText != null)
            {
                progressText.text = $"{Mathf.RoundToInt(progress * 100)}%";
            }
            else
            {
                // Try legacy Text component
                var legacyText = gameObjectProgressText.GetComponent<Text>();
                if (legacyText != null)
                {
                    legacyText.text = $"{Mathf.RoundToInt(progress * 100)}%";
                }
            }
        }
    }

    /// <summary>
    /// Stops the current gathering animation if one is active.
    /// </summary>
    public void StopGathering()
    {
        if (gatherCoroutine != null)
        {
            StopCoroutine(gatherCoroutine);
            gatherCoroutine = null;
        }
        
        isGathering = false;
        // Clearing the callback ensures a stopped gather never reports completion.
        onGatherComplete = null;
    }

    /// <summary>
    /// Called when the GameObject is destroyed. Ensures proper cleanup.
    /// </summary>
    void OnDestroy()
    {
        StopGathering();
        
        // Remove from static list
        All.Remove(this);
    }
}
