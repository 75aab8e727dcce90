using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static lookup that swaps keys for localized text and records every key whose lookup threw.
/// </summary>
public class Translate
{
    private static List<string> stringsNotTranslated = new List<string>();

    /// <param name="dynamicParamString">this function has an optional parameter for getting a translation with variables replacing "{0}" "{1}" "{2}" "{3}"</param>
    internal static string Get(string stringOrStringKey, string dynamicParamString = null, string dynamicParamString2 = null, string dynamicParamString3 = null, string dynamicParamString4 = null)
    {
        // Returning null here is what lets unused parameters fall back to their placeholders
        // below.
        if (stringOrStringKey == "" || stringOrStringKey == null)
        {
            return stringOrStringKey;
        }

        string resultString = stringOrStringKey;

        try
        {
            resultString = LocalizationManager.instance.GetLocalizedValue(resultString);
        }
        catch
        {
            // The text stays untranslated, and the key is logged once per failed call, so repeats
            // appear in GetMissingTranslations.
            stringsNotTranslated.Add(resultString);
        }

        // Parameters are translated too. An unused one comes back null and is replaced by its own
        // placeholder, so "{1}" stays literal in the output. A text that is no format (a literal
        // brace, a placeholder above {3}) stays as it is.
        try
        {
            resultString = string.Format(
                resultString, 
                Get(dynamicParamString)  ?? "{0}",
                Get(dynamicParamString2) ?? "{1}",
                Get(dynamicParamString3) ?? "{2}",
                Get(dynamicParamString4) ?? "{3}"
            );
        }
        catch (FormatException)
        {
        }

        return resultString;
    }

    public static string GetMissingTranslations()
    {
        return String.Join(", ", stringsNotTranslated);
    }
}
