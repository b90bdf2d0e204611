namespace DesertWars
{
    /// <summary>Works out honor points for the leagues; the results screen only takes it as a dependency.</summary>
    public class HonorPointsCalculator
    {
    }
}
