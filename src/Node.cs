using UnityEngine;

/// <summary>
/// A part of the dungeon's area: a part of the split tree, a room or a corridor, given by its four corners.
/// </summary>
public abstract class Node
{
    public Node Parent { get; set; }
    public bool IsCorridor { get; set; }
    public int TreeLayerIndex { get; set; }

    public Vector2Int BotomLeftAreaCorner { get; set; }
    public Vector2Int BottomRightAreaCorner { get; set; }
    public Vector2Int TopRightAreaCorner { get; set; }
    public Vector2Int TopLeftAreaCorner { get; set; }

    public Node(Node parentNode)
    {
        Parent = parentNode;
    }
}
