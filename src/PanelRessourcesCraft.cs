/*
 * The panel starts hidden and its open button toggles it. Two action buttons get fixed label text
 * and call Engine.Main methods when clicked.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class PanelRessourcesCraft : PanelBase
{
    public static PanelRessourcesCraft Instance;
    public GameObject goButtonOpenMe;
    public GameObject goButtonPlaceBomb;
    public GameObject goButtonRechargeEnergy;

    void Start()
    {
        // Instance is set in Start rather than Awake, so it stays null until this panel's first
        // frame.
        Instance = this;

        Hide();

        goButtonOpenMe.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            Toggle();
        });

        goButtonPlaceBomb.GetComponentInChildren<Text>().text = "50";
        goButtonPlaceBomb.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            Engine.Main.BuyBombByTechtron();
        });

        goButtonRechargeEnergy.GetComponentInChildren<Text>().text = "10";
        goButtonRechargeEnergy.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            Engine.Main.BuyRechargeEnergyByTechtron();
        });
    }

    void Update()
    {

    }
}
