/*
 * Editor-created asset describing a lootbox's display name, color, sprites and car and weapon
 * names, with a cached hex form of its color.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Lootbox Content Description")]
[System.Serializable]
public class LootboxContentDescription : ScriptableObject
{
    public string Name;
    public Color Color;
    public Sprite Arrows;
    public Sprite Icon;
    public string Car;
    public string Weapon;

    private string _hexColor;

    public string GetHexColor() {
        // The value is cached on the first call, so later changes to Color are not reflected; the
        // string is six hex digits of RGB with no alpha.
        if (string.IsNullOrEmpty(_hexColor))
            _hexColor = ColorUtility.ToHtmlStringRGB(Color);
        return _hexColor;
    }
}
