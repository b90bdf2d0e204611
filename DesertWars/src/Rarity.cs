/*
 * Looks up rarity descriptions by index in a serialized array. It also paints groups of Image,
 * Text or TextMeshPro elements with the color of one rarity.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class Rarity : MonoBehaviour
{
    [SerializeField]
    private LootboxContentDescription[] _rarityContainers;

    public LootboxContentDescription GetRarity (int index)
    {
        // Only the upper bound is checked here; a negative index still throws
        // IndexOutOfRangeException from the array access.
        if (index >= _rarityContainers.Length)
        {
            throw new IndexOutOfRangeException ("No rarity container with index " + index);
        }

        return _rarityContainers[index];
    }

    public void ColorElements (int rarity, params Image[] args)
    {
        // The rarity is looked up once per element, so an empty argument list never calls
        // GetRarity and an out-of-range rarity throws nothing.
        for (int i = 0; i < args.Length; i++)
        {
            args[i].color = GetRarity(rarity).Color;
        }
    }

    public void ColorElements (int rarity, params Text[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            args[i].color = GetRarity (rarity).Color;
        }
    }

    public void ColorElements (int rarity, params TextMeshProUGUI[] args)
    {
        for (int i = 0; i < args.Length; i++)
        {
            args[i].color = GetRarity(rarity).Color;
        }
    }
}
