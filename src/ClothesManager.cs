/*
 * Holds emotion and clothing sprites assigned in the Unity inspector. It exposes itself through
 * the static Main, set in Awake, so other code can look up a clothing sprite by type and index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClothesManager : MonoBehaviour
{
    public List<Sprite> spritesEmotions;
    public Sprite baseEmotion;
    public Sprite laughEmotion;
    public Sprite astonishedEmotion;
    public Sprite angryEmotion;
    public Sprite devilEmotion;
    public Sprite loveEmotion;
    public Sprite cryEmotion;
    public Sprite cuteEmotion;
    public Sprite sleepEmotion;
    public Sprite embarassedEmotion;
    public Sprite shyEmotion;
    public Sprite xdEmotion;

    public Sprite circleColorSelector;

    public List<ClothTypeSetting> clothesTypes;

    /// <summary>
    /// Points at whichever instance ran Awake last; null before any has.
    /// </summary>
    public static ClothesManager Main;
    void Awake()
    {
        Main = this;
    }

    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Takes the first setting whose type matches and indexes its list. A missing type or an
    /// out-of-range index throws, and the exception is caught, logged and turned into a null
    /// result.
    /// </summary>
    public Sprite getClothSpriteById(EnumClothType enumClothType, int indexId)
    {
        try
        {
            return clothesTypes.Find(t => t.ClothType == enumClothType).clothes[indexId];
        }catch{
            Debug.Log("Missing cloth ID:");
            Debug.Log(enumClothType);
            Debug.Log(indexId);
            return null;
        }       
    }
}

/// <summary>
/// Serializable so Unity can show and save these type-and-sprites pairs in the clothesTypes list.
/// </summary>
[System.Serializable]
public class ClothTypeSetting
{
    public EnumClothType ClothType;
    public List<Sprite> clothes;
}
