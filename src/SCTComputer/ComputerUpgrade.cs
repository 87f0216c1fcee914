/*
 * Describes a Computer upgrade as arrays indexed by tier, and provides a plugin base that adds it
 * to the game's upgrade list and hooks game methods. Load builds the upgrade, appends it to
 * Il2CppUpgradeList when it is absent, binds config, then applies the Harmony patches found in the
 * subclass's assembly. The static Upgrade field is shared with the patches. The new-run patch
 * notes in its prefix whether a game file existed before Game.Start, and its postfix calls
 * OnNewRun only for a fresh run. Other patches drop the upgrade from the offered list when Vanilla
 * is active and rewrite its displayed name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using Il2CppInterop.Runtime.Injection;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using BepInEx.Unity.IL2CPP.Utils;
using SCTCommon;

namespace SCTComputer
{
    /// <summary>
    /// Amélioration du Computer, décrite par des tableaux indexés par tier : valeurs utiles,
    /// coûts et tiers accessibles.
    /// </summary>
    internal class ComputerUpgrade
    {
        public UpgradeType Type;
        public string NameFr, NameEn;
        /// <summary>Valeur utile du niveau 0 (sans amélioration) au dernier tier.</summary>
        public float[] Values;
        public int[] Costs;
        public int[] AvailableTiers;

        public static string Pick(string fr, string en) { return Lang.Pick(fr, en); }
        public string DisplayName { get { return Pick(NameFr, NameEn); } }

        /// <summary>Valeur utile au niveau courant (0 = aucune amélioration).</summary>
        public float Value
        {
            // With no UpgradeManager instance this yields 0, not the level-0 entry of Values.
            get { return UpgradeManager.Instance != null ? ValueAtTier(UpgradeManager.Instance.GetTier(Type)) : 0f; }
        }

        /// <summary>
        /// Valeur utile portée par une sauvegarde précise, non par le gestionnaire courant.
        /// </summary>
        public float ValueFrom(PersistentSaveData save)
        {
            // A type with no saved entry stays at tier 0. The loop scans every entry, so if
            // several match, the last one wins.
            int tier = 0;
            var tiers = save.UpgradeTiers;
            if (tiers != null)
                for (int i = 0; i < tiers.Count; i++)
                    if (tiers[i].upgradeType == Type) tier = tiers[i].tier;
            return ValueAtTier(tier);
        }

        private float ValueAtTier(int tier)
        {
            // Under Vanilla the level-0 value is used whatever the tier. Otherwise the tier is
            // clamped into the array: with four values, tier 7 reads index 3 and tier -1 reads
            // index 0.
            return Vanilla.Active ? Values[0] : Values[Math.Max(0, Math.Min(tier, Values.Length - 1))];
        }

        public static ComputerUpgrade Create(int id, string fr, string en,
            float[] values, int[] costs, int[] availableTiers)
        {
            // The raw id is cast to UpgradeType, so it need not be a named enum member.
            return new ComputerUpgrade { Type = (UpgradeType)id, NameFr = fr, NameEn = en,
                Values = values, Costs = costs, AvailableTiers = availableTiers };
        }
    }

    public abstract class UpgradePlugin : BasePlugin
    {
        internal static ComputerUpgrade Upgrade;

        public UpgradeType UpgradeType { get { return Upgrade.Type; } }
        public string UpgradeName { get { return Upgrade.DisplayName; } }

        internal abstract ComputerUpgrade CreateUpgrade();
        protected virtual void BindConfig() { }
        protected virtual void OnNewRun(Game game) { }

        public override void Load()
        {
            _instance = this;
            Upgrade = CreateUpgrade();

            // The upgrade is appended only if its type is not already in the list, so a repeated
            // Load adds no duplicate entry.
            if (Il2CppUpgradeList.IndexOf(Upgrade.Type) < 0)
            {
                if (!Il2CppUpgradeList.Append(Upgrade.Type, Upgrade.Values, Upgrade.Costs, Upgrade.AvailableTiers))
                {
                    // Returning here skips BindConfig and patching, so none of this upgrade's
                    // hooks are installed.
                    Log.LogError($"Upgrade {Upgrade.NameFr} : écriture dans la liste du jeu refusée ({Il2CppUpgradeList.Layout}), upgrade désactivé");
                    return;
                }
                int position = Il2CppUpgradeList.IndexOf(Upgrade.Type);
                Log.LogInfo($"Upgrade {Upgrade.NameFr} ajouté au Computer (position {position}/{Il2CppUpgradeList.Count} ; {Il2CppUpgradeList.Layout} ; {Il2CppUpgradeList.InteropView(position)})");
            }

            BindConfig();

            // Patches every Harmony-annotated class in the concrete plugin's assembly, using the
            // plugin's Guid as the Harmony id.
            new Harmony(Il2CppUtil.Guid(this)).PatchAll(GetType().Assembly);
            Log.LogInfo($"Upgrade {Upgrade.NameFr} chargé");
        }

        internal static void RaiseNewRun(Game game) { _instance?.OnNewRun(game); }
        private static UpgradePlugin _instance;
    }

    /// <summary>
    /// Début de run, détecté sur Game.Start : ni sauvegarde de run existante, ni run terminée,
    /// ni premier run.
    /// </summary>
    [HarmonyPatch(typeof(Game), nameof(Game.Start))]
    internal static class NewRunPatch
    {
        static void Prefix(out bool __state)
        {
            // The file check is taken before Start runs, so the postfix sees whether a run save
            // existed on entry.
            __state = SaveSystem.ExistGameFile();
        }

        static void Postfix(Game __instance, bool __state)
        {
            Safe.Run($"Upgrade {UpgradePlugin.Upgrade?.NameFr} début de run", () => {
            // Stops when a run save existed, the run has ended, or RunCount is 0, which means no
            // previous run has been counted.
            if (__state || __instance._runEnded || __instance._persistentSaveData.RunCount == 0)
                return;
            UpgradePlugin.RaiseNewRun(__instance);
            // Rafraîchit le panneau de statistiques.
            if (PlayerStatsHUD.Instance != null) PlayerStatsHUD.Instance.Refresh();
            });
        }
    }

    /// <summary>Sans mods, l'upgrade est retiré de la liste des améliorations disponibles.</summary>
    [HarmonyPatch(typeof(ComputerManager), nameof(ComputerManager.GetAvailableUpgrades))]
    internal static class UpgradeVanillaPatch
    {
        static void Postfix(Il2CppSystem.Collections.Generic.List<UpgradeManager.Upgrade> __result)
        {
            Safe.Run($"Upgrade {UpgradePlugin.Upgrade?.NameFr} sans mods", () => {
            if (!Vanilla.Active || __result == null) return;
            // Walking backwards keeps indices valid as RemoveAt shifts the later items.
            for (int i = __result.Count - 1; i >= 0; i--)
                if (__result[i].upgradeType == UpgradePlugin.Upgrade.Type)
                    __result.RemoveAt(i);
            });
        }
    }

    /// <summary>Nom de l'upgrade suivi de son niveau.</summary>
    [HarmonyPatch(typeof(CMDUpgrade), nameof(CMDUpgrade.FormatUpgradeName))]
    internal static class UpgradeNamePatch
    {
        // Le nom vanilla ne connaît pas nos types : il est remplacé entièrement.
        static bool Prefix(CMDUpgrade __instance, UpgradeType upgradeType, int tier, ref string __result)
        {
            // Other upgrade types fall through to the game's own formatting.
            if (upgradeType != UpgradePlugin.Upgrade.Type) return true;
            string name = null;
            bool runOriginal = Safe.Prefix($"Upgrade {UpgradePlugin.Upgrade.NameFr} nom", () => {
                name = UpgradePlugin.Upgrade.DisplayName.ToUpperInvariant() + " " + __instance.FormatTier(tier);
                return false;
            });
            // The computed name is used only when Safe.Prefix reports that the original should be
            // skipped; otherwise the game fills __result.
            if (!runOriginal) __result = name;
            return runOriginal;
        }
    }
}
