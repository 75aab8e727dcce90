/*
 * Fills the registration form's gender toggles, input placeholders and register button with
 * translated text, and registers this panel on CanvasInterface at Start. The button listener added
 * here only records a register_click analytics event.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelRegister : PanelBase
{

    public GameObject goToggleGenderSecret;
    public GameObject goToggleGenderBoy;
    public GameObject goToggleGenderGirl;
    public GameObject goInputFieldUsername;
    public GameObject goInputFieldMail;
    public GameObject goInputFieldPassword;
    public GameObject goButtonRegister;

    void Start()
    {
        CanvasInterface.Instance.panelRegister = this;

        goToggleGenderSecret.GetComponentInChildren<Text>().text = Translate.Get("Secret");
        goToggleGenderBoy.GetComponentInChildren<Text>().text = Translate.Get("Boy");
        goToggleGenderGirl.GetComponentInChildren<Text>().text = Translate.Get("Girl");

        goInputFieldUsername.GetComponent<InputField>().placeholder.GetComponent<Text>().text = Translate.Get("Username");
        goInputFieldMail.GetComponent<InputField>().placeholder.GetComponent<Text>().text = Translate.Get("Mail");
        goInputFieldPassword.GetComponent<InputField>().placeholder.GetComponent<Text>().text = Translate.Get("Password");
        goButtonRegister.GetComponentInChildren<Text>().text = Translate.Get("Register");
        // AddListener appends to the button's click event, so any other listeners on the same
        // button still run alongside this one.
        goButtonRegister.GetComponent<Button>().onClick.AddListener(() =>
       {
           GameAnalytics.Record("register_click");
       });
    }

    void Update()
    {

    }
}
