/*
 * Units that CalculateDistance accepts; Kilometers is the only member.
 */
namespace Assets.Scripts
{
    public enum DistanceType
    {
        Kilometers
    }
}
