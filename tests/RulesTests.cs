/*
 * Checks the game's rules on plain objects and static tables, without a scene or servers: which
 * roles get which chat commands, the account's energy and money limits, how inventory stacks merge
 * and empty, and how sprite ids look up item settings.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

// The game's own rules, without a scene: the chat command table, the account's energy, money and inventory, the item table.
public class RulesTests
{
    [Fact]
    public void StaffCommandsBelongToAdminModeratorAndAnimatorOnly()
    {
        // Lists the base of every command a role can use, such as "/kick".
        List<string> Bases(EnumUserRole role) => ChatCommandSettings.GetCommandsListFor(role, false, true).Select(c => c.GetCommandBase()).ToList();

        foreach (EnumUserRole staff in new[] { EnumUserRole.ADMIN, EnumUserRole.MODO, EnumUserRole.ANIMATOR })
        {
            Assert.Contains("/staff", Bases(staff));
            Assert.Contains("/kick", Bases(staff));
        }
        Assert.DoesNotContain("/staff", Bases(EnumUserRole.USER));
        Assert.Contains("/commandsuser", Bases(EnumUserRole.USER));
        Assert.DoesNotContain("/commandsuser", Bases(EnumUserRole.GUEST));
        // A user trying a staff command gets null back.
        Assert.Null(ChatCommandSettings.TryExecuteAnyMatchingCommand("/mute", EnumUserRole.USER));
    }

    [Fact]
    public void EnergyStaysWithinZeroAndHundred()
    {
        // 95 plus 10 is clamped to 100, and 5 minus 10 to 0.
        Account account = new Account { Energy = 95 };
        Assert.Equal(100, account.AddEnergy(10));
        account.Energy = 5;
        Assert.Equal(0, account.RemoveEnergy(10));
    }

    [Fact]
    public void MoneyShortPurchaseThrowsAndLeavesMoney()
    {
        // 80 is more than the 50 held, so it throws and the money stays 50.
        Account account = new Account { money = 50 };
        Assert.Throws<NoMoneyException>(() => account.RemoveMoneyFrontendOnly(80));
        Assert.Equal(50, account.money);
    }

    [Fact]
    public void InventoryGainsStackAndRemovalsTakeFromTheItem()
    {
        Account account = new Account { playername = "player" };
        // Two gains of the same resource, 3 and 2, merge into one stack of 5.
        account.AddInventoryResourceItemFrontendOnly(new[] { new SkChestGain { Type = "resource", Value = "15", Quantity = 3 } });
        account.AddInventoryResourceItemFrontendOnly(new[] { new SkChestGain { Type = "resource", Value = "15", Quantity = 2 } });
        Assert.Equal(5, account.ItemsInventory.Single().quantity);

        // Removing all 5 by WOOD_RESOURCE empties the list, so the test expects that id to be the
        // same as "15".
        account.RemoveInventoryItemFrontendOnly(EnumRessourcesSpriteId.WOOD_RESOURCE, 5);
        Assert.Empty(account.ItemsInventory);
    }

    [Theory]
    [InlineData(EnumRessourcesSpriteId.SEED_ECALYPTUS, "Seed Ecalyptus")]
    [InlineData(EnumRessourcesSpriteId.SEED_TOMATO, "Tomato Seed")]
    [InlineData(EnumRessourcesSpriteId.SEED_TREE_WOOD, "Tree Wood Seed")]
    [InlineData(EnumRessourcesSpriteId.STONE, "Stone")]
    [InlineData(EnumRessourcesSpriteId.BUCKET_FULL, "Full Water Bucket")]
    public void SpriteIdsNameTheirItemInTheTable(EnumRessourcesSpriteId spriteId, string name)
    {
        // Looks up settings by item type and the enum's int value.
        Assert.Equal(name, CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", (int)spriteId).Name);
    }

    [Fact]
    public void SeedsGrowAndAnEmptyPlotHasNoSeed()
    {
        Assert.NotNull(CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", (int)EnumRessourcesSpriteId.SEED_TOMATO).TotalTimeToGrowInSeconds);
        // NONE has no settings entry, so the lookup gives null.
        Assert.Null(CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", (int)EnumRessourcesSpriteId.NONE));
    }
}
