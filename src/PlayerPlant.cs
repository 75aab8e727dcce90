/*
 * A planting slot. Setup fills it from a seed id, a planting time string and an owner, and
 * HarvestOrResetFrontendOnly empties it locally. Every frame, Update redraws the growth sprite and
 * picks the nearby action: planting for an empty slot, harvesting for a grown one. Growth comes
 * from the seconds elapsed since planting compared with the seed's TotalTimeToGrowInSeconds, and
 * each query method recomputes it. Harvest and plant messages carry the slot's
 * InteractiveDecorSID.
 */
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(InteractiveDecorSID))]
public class PlayerPlant : MonoBehaviour
{
    public GameObject goMenuBar;
    public GameObject goOnOver;
    public GameObject goSelected;

    public GameObject goSpritePlant;
    public GameObject goSpriteDirt;

    string ownerName;
    bool isSlotTaken;
    DateTime plantedAtDateTimeUTC;

    private EnumRessourcesSpriteId seedRessourceId = EnumRessourcesSpriteId.NONE;

    void Start()
    {
        // Both start hidden; RefreshSprite shows the plant once the slot is taken.
        goMenuBar.SetActive(false);
        goSpritePlant.SetActive(false);
    }

    void Update()
    {
        RefreshSprite();

        // Logique principale des boutons
        double secondsElapsed = CommonUtility.CalculateSecondsFromNowUTCAndDateTime(plantedAtDateTimeUTC);
        CommonPlantsSeedsSettings.PlantExtraSetting plantExtraSetting = CommonPlantsSeedsSettings.GetPlantExtraSetting(seedRessourceId);

        bool isEmpty = true;
        bool isHarvestable = false;
        bool isGrowing = false;

        // With TotalTimeToGrowInSeconds of 100, the slot is harvestable from 100 elapsed seconds
        // on.
        if (secondsElapsed > 0 && plantExtraSetting != null && secondsElapsed >= plantExtraSetting.TotalTimeToGrowInSeconds)
        {
            isHarvestable = true;
        }

        isEmpty = !isSlotTaken;
        isGrowing = isSlotTaken && !isHarvestable;

        // An empty slot offers TryPlant with the seed sprite and a grown one offers TryHarvest
        // with the hand sprite. A growing one gets neither.
        System.Func<bool> actionCallback = isEmpty ? TryPlant : (isHarvestable ? TryHarvest : null);
        Sprite sprite = isEmpty ? RessourcesManager.Main.SPRITE_SEED : (isHarvestable ? RessourcesManager.Main.SPRITE_MAKE_ACTION_HAND_CIRCLED : null);

        // The visibility flag is true in every state, because a slot is empty or taken, and a
        // taken one is harvestable or growing. A growing slot therefore shows the button with a
        // null callback and sprite.
        Engine.DisplayActionButtonIfNearby(gameObject, transform, 0.5f, isEmpty || isHarvestable || isGrowing, actionCallback, sprite);
    }

    public bool IsGrowing()
    {
        // Unlike Update, which counts a taken slot with unknown seed settings as growing, this
        // returns false for it.
        if (!isSlotTaken) return false;
        double secondsElapsed = CommonUtility.CalculateSecondsFromNowUTCAndDateTime(plantedAtDateTimeUTC);
        CommonPlantsSeedsSettings.PlantExtraSetting plantExtraSetting = CommonPlantsSeedsSettings.GetPlantExtraSetting(seedRessourceId);
        
        // Si on a pas les infos de la seed, on la considère pas en pousse
        if (plantExtraSetting == null || secondsElapsed <= 0) return false;
        
        // Considéré en pousse si le temps écoulé est inférieur au total nécessaire
        return secondsElapsed < plantExtraSetting.TotalTimeToGrowInSeconds;
    }

    public float GetGrowthProgress()
    {
        if (!isSlotTaken) return 0f;
        double secondsElapsed = CommonUtility.CalculateSecondsFromNowUTCAndDateTime(plantedAtDateTimeUTC);
        CommonPlantsSeedsSettings.PlantExtraSetting plantExtraSetting = CommonPlantsSeedsSettings.GetPlantExtraSetting(seedRessourceId);
        
        if (plantExtraSetting == null || secondsElapsed <= 0) return 0f;
        
        // Entre 0 et 1, avec 1 = pleinement grandi (récoltable)
        if (secondsElapsed >= plantExtraSetting.TotalTimeToGrowInSeconds) return 1f;
        // Progress is linear, e.g. 25 of 100 seconds gives 0.25.
        return (float)(secondsElapsed / plantExtraSetting.TotalTimeToGrowInSeconds);
    }

    public int GetRemainingSeconds()
    {
        if (!isSlotTaken) return 0;
        double secondsElapsed = CommonUtility.CalculateSecondsFromNowUTCAndDateTime(plantedAtDateTimeUTC);
        CommonPlantsSeedsSettings.PlantExtraSetting plantExtraSetting = CommonPlantsSeedsSettings.GetPlantExtraSetting(seedRessourceId);
        
        if (plantExtraSetting == null || secondsElapsed <= 0) return 0;
        if (secondsElapsed >= plantExtraSetting.TotalTimeToGrowInSeconds) return 0;
        
        double remaining = plantExtraSetting.TotalTimeToGrowInSeconds - secondsElapsed;
        // Rounding up keeps partial seconds visible: 0.2 seconds left reports 1.
        return Math.Max(0, (int)Math.Ceiling(remaining));
    }

    public void HarvestOrResetFrontendOnly()
    {
        // Only local state changes and no message is sent. The sprite is hidden here because
        // RefreshSprite returns early for an empty slot and would leave it shown.
        isSlotTaken = false;
        ownerName = null;
        plantedAtDateTimeUTC = DateTime.UtcNow;
        seedRessourceId = EnumRessourcesSpriteId.NONE;
        goSpritePlant.SetActive(false);
    }

    bool TryHarvest()
    {
        if (!Engine.Main.IsMyPlayerGuestAndTriggerRestrictedFlowIfTrue())
        {
            // The ?. access yields a null IDSID if the InteractiveDecorSID component is absent.
            Engine.Main.SendClass(new CTSDecors_TryHarvestInteractiveDecor()
            {
                IDSID = GetComponent<InteractiveDecorSID>()?.IDSID
            });
            return true;
        }

        return false;
    }

    bool TryPlant()
    {
        if (!Engine.Main.IsMyPlayerGuestAndTriggerRestrictedFlowIfTrue())
        {
            // Only opens the seed picker for this slot; no message is sent here.
            PanelSeedSelection.Instance.OpenForSelection(gameObject);
            return true;
        }

        return false;
    }

    public void RefreshSprite()
    {
        if (!isSlotTaken) return;

        // plantSprites is dereferenced below without a check, so a seed reaching this point needs
        // a sprites setting.
        PlantSpritesSetting plantSprites = PlantsManager.Main.GetPlantSpritesSetting(seedRessourceId);

        double timeElapsed = CommonUtility.CalculateSecondsFromNowUTCAndDateTime(plantedAtDateTimeUTC);

        CommonPlantsSeedsSettings.PlantExtraSetting extraSetting = CommonPlantsSeedsSettings.GetPlantExtraSetting(seedRessourceId);
        // Without the seed's settings there is no grow time to draw by; Update keeps such a slot growing.
        if (extraSetting == null) return;
        int totalSteps = plantSprites.Steps.Count;
        double totalGrowthTime = extraSetting.TotalTimeToGrowInSeconds;
        // Growth time is split evenly among the sprite steps; e.g. 100 seconds over 4 steps gives
        // 25 seconds each.
        double timePerStep = totalGrowthTime / totalSteps;

        Sprite currentStepSprite = null;
        int currentStepIndex = totalSteps;

        // Calculer le stepIndex en prenant soin à ne pas dépasser l'index du dernier step
        for (int i = totalSteps; i >= 1; i--)
        {
            // The loop walks down from the last step and keeps the first threshold already passed.
            // At 60 of 100 seconds with 4 steps, 100 and 75 fail and 50 passes, giving step 2 and
            // Steps[1]. Step 1 is the fallback before 25 seconds, and with zero steps the sprite
            // stays null.
            var timeThresholdForStep = timePerStep * i;
            if (timeElapsed >= timeThresholdForStep || i == 1)
            {
                currentStepSprite = plantSprites.Steps[i - 1].Sprite;
                currentStepIndex = i;
                break;  // On arrête dès qu'on trouve le bon step
            }
        }

        var stepEndTime = timePerStep * (currentStepIndex + 1);

        // Apply overall scaling for all sprites
        float seedsScale = 0.5f;

        // If the current stepIndex is the first one, scale the sprite based on timeElapsed/endTime
        if (currentStepIndex == 1)
        {
            double scaleModifier = timeElapsed / stepEndTime;
            goSpritePlant.transform.localScale = new Vector2((float)scaleModifier, (float)scaleModifier);
        }
        else
        {
            // Otherwise, 1x scale
            goSpritePlant.transform.localScale = Vector3.one;
        }

        double sizemodifier = 0.0;

        // Size grows from 0.5 to 1 and is halved on assignment, so the plant goes from 0.25 to 0.5
        // scale. At 50 of 100 seconds it is 0.75 × 0.5 = 0.375.
        sizemodifier = Math.Min((timeElapsed / extraSetting.TotalTimeToGrowInSeconds), 1) * seedsScale + seedsScale;

        goSpritePlant.transform.localScale = new Vector2((float)sizemodifier * 0.5f, (float)sizemodifier * 0.5f);

        goSpritePlant.SetActive(true);
        goSpritePlant.GetComponent<SpriteRenderer>().sprite = currentStepSprite;
    }

    public void PlantSeed(GdbCharacterInventoryItem gdbCharacterInventoryItem)
    {
        // Only SEED_ECALYPTUS, SEED_TOMATO and SEED_TREE_WOOD items are sent; any other item is
        // ignored without feedback.
        if (gdbCharacterInventoryItem.sprite_id == (int)EnumRessourcesSpriteId.SEED_ECALYPTUS || (int)EnumRessourcesSpriteId.SEED_TOMATO == gdbCharacterInventoryItem.sprite_id || (int)EnumRessourcesSpriteId.SEED_TREE_WOOD == gdbCharacterInventoryItem.sprite_id)
        {
            Engine.Main.SendClass(new CTSDecors_PlantSeedItemOnInteractiveDecor() { gdbCharacterInventoryItem = gdbCharacterInventoryItem, IDSID = GetComponent<InteractiveDecorSID>()?.IDSID });
        }
    }

    #region Car prefab Interactif décor

    void OnMouseEnterChild()
    {
        // The highlight appears only when seeds are enabled, but leaving hides it regardless.
        if (FeaturesManager.Instance.SeedsEnabled)
        {
            goOnOver.SetActive(true);
        }
    }

    void OnMouseOverChild()
    {
    }

    void OnMouseExitChild()
    {
        goOnOver.SetActive(false);
    }

    void OnMouseDown()
    {
        if (FeaturesManager.Instance.SeedsEnabled)
        {
            // The seed panel is refreshed only when the toggle leaves it shown.
            CanvasInterface.Instance.panelSelectSeeds.Toggle();
            if (!CanvasInterface.Instance.panelSelectSeeds.IsHidden())
            {
                CanvasInterface.Instance.panelSelectSeeds.Refresh();
            }
        }
    }
    void OnMouseUp()
    {
    }

    #endregion

    public void Setup(EnumRessourcesSpriteId plantFrameId, string plantedAt, string ownedBy)
    {
        // This marks the slot taken, and the parsed string becomes the timestamp that all growth
        // checks measure from.
        ownerName = ownedBy;
        isSlotTaken = true;
        this.seedRessourceId = plantFrameId;
        this.plantedAtDateTimeUTC = CommonUtility.ConvertStringDateTimeDBToDateTime(plantedAt);
    }
}
