using UnityEngine;

namespace SCTCommon
{
    /// <summary>
    /// Partie sans mods. L'interrupteur est une clé PlayerPrefs, lisible par chacun des plugins SCT
    /// qui compilent SCTCommon.
    /// </summary>
    internal static class Vanilla
    {
        const string Key = "sct.vanilla";

        public static bool Active { get { return PlayerPrefs.GetInt(Key, 0) == 1; } }
    }
}
