using UnityEngine;

namespace DesertWars
{
    public static class ColorUtils
    {
        /// <summary>RRGGBBAA without '#', as rich text colour tags take it.</summary>
        public static string ColorToHex(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
        }
    }
}
