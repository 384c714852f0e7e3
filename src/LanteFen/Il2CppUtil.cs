using System.Collections.Generic;
using BepInEx;
using BepInEx.Unity.IL2CPP;

namespace LanteFen;

internal static class Il2CppUtil
{
    /// <summary>The plugins that BepInEx's IL2CPP chainloader has loaded.</summary>
    public static IEnumerable<PluginInfo> Plugins()
    {
        return IL2CPPChainloader.Instance.Plugins.Values;
    }
}
