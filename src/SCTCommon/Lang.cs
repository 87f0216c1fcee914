using UnityEngine;

namespace SCTCommon
{
    /// <summary>Textes bilingues : le français pour un joueur francophone, l'anglais sinon.</summary>
    internal static class Lang
    {
        public static string Pick(string fr, string en)
        {
            return Application.systemLanguage == SystemLanguage.French ? fr : en;
        }
    }
}
