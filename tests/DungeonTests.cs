/*
 * Checks the binary-space dungeon on its own and as the host builds it. Generate resets the engine
 * and puts a seeded System.Random on a new DungeonCreator before it runs DungeonGenerator, so
 * equal seeds give equal dungeons. Edges lists an area's border cells the way walls are laid, and
 * Doors keeps the cells a corridor shares with rooms. These two helpers drive the connectivity
 * check and the wall check: a border cell listed an odd number of times across all areas should
 * hold a wall.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonTests
{
    /// <summary>
    /// A 100×80 map with leaves of at least 16×12, rooms kept 1 cell inside their leaves, and
    /// corridors 3 cells wide.
    /// </summary>
    const int Width = 100, Length = 80, WidthMin = 16, LengthMin = 12, Offset = 1, CorridorWidth = 3;

    static List<Node> Generate(int seed)
    {
        Engine.Reset();
        new GameObject("dungeon").AddComponent<DungeonCreator>().random = new System.Random(seed);
        return new DungeonGenerator(Width, Length).CalculateDungeon(20, WidthMin, LengthMin, 0.2f, 0.8f, Offset, CorridorWidth);
    }

    /// <summary>The edge cells of an area, as DungeonCreator lists them for walls: (x, z, vertical).</summary>
    static IEnumerable<(int, int, bool)> Edges(Node n)
    {
        // The corners are taken as given: the bottom-left is inclusive and the top-right bounds
        // the ranges.
        Vector2Int a = n.BotomLeftAreaCorner, b = n.TopRightAreaCorner;
        // Horizontal edges run x from a.x to b.x - 1 on the bottom and top rows. For an area from
        // (0,0) to (3,2), that gives 3 cells on row 0 and 3 on row 2.
        for (var x = a.x; x < b.x; x++) foreach (var z in new[] { a.y, b.y }) yield return (x, z, false);
        // Vertical edges run z from a.y to b.y - 1 on both columns, so the same area adds 2 cells
        // at x 0 and 2 at x 3. The far corner (3,2) is never listed.
        for (var z = a.y; z < b.y; z++) foreach (var x in new[] { a.x, b.x }) yield return (x, z, true);
    }

    /// <summary>The cells where a corridor's ends lie on the edges of rooms: its doors.</summary>
    static List<(int, int, bool)> Doors(Node corridor, IEnumerable<Node> rooms) =>
        Edges(corridor).Intersect(rooms.SelectMany(Edges)).ToList();

    [Theory]
    [InlineData(1)]
    [InlineData(7)]
    [InlineData(42)]
    public void RoomsLieInsideTheirLeavesAndCorridorsJoinThemAll(int seed)
    {
        var nodes = Generate(seed);
        var rooms = nodes.Where(n => !n.IsCorridor).ToList();
        var corridors = nodes.Where(n => n.IsCorridor).ToList();
        Assert.True(rooms.Count > 4);
        // One corridor fewer than rooms is what a tree joining every room needs.
        Assert.Equal(rooms.Count - 1, corridors.Count);
        foreach (var room in rooms)
        {
            var leaf = room.Parent;
            Assert.True(leaf.TopRightAreaCorner.x - leaf.BotomLeftAreaCorner.x >= WidthMin);
            Assert.True(leaf.TopRightAreaCorner.y - leaf.BotomLeftAreaCorner.y >= LengthMin);
            Assert.True(leaf.BotomLeftAreaCorner.x >= 0 && leaf.BotomLeftAreaCorner.y >= 0 && leaf.TopRightAreaCorner.x <= Width && leaf.TopRightAreaCorner.y <= Length);
            // Each room keeps at least Offset cells of margin inside its leaf on every side.
            Assert.True(room.BotomLeftAreaCorner.x >= leaf.BotomLeftAreaCorner.x + Offset && room.BotomLeftAreaCorner.y >= leaf.BotomLeftAreaCorner.y + Offset);
            Assert.True(room.TopRightAreaCorner.x <= leaf.TopRightAreaCorner.x - Offset && room.TopRightAreaCorner.y <= leaf.TopRightAreaCorner.y - Offset);
            Assert.Equal(leaf.TreeLayerIndex, room.TreeLayerIndex);
        }

        // Each corridor's two ends lie whole on two rooms' edges; through them every room reaches every other.
        var reached = new HashSet<Node> { rooms[0] };
        // Grows the reached set until a full pass over the corridors adds nothing. On a chain of
        // rooms A-B-C, the first pass reaches B from A, and C joins on that pass or the next.
        for (var grown = true; grown;)
        {
            grown = false;
            foreach (var corridor in corridors)
            {
                // A room is joined when it shares exactly CorridorWidth (3) door cells with the
                // corridor, meaning a whole corridor end lies on its edge.
                var joined = rooms.Where(r => Doors(corridor, new[] { r }).Count == CorridorWidth).ToList();
                Assert.Equal(2, joined.Count);
                // A corridor is used only when exactly one of its rooms is already reached. When
                // both are reached it adds nothing, and when neither is reached it waits for a
                // later pass.
                if (joined.Count(reached.Contains) != 1) continue;
                reached.UnionWith(joined);
                grown = true;
            }
        }
        // Every room reached from rooms[0] proves the corridors connect all of them.
        Assert.Equal(rooms.Count, reached.Count);
    }

    [Fact]
    public void TheSameSeedGivesTheSameDungeon()
    {
        string Corners(List<Node> nodes) => string.Join(" ", nodes.Select(n => $"{n.BotomLeftAreaCorner}{n.TopRightAreaCorner}{n.IsCorridor}"));
        Assert.Equal(Corners(Generate(5)), Corners(Generate(5)));
        // A different seed has to change the layout, so the seed is really used.
        Assert.NotEqual(Corners(Generate(5)), Corners(Generate(6)));
    }

    [Fact]
    public void RoomsNarrowerThanEightAreBuiltWithoutProps()
    {
        Engine.Reset();
        // The creator gets a NavMeshSurface and the object name under which ComponentTests finds
        // the host's surface.
        var creator = new GameObject("surface zombie v3", typeof(Unity.AI.Navigation.NavMeshSurface)).AddComponent<DungeonCreator>();
        (creator.dugeonWidth, creator.dungeonLength, creator.roomWidthMin, creator.roomLengthhMin) = (40, 40, 6, 6);
        (creator.maxIterations, creator.corridorWidth, creator.roomOffset, creator.roomBottomCornerModifier, creator.roomTopCornerModifier) = (20, 2, 1, 0.1f, 0.9f);
        (creator.wallVertical, creator.wallHorizontal) = (new GameObject("Wall"), new GameObject("Wall"));
        (creator.obj1, creator.obj2, creator.obj3) = (new GameObject("Barrel"), new GameObject("Crate"), new GameObject("Table"));
        creator.CreateDungeon(3);
        // Seed 3 with 6×6 minimum rooms in a 40×40 map yields at least one room narrower than 8,
        // which the next assertion needs.
        var narrow = creator.listoOfRooms.Where(n => !n.IsCorridor && n is RoomNode { Width: < 8 }).ToList();
        Assert.NotEmpty(narrow);
        // One navmesh floor is baked per node, corridors included.
        Assert.Equal(creator.listoOfRooms.Count, UnityEngine.AI.NavMesh.floors.Count);
        // Skip(3) leaves out the three templates assigned to obj1, obj2 and obj3, which are taken
        // to be listed first. Only the placed copies remain.
        var props = Engine.objects.Where(g => g.name is "Barrel" or "Crate" or "Table").Skip(3).Select(g => g.transform.position);
        // Bounds are inclusive, so a prop on a narrow room's border also counts as inside it.
        Assert.DoesNotContain(props, p => narrow.Any(n => p.x >= n.BotomLeftAreaCorner.x && p.x <= n.TopRightAreaCorner.x && p.z >= n.BotomLeftAreaCorner.y && p.z <= n.TopRightAreaCorner.y));
    }

    [Fact]
    public void TheHostsDungeonHasFloorsWallsWithDoorsPropsAndANavMesh()
    {
        Game.Host();
        var nodes = DungeonCreator.instance.listoOfRooms;
        var rooms = nodes.Where(n => !n.IsCorridor).ToList();
        Assert.Contains($"dungeon: {nodes.Count} floors", Game.Show());
        Assert.Equal(nodes.Count, UnityEngine.AI.NavMesh.floors.Count);
        // Three props for every room but one. For example, 9 rooms give 24 props.
        Assert.Equal((rooms.Count - 1) * 3, Engine.objects.Count(g => g.name is "Barrel" or "Crate" or "Table"));

        var walls = GameObject.Find("WallParent").transform;
        // Each wall child becomes an edge cell, flagged vertical by its name, in the same form
        // Edges produces.
        var wallCells = Enumerable.Range(0, walls.childCount).Select(i => walls.GetChild(i))
            .Select(w => ((int)w.position.x, (int)w.position.z, w.name == "WallVertical")).ToHashSet();
        foreach (var corridor in nodes.Where(n => n.IsCorridor))
        {
            var doors = Doors(corridor, rooms);
            // Each corridor has two ends of corridorWidth cells, and each end lies on a room edge.
            Assert.Equal(2 * DungeonCreator.instance.corridorWidth, doors.Count);
            // A door cell never holds a wall.
            Assert.DoesNotContain(doors, wallCells.Contains);
        }
        // A cell shared by a corridor end and a room edge is listed twice, so it cancels out and
        // stays open. An outer room edge is listed once and keeps an odd count.
        var oddEdges = nodes.SelectMany(Edges).GroupBy(e => e).Where(e => e.Count() % 2 == 1).Select(e => e.Key);
        // The walled cells are exactly the odd ones: no wall is missing, none is extra, and every
        // wall has the right direction.
        Assert.Equal(oddEdges.ToHashSet(), wallCells);
    }
}
