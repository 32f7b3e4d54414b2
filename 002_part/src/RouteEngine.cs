using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The road graph characters walk: waypoints and building entries joined by weighted connections,
/// cut by obstacles standing on a grid cell. Positions are screen positions; grid cells come from
/// Grid.
/// </summary>
public static class RouteEngine
{
    public enum Direction { Top, Bottom, Left, Right }

    public class Location
    {
        private Vector2 mPosition;

        public Location(string identifier, Vector2 position)
        {
            Identifier = identifier;
            Position = position;
        }

        public string Identifier { get; protected set; }
        public int GridPosX { get; protected set; }
        public int GridPosY { get; protected set; }

        /// <summary>
        /// Setting the position also moves the location to the grid cell holding it.
        /// </summary>
        public Vector2 Position
        {
            get { return mPosition; }
            set
            {
                mPosition = value;
                Vector2 cell = Grid.FromScreenSpace(value);
                GridPosX = Mathf.RoundToInt(cell.x);
                GridPosY = Mathf.RoundToInt(cell.y);
            }
        }

        public Vector2 GridCoord
        {
            get { return new Vector2(GridPosX, GridPosY); }
            set { Position = Grid.ToScreenSpace(value); }
        }

        // Saved as "identifier|x|y"; a save never holds '=' or ':::'.
        public string Serialize()
        {
            return Identifier + "|" + mPosition.x.ToString("R", CultureInfo.InvariantCulture) + "|" + mPosition.y.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives back the graph's own location of that identifier when the level has it, so a
        /// restored path runs on the graph; otherwise a free location at the saved position.
        /// </summary>
        public static object Deserialize(string s)
        {
            int y = s.LastIndexOf('|');
            int x = y > 0 ? s.LastIndexOf('|', y - 1) : -1;
            if (x < 0)
                return FindLocation(s);

            string identifier = s.Substring(0, x);
            Location found = FindLocation(identifier);
            if (found != null)
                return found;
            return new Location(identifier, new Vector2(float.Parse(s.Substring(x + 1, y - x - 1), CultureInfo.InvariantCulture), float.Parse(s.Substring(y + 1), CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// An undirected link; building entries hang on the road by a connection of weight 0.
    /// </summary>
    public class Connection
    {
        public Connection(Location a, Location b, int weight)
        {
            A = a;
            B = b;
            Weight = weight;
        }

        public Location A { get; protected set; }
        public Location B { get; protected set; }
        public int Weight { get; protected set; }
    }

    /// <summary>
    /// Blocks every connection passing through its grid cell, including those added after it,
    /// until it is removed. Pairs are the connections it cut when it was placed.
    /// </summary>
    public class Obstacle
    {
        private Vector2 mCell;

        public Obstacle(string identifier, int gridX, int gridY)
        {
            Identifier = identifier;
            mCell = new Vector2(gridX, gridY);
            Pairs = new List<Connection>();
        }

        public string Identifier { get; private set; }
        public List<Connection> Pairs { get; private set; }

        // A connection goes through the cell when it passes within 0.75 cell of its centre.
        public bool Cuts(Connection c)
        {
            Vector2 a = Grid.FromScreenSpace(c.A.Position);
            Vector2 ab = Grid.FromScreenSpace(c.B.Position) - a;
            float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(mCell - a, ab) / ab.sqrMagnitude) : 0;
            return (a + ab * t - mCell).magnitude <= 0.75f;
        }
    }

    // Grid-space unit steps, indexed by Direction: grid rows grow downward.
    private static readonly Vector2[] mDirections = { new Vector2(0, -1), new Vector2(0, 1), new Vector2(-1, 0), new Vector2(1, 0) };

    private static List<Location> mLocations = new List<Location>();
    private static List<Connection> mConnections = new List<Connection>();
    private static List<Obstacle> mObstacles = new List<Obstacle>();

    public static IEnumerable<Connection> Connections
    {
        get { return mConnections; }
    }

    public static void OnLevelWasLoaded(int level)
    {
        mLocations.Clear();
        mConnections.Clear();
        mObstacles.Clear();
    }

    public static void Add(Location location)
    {
        if (!mLocations.Contains(location))
            mLocations.Add(location);
    }

    public static void Add(Connection connection)
    {
        mConnections.Add(connection);
    }

    public static void AddConnection(Location a, Location b, int weight)
    {
        Add(new Connection(a, b, weight));
    }

    // A removed location takes its connections with it.
    public static void Remove(Location location)
    {
        mLocations.Remove(location);
        mConnections.RemoveAll(c => c.A == location || c.B == location);
    }

    public static void Remove(Connection connection)
    {
        mConnections.Remove(connection);
    }

    public static void Remove(Obstacle obstacle)
    {
        mObstacles.Remove(obstacle);
    }

    public static Obstacle AddObstacle(int gridX, int gridY, string identifier)
    {
        Obstacle obstacle = new Obstacle(identifier, gridX, gridY);
        obstacle.Pairs.AddRange(mConnections.FindAll(obstacle.Cuts));
        mObstacles.Add(obstacle);
        return obstacle;
    }

    public static bool Contains(Location location)
    {
        return mLocations.Contains(location);
    }

    public static Location FindLocation(string identifier)
    {
        return mLocations.Find(l => l.Identifier == identifier);
    }

    /// <summary>
    /// The graph's location of that key takes the given position, and the caller is handed the
    /// graph's object so both stay one.
    /// </summary>
    public static void ModifyLocation(string key, ref Location location)
    {
        Location stored = FindLocation(key);
        if (stored == null)
            return;
        stored.Position = location.Position;
        location = stored;
    }

    /// <summary>
    /// Shortest route from one location to another, both ends included; [from] when they are the
    /// same, empty when no open route joins them.
    /// </summary>
    public static List<Location> CalculatePath(Location from, Location to)
    {
        List<Location> path = new List<Location>();
        if (from == null || to == null)
            return path;

        Dictionary<Location, Location> previous = new Dictionary<Location, Location>();
        if (!Search(from, previous).ContainsKey(to))
            return path;

        for (Location l = to; l != from; l = previous[l])
            path.Insert(0, l);
        path.Insert(0, from);
        return path;
    }

    // Route length, or int.MaxValue when no open route joins the two.
    public static int Distance(Location from, Location to)
    {
        int distance;
        if (from != null && to != null && Search(from, null).TryGetValue(to, out distance))
            return distance;
        return int.MaxValue;
    }

    /// <summary>
    /// Dijkstra over the connections no obstacle cuts: route length to every location reached from
    /// the start, and the location before each on its route when previous is given.
    /// </summary>
    private static Dictionary<Location, int> Search(Location from, Dictionary<Location, Location> previous)
    {
        List<Connection> open = mConnections.FindAll(c => !mObstacles.Exists(o => o.Cuts(c)));
        Dictionary<Location, int> distances = new Dictionary<Location, int>();
        List<Location> frontier = new List<Location>();
        distances[from] = 0;
        frontier.Add(from);

        while (frontier.Count > 0)
        {
            Location current = frontier[0];
            foreach (Location l in frontier)
            {
                if (distances[l] < distances[current])
                    current = l;
            }
            frontier.Remove(current);

            foreach (Connection c in open)
            {
                Location next = (c.A == current) ? c.B : (c.B == current) ? c.A : null;
                if (next == null)
                    continue;

                int distance = distances[current] + c.Weight;
                int known;
                if (!distances.TryGetValue(next, out known) || distance < known)
                {
                    distances[next] = distance;
                    if (previous != null)
                        previous[next] = current;
                    if (!frontier.Contains(next))
                        frontier.Add(next);
                }
            }
        }
        return distances;
    }

    /// <summary>
    /// Closest location lying in the given direction (or level with it) from the position, in
    /// grid space; null when there is none.
    /// </summary>
    public static Location FindClosestNode(Vector2 position, Direction direction)
    {
        Vector2 origin = Grid.FromScreenSpace(position);
        Location closest = null;
        float closestDistance = 0;
        foreach (Location l in mLocations)
        {
            Vector2 offset = Grid.FromScreenSpace(l.Position) - origin;
            if (Vector2.Dot(offset, mDirections[(int)direction]) < 0)
                continue;
            if (closest == null || offset.sqrMagnitude < closestDistance)
            {
                closest = l;
                closestDistance = offset.sqrMagnitude;
            }
        }
        return closest;
    }

    // Closest location on a road (a connection of non-zero weight), so not a building entry.
    public static Location FindClosestNodeOnRoad(Location location)
    {
        Vector2 origin = Grid.FromScreenSpace(location.Position);
        Location closest = null;
        float closestDistance = 0;
        foreach (Location l in mLocations)
        {
            if (!mConnections.Exists(c => c.Weight > 0 && (c.A == l || c.B == l)))
                continue;
            float distance = (Grid.FromScreenSpace(l.Position) - origin).sqrMagnitude;
            if (closest == null || distance < closestDistance)
            {
                closest = l;
                closestDistance = distance;
            }
        }
        return closest;
    }

    /// <summary>
    /// Searches outward from the position in rings step grid cells wide for a location with an
    /// open route to target; within the nearest such ring the one closest to target by route wins.
    /// Null when none is reachable.
    /// </summary>
    public static Location FindClosestAvailableNode(Vector2 position, Location target, float step)
    {
        if (target == null)
            return null;

        Dictionary<Location, int> distances = Search(target, null);
        Vector2 origin = Grid.FromScreenSpace(position);
        Location closest = null;
        int closestRing = 0;
        foreach (Location l in mLocations)
        {
            if (!distances.ContainsKey(l))
                continue;
            int ring = (int)((Grid.FromScreenSpace(l.Position) - origin).magnitude / step);
            if (closest == null || ring < closestRing || (ring == closestRing && distances[l] < distances[closest]))
            {
                closest = l;
                closestRing = ring;
            }
        }
        return closest;
    }

    /// <summary>
    /// Casts a ray in grid space from the location in the given direction to the nearest road it
    /// meets. Where the ray lands on a road end's cell, that end is returned; otherwise the road is
    /// split there by a new location "I_" + building name, weights shared in proportion. Null when
    /// no road lies that way.
    /// </summary>
    public static Location FindAndAddIntersection(Location location, Direction direction, Building building)
    {
        Vector2 origin = Grid.FromScreenSpace(location.Position);
        Vector2 ray = mDirections[(int)direction];
        Connection hit = null;
        float hitDistance = float.MaxValue;
        float hitRatio = 0;

        foreach (Connection c in mConnections)
        {
            if (c.Weight == 0)
                continue;
            Vector2 a = Grid.FromScreenSpace(c.A.Position);
            Vector2 ab = Grid.FromScreenSpace(c.B.Position) - a;
            float cross = ray.x * ab.y - ray.y * ab.x;
            if (Mathf.Abs(cross) < 1e-6f)
                continue;
            Vector2 w = a - origin;
            float distance = (w.x * ab.y - w.y * ab.x) / cross;
            float ratio = (w.x * ray.y - w.y * ray.x) / cross;
            if (distance >= 0 && ratio >= 0 && ratio <= 1 && distance < hitDistance)
            {
                hit = c;
                hitDistance = distance;
                hitRatio = ratio;
            }
        }

        if (hit == null)
            return null;

        Location intersection = new Location("I_" + building.name, Grid.ToScreenSpace(origin + ray * hitDistance));
        if (intersection.GridCoord == hit.A.GridCoord)
            return hit.A;
        if (intersection.GridCoord == hit.B.GridCoord)
            return hit.B;

        int firstWeight = Mathf.RoundToInt(hit.Weight * hitRatio);
        Remove(hit);
        Add(intersection);
        AddConnection(hit.A, intersection, firstWeight);
        AddConnection(intersection, hit.B, hit.Weight - firstWeight);
        return intersection;
    }
}
