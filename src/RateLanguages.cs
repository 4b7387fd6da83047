using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rating prompt's texts per language (Resources/RateLanguages); RateHelper keys them by
/// Language.Version, the system language's name.
/// </summary>
public class RateLanguages : ScriptableObject
{
    public List<Language> Languages = new List<Language>();
}
