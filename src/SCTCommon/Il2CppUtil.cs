using System.Reflection;
using BepInEx;
using BepInEx.Unity.IL2CPP;

namespace SCTCommon
{
    internal static class Il2CppUtil
    {
        /// <summary>GUID déclaré par l'attribut [BepInPlugin] du plugin.</summary>
        public static string Guid(BasePlugin plugin)
        {
            return plugin.GetType().GetCustomAttribute<BepInPlugin>().GUID;
        }
    }
}
