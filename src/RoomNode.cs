/*
 * Defines a rectangular tree node from its bottom-left and top-right corners, deriving the other
 * two corners and the integer width and length.
 */
using UnityEngine;

/// <summary>
/// A node that holds the information about a room
/// </summary>
public class RoomNode : Node
{
    public RoomNode(Vector2Int bottomLeftAreaCorner, Vector2Int topRightAreaCorner, Node parentNode, int index) : base(parentNode)
    {
        BotomLeftAreaCorner = bottomLeftAreaCorner;
        TopRightAreaCorner = topRightAreaCorner;

        // Example: corners (2,3) and (10,7) give bottom-right (10,3), top-left (2,7), width 8 and
        // length 4.
        BottomRightAreaCorner = new Vector2Int(topRightAreaCorner.x, bottomLeftAreaCorner.y);
        TopLeftAreaCorner = new Vector2Int(bottomLeftAreaCorner.x, TopRightAreaCorner.y);

        TreeLayerIndex = index;
    }

    public int Width
    {
        get
        {
            return TopRightAreaCorner.x - BotomLeftAreaCorner.x;
        }
    }
    public int Length
    {
        get
        {
            return TopRightAreaCorner.y - BotomLeftAreaCorner.y;
        }
    }

}
