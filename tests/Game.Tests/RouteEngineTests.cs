/*
 * Builds small road graphs through LevelElementFactory and asks RouteEngine for paths and
 * distances. It covers trivial and unreachable routes, detours around obstacles, the direct road
 * coming back once an obstacle is removed, and a building entry hung on the road below it. Both
 * tests first clear RouteEngine and the factory, so no graph from an earlier test remains.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// RouteEngine on a small road graph built from a level's WAYPOINT and CONNECTION sections.
public class RouteEngineTests
{
    //   A(10,10) --- B(20,10)
    //     |            |
    //   D(10,20) --- C(20,20) --- far E(40,40) back to A
    private static RouteEngine.Location Waypoint(string id, int x, int y)
    {
        return LevelElementFactory.CreateWaypoint(new Dictionary<string, Node> { { "ID", new StringNode("ID", id) }, { "POSX", new IntNode("POSX", x) }, { "POSY", new IntNode("POSY", y) } });
    }

    private static void Road(string a, string b)
    {
        LevelElementFactory.CreateConnection(new Dictionary<string, Node> { { "LOCATION_1", new StringNode("LOCATION_1", a) }, { "LOCATION_2", new StringNode("LOCATION_2", b) } });
    }

    private static List<string> Path(string from, string to)
    {
        return RouteEngine.CalculatePath(RouteEngine.FindLocation(from), RouteEngine.FindLocation(to)).ConvertAll(l => l.Identifier);
    }

    [Fact]
    public void RoutesGoAroundObstaclesAndReopenWhenCleared()
    {
        RouteEngine.OnLevelWasLoaded(-1);
        LevelElementFactory.ResetFactory();
        // F gets no road, so it is unreachable: Distance gives int.MaxValue and the path is empty.
        Waypoint("A", 10, 10); Waypoint("B", 20, 10); Waypoint("C", 20, 20); Waypoint("D", 10, 20); Waypoint("E", 40, 40); Waypoint("F", 60, 60);
        Road("A", "B"); Road("B", "C"); Road("A", "D"); Road("D", "C"); Road("A", "E"); Road("E", "C");

        Assert.Equal(new List<string> { "A" }, Path("A", "A"));
        Assert.Equal(new List<string> { "A", "B" }, Path("A", "B"));
        Assert.Equal(int.MaxValue, RouteEngine.Distance(RouteEngine.FindLocation("A"), RouteEngine.FindLocation("F")));
        Assert.Empty(Path("A", "F"));

        // (15,10) is the midpoint of road A–B, so exactly that one road is blocked. The route then
        // detours A, D, C, B, which is 10+10+10 = 30.
        RouteEngine.Obstacle rock = RouteEngine.AddObstacle(15, 10, "rock");
        Assert.Single(rock.Pairs);
        Assert.Equal(new List<string> { "A", "D", "C", "B" }, Path("A", "B"));

        // (10,15) blocks A–D too, which leaves only the long road through E.
        RouteEngine.AddObstacle(10, 15, "rock2");
        Assert.Equal(new List<string> { "A", "E", "C", "B" }, Path("A", "B"));

        // Removing the first rock reopens A–B, and the direct road wins again although the second
        // obstacle stays.
        RouteEngine.Remove(rock);
        Assert.Equal(new List<string> { "A", "B" }, Path("A", "B"));
    }

    [Fact]
    public void BuildingEntryHangsOnTheRoadBelowIt()
    {
        RouteEngine.OnLevelWasLoaded(-1);
        LevelElementFactory.ResetFactory();
        Waypoint("A", 10, 10); Waypoint("B", 20, 10);
        Road("A", "B");
        RouteEngine.Location A = RouteEngine.FindLocation("A");

        RouteEngine.Location entry = new RouteEngine.Location("B_7", Grid.Instance().GetScreenCenterPosition(14, 6));
        // Searching downward from (14,6), the first road met is A–B at y = 10, so the intersection
        // lands at (14,10). It appears as I_7 in the path below.
        RouteEngine.Location intersection = RouteEngine.FindAndAddIntersection(entry, RouteEngine.Direction.Bottom, new GameObject("7").AddComponent<Building>());
        Assert.Equal(new Vector2(14, 10), intersection.GridCoord);
        entry.Position = intersection.Position;
        RouteEngine.Add(entry);
        RouteEngine.AddConnection(intersection, entry, 0);

        Assert.Equal(new List<string> { "A", "I_7", "B_7" }, Path("A", "B_7"));
        // Hanging the entry on the road adds no length: A to B equals A to the entry plus the
        // entry to B.
        Assert.Equal(RouteEngine.Distance(A, RouteEngine.FindLocation("B")), RouteEngine.Distance(A, entry) + RouteEngine.Distance(entry, RouteEngine.FindLocation("B")));
        Assert.Same(entry, RouteEngine.Location.Deserialize(entry.Serialize()));
    }
}
