using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using SCTCommon;
using SCTComputer;

namespace SCTComputer.Contract
{
    /// <summary>
    /// Contrat de livraison. Trois tiers d'amélioration, décrits par des tableaux indexés par
    /// niveau comme pour les autres upgrades.
    /// </summary>
    [BepInPlugin(GUID, "SCT Upgrade - Contrat", VERSION)]
    public class ContractUpgrade : UpgradePlugin
    {
        public const string GUID = "sct.upgrade.contract";
        public const string VERSION = "2.2.0";

        internal static ConfigEntry<int> EasyReward, MediumReward, HardReward;

        internal override ComputerUpgrade CreateUpgrade()
        {
            // Valeur : 0 = désactivé, sinon multiplicateur des primes.
            return ComputerUpgrade.Create(210, "Contrat", "Contract",
                new[] { 0f, 1f, 1.5f, 2f }, new[] { 0, 250, 900, 2500 }, new[] { 0, 1, 1, 2 });
        }

        protected override void BindConfig()
        {
            EasyReward = Config.Bind("Contrat", "EasyReward", 50, "DataPoints d'un contrat facile (niveau I, multipliés ensuite par le niveau).");
            MediumReward = Config.Bind("Contrat", "MediumReward", 110, "DataPoints d'un contrat moyen.");
            HardReward = Config.Bind("Contrat", "HardReward", 200, "DataPoints d'un contrat difficile.");

            // This runs only when the list append succeeded, like the rest of BindConfig.
            AddComponent<ContractBehaviour>();
        }

        protected override void OnNewRun(Game game)
        {
            // The previous choice is cleared at every new run, even when the upgrade was not
            // bought.
            ContractState.Clear();
            float level = Upgrade.Value;
            // At level 0, or with no BlockManager, no new offers are generated.
            if (level <= 0 || BlockManager.Instance == null) return;
            ContractBehaviour.Offers = ContractOffers.Generate(BlockManager.Instance,
                game._persistentSaveData.CurrentQuotaTarget, level);
        }
    }

    /// <summary>Une offre : une ressource à livrer avec sa prime.</summary>
    internal class ContractOffer
    {
        public ResourceType Resource;
        public int Quantity;
        public int Reward;
        public string Difficulty;

        public string Describe()
        {
            return ComputerUpgrade.Pick(
                $"Livrer {Quantity} {Resource}  →  +{Reward} DataPoints",
                $"Deliver {Quantity} {Resource}  →  +{Reward} DataPoints");
        }
    }

    /// <summary>
    /// Génération des trois offres du run.
    ///
    /// La quantité d'une ressource s'obtient en divisant l'objectif de quota par sa valeur
    /// unitaire : une offre coûte donc autant de travail quelle que soit la ressource tirée.
    /// </summary>
    internal static class ContractOffers
    {
        static readonly ResourceType[] Ores = new[] { ResourceType.Stone, ResourceType.Ruby,
            ResourceType.Emerald, ResourceType.Sapphire, ResourceType.Diamond, ResourceType.DragonScale };

        public static int Value(ResourceType type)
        {
            var values = ComputerManager.ResourceValues;
            // An ore without a value gets 0, which keeps it out of the pool.
            return values != null && values.ContainsKey(type) ? values[type] : 0;
        }

        /// <summary>Ressources des tuiles non verrouillées de la carte, avec leur quantité maximum.</summary>
        private static Dictionary<ResourceType, int> Available(BlockManager manager)
        {
            var result = new Dictionary<ResourceType, int>();
            var tiles = manager.TileDatas;
            for (int x = 0; x < Const.MapWidth; x++)
                for (int y = 0; y < Const.MapHeight; y++)
                {
                    var pos = new Vector3Int(x, y, 0);
                    if (!tiles.ContainsKey(pos)) continue;
                    TileData tile = tiles[pos];
                    if (tile.tileType != TileData.TileType.Resource || tile.locked) continue;
                    // The quantities of every unlocked resource tile of one type are summed.
                    result[tile.ResourceType] = (result.TryGetValue(tile.ResourceType, out int q) ? q : 0) + tile.maxResources;
                }
            return result;
        }

        /// <summary>
        /// Livrer uniquement ce que la carte peut offrir dans la durée : une offre ne peut pas
        /// exiger plus de la moitié des gisements du type. Les ressources restantes sont des
        /// tirages sans remplacement, pour ne pas livrer deux fois le même contrat.
        /// </summary>
        public static List<ContractOffer> Generate(BlockManager manager, int quota, float multiplier)
        {
            var available = Available(manager);
            // Seeding from the map seed gives the same offers for the same map; the XOR keeps the
            // sequence distinct from one seeded with the bare map seed.
            var rng = new System.Random(manager._seed ^ 0x5C7C0);
            // A quota of zero or less falls back to 400.
            int target = quota > 0 ? quota : 400;

            // Ressources réellement présentes sur CETTE carte et suffisamment abondantes pour
            // livrer sans que la mine soit entièrement consacrée à ce seul contrat.
            var pool = Ores.Where(t => Value(t) > 0 && available.TryGetValue(t, out int q) && q >= 6).ToList();

            var offers = new List<ContractOffer>();
            foreach (var (difficulty, factor, baseReward) in new[] {
                (ComputerUpgrade.Pick("Facile", "Easy"), 0.15f, ContractUpgrade.EasyReward.Value),
                (ComputerUpgrade.Pick("Moyen", "Medium"), 0.30f, ContractUpgrade.MediumReward.Value),
                (ComputerUpgrade.Pick("Difficile", "Hard"), 0.50f, ContractUpgrade.HardReward.Value) })
            {
                // With fewer than three eligible ores, there are fewer than three offers.
                if (pool.Count == 0) break;
                ResourceType type = pool[rng.Next(pool.Count)];
                pool.Remove(type);

                // Example: target 400, factor 0.30 and unit value 10 give 12.
                int quantity = (int)Math.Ceiling(target * (decimal)factor / Value(type));
                // Between 3 and half the deposits. Example: 20 available caps 12 at 10.
                quantity = Mathf.Clamp(quantity, 3, Mathf.Max(3, available[type] / 2));

                offers.Add(new ContractOffer { Resource = type, Quantity = quantity,
                    Reward = Mathf.RoundToInt(baseReward * multiplier), Difficulty = difficulty });
            }
            return offers;
        }
    }

    /// <summary>État du contrat choisi pour le run.</summary>
    internal static class ContractState
    {
        /// <summary>Clé PlayerPrefs de l'offre choisie, persistée pour survivre à un rechargement.</summary>
        const string Key = "sct.upgrade.contract";

        public static ContractOffer Current
        {
            get
            {
                // Stored as "resource|quantity|reward"; an empty or malformed string gives null.
                // Difficulty is not stored, so it comes back null.
                string[] parts = UnityEngine.PlayerPrefs.GetString(Key, "").Split('|');
                return parts.Length == 3 && int.TryParse(parts[0], out int res)
                    && int.TryParse(parts[1], out int qty) && int.TryParse(parts[2], out int rew)
                    ? new ContractOffer { Resource = (ResourceType)res, Quantity = qty, Reward = rew }
                    : null;
            }
        }

        public static void Set(ContractOffer offer) { UnityEngine.PlayerPrefs.SetString(Key, $"{(int)offer.Resource}|{offer.Quantity}|{offer.Reward}"); UnityEngine.PlayerPrefs.Save(); }
        public static void Clear() { UnityEngine.PlayerPrefs.SetString(Key, ""); UnityEngine.PlayerPrefs.Save(); }

        /// <summary>
        /// Quantité d'une ressource présente dans le stock du conteneur principal de la base.
        /// </summary>
        public static int Delivered(ResourceType type)
        {
            Game game = Game.Instance;
            if (game == null || game.mainContainer == null) return 0;
            // All stock of the type in the container is counted, whatever its origin.
            var stock = ((Build)game.mainContainer)._outputStorage;
            int total = 0;
            for (int i = 0; i < stock.Count; i++)
                if (stock[i].resourceType == type) total += stock[i].quantity;
            return total;
        }
    }
}
