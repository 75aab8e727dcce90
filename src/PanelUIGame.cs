using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// This panel is a permanent UI displayed during game, sould be hide at login screen
/// </summary>
public class PanelUIGame : MonoBehaviour
{
    public static PanelUIGame Instance;

    void Awake()
    {
        Instance = this;
    }
    void Start()
    {
    }

    void Update()
    {
    }
}
