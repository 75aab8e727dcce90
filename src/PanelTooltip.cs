/*
 * Shows a translated tooltip that follows the mouse. ShowText fills and shows the panel only when
 * it is hidden and the text is not blank. Update moves it every frame while it is visible. It
 * plays no sound on show and is left out of panel analytics.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

public class PanelTooltip : PanelBase
{
    public static PanelTooltip Instance;
    public GameObject goText;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
        Hide();
    }

    protected override bool ShouldPlaySfxOnShow() => false;

    protected override bool TrackPanelAnalytics => false;


    void Start()
    {
    }

    void Update()
    {
        if (!IsHidden())
        {
            float sizeY = goText.transform.GetComponent<RectTransform>().rect.height;
            float sizeX = goText.transform.GetComponent<RectTransform>().rect.width;
            Vector3 mousePos = Input.mousePosition;
            // The panel sits 100 to the right of the cursor and 90 below it. If it would pass the
            // right edge, it moves left by the text width: with a 1920 screen, a 300-wide text and
            // mouse x 1700, 1800 > 1620, so x becomes 1500.
            mousePos.x += 100;
            mousePos.y += -90;


            if (mousePos.x > Screen.width - sizeX) mousePos.x += -sizeX;

            // Top corner
            float HeightSizeMouse = Screen.height - sizeY;
            // Keeps the panel's y at most one text height below the top of the screen.
            if (mousePos.y > HeightSizeMouse) mousePos.y = HeightSizeMouse;

            // Bottom corner
            HeightSizeMouse = sizeY + 50;
            if (mousePos.y < sizeY) mousePos.y = HeightSizeMouse + 50;

            transform.position = mousePos;
        }
    }


    public static void ShowText(string text)
    {
        // text.Trim() throws on null text. Update is called directly so the panel is positioned
        // before it is first drawn.
        if (Instance && Instance.IsHidden() && !string.IsNullOrEmpty(text.Trim()))
        {
            Instance.goText.GetComponent<TextMeshProUGUI>().text = Translate.Get(text);
            Instance.Show();
            Instance.Update();
        }
    }

    public static void HideMe()
    {
        if (Instance && !Instance.IsHidden())
        {
            Instance.Hide();
        }
    }
}
