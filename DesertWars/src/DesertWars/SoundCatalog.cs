/*
 * Sound names as constants, each string equal to its field's name.
 */
namespace DesertWars
{
    /// <summary>MasterAudio sound names.</summary>
    public static class SoundCatalog
    {
        public const string UiClick = "UiClick";
        public const string CreditCalculation = "CreditCalculation";
    }
}
