using System.Collections.Generic;
using HarmonyLib;
using SCTComputer.Contract;
using UnityEngine;
using Xunit;

// The game, Harmony and the plugin are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A game with the plugin loaded as the loader does, through the example host.</summary>
static class Play
{
    public const UpgradeType Contract = (UpgradeType)210;

    public static Game Boot(int tier = 1, int quota = 400, int seed = 1234, params (ResourceType, int, int, bool)[] ores)
    {
        new Harmony("tests").UnpatchAll();
        UpgradeManager.Upgrades.RemoveAll(u => u.upgradeType == Contract);
        ContractBehaviour.Offers = new List<ContractOffer>();
        PlayerPrefs.SetInt("sct.vanilla", 0);
        Host.LoadPlugins();
        return Host.LayGame(seed, quota, tier, ores.Length > 0 ? ores : Host.Map);
    }

    public static List<(string kind, Rect rect, string text)> Frame()
    {
        return Host.Frame(new Event { type = EventType.Layout });
    }

    /// <summary>Clicks the middle of the button drawn with that text in the last frame.</summary>
    public static List<(string kind, Rect rect, string text)> Click(string text, int index = 0)
    {
        Rect r = GUI.Drawn.FindAll(d => d.kind.Contains("button") && d.text == text)[index].rect;
        return Host.Frame(new Event { type = EventType.MouseDown, mousePosition = new Vector2(r.x + r.width / 2, r.y + r.height / 2) });
    }
}
