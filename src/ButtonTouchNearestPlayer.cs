/*
 * Button that runs a swappable Func<bool> when clicked and shows a caption. Start publishes the
 * static Instance, wires up the click and then hides the object, so it stays inactive until
 * SetActionAndShow is called. That method activates the object, stores the callback and writes the
 * text into the first Text found on it or its children.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Button), typeof(Text))]
public class ButtonTouchNearestPlayer : MonoBehaviour
{
    public static ButtonTouchNearestPlayer Instance;
    public static Sprite iconUseHand;
    public Func<bool> onTouchFunction;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        GetComponent<Button>().onClick.AddListener(() => { onTouchFunction(); });
        Hide();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetActionAndShow(Func<bool> onTouch, string text = "", Sprite icon = null)
    {
        gameObject.SetActive(true);
        onTouchFunction = onTouch;
        this.GetComponentInChildren<Text>().text = text;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
