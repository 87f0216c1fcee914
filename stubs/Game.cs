// Stand-in for the game (its IL2CPP interop assembly): only the members that the project calls,
// with plain behaviour. The methods that Harmony patches stay ordinary and are never inlined.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Il2CppSystem.Collections.Generic
{
    public class List<T> : System.Collections.Generic.List<T> { }
}

public enum UpgradeType { Drill, Battery }

public enum ResourceType { Stone, Ruby, Emerald, Sapphire, Diamond, DragonScale }

public static class Const
{
    public const int MapWidth = 16, MapHeight = 16;
}

public class TileData
{
    public enum TileType { Empty, Resource }
    public TileType tileType;
    public bool locked;
    public ResourceType ResourceType;
    public int maxResources;
}

public class BlockManager
{
    public static BlockManager Instance;
    public int _seed;
    public Dictionary<Vector3Int, TileData> TileDatas = new Dictionary<Vector3Int, TileData>();
}

public class ResourceStack
{
    public ResourceType resourceType;
    public int quantity;
}

public class Build
{
    public Il2CppSystem.Collections.Generic.List<ResourceStack> _outputStorage = new Il2CppSystem.Collections.Generic.List<ResourceStack>();
}

public class PersistentSaveData
{
    public class UpgradeTier
    {
        public UpgradeType upgradeType;
        public int tier;
    }

    public int RunCount;
    public int CurrentQuotaTarget;
    public Il2CppSystem.Collections.Generic.List<UpgradeTier> UpgradeTiers = new Il2CppSystem.Collections.Generic.List<UpgradeTier>();
}

public static class SaveSystem
{
    /// <summary>True while a run's save exists.</summary>
    public static bool GameFile;
    public static bool ExistGameFile() { return GameFile; }
}

public class Game
{
    public static Game Instance;
    public PersistentSaveData _persistentSaveData = new PersistentSaveData();
    public bool _runEnded;
    public Build mainContainer;
    public int DataPoints;

    /// <summary>Starts or continues the run; the run is saved from its start.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() { SaveSystem.GameFile = true; }
}

public class PlayerStatsHUD
{
    public static PlayerStatsHUD Instance;
    /// <summary>Redraws the stats panel; nothing is drawn here.</summary>
    public void Refresh() { }
}

public class UpgradeManager
{
    public class Upgrade
    {
        public UpgradeType upgradeType;
        public float[] values;
        public int[] costs;
        public int[] availableTiers;
    }

    public static UpgradeManager Instance;

    /// <summary>The game's list of Computer upgrades, indexed by tier like the project's arrays.</summary>
    public static Il2CppSystem.Collections.Generic.List<Upgrade> Upgrades = new Il2CppSystem.Collections.Generic.List<Upgrade>
    {
        new Upgrade { upgradeType = UpgradeType.Drill, values = new[] { 1f, 1.5f, 2f }, costs = new[] { 0, 100, 400 }, availableTiers = new[] { 0, 1, 2 } },
        new Upgrade { upgradeType = UpgradeType.Battery, values = new[] { 100f, 150f }, costs = new[] { 0, 200 }, availableTiers = new[] { 0, 1 } },
    };

    /// <summary>The tier that the save holds for the type, 0 when it holds none.</summary>
    public int GetTier(UpgradeType upgradeType)
    {
        foreach (var entry in Game.Instance._persistentSaveData.UpgradeTiers)
            if (entry.upgradeType == upgradeType) return entry.tier;
        return 0;
    }
}

public static class ComputerManager
{
    public static Dictionary<ResourceType, int> ResourceValues;

    /// <summary>The upgrades of the game's list that are below their last tier.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Il2CppSystem.Collections.Generic.List<UpgradeManager.Upgrade> GetAvailableUpgrades()
    {
        var result = new Il2CppSystem.Collections.Generic.List<UpgradeManager.Upgrade>();
        foreach (var upgrade in UpgradeManager.Upgrades)
            if (UpgradeManager.Instance.GetTier(upgrade.upgradeType) < upgrade.costs.Length - 1) result.Add(upgrade);
        return result;
    }
}

public class CMDUpgrade
{
    public string FormatTier(int tier) { return new[] { "0", "I", "II", "III", "IV", "V" }[tier]; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string FormatUpgradeName(UpgradeType upgradeType, int tier)
    {
        return upgradeType.ToString().ToUpperInvariant() + " " + FormatTier(tier);
    }
}
