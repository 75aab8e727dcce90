/*
 * Context-action button. A click runs whatever Func<bool> was last passed to SetActionAndShow and
 * discards its result; with no callback set, a click does nothing. Start publishes this component
 * as the static Instance, so Instance is null until Start has run.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonTouchMainAction : MonoBehaviour
{
    public static ButtonTouchMainAction Instance;
    public static Sprite iconUseHand;
    public Func<bool> onTouchFunction;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        GetComponent<Button>().onClick.AddListener(() => { onTouchFunction?.Invoke(); });
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetActionAndShow(Func<bool> onTouch, Sprite icon = null)
    {
        gameObject.SetActive(true);
        onTouchFunction = onTouch;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
