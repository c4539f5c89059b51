/*
 * Class-only attribute carrying an optional material name and name prefix, both defaulting to
 * empty strings.
 */
using System;

[AttributeUsage(System.AttributeTargets.Class)]
public class CharacterWizardAttribute : Attribute
{
    public readonly string characterPrefix;
    public readonly string characterMaterialName;

    public CharacterWizardAttribute(string materialName = "", string prefix = "")
    {
        this.characterPrefix = prefix;
        this.characterMaterialName = materialName;
    }
}
