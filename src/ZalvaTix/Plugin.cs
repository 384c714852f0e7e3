using BepInEx;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;

namespace ZalvaTix;

/// The "evrivik." prefix is how the keys table knows the companion mods, this one included.
[BepInPlugin("evrivik.zalvatix", "ZalvaTix", "1.0.0")]
internal class Plugin : BasePlugin
{
    public static ManualLogSource Logger;

    public override void Load()
    {
        Logger = Log;
    }
}
