namespace SCTCommon
{
    /// <summary>
    /// Liste des améliorations du Computer tenue par le jeu (UpgradeManager.Upgrades), lue et
    /// complétée à travers l'interop.
    /// </summary>
    internal static class Il2CppUpgradeList
    {
        private static Il2CppSystem.Collections.Generic.List<UpgradeManager.Upgrade> List { get { return UpgradeManager.Upgrades; } }

        public static int Count { get { return List == null ? 0 : List.Count; } }

        public static int IndexOf(UpgradeType type)
        {
            for (int i = 0; i < Count; i++)
                if (List[i].upgradeType == type) return i;
            return -1;
        }

        /// <summary>
        /// Ajoute l'upgrade en fin de liste, où GetTier, GetAvailableUpgrades et le nom le
        /// trouvent. Faux quand la liste du jeu ne peut pas être écrite.
        /// </summary>
        public static bool Append(UpgradeType type, float[] values, int[] costs, int[] availableTiers)
        {
            if (List == null) return false;
            List.Add(new UpgradeManager.Upgrade { upgradeType = type, values = values, costs = costs, availableTiers = availableTiers });
            return true;
        }

        /// <summary>Forme de la liste, pour le journal.</summary>
        public static string Layout
        {
            get { return List == null ? "liste absente" : $"liste de {List.Count} entrées"; }
        }

        /// <summary>Entrée telle qu'elle se relit à cette position, pour le journal.</summary>
        public static string InteropView(int position)
        {
            if (position < 0 || position >= Count) return "hors de la liste";
            UpgradeManager.Upgrade u = List[position];
            return $"{(int)u.upgradeType} : valeurs [{string.Join(", ", u.values)}], coûts [{string.Join(", ", u.costs)}], tiers [{string.Join(", ", u.availableTiers)}]";
        }
    }
}
