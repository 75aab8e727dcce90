using System;
using UnityEngine;

/// <summary>
/// The game's numbers: player HP, pets' level and life, the damage of a magic ball on a pet.
/// </summary>
public static class GameFormula
{
    /// <summary>HP stays within 0..MAX_PLAYER_HP.</summary>
    public static float ApplyPlayerHPDelta(float hp, float delta)
    {
        return Mathf.Clamp(hp + delta, 0, CommonSettings.MAX_PLAYER_HP);
    }

    /// <summary>Level 1 at 0 XP, then one level per 100·level XP more.</summary>
    public static int GetLevelFromXP(int xp)
    {
        int level = 1;
        while (xp >= 100 * level)
        {
            xp -= 100 * level;
            level++;
        }
        return level;
    }

    public static int GetPetLifeFromXP(int xp)
    {
        return 50 + 10 * GetLevelFromXP(xp);
    }

    /// <summary>
    /// The same on every client for the same pet state: the pet's seed, its HP and the thrower decide the roll.
    /// A stronger player hits harder; one hit in ten is critical.
    /// </summary>
    public static MagicBallHitResult RollPlayerMagicBallHit(int playerLevel, int petLevel, int petDbId, int petSeed, int petCurrentHp, string playername)
    {
        int seed = petDbId * 31 + petSeed * 17 + petCurrentHp + (playername ?? "").Length;
        System.Random random = new System.Random(seed);
        float damage = Mathf.Max(1f, 10f + 2f * (playerLevel - petLevel) + random.Next(0, 5));
        int critTier = random.Next(0, 10) == 0 ? 1 : 0;
        if (critTier > 0)
        {
            damage *= 2f;
        }
        return new MagicBallHitResult { Damage = damage, CritTier = critTier, PopupScale = critTier > 0 ? 1.5f : 1f };
    }
}
