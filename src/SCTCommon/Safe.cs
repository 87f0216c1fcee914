using System;
using UnityEngine;

namespace SCTCommon
{
    /// <summary>
    /// Corps de patch protégés : une exception est journalisée avec son contexte et n'atteint
    /// jamais le jeu.
    /// </summary>
    internal static class Safe
    {
        public static void Run(string what, Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError($"{what} : {e}"); }
        }

        /// <summary>Préfixe protégé : s'il lève une exception, la méthode d'origine s'exécute.</summary>
        public static bool Prefix(string what, Func<bool> prefix)
        {
            try { return prefix(); }
            catch (Exception e) { Debug.LogError($"{what} : {e}"); return true; }
        }
    }
}
