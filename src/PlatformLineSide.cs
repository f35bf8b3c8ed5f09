/// <summary>
/// The way a line's platforms slide along x.
/// </summary>
public enum PlatformLineSide
{
    Left,
    Right,
}
