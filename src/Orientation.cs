/// <summary>
/// The direction of a Line: a horizontal line splits an area's length, a vertical line its width.
/// </summary>
public enum Orientation
{
    Horizontal = 0,
    Vertical = 1
}
