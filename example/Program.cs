// Example host: loads the built plugin as BepInEx's IL2CPP loader does, lays a map and a save as
// the game does, then plays host events read from standard input, one a line:
//   click X Y | stock RESOURCE N | newrun
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Unity.IL2CPP;
using SCTComputer;
using UnityEngine;

public static class Host
{
    public static readonly List<BasePlugin> Plugins = new List<BasePlugin>();

    /// <summary>The example's ores: unit value, deposits and whether they are locked.</summary>
    public static readonly (ResourceType type, int value, int deposits, bool locked)[] Map =
    {
        (ResourceType.Stone, 1, 120, false), (ResourceType.Ruby, 10, 40, false), (ResourceType.Emerald, 15, 30, false),
        (ResourceType.Sapphire, 20, 25, false), (ResourceType.Diamond, 40, 4, false), (ResourceType.DragonScale, 100, 30, true),
    };

    /// <summary>As the loader does: creates each [BepInPlugin] class of the built plugin and calls its Load.</summary>
    public static void LoadPlugins()
    {
        Plugins.Clear();
        foreach (Type type in Assembly.Load("SCTComputer.Contract").GetTypes())
            if (type.GetCustomAttribute<BepInPlugin>() != null)
            {
                var plugin = (BasePlugin)Activator.CreateInstance(type);
                Plugins.Add(plugin);
                plugin.Load();
            }
    }

    /// <summary>
    /// As the game does: a map of resource tiles (each ore's deposits in tiles of up to 10, some
    /// locked) with its seed, the unit values, a save that is not the first run, with the Drill at
    /// tier I, the Battery at its last tier and the Contract upgrade at the given tier, and the
    /// main container.
    /// </summary>
    public static Game LayGame(int seed, int quota, int contractTier, params (ResourceType type, int value, int deposits, bool locked)[] ores)
    {
        var blocks = new BlockManager { _seed = seed };
        ComputerManager.ResourceValues = new Dictionary<ResourceType, int>();
        int n = 0;
        foreach (var ore in ores)
        {
            ComputerManager.ResourceValues[ore.type] = ore.value;
            for (int left = ore.deposits; left > 0; left -= 10, n++)
                blocks.TileDatas[new Vector3Int(n % Const.MapWidth, n / Const.MapWidth, 0)] = new TileData
                    { tileType = TileData.TileType.Resource, ResourceType = ore.type, locked = ore.locked, maxResources = Math.Min(left, 10) };
        }
        BlockManager.Instance = blocks;
        UpgradeManager.Instance = new UpgradeManager();
        SaveSystem.GameFile = false;
        var game = new Game { mainContainer = new Build(), _persistentSaveData = new PersistentSaveData { RunCount = 3, CurrentQuotaTarget = quota } };
        foreach (var (type, tier) in new[] { (UpgradeType.Drill, 1), (UpgradeType.Battery, 1), (((UpgradePlugin)Plugins[0]).UpgradeType, contractTier) })
            game._persistentSaveData.UpgradeTiers.Add(new PersistentSaveData.UpgradeTier { upgradeType = type, tier = tier });
        return Game.Instance = game;
    }

    /// <summary>N units of a resource arrive in the main container.</summary>
    public static void Stock(ResourceType type, int quantity)
    {
        Game.Instance.mainContainer._outputStorage.Add(new ResourceStack { resourceType = type, quantity = quantity });
    }

    /// <summary>The run ends, its save with it, and the next one starts.</summary>
    public static void NewRun()
    {
        SaveSystem.GameFile = false;
        Game.Instance._persistentSaveData.RunCount++;
        Game.Instance.mainContainer = new Build();
        Game.Instance.Start();
    }

    /// <summary>
    /// As Unity does: OnGUI of every component that a plugin added, with the event, then with a
    /// Repaint. Gives what the Repaint drew.
    /// </summary>
    public static List<(string kind, Rect rect, string text)> Frame(Event e)
    {
        foreach (Event pass in new[] { e, new Event { type = EventType.Repaint, mousePosition = e.mousePosition } })
        {
            GUI.Drawn.Clear();
            Event.current = pass;
            foreach (BasePlugin plugin in Plugins)
                foreach (MonoBehaviour component in plugin.Components)
                    component.GetType().GetMethod("OnGUI", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(component, null);
        }
        return GUI.Drawn;
    }

    static void Main()
    {
        LoadPlugins();
        LayGame(1234, 400, 1, Map);
        var cmd = new CMDUpgrade();
        Console.WriteLine("Computer:");
        foreach (UpgradeManager.Upgrade upgrade in ComputerManager.GetAvailableUpgrades())
            Console.WriteLine("  " + cmd.FormatUpgradeName(upgrade.upgradeType, UpgradeManager.Instance.GetTier(upgrade.upgradeType)));
        Game.Instance.Start();
        Print(Frame(new Event { type = EventType.Layout }));

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var e = new Event { type = EventType.Layout };
            if (words.Length == 3 && words[0] == "click")
                e = new Event { type = EventType.MouseDown, mousePosition = new Vector2(float.Parse(words[1]), float.Parse(words[2])) };
            else if (words.Length == 3 && words[0] == "stock")
                Stock(Enum.Parse<ResourceType>(words[1]), int.Parse(words[2]));
            else if (words.Length == 1 && words[0] == "newrun")
                NewRun();
            else
            {
                Console.WriteLine("? click X Y | stock RESOURCE N | newrun");
                continue;
            }
            Console.WriteLine("> " + line);
            Print(Frame(e));
            Console.WriteLine($"DataPoints: {Game.Instance.DataPoints}");
        }
    }

    static void Print(List<(string kind, Rect rect, string text)> drawn)
    {
        foreach (var d in drawn)
            if (d.kind.EndsWith("label"))
                Console.WriteLine("  " + d.text);
            else if (d.kind.Contains("button"))
                Console.WriteLine($"  [{d.text}] at ({d.rect.x}, {d.rect.y}, {d.rect.width} x {d.rect.height})");
    }
}
