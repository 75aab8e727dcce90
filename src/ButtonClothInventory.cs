using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ButtonClothInventory : MonoBehaviour
{
    /// <summary>
    /// The only member; Setup has an empty body.
    /// </summary>
    public Image texture;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void Setup(string name)
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
