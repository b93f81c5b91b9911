/*
 * Builds a dungeon once from a seed. It takes the node list from DungeonGenerator and turns each
 * node into a floor quad with a collider, recording the unit cells along its edges as it goes. A
 * cell shared by two nodes becomes a door opening and the remaining cells become wall prefabs. It
 * then picks a spawn room, scatters props in the other rooms and rebakes a NavMeshSurface found by
 * name. One System.Random seeded in CreateDungeon drives both the spawn choice and prop placement,
 * so the same seed and the same node list repeat the same draws.
 */
#undef UNITY_EDITOR
using System.Collections.Generic;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.Rendering;

public class DungeonCreator : MonoBehaviour
{

    /// <summary>
    /// Dungeon size and minimum room size are passed straight to DungeonGenerator; maxIterations,
    /// corridorWidth and the three sliders below go to CalculateDungeon too.
    /// </summary>
    public int dugeonWidth, dungeonLength;
    public int roomWidthMin, roomLengthhMin;
    public int maxIterations;
    public int corridorWidth;
    public Material material;

    [Range(0.0f, 0.3f)]
    public float roomBottomCornerModifier;

    [Range(0.7f, 1f)]
    public float roomTopCornerModifier;

    [Range(0, 2)]
    public int roomOffset;

    /// <summary>
    /// wallVertical is placed on possibleWallVerticalPositions and wallHorizontal on the horizontal
    /// list; obj1 to obj3 are the prop prefabs CreateObjects picks from.
    /// </summary>
    public GameObject wallVertical, wallHorizontal;
    public GameObject obj1;
    public GameObject obj2;
    public GameObject obj3;

    /// <summary>
    /// Unit edge cells gathered by CreateMesh; a cell seen twice leaves the wall list for the door
    /// list. All four lists are recreated empty in CreateDungeon before any mesh is built.
    /// </summary>
    List<Vector3Int> possibleDoorVerticalPositions;
    List<Vector3Int> possibleDoorHorizontalPositions;
    List<Vector3Int> possibleWallHorizontalPositions;
    List<Vector3Int> possibleWallVerticalPositions;

    public List<Node> listoOfRooms;
    /// <summary>
    /// One-shot guard: once set, later CreateDungeon calls return at once, whatever seed they pass.
    /// </summary>
    public bool created = false;
    /// <summary>
    /// Seeded in CreateDungeon; GenerateSpawnPoint and CreateObjects draw from it, so both need
    /// CreateDungeon to have run first.
    /// </summary>
    public System.Random random;
    /// <summary>
    /// Set in Awake; with several DungeonCreator components, the last one to wake is kept.
    /// </summary>
    public static DungeonCreator instance;

    public static NavMeshSurface surfaceZombieV3;
    /// <summary>
    /// Centre of the spawn room; stays (0,0,0) until GenerateSpawnPoint runs.
    /// </summary>
    private Vector3Int spawn;
    void Awake(){
        instance = this;
    }
    void Start()
    {
    }

    /// <summary>
    /// Picks one room centre with the seeded generator. Needs at least one non-corridor node: with
    /// none, random.Next(0, 0) gives 0 and indexing the empty list throws.
    /// </summary>
    public void GenerateSpawnPoint(){
        List<Vector3Int> roomsPositions = GetRoomsPositions();

        int randomIndex = random.Next(0, roomsPositions.Count);
        spawn = roomsPositions[randomIndex];
    }
    public Vector3Int GetSpawnPoint(){
        return spawn;
    }

    /// <summary>
    /// Centres of non-corridor nodes, with each corner's 2D y mapped to world z and integer
    /// division: corners (0,0) and (11,7) give (5,0,3). The order follows listoOfRooms, which keeps
    /// the index draw repeatable.
    /// </summary>
    public List<Vector3Int> GetRoomsPositions(){
        List<Vector3Int> roomsPosition = new();

        for (int i = 0; i < listoOfRooms.Count; i++)
        {
            if (!listoOfRooms[i].IsCorridor)
            {
                Vector3Int middlePoint = new((listoOfRooms[i].BotomLeftAreaCorner.x + listoOfRooms[i].TopRightAreaCorner.x) / 2, 0, (listoOfRooms[i].BotomLeftAreaCorner.y + listoOfRooms[i].TopRightAreaCorner.y) / 2);
                roomsPosition.Add(middlePoint);
            }
        }
        return roomsPosition;
    }

    /// <summary>
    /// Order matters: CreateMesh fills the lists that CreateWalls reads, spawn must exist before
    /// CreateObjects skips it, and the NavMesh is baked last so it sees every floor. created is set
    /// before generation, so a call that throws partway still blocks later calls.
    /// </summary>
    public void CreateDungeon(int seed)
    {
        if(created){
            return;
        }
        random = new System.Random(seed);
        created = true;
        DungeonGenerator generator = new DungeonGenerator(dugeonWidth, dungeonLength);
        listoOfRooms = generator.CalculateDungeon(maxIterations, roomWidthMin, roomLengthhMin, roomBottomCornerModifier, roomTopCornerModifier, roomOffset, corridorWidth);
        
        // All walls go under this child of the creator; floors are parented to the creator
        // directly and props to no parent.
        GameObject wallParent = new GameObject("WallParent");
        wallParent.transform.parent = transform;
        possibleDoorVerticalPositions = new List<Vector3Int>();
        possibleDoorHorizontalPositions = new List<Vector3Int>();
        possibleWallHorizontalPositions = new List<Vector3Int>();
        possibleWallVerticalPositions = new List<Vector3Int>();
        // One floor quad per node, corridors included.
        for (int i = 0; i < listoOfRooms.Count; i++)
        {
            CreateMesh(listoOfRooms[i].BotomLeftAreaCorner, listoOfRooms[i].TopRightAreaCorner);
        }
        CreateWalls(wallParent);
        GenerateSpawnPoint();
        CreateObjects();
        RebuildNavMesh();
    }

    /// <summary>
    /// Recomputes the centre exactly as GetRoomsPositions does, so the chosen room matches; any
    /// other node with the same centre also counts as spawn.
    /// </summary>
    private bool IsSpawn(Node room){
        Vector3Int middlePoint = new((room.BotomLeftAreaCorner.x + room.TopRightAreaCorner.x) / 2, 0, (room.BotomLeftAreaCorner.y + room.TopRightAreaCorner.y) / 2);
        return middlePoint.x == spawn.x && middlePoint.y == spawn.y && middlePoint.z == spawn.z;
    }

    /// <summary>
    /// Each non-spawn node, corridors included, draws one prefab index. Only rooms then place three
    /// props. Positions come from [corner + 4, corner - 4), so a room narrower than 8 on an axis
    /// gets none. At exactly 8 the position is always corner + 4.
    /// </summary>
    private void CreateObjects(){
        // random.Next(0, 3) indexes this list once per non-spawn node. If two fields hold the same
        // prefab, the equality checks below let more than one branch run for that draw.
        List<GameObject> objects = new List<GameObject>(){obj1,obj2,obj3};
        GameObject obj;
        //variable creation
        float randomAngleY = random.Next(0,360);
        double randomSize =  random.Next(0,5);
        int randomPositionX;
        int randomPositionY;


        foreach (var room in listoOfRooms)
        {
            // False for any node that is not a RoomNode. When true, the room is at least 8 by 8,
            // which keeps each random.Next lower bound no greater than its upper bound.
            bool assezGrande = room is RoomNode salle && salle.Width >= 8 && salle.Length >= 8;
            if(!IsSpawn(room)){
                //choisir aléatoirement un object dans la lsite objects
                obj = objects[random.Next(0,objects.Count)];

                if(obj == obj1){
                    if(!room.IsCorridor && assezGrande){
                        // NextDouble lies in [0, 1), so after the cap the scale is in [0, 0.5]:
                        // 0.73 becomes 0.5 and 0.21 stays 0.21, so about half the draws end at
                        // exactly 0.5.
                        randomSize = random.NextDouble();
                        randomSize = randomSize - (int)randomSize;
                        if(randomSize>=0.5){
                            randomSize = 0.5;
                        }
                        // Each prop draws x, then y, then yaw (with size first for obj1); changing
                        // that order changes the layout for a given seed.
                        randomPositionX = random.Next(room.BotomLeftAreaCorner.x + 4,room.TopRightAreaCorner.x - 4);
                        randomPositionY = random.Next(room.BotomLeftAreaCorner.y + 4,room.TopRightAreaCorner.y - 4);
                        Vector3Int position = new Vector3Int(randomPositionX,0,randomPositionY);
                        GameObject objInstance = Instantiate(obj, position, Quaternion.identity);
                        // Next(0, 359) yields whole degrees 0 to 358, applied as yaw only.
                        randomAngleY = random.Next(0,359);
                        objInstance.transform.rotation = Quaternion.Euler(0,randomAngleY,0);
                        objInstance.transform.localScale = new Vector3((float)randomSize,(float)randomSize,(float)randomSize);




                        
                        // The second and third props repeat the same steps with fresh draws; their
                        // positions are not checked against each other, so props can overlap.
                        randomSize = random.NextDouble();
                        randomSize = randomSize - (int)randomSize;
                        if(randomSize>=0.5){
                            randomSize = 0.5;
                        }
                        randomPositionX = random.Next(room.BotomLeftAreaCorner.x + 4,room.TopRightAreaCorner.x - 4);
                        randomPositionY = random.Next(room.BotomLeftAreaCorner.y + 4,room.TopRightAreaCorner.y - 4);
                        position = new Vector3Int(randomPositionX,0,randomPositionY);
                        objInstance = Instantiate(obj, position, Quaternion.identity);
                        randomAngleY = random.Next(0,359);
                        objInstance.transform.rotation = Quaternion.Euler(0,randomAngleY,0);
                        objInstance.transform.localScale = new Vector3((float)randomSize,(float)randomSize,(float)randomSize);



                        
                        randomSize = random.NextDouble();
                        randomSize = randomSize - (int)randomSize;
                        if(randomSize>=0.5){
                            randomSize = 0.5;
                        }
                        randomPositionX = random.Next(room.BotomLeftAreaCorner.x + 4,room.TopRightAreaCorner.x - 4);
                        randomPositionY = random.Next(room.BotomLeftAreaCorner.y + 4,room.TopRightAreaCorner.y - 4);
                        position = new Vector3Int(randomPositionX,0,randomPositionY);
                        objInstance = Instantiate(obj, position, Quaternion.identity);
                        randomAngleY = random.Next(0,359);
                        objInstance.transform.rotation = Quaternion.Euler(0,randomAngleY,0);
                        objInstance.transform.localScale = new Vector3((float)randomSize,(float)randomSize,(float)randomSize);
                    }
                }
                // Three obj2 copies at a fixed scale of 1.3, each with its own position and yaw
                // draws.
                if(obj == obj2){
                    if(!room.IsCorridor && assezGrande){
                        randomPositionX = random.Next(room.BotomLeftAreaCorner.x + 4,room.TopRightAreaCorner.x - 4);
                        randomPositionY = random.Next(room.BotomLeftAreaCorner.y + 4,room.TopRightAreaCorner.y - 4);
                        Vector3Int position = new Vector3Int(randomPositionX,0,randomPositionY);
                        GameObject objInstance = Instantiate(obj, position, Quaternion.identity);
                        randomAngleY = random.Next(0,359);
                        objInstance.transform.rotation = Quaternion.Euler(0,randomAngleY,0);
                        objInstance.transform.localScale = new Vector3(1.3f,1.3f,1.3f);

                        
                        randomPositionX = random.Next(room.BotomLeftAreaCorner.x + 4,room.TopRightAreaCorner.x - 4);
                        randomPositionY = random.Next(room.BotomLeftAreaCorner.y + 4,room.TopRightAreaCorner.y - 4);
                        position = new Vector3Int(randomPositionX,0,randomPositionY);
                        objInstance = Instantiate(obj, position, Quaternion.identity);
                        randomAngleY = random.Next(0,359);
                        objInstance.transform.rotation = Quaternion.Euler(0,randomAngleY,0);
                        objInstance.transform.localScale = new Vector3(1.3f,1.3f,1.3f);

                        
                        randomPositionX = random.Next(room.BotomLeftAreaCorner.x + 4,room.TopRightAreaCorner.x - 4);
                        randomPositionY = random.Next(room.BotomLeftAreaCorner.y + 4,room.TopRightAreaCorner.y - 4);
                        position = new Vector3Int(randomPositionX,0,randomPositionY);
                        objInstance = Instantiate(obj, position, Quaternion.identity);
                        randomAngleY = random.Next(0,359);
                        objInstance.transform.rotation = Quaternion.Euler(0,randomAngleY,0);
                        objInstance.transform.localScale = new Vector3(1.3f,1.3f,1.3f);
                    }
                }
                // Places one obj3 at scale 1.5, then two obj2 at scale 1.
                if(obj == obj3){
                    if(!room.IsCorridor && assezGrande){
                        randomPositionX = random.Next(room.BotomLeftAreaCorner.x + 4,room.TopRightAreaCorner.x - 4);
                        randomPositionY = random.Next(room.BotomLeftAreaCorner.y + 4,room.TopRightAreaCorner.y - 4);
                        Vector3Int position = new Vector3Int(randomPositionX,0,randomPositionY);
                        GameObject objInstance = Instantiate(obj, position, Quaternion.identity);
                        randomAngleY = random.Next(0,359);
                        objInstance.transform.rotation = Quaternion.Euler(0,randomAngleY,0);
                        objInstance.transform.localScale = new Vector3(1.5f,1.5f,1.5f);

                        
                        randomPositionX = random.Next(room.BotomLeftAreaCorner.x + 4,room.TopRightAreaCorner.x - 4);
                        randomPositionY = random.Next(room.BotomLeftAreaCorner.y + 4,room.TopRightAreaCorner.y - 4);
                        position = new Vector3Int(randomPositionX,0,randomPositionY);
                        objInstance = Instantiate(obj2, position, Quaternion.identity);
                        randomAngleY = random.Next(0,359);
                        objInstance.transform.rotation = Quaternion.Euler(0,randomAngleY,0);
                        objInstance.transform.localScale = new Vector3(1,1,1);

                        
                        randomPositionX = random.Next(room.BotomLeftAreaCorner.x + 4,room.TopRightAreaCorner.x - 4);
                        randomPositionY = random.Next(room.BotomLeftAreaCorner.y + 4,room.TopRightAreaCorner.y - 4);
                        position = new Vector3Int(randomPositionX,0,randomPositionY);
                        objInstance = Instantiate(obj2, position, Quaternion.identity);
                        randomAngleY = random.Next(0,359);
                        objInstance.transform.rotation = Quaternion.Euler(0,randomAngleY,0);
                        objInstance.transform.localScale = new Vector3(1,1,1);
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Static, so it needs no instance. On each call it finds the GameObject named "surface zombie
    /// v3", stores its NavMeshSurface in the static field and bakes over the geometry present at
    /// that moment, which is why CreateDungeon calls it after floors, walls and props exist.
    /// </summary>
    public static void RebuildNavMesh()
    {
        Debug.Log("Debut recherche");
        surfaceZombieV3 = GameObject.Find("surface zombie v3").GetComponent<NavMeshSurface>();
        Debug.Log("Objet trouver ");
        surfaceZombieV3.BuildNavMesh();
        Debug.Log("Rebake");

        
    }

    /// <summary>
    /// Only cells left after the toggling in AddWallPositionToList get a wall; door cells get
    /// nothing, leaving openings where nodes touch.
    /// </summary>
    private void CreateWalls(GameObject wallParent)
    {
        foreach (var wallPosition in possibleWallHorizontalPositions)
        {
            CreateWall(wallParent, wallPosition, wallHorizontal, false);
        }
        foreach (var wallPosition in possibleWallVerticalPositions)
        {
            CreateWall(wallParent, wallPosition, wallVertical, true);
        }
    }

    /// <summary>
    /// The flag only picks the rotation: false (cells along x) gives Euler(-90,0,0) and true (cells
    /// along z) adds a 90° yaw. Each wall sits at its cell's lower corner, not its centre.
    /// </summary>
    private void CreateWall(GameObject wallParent, Vector3Int wallPosition, GameObject wallPrefab, bool isHorizontal)
    {
        GameObject wall = Instantiate(wallPrefab, wallPosition, Quaternion.identity, wallParent.transform);
        if(!isHorizontal){
            wall.transform.rotation = Quaternion.Euler(-90,0,0);
        }
        else{
            wall.transform.rotation = Quaternion.Euler(-90,90,0);
        }
    }

    /// <summary>
    /// Builds a flat quad at y = 0 spanning the node's corners and records each unit of its
    /// perimeter as a wall candidate.
    /// </summary>
    private void CreateMesh(Vector2 bottomleftCorner, Vector2 topRightCorner)
    {

        Vector3 bottomLeftVertex = new Vector3(bottomleftCorner.x, 0, bottomleftCorner.y);
        Vector3 bottomRightVertex = new Vector3(topRightCorner.x, 0, bottomleftCorner.y);
        Vector3 topLeftVertex = new Vector3(bottomleftCorner.x, 0, topRightCorner.y);
        Vector3 topRightVertex = new Vector3(topRightCorner.x, 0, topRightCorner.y);
        // Order is top-left, top-right, bottom-left, bottom-right; triangles 0,1,2 and 2,1,3 wind
        // clockwise seen from above, so in Unity the faces and recalculated normals point up (+y).
        Vector3[] vertices = new Vector3[]{
            topLeftVertex, topRightVertex, bottomLeftVertex, bottomRightVertex
        };
        Vector2[] uvs = new Vector2[vertices.Length];
        for (int i = 0; i < uvs.Length; i++)
        {
            // UVs are world x and z, so textures run one unit per world unit and line up across
            // neighbouring floors.
            uvs[i] = new Vector2(vertices[i].x, vertices[i].z);
        }
        int[] triangles = new int[]
{
    0, 1, 2,  // Triangle 1
    2, 1, 3   // Triangle 2
};

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        // Vertices are already in world space, hence position zero and scale one; assigning
        // transform.parent afterwards keeps that world pose.
        GameObject dungeonFloor = new GameObject("Mesh" + bottomleftCorner, typeof(MeshFilter), typeof(MeshRenderer)) { transform = { position = Vector3.zero, localScale = Vector3.one } };
        dungeonFloor.GetComponent<MeshFilter>().mesh = mesh;
        dungeonFloor.GetComponent<MeshRenderer>().material = material;
        dungeonFloor.AddComponent<MeshCollider>();
        dungeonFloor.transform.parent = transform;
        dungeonFloor.GetComponent<MeshRenderer>().castShadows = true;
        dungeonFloor.GetComponent<MeshRenderer>().receiveShadows = true;
        dungeonFloor.GetComponent<MeshRenderer>().lightProbeUsage = LightProbeUsage.BlendProbes; // Enable light probes
        dungeonFloor.GetComponent<MeshRenderer>().reflectionProbeUsage = ReflectionProbeUsage.BlendProbes; // Enable reflection probes
        dungeonFloor.GetComponent<MeshRenderer>().probeAnchor = null; // No probe anchor needed
        dungeonFloor.GetComponent<MeshRenderer>().allowOcclusionWhenDynamic = true; // Allow occlusion with dynamic objects

        // Bottom and top edges: one cell per unit from x0 to x1 - 1, at z0 and at z1. For corners
        // (0,0) and (3,2), the bottom edge gives (0,0,0), (1,0,0) and (2,0,0).
        for (int row = (int)bottomLeftVertex.x; row < (int)bottomRightVertex.x; row++)
        {
            var wallPosition = new Vector3(row, 0, bottomLeftVertex.z);
            AddWallPositionToList(wallPosition, possibleWallHorizontalPositions, possibleDoorHorizontalPositions);
        }
        for (int row = (int)topLeftVertex.x; row < (int)topRightCorner.x; row++)
        {
            var wallPosition = new Vector3(row, 0, topRightVertex.z);
            AddWallPositionToList(wallPosition, possibleWallHorizontalPositions, possibleDoorHorizontalPositions);
        }
        // Left and right edges: cells from z0 to z1 - 1, at x0 and at x1.
        for (int col = (int)bottomLeftVertex.z; col < (int)topLeftVertex.z; col++)
        {
            var wallPosition = new Vector3(bottomLeftVertex.x, 0, col);
            AddWallPositionToList(wallPosition, possibleWallVerticalPositions, possibleDoorVerticalPositions);
        }
        for (int col = (int)bottomRightVertex.z; col < (int)topRightVertex.z; col++)
        {
            var wallPosition = new Vector3(bottomRightVertex.x, 0, col);
            AddWallPositionToList(wallPosition, possibleWallVerticalPositions, possibleDoorVerticalPositions);
        }
    }
    
    /// <summary>
    /// Toggles a cell: the first sighting makes it a wall, and a second (an edge shared by two
    /// nodes) moves it to the doors. A third sighting would make it a wall again.
    /// </summary>
    private void AddWallPositionToList(Vector3 wallPosition, List<Vector3Int> wallList, List<Vector3Int> doorList)
    {
        // CeilToInt leaves the whole-number positions built from integer corners unchanged.
        Vector3Int point = Vector3Int.CeilToInt(wallPosition);
        if (wallList.Contains(point))
        {
            doorList.Add(point);
            wallList.Remove(point);
        }
        else
        {
            wallList.Add(point);
        }
        
    }

}
