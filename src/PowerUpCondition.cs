/// <summary>
/// The powerUpEffect value of a property that is not a reaction.
/// </summary>
public static class PowerUpCondition
{
    public const ePowerUp none = ePowerUp.none;
}
