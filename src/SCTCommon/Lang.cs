using UnityEngine;

namespace SCTCommon
{
    /// <summary>Textes bilingues : le français pour un joueur francophone, l'anglais sinon.</summary>
    internal static class Lang
    {
        public static bool French { get { return Application.systemLanguage == SystemLanguage.French; } }

        public static string Pick(string fr, string en) { return French ? fr : en; }
    }
}
