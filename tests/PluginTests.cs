/*
 * Loads the plugin through Host and Play and checks what it adds to the game. It adds one Contract
 * entry in UpgradeManager.Upgrades with its values, costs and tiers, a name on the computer, and
 * offers only at the start of a new run. In the refused case the game's list is replaced by null,
 * and the plugin must stay inert. ValueFrom is checked against a save built by hand.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using SCTComputer;
using SCTComputer.Contract;
using UnityEngine;
using Xunit;

public class PluginTests
{
    [Fact]
    public void Loading_appends_the_upgrade_once_and_the_computer_names_it()
    {
        Play.Boot();
        Host.LoadPlugins();
        var entry = Assert.Single(UpgradeManager.Upgrades, u => u.upgradeType == Play.Contract);
        Assert.Equal(new[] { 0f, 1f, 1.5f, 2f }, entry.values);
        Assert.Equal(new[] { 0, 250, 900, 2500 }, entry.costs);
        Assert.Equal(new[] { 0, 1, 1, 2 }, entry.availableTiers);
        Assert.Contains(ComputerManager.GetAvailableUpgrades(), u => u.upgradeType == Play.Contract);
        var cmd = new CMDUpgrade();
        Assert.Equal(ComputerUpgrade.Pick("CONTRAT II", "CONTRACT II"), cmd.FormatUpgradeName(Play.Contract, 2));
        Assert.Equal("DRILL II", cmd.FormatUpgradeName(UpgradeType.Drill, 2));
    }

    [Fact]
    public void A_refused_append_logs_and_leaves_the_plugin_inert()
    {
        var list = UpgradeManager.Upgrades;
        TextWriter stdout = Console.Out;
        var log = new StringWriter();
        // Every Harmony patch and the config file are removed first, so the asserts show that this
        // load alone added no patches and created no file.
        new Harmony("tests").UnpatchAll();
        File.Delete("sct.upgrade.contract.cfg");
        UpgradeManager.Upgrades = null;
        Console.SetOut(log);
        try { Host.LoadPlugins(); }
        finally { UpgradeManager.Upgrades = list; Console.SetOut(stdout); }
        Assert.Contains("[Error  :SCT Upgrade - Contrat] Upgrade Contrat : écriture dans la liste du jeu refusée", log.ToString());
        Assert.Empty(Host.Plugins[0].Components);
        Assert.False(File.Exists("sct.upgrade.contract.cfg"));
        Assert.All(Harmony.GetAllPatchedMethods(), m => Assert.Empty(Harmony.GetPatchInfo(m).Owners));
    }

    [Fact]
    public void Only_a_new_run_clears_the_choice_and_brings_offers()
    {
        var chosen = new ContractOffer { Resource = ResourceType.Ruby, Quantity = 5, Reward = 50 };
        Game game = Play.Boot();
        ContractState.Set(chosen);
        game.Start();
        Assert.Null(ContractState.Current);
        Assert.Equal(3, ContractBehaviour.Offers.Count);

        // These are three starts that are not a new run: a second Start on the same game, and two
        // states without a game file. Each must keep the choice and bring no offers.
        foreach (Action notNew in new Action[] {
            () => { },
            () => { SaveSystem.GameFile = false; game._persistentSaveData.RunCount = 0; },
            () => { SaveSystem.GameFile = false; game._persistentSaveData.RunCount = 3; game._runEnded = true; } })
        {
            ContractState.Set(chosen);
            ContractBehaviour.Offers.Clear();
            notNew();
            game.Start();
            Assert.NotNull(ContractState.Current);
            Assert.Empty(ContractBehaviour.Offers);
        }
    }

    [Fact]
    public void With_vanilla_active_the_upgrade_is_hidden_at_level_zero()
    {
        Game game = Play.Boot();
        PlayerPrefs.SetInt("sct.vanilla", 1);
        Assert.DoesNotContain(ComputerManager.GetAvailableUpgrades(), u => u.upgradeType == Play.Contract);
        Assert.Equal(0f, UpgradePlugin.Upgrade.Value);
        game.Start();
        Assert.Empty(ContractBehaviour.Offers);
    }

    [Fact]
    public void ValueFrom_reads_the_tier_of_that_save_clamped_to_the_arrays()
    {
        // ValueFrom reads only the save it is given, so the booted tier 1 does not show and an
        // empty save gives 0.
        Play.Boot(tier: 1);
        var save = new PersistentSaveData();
        Assert.Equal(0f, UpgradePlugin.Upgrade.ValueFrom(save));
        var entry = new PersistentSaveData.UpgradeTier { upgradeType = Play.Contract, tier = 2 };
        save.UpgradeTiers.Add(entry);
        Assert.Equal(1.5f, UpgradePlugin.Upgrade.ValueFrom(save));
        entry.tier = 9;
        // Tier 9 is held at the last index, 3, which gives 2, and tier -1 is held at index 0,
        // which gives 0.
        Assert.Equal(2f, UpgradePlugin.Upgrade.ValueFrom(save));
        entry.tier = -1;
        Assert.Equal(0f, UpgradePlugin.Upgrade.ValueFrom(save));
    }
}
