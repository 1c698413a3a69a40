using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The player's save: what Save writes (MiniJSON through GameFormatter to the file, or the string sent
// to the cloud) comes back whole, and Compare decides whether a cloud copy replaces the local one.
public class SaveDataTests
{
    public SaveDataTests()
    {
        RulesGame.NewDataPath();
        LiveTuning.SetDefaultValues();
    }

    // the packed save as text; the craft history holds blueprint references, which are not loaded back
    static string Packed(PlayerSaveData save)
    {
        Dictionary<string, object> dict = save.PackObject();
        dict.Remove("craftHistory");
        return MiniJSON.Json.Serialize(dict);
    }

    [Fact]
    public void SaveComesBackWholeFromTheFileAndFromTheCloudString()
    {
        PlayerSaveData save = new PlayerSaveData();
        save.SetOwner("fb42");
        save.SetDistrict(5);
        save.AddCoins(250);
        save.AddMaterial(Craft.MaterialType.Wood, 3);
        save.AddArrows(TargetManager.ArrowType.Rue, 5);
        save.IncreaseAttribute(PlayerPhysics.AttributeType.ShieldDuration);
        save.ArrowCrafting.Add(TargetManager.ArrowType.Katniss, new DateTime(2014, 5, 6, 7, 8, 9));
        save.AttribCrafting.Add(PlayerPhysics.AttributeType.MagnetDuration, new DateTime(2014, 5, 6, 8, 0, 0));
        save.ArrowReady.Add(TargetManager.ArrowType.Primrose);
        save.AttribReady.Add(PlayerPhysics.AttributeType.SparkValueUp);
        save.TutorialRunning = false;
        save.updateScoreData(1200, 300, 12, 120, 2);
        save.UpdateMatchData(1, 1);
        save.Save();

        PlayerSaveData fromFile = new PlayerSaveData();
        fromFile.Load();
        Assert.Equal(Packed(save), Packed(fromFile));
        Assert.Equal(1250, fromFile.GetCoins());
        Assert.Equal(1, fromFile.GetAttributeLevel(PlayerPhysics.AttributeType.ShieldDuration));

        PlayerSaveData fromCloud = new PlayerSaveData();
        Assert.True(fromCloud.LoadFromCloudString(MiniJSON.Json.Serialize(save.PackObject())));
        Assert.Equal(Packed(save), Packed(fromCloud));
    }

    class Named { public string Name { get; set; } public int Level { get; set; } }

    // Helpers.Serializable stores what it can of an object: an unset (null) property is left out
    [Fact]
    public void SerializableLeavesOutAnUnsetProperty()
    {
        Assert.Equal(new Dictionary<string, object> { { "Level", 3 } }, Helpers.Serializable.Serialize(new Named { Level = 3 }));
    }

    // Compare < 0 makes GameManager take the cloud copy
    [Theory]
    [InlineData("fb1", 300, "fb1", 300, 1)]     // same owner, as far: keep local
    [InlineData("fb1", 299, "fb1", 300, -1)]    // same owner, behind: take the cloud's
    [InlineData("fb1", 900, "fb2", 300, -1)]    // another owner's save is never kept over the cloud's
    [InlineData("", 900, "fb2", 300, 1)]        // an unclaimed local save is ranked by distance
    public void CompareRanksByOwnerThenLifetimeDistance(string localOwner, int localDistance, string cloudOwner, int cloudDistance, int expected)
    {
        PlayerSaveData local = new PlayerSaveData();
        Assert.True(local.LoadFromCloudString("{\"fbOwner\":\"" + localOwner + "\",\"totalDistance\":" + localDistance + "}"));
        PlayerSaveData cloud = new PlayerSaveData();
        Assert.True(cloud.LoadFromCloudString("{\"fbOwner\":\"" + cloudOwner + "\",\"totalDistance\":" + cloudDistance + "}"));
        Assert.Equal(expected, local.Compare(cloud));
    }
}
