using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using UnityEngine.InputSystem;

namespace ZalvaTix;

/// The "evrivik." prefix is how the keys table knows the companion mods, this one included.
[BepInPlugin("evrivik.zalvatix", "ZalvaTix", "1.0.0")]
internal class Plugin : BasePlugin
{
    public static ManualLogSource Logger;
    /// <summary>
    /// Named "Key", so the table lists it under its section.
    /// </summary>
    public static ConfigEntry<Key> ToggleKey;

    public override void Load()
    {
        Logger = Log;
        ToggleKey = Config.Bind("Keys table", "Key", Key.F9);
        AddComponent<KeysWindow>();
    }
}
