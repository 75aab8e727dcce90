/*
 * Shows the player's techtron amount at the top of the screen and pulses it each time the amount
 * is set.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PanelTop : PanelBase
{
    public GameObject goTechtronAmount;

    protected override void Awake()
    {
        base.Awake();
        CanvasInterface.Instance.panelTop = this;
        Hide();
    }

    void Start()
    {
    }

    void Update()
    {

    }

    internal void SetTechtron(int techtron)
    {
        if (goTechtronAmount && goTechtronAmount.GetComponentInChildren<TextMeshProUGUI>())
        {
            goTechtronAmount.GetComponentInChildren<TextMeshProUGUI>().text = techtron.ToString();
        }

        // The pulse runs even if no text was found. It scales up to 1.3 over 0.05 s, waits 0.1 s,
        // then scales back to 1 over 0.05 s.
        StartCoroutine(IAnimTechtronChange());
    }

    IEnumerator IAnimTechtronChange()
    {
        LeanTween.scale(goTechtronAmount, new Vector3(1.3f, 1.3f, 1f), 0.05f);
        yield return new WaitForSeconds(0.1f);
        LeanTween.scale(goTechtronAmount, new Vector3(1f, 1f, 1f), 0.05f);
    }
}
