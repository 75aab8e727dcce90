using System.Collections.Generic;

/// <summary>
/// Translations of the game's texts. The texts are written in English; a key without a translation comes back as it is.
/// </summary>
public class LocalizationManager
{
    public static LocalizationManager instance = new LocalizationManager();

    private Dictionary<string, string> localizedText = new Dictionary<string, string>();

    public string GetLocalizedValue(string key)
    {
        return localizedText.TryGetValue(key, out string value) ? value : key;
    }
}
