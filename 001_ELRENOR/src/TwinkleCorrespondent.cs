using ELRENOR;
using UnityEngine;

/// <summary>
/// Someone who writes on Twinkle. Chats and profiles point at the same asset of a correspondent,
/// and messages name their sender by Name.
/// </summary>
public class TwinkleCorrespondent : ScriptableObject
{
    public enum TwinkleCorrespondentName
    {
        Ella,
        Charlie,
        Donald,
        Gabriel,
        Sandra,
        Jennifer,
        Tyler
    }

    public TwinkleCorrespondentName Name;
    public string NameLocKey;
    public string LocalizedName => Localization.Localize(NameLocKey);
    public Sprite AvatarSprite;
}
