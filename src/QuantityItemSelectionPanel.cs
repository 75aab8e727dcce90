using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class QuantityItemSelectionPanel : MonoBehaviour
{
    public static QuantityItemSelectionPanel Instance;

    public GameObject goMainContainer;
    public GameObject goQuantityInputField;
    public GameObject goConfirmButton;
    public GameObject goCancelButton;
    
    private GdbCharacterInventoryItem currentDisplayedItem;

    void Awake()
    {
        Instance = this;
        Hide();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Hide quantity selection panel
    /// </summary>
    public void Hide()
    {
        goMainContainer.SetActive(false);
    }

    /// <summary>
    /// Show panel to choose a quantity of the given inventory item
    /// </summary>
    /// <param name="item"></param>
    public void ShowWithItem(GdbCharacterInventoryItem item)
    {
        goMainContainer.SetActive(true);
        currentDisplayedItem = item;

        var quantityInputField = goQuantityInputField.GetComponentInChildren<InputField>();
        quantityInputField.text = "";

        // Set input field to numeric only
        quantityInputField.contentType = InputField.ContentType.IntegerNumber;

        // Add validation for realtime max quantity checking and enforcement
        quantityInputField.onValueChanged.RemoveAllListeners();
        quantityInputField.onValueChanged.AddListener(delegate (string value) { ValidateAndCorrectInput(); });
        
        quantityInputField.onEndEdit.RemoveAllListeners();
        quantityInputField.onEndEdit.AddListener(delegate (string value) { ValidateAndCorrectInput(); });

        var confirmButton = goConfirmButton.GetComponentInChildren<Button>();
        var cancelButton = goCancelButton.GetComponentInChildren<Button>();

        confirmButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();

        confirmButton.onClick.AddListener(() => OnConfirmButtonClicked());
        cancelButton.onClick.AddListener(() => Hide());

        // Disable confirm button initially since field is empty
        goConfirmButton.SetActive(false);

        // Focus the input field when the panel opens
        quantityInputField.ActivateInputField();
    }

    /// <summary>
    /// Validate input and enforce maximum quantity limit
    /// </summary>
    private void ValidateAndCorrectInput()
    {
        if (currentDisplayedItem == null)
        {
            goConfirmButton.SetActive(false);
            return;
        }

        var quantityInputField = goQuantityInputField.GetComponentInChildren<InputField>();
        var inputText = quantityInputField.text;

        // Handle empty input
        if (string.IsNullOrEmpty(inputText))
        {
            goConfirmButton.SetActive(false);
            return;
        }

        // Parse input and validate it's a valid number
        int inputQuantity;
        if (!int.TryParse(inputText, out inputQuantity))
        {
            goConfirmButton.SetActive(false);
            return;
        }

        int maxQuantity = currentDisplayedItem.quantity;

        // Enforce maximum quantity limit in real-time
        bool wasCorrected = false;
        if (inputQuantity > maxQuantity)
        {
            inputQuantity = maxQuantity;
            wasCorrected = true;
        }

        // Update input field with corrected value if needed
        if (wasCorrected)
        {
            quantityInputField.text = inputQuantity.ToString();
        }

        // Enable confirm button only if quantity is within valid range (1 to maxQuantity)
        if (inputQuantity > 0 && inputQuantity <= maxQuantity)
        {
            goConfirmButton.SetActive(true);
        }
        else
        {
            goConfirmButton.SetActive(false);
        }
    }

    private void OnConfirmButtonClicked()
    {
        var inputField = goQuantityInputField.GetComponentInChildren<InputField>();
        var quantity = int.Parse(inputField.text);

        Engine.Main.SendClass(new CTSManualRemoveInventoryItem()
        {
            GdbCharacterInventoryItem = new GdbCharacterInventoryItem()
            {
                type = currentDisplayedItem.type,
                sprite_id = currentDisplayedItem.sprite_id,
                quantity = quantity,
                playername = Engine.GetAccount().playername
            }
        });

        Hide();

        // Refresh inventory panel
        PanelInventory.Instance?.Refresh();
        Engine.GetAccount().RemoveInventoryItemFrontendOnly((EnumRessourcesSpriteId) currentDisplayedItem.sprite_id, quantity);
    }
}
