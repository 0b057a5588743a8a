namespace PropHunt.Bonuses.Effects
{
    /// <summary>
    /// Marks an effect that stops its player from moving while it lasts.
    /// </summary>
    public interface IStopMovementEffect
    {
    }

    /// <summary>
    /// Marks an effect that stops its player from turning while it lasts.
    /// </summary>
    public interface IStopRotationEffect
    {
    }

    /// <summary>
    /// Marks an effect that stops a prop from changing its shape while it lasts.
    /// </summary>
    public interface IStopShapingEffect
    {
    }
}
