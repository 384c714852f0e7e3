using UnityEngine;

namespace LanteFen;

/// <summary>Text a player reads, in French or in English.</summary>
internal static class Lang
{
    /// <summary>French when the player's system language is French, English otherwise.</summary>
    public static string Pick(string french, string english)
    {
        return Application.systemLanguage == SystemLanguage.French ? french : english;
    }
}
