using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Craft costs and timers at the built-in tuning: rushing costs the arrow's or level's fixed price,
// crafting at once costs that plus every material of the recipe at its rarity's price
// (common 10, uncommon 25, rare 50).
public class CraftTests : IDisposable
{
    public CraftTests()
    {
        LiveTuning.SetDefaultValues();
        Craft.BuildArrowBlueprints();
        Craft.BuildAttributeBlueprints();
    }

    public void Dispose() { RulesGame.Stop(); }

    [Theory]
    [InlineData(TargetManager.ArrowType.Rue, 100, 300f, 250)]        // 100 + metal 2, wood 3 common + rue 2 rare
    [InlineData(TargetManager.ArrowType.Primrose, 200, 900f, 405)]   // 200 + wood 3 + net 2, solenoid 1 + primrose 2
    [InlineData(TargetManager.ArrowType.Katniss, 400, 1800f, 630)]   // 400 + metal 3 + coal 2, solenoid 2 + katniss 2
    public void ArrowCostsAndTimer(TargetManager.ArrowType type, int rush, float delay, int instant)
    {
        Craft.Arrow arrow = Craft.GetBlueprint(type);
        Assert.Equal(rush, Craft.GetRushCost(arrow));
        Assert.Equal(instant, Craft.GetInstantCost(arrow));
        Assert.Equal(delay, arrow.Delay);
    }

    // level N takes N times the recipe (shield: net 1, wood 2), the level's rush price and time
    [Fact]
    public void AttributeLevelCostsAndTimer()
    {
        Craft.Attribute shield = Craft.GetBlueprint(PlayerPhysics.AttributeType.ShieldDuration, 3);
        Assert.Equal(3, shield.Value);
        Assert.Equal(500, Craft.GetRushCost(shield));
        Assert.Equal(500 + 3 * (25 + 2 * 10), Craft.GetInstantCost(shield));
        Assert.Equal(900f, shield.Delay);
    }

    // GameManager's craft queue: a craft starts on the clock (the device's while offline) and spends
    // its materials once, however often it is asked for, and is claimed once its time has passed
    [Fact]
    public void CraftStartsOnceAndIsClaimedWhenDue()
    {
        RulesGame.Start("Main");
        // a guest login that no server answers leaves the game offline
        GameManager.Instance.ConnectToPB();
        EngineHost.Run(1f);
        Assert.Equal(UserLoginStatus.OFFLINE, GameManager.LoginStatus);
        PlayerSaveData save = GameManager.SaveData;
        Craft.Arrow rue = Craft.GetBlueprint(TargetManager.ArrowType.Rue);
        foreach (Craft.Element e in rue.Elements) save.AddMaterial(e.Type, 2 * e.Amount);

        GameManager.Instance.GetCurrentTime(TargetManager.ArrowType.Rue);
        GameManager.Instance.GetCurrentTime(TargetManager.ArrowType.Rue);
        foreach (Craft.Element e in rue.Elements) Assert.Equal(e.Amount, save.GetMaterialCount(e.Type));
        Assert.InRange((GameManager.GameDateTime - save.ArrowCrafting[TargetManager.ArrowType.Rue]).TotalSeconds, 0, 5);

        Craft.Arrow primrose = Craft.GetBlueprint(TargetManager.ArrowType.Primrose);
        save.ArrowCrafting[TargetManager.ArrowType.Rue] = GameManager.GameDateTime.AddSeconds(-rue.Delay - 1);
        save.ArrowCrafting[TargetManager.ArrowType.Primrose] = GameManager.GameDateTime.AddSeconds(-primrose.Delay + 60);
        EngineHost.Run(LiveTuning.LT_CRAFT_UPDATE_DELAY + 0.5f);
        Assert.Equal(new[] { TargetManager.ArrowType.Rue }, save.ArrowReady);
        Assert.Equal(new[] { TargetManager.ArrowType.Primrose }, save.ArrowCrafting.Keys);

        // the server's clock a minute ahead of the device's: crafts are timed on the server's clock
        typeof(GameManager).GetMethod("OnSuccess_GetCurrentTime", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(GameManager.Instance, new object[] { 0L, DateTime.UtcNow.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss") });
        Assert.InRange((GameManager.GameDateTime - DateTime.UtcNow).TotalSeconds, 58, 61);
    }
}
