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
        Boombox,
        Armored,
        RollsRoyce,
        MiniCooper
    }
}
