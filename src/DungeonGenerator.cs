using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Splits the area [0, width] x [0, length] into a binary tree of parts, puts one room in each leaf and joins the
/// two sides of every split with a straight corridor, so that every room can be reached from every other. Its
/// numbers come from DungeonCreator.instance.random, which CreateDungeon seeds just before, so the same seed gives
/// the same rooms and corridors on every player's machine.
/// </summary>
public class DungeonGenerator
{
    private int dungeonWidth;
    private int dungeonLength;
    private System.Random random;

    public DungeonGenerator(int dungeonWidth, int dungeonLength)
    {
        this.dungeonWidth = dungeonWidth;
        this.dungeonLength = dungeonLength;
        random = DungeonCreator.instance.random;
    }

    /// <summary>
    /// Returns the rooms, then the corridors. The two leaves that a corridor joins share at least half of the minimum
    /// size along their split's line, and its band needs corridorWidth + 2 * roomOffset of that.
    /// </summary>
    public List<Node> CalculateDungeon(int maxIterations, int roomWidthMin, int roomLengthMin, float roomBottomCornerModifier, float roomTopCornerModifier, int roomOffset, int corridorWidth)
    {
        // The parts are split breadth first, up to maxIterations splits; those left whole are the leaves.
        var leaves = new List<RoomNode>();
        var splits = new List<(RoomNode part, Line line)>();
        var parts = new Queue<RoomNode>();
        parts.Enqueue(new RoomNode(Vector2Int.zero, new Vector2Int(dungeonWidth, dungeonLength), null, 0));
        while (parts.Count > 0)
        {
            var part = parts.Dequeue();
            var line = splits.Count < maxIterations ? GetLine(part, roomWidthMin, roomLengthMin) : null;
            if (line == null)
            {
                leaves.Add(part);
                continue;
            }
            splits.Add((part, line));
            int axis = Axis(line);
            Vector2Int firstTopRight = part.TopRightAreaCorner, secondBottomLeft = part.BotomLeftAreaCorner;
            firstTopRight[axis] = secondBottomLeft[axis] = line.Coordinates[axis];
            parts.Enqueue(new RoomNode(part.BotomLeftAreaCorner, firstTopRight, part, part.TreeLayerIndex + 1));
            parts.Enqueue(new RoomNode(secondBottomLeft, part.TopRightAreaCorner, part, part.TreeLayerIndex + 1));
        }

        // Each split's corridor crosses its line between the two leaves that touch the line and share most of it.
        var bands = new List<(RoomNode part, int axis, RoomNode first, RoomNode second, int start)>();
        foreach (var (part, line) in splits)
        {
            int axis = Axis(line), across = 1 - axis, at = line.Coordinates[axis];
            var (first, second) = (from a in leaves where Inside(a, part) && a.TopRightAreaCorner[axis] == at
                                   from b in leaves where Inside(b, part) && b.BotomLeftAreaCorner[axis] == at
                                   orderby Math.Min(a.TopRightAreaCorner[across], b.TopRightAreaCorner[across]) - Math.Max(a.BotomLeftAreaCorner[across], b.BotomLeftAreaCorner[across]) descending
                                   select (a, b)).First();
            int low = Math.Max(first.BotomLeftAreaCorner[across], second.BotomLeftAreaCorner[across]) + roomOffset;
            int high = Math.Min(first.TopRightAreaCorner[across], second.TopRightAreaCorner[across]) - roomOffset - corridorWidth;
            bands.Add((part, axis, first, second, random.Next(low, high + 1)));
        }

        // A room lies between its leaf's corner and the modifier's share of the way in, moved in by the offset,
        // and reaches over the bands of the corridors that end on it.
        var rooms = new Dictionary<RoomNode, RoomNode>();
        foreach (var leaf in leaves)
        {
            Vector2Int bottomLeft = default, topRight = default;
            for (int i = 0; i < 2; i++)
            {
                int from = leaf.BotomLeftAreaCorner[i], size = leaf.TopRightAreaCorner[i] - from;
                bottomLeft[i] = random.Next(from, from + (int)(size * roomBottomCornerModifier) + 1) + roomOffset;
                topRight[i] = random.Next(from + (int)(size * roomTopCornerModifier), from + size + 1) - roomOffset;
            }
            foreach (var band in bands.Where(b => b.first == leaf || b.second == leaf))
            {
                int across = 1 - band.axis;
                bottomLeft[across] = Math.Min(bottomLeft[across], band.start);
                topRight[across] = Math.Max(topRight[across], band.start + corridorWidth);
            }
            rooms[leaf] = new RoomNode(bottomLeft, topRight, leaf, leaf.TreeLayerIndex);
        }

        // A corridor runs from the first room's edge to the second room's edge, so its ends lie on both rooms.
        var corridors = bands.Select(band =>
        {
            int across = 1 - band.axis;
            Vector2Int bottomLeft = rooms[band.first].TopRightAreaCorner, topRight = rooms[band.second].BotomLeftAreaCorner;
            bottomLeft[across] = band.start;
            topRight[across] = band.start + corridorWidth;
            return new RoomNode(bottomLeft, topRight, band.part, band.part.TreeLayerIndex) { IsCorridor = true };
        });
        return leaves.Select(leaf => rooms[leaf]).Concat<Node>(corridors).ToList();
    }

    /// <summary>
    /// A line across the part's width or length, at least the minimum size from either side, or null when the part
    /// is too small to split either way.
    /// </summary>
    private Line GetLine(RoomNode part, int roomWidthMin, int roomLengthMin)
    {
        bool splitWidth = part.Width >= 2 * roomWidthMin, splitLength = part.Length >= 2 * roomLengthMin;
        if (!splitWidth && !splitLength)
        {
            return null;
        }
        Vector2Int bottomLeft = part.BotomLeftAreaCorner, topRight = part.TopRightAreaCorner;
        if (splitWidth && (!splitLength || random.Next(2) == 0))
        {
            return new Line(Orientation.Vertical, new Vector2Int(random.Next(bottomLeft.x + roomWidthMin, topRight.x - roomWidthMin + 1), bottomLeft.y));
        }
        return new Line(Orientation.Horizontal, new Vector2Int(bottomLeft.x, random.Next(bottomLeft.y + roomLengthMin, topRight.y - roomLengthMin + 1)));
    }

    /// <summary>The axis whose coordinate the line fixes: x (0) for a vertical line, y (1) for a horizontal one.</summary>
    private static int Axis(Line line) => line.Orientation == Orientation.Vertical ? 0 : 1;

    private static bool Inside(Node node, Node part) =>
        node.BotomLeftAreaCorner.x >= part.BotomLeftAreaCorner.x && node.BotomLeftAreaCorner.y >= part.BotomLeftAreaCorner.y
        && node.TopRightAreaCorner.x <= part.TopRightAreaCorner.x && node.TopRightAreaCorner.y <= part.TopRightAreaCorner.y;
}
