/*
 * Holds the local player's client-side account state (currencies, energy, HP, skin, inventory and
 * quests) and applies changes to it in memory. Mutators clamp or check values and then push the
 * result outward. Clothing changes send the whole skin config through Engine.Main and apply it to
 * CharacterContainer.Mine. Currency and inventory changes refresh the on-screen panels. The money
 * and inventory methods marked FrontendOnly change only this in-memory copy. Each new
 * quest-progress list makes every NPC returned by CharacterContainer refresh its quest info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Account
{
    public string playername;
    public int roomX, roomY;
    public string roomName;

    public int gender;
    public static string PLAYERPREFS_TOKEN_KEY = "token";
    public static string PLAYERPREFS_WAS_LOGGED_IN_WITH_JWT_KEY = "wasLoggedInWithJWT";

    public int money;
    public int techtron;

    public EnumUserRole role;
    public string ColorEventTeam;

    public int XP;
    public int Level;
    public int NextLevelXP;
    public int PreviousLevelXP;

    public float Energy;
    public float HP;
    public bool IsPVPMode;
    public EnumPremiumType PremiumType;

    /// <summary>
    /// Starts as an empty array rather than null, so it can be iterated before any load fills it.
    /// </summary>
    public SkInventoryStack[] StacksInventory = new SkInventoryStack[0];
    public SkWardrobe Wardrobe;

    /// <summary>
    /// Set only through SetQuestsProgress and null until then.
    /// </summary>
    private List<GdbCharacterQuest> QuestsProgress;

    /// <summary>
    /// Adds a signed amount, then clamps the result to the range 0 to 100 before returning it. For
    /// example, 95 + 10 gives 100 and 20 - 30 gives 0. RemoveEnergy reuses this method with the
    /// sign flipped.
    /// </summary>
    internal float AddEnergy(float amount)
    {
        Energy += amount;
        if (Energy < 0) Energy = 0;
        if (Energy > 100) Energy = 100;
        return Energy;
    }

    public float customSpeed = -1;
    public SkSkinConfig SkinConfig = new SkSkinConfig();
    public List<STCApplyEffect> Effects = new List<STCApplyEffect>();
    public List<GdbCharacterInventoryItem> ItemsInventory = new List<GdbCharacterInventoryItem>();

    /// <summary>
    /// Writes clothId into the one SkinConfig slot that matches the type. A type with no case here
    /// leaves the config unchanged, but the config is still sent and applied. The whole config is
    /// sent, not just the changed slot, and is then applied to the player's own character.
    /// </summary>
    internal void SetNewClothe(EnumClothType enumClothType, int clothId)
    {
        switch (enumClothType)
        {
            case EnumClothType.HAT:
                SkinConfig.hatId = clothId;
                break;
            case EnumClothType.HAIRCUP:
                SkinConfig.haircupId = clothId;
                break;
            case EnumClothType.GLASSES:
                SkinConfig.glassesId = clothId;
                break;
            case EnumClothType.CAPE:
                SkinConfig.capeId = clothId;
                break;
            case EnumClothType.TSHIRT:
                SkinConfig.tshirtId = clothId;
                break;
            case EnumClothType.LEFT_GLOVE:
                SkinConfig.leftGloveId = clothId;
                break;
            case EnumClothType.RIGHT_GLOVE:
                SkinConfig.rightGloveId = clothId;
                break;
            case EnumClothType.PANTS:
                SkinConfig.pantId = clothId;
                break;
            case EnumClothType.LEFT_SHOE:
                SkinConfig.leftShoeId = clothId;
                break;
            case EnumClothType.RIGHT_SHOE:
                SkinConfig.rightShoeId = clothId;
                break;
            case EnumClothType.TATTOO_FACE:
                SkinConfig.tattooId = clothId;
                break;
        }

        Engine.Main.SendClass(new CTSSendSkinConfigUpdate()
        {
            Playername = playername,
            SkinConfig = SkinConfig,
        });

        CharacterContainer.Mine.UpdateSkinConfig(SkinConfig);
    }

    /// <summary>
    /// String overload for colour values. Only SKIN_COLOR changes anything; any other type resends
    /// the unchanged config.
    /// </summary>
    internal void SetNewClothe(EnumClothType enumClothType, string htmlCode)
    {
        switch (enumClothType)
        {
            case EnumClothType.SKIN_COLOR:
                SkinConfig.skinColor = htmlCode;
                break;
        }

        Engine.Main.SendClass(new CTSSendSkinConfigUpdate()
        {
            Playername = playername,
            SkinConfig = SkinConfig,
        });

        CharacterContainer.Mine.UpdateSkinConfig(SkinConfig);
    }

    internal float RemoveEnergy(float amount)
    {
        return AddEnergy(-amount);
    }

    /// <summary>
    /// Any limits on HP are applied inside GameFormula.ApplyPlayerHPDelta. The result is stored and
    /// returned.
    /// </summary>
    internal float AddHP(float amount)
    {
        HP = GameFormula.ApplyPlayerHPDelta(HP, amount);
        return HP;
    }

    internal float RemoveHP(float amount)
    {
        return AddHP(-amount);
    }

    /// <summary>
    /// Matches one role exactly; no role counts as including another here.
    /// </summary>
    public bool hasRole(EnumUserRole enumUserRole)
    {
        if (role == enumUserRole) return true;
        return false;
    }

    /// <summary>
    /// Cycles through the wardrobe for T-shirts, pants or haircups, stepping by oneOrMinusOne and
    /// wrapping at both ends. Any other type leaves the list empty, which equips -1.
    /// </summary>
    public void SetNextOrPreviousCloth(EnumClothType clothType, int oneOrMinusOne)
    {
        var clothes = new List<String>(){ };
        var currentClothId = -999;
        switch (clothType)
        {
            case EnumClothType.TSHIRT:
                clothes = Wardrobe.tshirts;
                currentClothId = SkinConfig.tshirtId;
                break;
            case EnumClothType.PANTS:
                clothes = Wardrobe.pants;
                currentClothId = SkinConfig.pantId;
                break;
            case EnumClothType.HAIRCUP:
                clothes = Wardrobe.haircups;
                currentClothId = SkinConfig.haircupId;
                break;
        }

        // An id below 1, or an id not found in the wardrobe, leaves the index at -1. A step of +1
        // then selects the first entry, and a step of -1 wraps to the last.
        var currentClothIndexInWardrobe = -1;
        if (currentClothId >= 1)
        {
            currentClothIndexInWardrobe = clothes.FindIndex(t => t == (currentClothId + ""));
        }

        if (clothes.Count <= 0)
        {
            Engine.GetAccount().SetNewClothe(clothType, -1);
        }
        else
        {
            // Example: the wardrobe is ["3","7","9"] and id 7 is at index 1. A step of +1 gives
            // index 2 and equips 9. Another +1 gives 3, which wraps to 0 and equips 3.
            currentClothIndexInWardrobe += oneOrMinusOne;
            if (currentClothIndexInWardrobe < 0) currentClothIndexInWardrobe = clothes.Count - 1;
            if (currentClothIndexInWardrobe >= clothes.Count) currentClothIndexInWardrobe = 0;

            Debug.Log("clothId: " + int.Parse(clothes[currentClothIndexInWardrobe]));
            Debug.Log("clothesInWardrobe: " + clothes.Count());

            // Wardrobe entries are strings, so each one must parse as an integer for int.Parse to
            // succeed.
            Engine.GetAccount().SetNewClothe(clothType, int.Parse(clothes[currentClothIndexInWardrobe]));
        }
    }

    /// <summary>
    /// Caps the total at 999 and updates the top panel. No lower bound is applied here.
    /// </summary>
    internal void AddTechtron(int qty)
    {
        techtron += qty;
        if (techtron > 999) techtron = 999;
        CanvasInterface.Instance.panelTop.SetTechtron(techtron);
    }

    /// <summary>
    /// Subtracts only when the balance covers qty. For example, a balance of 5 with qty 8 returns
    /// false and stays at 5.
    /// </summary>
    public bool RemoveTechtron(int qty)
    {
        if (techtron >= qty)
        {
            techtron -= qty;
            if (techtron <= 0) techtron = 0;
            CanvasInterface.Instance.panelTop.SetTechtron(techtron);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Utilisé lorsque l'on achète un truc auprès d'un PNJ. Le PNJ fera la transaction coté serveur en même temps.
    /// </summary>
    /// <param name="moneyToAddPositive"></param>
    public void AddMoneyFrontendOnly(int moneyToAddPositive)
    {
        money += moneyToAddPositive;
        // The balance is capped at 9999.
        money = Math.Min(money, 9999);
        PanelInventory.Instance?.Refresh();
    }

    /// <summary>
    /// Utilisé pour acheter des objets au PNJ
    /// </summary>
    /// <param name="moneyToRemovePositive"></param>
    /// <exception cref="NoMoneyException"></exception>
    public void RemoveMoneyFrontendOnly(int moneyToRemovePositive)
    {
        // Subtracts first. If the result is negative, it restores the old balance and throws, so a
        // failed purchase leaves money unchanged and skips the panel refresh. For example, 10 - 15
        // restores 10 and throws NoMoneyException.
        money -= moneyToRemovePositive;
        if (money < 0)
        {
            money += moneyToRemovePositive;
            throw new NoMoneyException();
        }
        PanelInventory.Instance?.Refresh();
    }


    internal void SetQuestsProgress(List<GdbCharacterQuest> questsProgress)
    {
        // Stores the caller's list reference, so later changes the caller makes to that list also
        // show through GetQuestsProgress.
        QuestsProgress = questsProgress;
        //On rafraichit les multiples PNJ des maps si nécessaires
        foreach (var character in CharacterContainer.FindAllNPCS())
        {
            character.RefreshQuestInfoIfNPC();
        }
    }

    internal List<GdbCharacterQuest> GetQuestsProgress()
    {
        return QuestsProgress;
    }

    internal void AddInventoryResourceItemFrontendOnly(SkChestGain[] gains)
    {
        // The shared utility changes ItemsInventory in memory. The panel is refreshed only if an
        // instance exists.
        CommonUtilityInventory.AddInventoryResourceItemMemoryOnly(ItemsInventory, playername, gains);
        PanelInventory.Instance?.Refresh();
    }
    internal void RemoveInventoryItemFrontendOnly(EnumRessourcesSpriteId ressourceSpriteId, int quantityToRemove)
    {
        // A resource is identified by the enum name of EnumTargetType.resource together with its
        // sprite id cast to int.
        CommonUtilityInventory.RemoveInventoryItemMemoryOnly(ItemsInventory, EnumTargetType.resource.ToString(), (int)ressourceSpriteId, quantityToRemove);
        PanelInventory.Instance?.Refresh();
    }
}

public class NoMoneyException : Exception
{
    public NoMoneyException() : base()
    {
    }
}
public class NoItemInventoryException : Exception
{
    public NoItemInventoryException() : base()
    {
    }
}
