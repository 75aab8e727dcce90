/*
 * Holds the scene's per-resource plant sprite settings and applies plant seeds received for
 * interactive decors. Awake publishes the instance in the static Main. GetPlantSpritesSetting
 * returns the first entry whose ResourcesSpriteId matches. The static SetInteractiveDecorsInRoom
 * looks up each decor by its IDSID and passes its sprite id, plant time and username to that
 * object's PlayerPlant.
 */
using PRILETEC.Worlds;
using System.Collections.Generic;
using UnityEngine;

public class PlantsManager : MonoBehaviour
{
    public static PlantsManager Main;
    public List<PlantSpritesSetting> plants;

    private void Awake()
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

    public PlantSpritesSetting GetPlantSpritesSetting(EnumRessourcesSpriteId itemId)
    {
        // List.Find returns null when no entry has this id, so callers get null for unconfigured
        // plants.
        return plants.Find(v => v.ResourcesSpriteId == itemId);
    }
    internal static void SetInteractiveDecorsInRoom(STCDecors_PlantSeedOnInteractiveDecor[] interactiveDecors)
    {
        if (interactiveDecors == null)
        {
            return;
        }
        foreach (var seedPlant in interactiveDecors)
        {
            var plant = InteractiveDecorSID.Find(seedPlant.IDSID)?.gameObject;
            if (plant != null)
            {
                plant.GetComponent<PlayerPlant>()
                    .Setup(seedPlant.RessourceSpriteId, seedPlant.PlantedAt, seedPlant.Username);
            }
        }

    }
}
[System.Serializable]
public class PlantSpritesSetting
{
    public EnumRessourcesSpriteId ResourcesSpriteId;
    public List<PlantStepSetting> Steps;

    internal PlantStepSetting GetLastStep()
    {
        // Throws when Steps is empty, because the index becomes -1.
        return Steps[Steps.Count - 1];
    }
}
[System.Serializable]
public class PlantStepSetting
{
    public Sprite Sprite;

}
