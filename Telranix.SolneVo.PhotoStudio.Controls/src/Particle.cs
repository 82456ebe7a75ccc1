namespace Telranix.SolneVo.PhotoStudio.Controls;

/// <summary>
/// Represents a single particle
/// </summary>
public struct Particle
{
    /// <summary>
    /// Last Position of this particle
    /// </summary>
    public Vector2f Position;

    /// <summary>
    /// Movement velocity of this particle
    /// </summary>
    public Vector2f Velocity;

    /// <summary>
    /// Age in seconds of this particle
    /// </summary>
    public float Age;

    /// <summary>
    /// Life time in seconds of this particle
    /// </summary>
    public float Lifetime;

    /// <summary>
    /// Size of this particle
    /// </summary>
    public float Size;
}
