/*
 * Shows a jail countdown followed by a release button. DisplayJail starts a coroutine that counts
 * down 300 seconds on the panel text. After that, clicking the button asks CanvasInterface to free
 * the player and hides the panel. isDisplayingJail stops an ongoing countdown from being
 * restarted, and StopJail or the release click clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelSpecialMapInfo : PanelBase
{
    public GameObject goMainButtonAdaptableSize;
    public GameObject goMainText;
    Coroutine coroutineJail;
    private bool isDisplayingJail = false;

    void Start()
    {
        CanvasInterface.Instance.panelSpecialMapInfo = this;
        Hide();
    }

    void Update()
    {

    }

    public void DisplayJail()
    {
        // Calls are ignored during the countdown and while the release button waits, because the
        // flag stays true until StopJail or a release click.
        if (!isDisplayingJail)
        {
            if (coroutineJail != null) StopCoroutine(coroutineJail);
            coroutineJail = StartCoroutine(IEDisplayJail());
        }
    }

    public void StopJail()
    {
        isDisplayingJail = false;
        Hide();

        if (coroutineJail != null) StopCoroutine(coroutineJail);
    }

    IEnumerator IEDisplayJail()
    {
        isDisplayingJail = true;
        Show();

        goMainButtonAdaptableSize.SetActive(false);

        int secondsToWait = 300;
        // The shown number falls from 300 to 1, one step per second. WaitForSecondsRealtime keeps
        // counting even when Time.timeScale is zero.
        for (int t = 0; t < secondsToWait; t++)
        {
            if (goMainText) goMainText.GetComponentInChildren<Text>().text = string.Format(Translate.Get("You are in jail, you must wait here for {0} seconds before making a release request."), secondsToWait - t);
            yield return new WaitForSecondsRealtime(1f);
        }

        // The name is read before the listener is created, so the release request uses the player
        // name at that moment.
        string username = Engine.GetAccount().playername;
        if (goMainText) goMainText.GetComponentInChildren<Text>().text = Translate.Get("You can now make a release request.");
        if (goMainButtonAdaptableSize)
        {
            goMainButtonAdaptableSize.SetActive(true);
            goMainButtonAdaptableSize.GetComponentInChildren<Text>().text = Translate.Get("Release");
            goMainButtonAdaptableSize.GetComponent<Button>().onClick.RemoveAllListeners(); // one request a click, however often jailed
            goMainButtonAdaptableSize.GetComponent<Button>().onClick.AddListener(() =>
            {
                CanvasInterface.Instance.FreeSomeone(username);
                goMainButtonAdaptableSize.SetActive(false);
                Hide();
                isDisplayingJail = false;
            });
        }
    }
}
