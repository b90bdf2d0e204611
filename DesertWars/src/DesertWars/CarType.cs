namespace DesertWars
{
    /// <summary>Car kinds; each name is spelled as the car's Id in the Cars table.</summary>
    public enum CarType
    {
        Sedan,
        Police,
        Golf,
        Hummer,
        TutorialSedan,
        Ambulance,
        Ferrari,
        Snowmobile,
        Destroyer,
        Swordfish,
        Armored,
        RollsRoyce,
        MiniCooper,
        // The Golf is the boombox car: its aura is set up as Boombox and looked for as Golf.
        Boombox = Golf
    }
}
