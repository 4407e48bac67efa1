/*
 * Tests waypoint progress in a small game. A new game manager, waypoint manager and
 * points-of-interest manager are built for each test, waypoints are registered in order through
 * Add, and reaching one is simulated by sending OnTriggerEnter with a vehicle collider. The tests
 * then follow what those visits set off: bikes moving from checkpoints onto a trailer, blocking
 * walls switching state, and guide arrows changing target and colour. They also check what
 * RestartGame and FinishGame put back. One frame after setup, through Load, lets the components
 * run their start logic before any visit.
 */
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine;
using Xunit;

public class WaypointsTests : SceneTest
{
    private readonly GameManager game;
    private readonly WaypointManager waypoints;
    private readonly PointsOfInterestManager pois;

    /// <summary>
    /// xUnit builds a new instance of the class for every test, so each test gets its own managers.
    /// </summary>
    public WaypointsTests()
    {
        game = NewGameManager();
        waypoints = new GameObject("Waypoints").AddComponent<WaypointManager>();
        pois = new GameObject("POIs").AddComponent<PointsOfInterestManager>();
    }

    /// <summary>
    /// Registers the waypoint in the manager's list in call order, so the first Add becomes index
    /// 0, the index the blocking walls refer to.
    /// </summary>
    private T Add<T>(string name, Vector3 position) where T : Waypoint
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        T waypoint = go.AddComponent<T>();
        waypoints.waypoints.Add(waypoint);
        return waypoint;
    }

    /// <summary>
    /// Sends OnTriggerEnter through SendMessage with a vehicle collider, so every component on the
    /// target that handles the trigger reacts as if the car had driven in.
    /// </summary>
    private static void Visit(Component target)
    {
        target.gameObject.SendMessage("OnTriggerEnter", VehicleCollider());
    }

    [Fact]
    public void TrailerTakesBikesOnFreePointsInOrderAndADetachFreesOne()
    {
        BicycleTrailer trailer = Trailer(2);
        // Point 1 is scaled by 2 so the test can see that an attached bike takes on the scale of
        // its point.
        trailer.attachingPoints[1].localScale = new Vector3(2, 2, 2);
        Transform first = new GameObject("First").transform;
        Transform second = new GameObject("Second").transform;
        second.position = new Vector3(5, 0, 5);
        Transform third = new GameObject("Third").transform;

        // Three bikes meet two points: the first two fill points 0 and 1 in order, and the third
        // finds no free point and stays unparented.
        trailer.AttachBicycle(first);
        trailer.AttachBicycle(second);
        trailer.AttachBicycle(third);
        Assert.Same(trailer.attachingPoints[0], first.parent);
        Assert.Same(trailer.attachingPoints[1], second.parent);
        // Attaching zeroes the local position, so the bike's world position of (5,0,5) is dropped
        // and it sits exactly on the point.
        Assert.Equal(Vector3.zero, second.localPosition);
        Assert.Equal(new Vector3(2, 2, 2), second.lossyScale);
        Assert.Null(third.parent);

        // Detaching frees point 1, and the next attach takes it; a null second argument is
        // accepted here.
        trailer.DetachBicycle(second, null);
        trailer.AttachBicycle(third);
        Assert.Same(trailer.attachingPoints[1], third.parent);

        // A trailer with no points leaves the bike where it was.
        BicycleTrailer empty = Trailer(0);
        Transform bike = new GameObject("Bike").transform;
        empty.AttachBicycle(bike);
        Assert.Null(bike.parent);
    }

    /// <summary>
    /// Parents a bike with the follow component under a waypoint, the same way a level places bikes
    /// under their checkpoint.
    /// </summary>
    private static Transform Bike(Transform parent)
    {
        Transform bike = new GameObject("Bike").transform;
        bike.SetParent(parent);
        bike.gameObject.AddComponent<BicycleVehcileFollow>();
        return bike;
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
    }

    /// <summary>
    /// One frame lets newly added components run their start logic.
    /// </summary>
    private static void Load()
    {
        Frames(1);
    }

    [Fact]
    public void BikeFollowsItsCheckpointOntoTheTrailerAndBackOnRestart()
    {
        BikeCheckpoint checkpoint = Add<BikeCheckpoint>("CP", Vector3.zero);
        // With the bikes array empty, the only bike is the child made below, and the visit is
        // still expected to move it onto the trailer.
        checkpoint.bikes = new Transform[0];
        Transform bike = Bike(checkpoint.transform);
        BicycleTrailer trailer = Trailer(1);
        Load();

        // Running the visit and the restart twice checks that a restart leaves the checkpoint
        // ready to hand its bike over again.
        for (int play = 0; play < 2; play++)
        {
            Visit(checkpoint);
            Assert.Same(trailer.attachingPoints[0], bike.parent);
            Assert.True(bike.GetComponent<BicycleVehcileFollow>().isAttached);
            game.RestartGame();
            Assert.Same(checkpoint.transform, bike.parent);
            Assert.False(bike.GetComponent<BicycleVehcileFollow>().isAttached);
        }
    }

    [Fact]
    public void BikeUnderAnotherWaypointStays()
    {
        Waypoint plain = Add<Waypoint>("WP", Vector3.zero);
        BikeCheckpoint checkpoint = Add<BikeCheckpoint>("CP", Vector3.zero);
        checkpoint.bikes = new Transform[0];
        Transform underPlain = Bike(plain.transform);
        Transform underCheckpoint = Bike(checkpoint.transform);
        Trailer(2);
        Load();

        // Visiting a plain waypoint moves neither its own child bike nor the bike of a checkpoint
        // that has not been visited.
        Visit(plain);
        Assert.Same(plain.transform, underPlain.parent);
        Assert.Same(checkpoint.transform, underCheckpoint.parent);
    }

    /// <summary>Saves a checkpoint with two bikes as the editor does, then loads it into a new one.</summary>
    private BikeCheckpoint LoadBikeLevel()
    {
        // The two editor bikes sit at (1,0,5) and (2,0,5), turned 90 degrees about y, and are
        // saved under the level name.
        BikeCheckpoint editor = new GameObject("BikeCP").AddComponent<BikeCheckpoint>();
        for (int i = 0; i < 2; i++)
        {
            Transform bike = new GameObject("Bike").transform;
            bike.SetParent(editor.transform);
            bike.position = new Vector3(i + 1, 0, 5);
            bike.eulerAngles = new Vector3(0, 90, 0);
        }
        SaveLevel("waypointsBikeLevel", editor);
        // DestroyImmediate removes the editor copy at once, so it is already gone during the frame
        // in which the new checkpoint loads.
        Object.DestroyImmediate(editor.gameObject);

        BikeCheckpoint checkpoint = Add<BikeCheckpoint>("BikeCP", Vector3.zero);
        // The loaded checkpoint is expected to build its bikes from this prefab at the saved
        // positions.
        checkpoint.bikePrefab = new GameObject("BikePrefab");
        Load();
        return checkpoint;
    }

    [Fact]
    public void BikeCheckpointCreatesSavedBikesAndAttachesThemUntilRestartOrFinish()
    {
        BicycleTrailer trailer = Trailer(2);
        BikeCheckpoint checkpoint = LoadBikeLevel();
        Assert.Equal(2, checkpoint.bikes.Length);
        Assert.Same(checkpoint.transform, checkpoint.bikes[1].parent);
        // bikes[1] is the second saved bike, so it is expected at (2,0,5), facing 90 degrees,
        // under the checkpoint.
        Near(new Vector3(2, 0, 5), checkpoint.bikes[1].position);
        Near(new Vector3(0, 90, 0), checkpoint.bikes[1].eulerAngles);

        // The first play ends with a restart and the second with a finish; both must return the
        // bikes to their saved places under the checkpoint.
        for (int play = 0; play < 2; play++)
        {
            Visit(checkpoint);
            Assert.Same(trailer.attachingPoints[0], checkpoint.bikes[0].parent);
            Assert.Same(trailer.attachingPoints[1], checkpoint.bikes[1].parent);

            if (play == 0)
            {
                game.RestartGame();
            }
            else
            {
                game.FinishGame();
            }
            Assert.Same(checkpoint.transform, checkpoint.bikes[1].parent);
            Near(new Vector3(2, 0, 5), checkpoint.bikes[1].position);
        }
    }

    [Fact]
    public void TheCarsSecondColliderLeavesTheBikesOnTheTrailer()
    {
        BicycleTrailer trailer = Trailer(2);
        BikeCheckpoint checkpoint = LoadBikeLevel();
        Visit(checkpoint);
        // A second trigger at the same checkpoint must not move the bikes off the points they
        // already hold.
        Visit(checkpoint);
        Assert.Same(trailer.attachingPoints[0], checkpoint.bikes[0].parent);
        Assert.Same(trailer.attachingPoints[1], checkpoint.bikes[1].parent);
    }

    [Fact]
    public void BlockingWallsShowAndHideWithTheirWaypoint()
    {
        Waypoint waypoint = Add<Waypoint>("WP", Vector3.zero);
        // A wall with deActivateAfterWaypointVisited false starts hidden and appears once waypoint
        // 0 is visited; a wall with it true does the opposite.
        GameObject shown = Wall(false), hidden = Wall(true);
        Load();
        Assert.False(shown.activeSelf);
        Assert.True(hidden.activeSelf);

        Visit(waypoint);
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);

        // Restarting returns both walls to their starting states.
        game.RestartGame();
        Assert.False(shown.activeSelf);
        Assert.True(hidden.activeSelf);
    }

    private static GameObject Wall(bool deactivate)
    {
        GameObject go = new GameObject("Wall");
        go.AddComponent<BoxCollider>();
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        BlockingWall wall = go.AddComponent<BlockingWall>();
        wall.waypointIndex = 0;
        wall.deActivateAfterWaypointVisited = deactivate;
        return go;
    }

    /// <summary>
    /// Places the car at (0,5,0), where the arrow models are expected to be drawn; the prefab's
    /// child holds the renderer whose colour and enabled state the tests read back.
    /// </summary>
    private WaypointArrow Arrows()
    {
        new GameObject("Car").AddComponent<Vehicle>().transform.position = new Vector3(0, 5, 0);
        WaypointArrow arrows = new GameObject("Arrows").AddComponent<WaypointArrow>();
        arrows.gameplayArrowPrefab = new GameObject("ArrowPrefab");
        GameObject model = new GameObject("Model");
        model.transform.SetParent(arrows.gameplayArrowPrefab.transform);
        model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        arrows.carCameraTransform = new GameObject("Camera").transform;
        arrows.waypointArrowColor = Color.green;
        return arrows;
    }

    /// <summary>
    /// Reads an arrow as the child at that index of the arrows object.
    /// </summary>
    private static Vector3 Forward(WaypointArrow arrows, int index)
    {
        return arrows.transform.GetChild(index).forward;
    }

    private static Renderer Model(WaypointArrow arrows, int index)
    {
        return arrows.transform.GetChild(index).GetComponentInChildren<Renderer>();
    }

    [Fact]
    public void ArrowsPointAtWaypointsAndPoisTurnOverFramesAndHideAtTheEnd()
    {
        // From the origin, waypoint 0 lies along +x, waypoint 1 along -z and the POI along -x, so
        // every expected direction is a unit axis.
        Waypoint first = Add<Waypoint>("WP0", new Vector3(10, 0, 0));
        Add<Waypoint>("WP1", new Vector3(0, 0, -10));
        PointOfInterest poi = new GameObject("POI").AddComponent<PointOfInterest>();
        poi.transform.position = new Vector3(-10, 0, 0);
        pois.points.Add(poi);
        WaypointArrow arrows = Arrows();
        Load();
        // Two arrows are expected, one for the current waypoint and one for the point of interest.
        Assert.Equal(2, arrows.transform.childCount);

        Frames(1);
        // After one frame the waypoint arrow has turned only part of the way, with a dot against
        // +x between 0.05 and 0.5, which shows that the turn is spread over frames.
        float turned = Vector3.Dot(Forward(arrows, 0), Vector3.right);
        Assert.InRange(turned, 0.05f, 0.5f);
        Frames(80);
        Near(Vector3.right, Forward(arrows, 0));
        Near(Vector3.left, Forward(arrows, 1));
        Near(new Vector3(0, 5, 0), Model(arrows, 0).transform.position); // drawn at the car

        // Visiting waypoint 0 moves the arrow on to waypoint 1, straight back along -z.
        Visit(first);
        Frames(80);
        Near(Vector3.back, Forward(arrows, 0));

        // The arrow of a visited POI turns clear instead of disappearing.
        Visit(poi);
        Frames(1);
        Assert.Equal(Color.clear, Model(arrows, 1).material.color);

        // Finishing the game disables both arrow models.
        game.FinishGame();
        Assert.False(Model(arrows, 0).enabled);
        Assert.False(Model(arrows, 1).enabled);
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void AfterTheLastWaypointOrWithNoneTheArrowGoesToTheFinishOrToNothingWhenItIsHidden(bool hideFinish, int waypointCount)
    {
        // With one waypoint, it is visited at once, which leaves the finish monitor at (0,0,-10)
        // as the arrow's next target; with no waypoints the arrow points there from the start.
        Waypoint last = waypointCount > 0 ? Add<Waypoint>("WP0", new Vector3(10, 0, 0)) : null;
        new GameObject("Finish").AddComponent<GameFinishMonitor>().transform.position = new Vector3(0, 0, -10);
        WaypointArrow arrows = Arrows();
        arrows.finishArrowColor = Color.red;
        if (hideFinish)
        {
            // The offset entry is keyed by the vehicle type the level settings currently hold, so
            // it applies to this run's car.
            VehicleType car = Settings.GameSettings.Instance.levelSettings.VehicleType;
            arrows.arrowOffsets.Add(new WaypointArrow.ArrowOffset { car = car, disableFinishArrow = true });
        }
        Load();

        if (last != null)
        {
            Visit(last);
        }
        Frames(80);
        // A hidden finish arrow turns clear; a shown one points back toward the finish and takes
        // the red finish colour.
        if (hideFinish)
        {
            Assert.Equal(Color.clear, Model(arrows, 0).material.color);
        }
        else
        {
            Near(Vector3.back, Forward(arrows, 0));
            Assert.True(Model(arrows, 0).material.color.r > 0.99f);
        }
    }
}
