using UnityEngine;

/// <summary>
/// A cell of the legacy seed panel.
/// </summary>
public class UIStackPlantSeed : MonoBehaviour
{
}
