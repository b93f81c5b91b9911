using UnityEngine;

/// <summary>
/// Pairs an Orientation with a grid coordinate. Both can be reassigned through the properties
/// without any checks.
/// </summary>
public class Line
{
    Orientation orientation;
    Vector2Int coordinates;

    /// <summary>
    /// This class provides informations whether the line is for setting a length or a width for a room and
    /// provides its coordinates
    /// </summary>
    /// <param name="orientation"></param>
    /// <param name="coordinates"></param>
    public Line(Orientation orientation, Vector2Int coordinates)
    {
        this.orientation = orientation;
        this.coordinates = coordinates;
    }

    public Orientation Orientation { get => orientation; set => orientation = value; }
    public Vector2Int Coordinates { get => coordinates; set => coordinates = value; }
}
