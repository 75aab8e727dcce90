/*
 * Places one action button over a map object. FindOrCreate keeps a static list with one button per
 * source GameObject and can instantiate the prefab; SetActionAndShow parents it under the game UI
 * and binds a callback; OnDestroy removes it from the list. Every frame, Update moves the button
 * to the target's screen position. When the source holds a growing PlayerPlant, Update swaps the
 * action button for a progress bar showing percent and time left.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class UIMapElementActionButton : MonoBehaviour
{
	/// <summary>
	/// Looked up by gameObjectSource; entries leave only through OnDestroy.
	/// </summary>
	private static List<UIMapElementActionButton> All = new System.Collections.Generic.List<UIMapElementActionButton>();

	internal GameObject gameObjectSource;

	public GameObject gameObjectIndicatorBottom;

	public GameObject gameObjectSpriteAction;

	public GameObject gameObjectShortcutInfo;

	public GameObject gameObjectButtonAction;
	public GameObject goProgressBarContainer;
	public GameObject goProgressBar;
	public GameObject goProgressBarText;  // Optional text to show percentage

	/// <summary>
	/// Set by SetActionAndShow; while it is null, or there is no main camera, the button keeps its
	/// last position.
	/// </summary>
	private Transform target;

	private System.Func<bool> funcAction;

	/// <summary>
	/// Y of the progress bar before it was first moved to 26, restored whenever the plant stops
	/// growing or is gone.
	/// </summary>
	private float initialProgressBarY;
	private bool initialProgressBarYSet;

	private GameObject gameObjectButtonActionDuplicate;

	/// <summary>
	/// Linear search for the button bound to gameObjectTarget. Returns null when none exists and
	/// creation is off; otherwise instantiates the prefab and registers the first
	/// UIMapElementActionButton found in it.
	/// </summary>
	public static UIMapElementActionButton FindOrCreate(GameObject gameObjectTarget, bool IsAutoCreateIfNotFoundEnabled = false)
	{
		UIMapElementActionButton actionButton = All.Find((UIMapElementActionButton item) => item.gameObjectSource == gameObjectTarget);
		if (!actionButton && IsAutoCreateIfNotFoundEnabled)
		{
			actionButton = UnityEngine.Object.Instantiate(RessourcesManager.Main.UIMapElementActionButton).GetComponentInChildren<UIMapElementActionButton>();
			actionButton.gameObjectSource = gameObjectTarget;
			All.Add(actionButton);
		}
		return actionButton;
	}
	private void Start()
	{
	}
	
	private void Update(){
		RefreshPosition();
		RefreshProgressBar();

	}
	
	private void RefreshProgressBar()
	{
		if (gameObjectSource == null)
		{
			if (goProgressBarContainer != null)
				goProgressBarContainer.SetActive(false);
			return;
		}

		// Looked up every frame, so a plant added to or removed from the source takes effect on
		// the next Update.
		PlayerPlant playerPlant = gameObjectSource.GetComponentInChildren<PlayerPlant>();
		if (playerPlant == null)
		{
			if (goProgressBarContainer != null)
				goProgressBarContainer.SetActive(false);
			if (gameObjectButtonAction != null)
				gameObjectButtonAction.SetActive(true);
			if (goProgressBarText != null)
				goProgressBarText.SetActive(false);
			if (goProgressBarContainer != null && initialProgressBarYSet)
			{
				RectTransform rectTransform = goProgressBarContainer.GetComponent<RectTransform>();
				if (rectTransform != null)
				{
					Vector3 currentPos = rectTransform.localPosition;
					rectTransform.localPosition = new Vector3(currentPos.x, initialProgressBarY, currentPos.z);
				}
			}
			return;
		}

		// Store initial Y position on first update
		if (!initialProgressBarYSet && goProgressBarContainer != null)
		{
			// Records the bar's Y only once, the first time a plant is seen, before it is ever
			// moved.
			RectTransform rectTransform = goProgressBarContainer.GetComponent<RectTransform>();
			if (rectTransform != null)
			{
				initialProgressBarY = rectTransform.localPosition.y;
				initialProgressBarYSet = true;
			}
		}

		bool isGrowing = playerPlant.IsGrowing();

		// While growing, the bar sits at local Y 26 and the action button is hidden; otherwise the
		// button returns and the bar goes back to its recorded Y.
		if (isGrowing)
		{
			// Show progress bar
			if (goProgressBarContainer != null)
			{
				goProgressBarContainer.SetActive(true);
				// Move progress bar to Y=26
				RectTransform rectTransform = goProgressBarContainer.GetComponent<RectTransform>();
				if (rectTransform != null)
				{
					Vector3 currentPos = rectTransform.localPosition;
					rectTransform.localPosition = new Vector3(currentPos.x, 26f, currentPos.z);
				}
			}
			// Hide button action when growing
			if (gameObjectButtonAction != null)
				gameObjectButtonAction.SetActive(false);

			float progress = playerPlant.GetGrowthProgress();

			// Update progress bar fill
			if (goProgressBar != null)
			{
				Image progressImage = goProgressBar.GetComponent<Image>();
				if (progressImage != null)
				{
					// Image.fillAmount is clamped to 0 to 1 by Unity; the scale fallback below is
					// not clamped.
					progressImage.fillAmount = progress;
				}
				else
				{
					// Try scaling X if using RectTransform sizing
					RectTransform progressRect = goProgressBar.GetComponent<RectTransform>();
					if (progressRect != null)
					{
						progressRect.localScale = new Vector3(progress, 1f, 1f);
					}
				}
			}

			// Update progress text: show percentage and remaining time
			if (goProgressBarText != null)
			{
				goProgressBarText.SetActive(true);
				// Progress 0.456 shows as 46%, followed by the formatted remaining time.
				int progressPercent = Mathf.RoundToInt(progress * 100f);
				string remainingTime = CommonSettings.FormatTimeRemaining(playerPlant.GetRemainingSeconds());
				string displayText = $"{progressPercent}% • {remainingTime}";

				TextMeshProUGUI tmpText = goProgressBarText.GetComponent<TextMeshProUGUI>();
				if (tmpText != null)
				{
					tmpText.text = displayText;
				}
				else
				{
					// Fallback to legacy Text
					Text legacyText = goProgressBarText.GetComponent<Text>();
					if (legacyText != null)
					{
						legacyText.text = displayText;
					}
				}
			}
		}
		else
		{
			// Hide progress bar, show button action
			if (goProgressBarContainer != null)
			{
				goProgressBarContainer.SetActive(false);
				// Reset to initial Y position when not growing
				if (initialProgressBarYSet)
				{
					RectTransform rectTransform = goProgressBarContainer.GetComponent<RectTransform>();
					if (rectTransform != null)
					{
						Vector3 currentPos = rectTransform.localPosition;
						rectTransform.localPosition = new Vector3(currentPos.x, initialProgressBarY, currentPos.z);
					}
				}
			}
			if (gameObjectButtonAction != null)
				gameObjectButtonAction.SetActive(true);
			if (goProgressBarText != null)
				goProgressBarText.SetActive(false);
		}
	}
	
	
	private void RefreshPosition()
	{
		if (target == null || Camera.main == null)
		{
			return;
		}
		// Screen point of the target; the button is placed 115 pixels below it, at z 0.
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(target.position);
		Vector3 buttonPosition = new Vector3(screenPoint.x, screenPoint.y);

		if (gameObjectIndicatorBottom != null) gameObjectIndicatorBottom.SetActive(true);

		buttonPosition.y = screenPoint.y - 115f;

		if (gameObjectButtonAction != null)
		{

			// When the target is below 300 pixels from the screen bottom, the action button is
			// lifted to local Y 250; otherwise it sits at 10.9.
			if (screenPoint.y < 300f) gameObjectButtonAction.transform.localPosition = new Vector3(0f, 250f, 0f);
			else gameObjectButtonAction.transform.localPosition = new Vector3(0f, 10.9f, 0f);
		}

		transform.position = new Vector3(buttonPosition.x, buttonPosition.y, 0f);
	}
	
	/// <summary>
	/// Parents the button under PanelUIGame when one exists, resets scale and positions it at once
	/// rather than waiting for Update. The listener calls funcAction through the field, so a later
	/// call replaces the action, and its bool result is ignored.
	/// </summary>
	public void SetActionAndShow(System.Func<bool> onClickFunction, Transform transformTarget, Sprite RessourcesManager_SPRITE_ = null)
	{
		target = transformTarget;

		if (PanelUIGame.Instance != null)
			transform.SetParent(PanelUIGame.Instance.transform);
		transform.localScale = new Vector3(1f, 1f, 1f);
		
		RefreshPosition();

		funcAction = onClickFunction;

		Button button = GetComponentInChildren<Button>();
		if (button != null)
		{
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(delegate
			{
				if (funcAction != null)
				{
					funcAction();
				}
			});
		}
		if (gameObjectSpriteAction != null)
		{
			Image image = gameObjectSpriteAction.GetComponent<Image>();
			// Without a sprite argument the default hand icon is used.
			if (image != null)
				image.sprite = RessourcesManager_SPRITE_ ?? RessourcesManager.Main.SPRITE_MAKE_ACTION_HAND_CIRCLED;
		}
		
		RefreshProgressBar();
	}

	/// <summary>
	/// Runs the same listeners as a click on the first Button in the children, including the bound
	/// action.
	/// </summary>
	internal void TriggerAction()
	{
		Button button = GetComponentInChildren<Button>();
		if (button != null) button.onClick.Invoke();
	}
	
	
	internal void HideDelete()
	{
		// Destroying triggers OnDestroy, which removes this button from All.
		UnityEngine.Object.Destroy(gameObject);
	}
	
	private void OnDestroy(){
		if (gameObjectButtonActionDuplicate != null) { UnityEngine.Object.Destroy(gameObjectButtonActionDuplicate); }
		All.Remove(this);
	}
}
