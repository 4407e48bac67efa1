/*
 * Checks how traffic cars move along line groups: start on a trigger, wait at lights and stop
 * signs, choose connections, build curve points and tell crossroad directions. Group adds
 * positioned groups under a shared route container, created on the first call, and Connect links
 * them in order with a transition type. Car registers one route and a TrafficManager that owns a
 * single car on it, so every test calls Car once. xUnit calls Dispose after each test to fail it
 * on any engine exception.
 */
using System;
using System.Collections.Generic;
using ParkingGame.Levels;
using ParkingGame.Traffic_v2;
using UnityEngine;
using Xunit;

public class TrafficTests : SceneTest, IDisposable
{
    private TrafficRouteContainer routes;

    public void Dispose()
    {
        Assert.Empty(EngineHost.Exceptions);
    }

    /// <summary>A traffic line group under the route container, its points at the given local z.</summary>
    private TrafficLineGroup Group(Vector3 position, params float[] zs)
    {
        if (routes == null)
        {
            routes = new GameObject("Routes").AddComponent<TrafficRouteContainer>();
        }
        GameObject go = new GameObject("Group");
        go.transform.SetParent(routes.transform);
        // The group's position moves its points, which are local: a group at z = 30 with points 0
        // and 10 covers z = 30 to 40.
        go.transform.position = position;
        TrafficLineGroup group = go.AddComponent<TrafficLineGroup>();
        foreach (float z in zs)
        {
            group.points.Add(new TrafficPointData { position = new Vector3(0, 0, z) });
        }
        return group;
    }

    private static void Connect(TrafficLineGroup from, TrafficLineGroup to, TransitionPointType type = TransitionPointType.TransitionPoint, Vector3 curvePoint = default)
    {
        from.NextGroups.Add(new GroupConnection { group = to, transitionType = type, curvePoint = curvePoint });
    }

    /// <summary>A traffic car that a TrafficManager puts on route 0 (these groups) at its first point on the next frame.</summary>
    private RouteWrapperTraffic_v2 Car(TasksType type, params TrafficLineGroup[] groups)
    {
        // The car is given route index 0, so this holds only while Car is called once per test.
        routes.routes.Add(new TrafficRoute { groups = new List<TrafficLineGroup>(groups), RouteType = type });
        GameObject car = new GameObject("TrafficCar");
        car.AddComponent<TrafficCarBehaviour>();
        RouteWrapperTraffic_v2 wrapper = car.AddComponent<RouteWrapperTraffic_v2>();
        GameObject managerObject = new GameObject("Traffic");
        // Kept inactive until its car list and route container are set, so its setup sees them
        // when it activates.
        managerObject.SetActive(false);
        TrafficManager manager = managerObject.AddComponent<TrafficManager>();
        manager.trafficRoute = routes;
        manager.cars.Add(new TrafficManager.TrafficCar { car = wrapper, route = 0, spawnPoint = new SpawnPoint() });
        managerObject.SetActive(true);
        return wrapper;
    }

    [Fact]
    public void CarStartsOnItsTriggerWalksItsRouteWaitsAtRedAndGoesBackToItsStartAtTheRoadEnd()
    {
        TrafficCrossing crossing = new GameObject("Crossing").AddComponent<TrafficCrossing>();
        TrafficLineGroup a = Group(Vector3.zero, 0, 10, 20);
        a.crossing = crossing;
        a.incomingSide = CrossroadSide.West; // red for the first 12 s
        TrafficLineGroup b = Group(new Vector3(0, 0, 30), 0, 10);
        Connect(a, b);
        TrafficGroupTrigger trigger = new GameObject("Trigger").AddComponent<TrafficGroupTrigger>();
        RouteWrapperTraffic_v2 wrapper = Car(TasksType.TriggeredRoute, a, b);
        TrafficCarBehaviour car = wrapper.GetComponent<TrafficCarBehaviour>();
        Transform carTransform = car.transform;

        Frames(10, 0.1f);
        // A triggered route keeps the car parked at its first point until the trigger is visited.
        Assert.Equal(Vector3.zero, carTransform.position);
        trigger.gameObject.SendMessage("OnTriggerEnter", VehicleCollider());
        Assert.True(trigger.wasVisited);
        Frames(40, 0.1f); // t = 5: at the stop line, light red
        // Parked at a's last point, the stop line of its crossing.
        Assert.Equal(new Vector3(0, 0, 20), carTransform.position);
        Assert.True(car.WaitingOnCrossroad);
        Assert.False(car.OnCrossroad);

        Frames(75, 0.1f); // t = 12.5: green since 12
        Assert.InRange(carTransform.position.z, 22f, 26f);
        Assert.True(car.OnCrossroad);
        Assert.False(car.WaitingOnCrossroad);
        Assert.Same(b, wrapper.currentGroup);

        Frames(15, 0.1f); // t = 14: past b's first point, off the crossroad
        Assert.Same(b, wrapper.currentGroup);
        Assert.False(car.OnCrossroad);
        // b's last point is at z = 40; reaching it sends the car back to a's start, untriggered,
        // and frees its place on b.
        Frames(10, 0.1f); // road end at 40: back at the start, waiting for a new trigger
        Assert.Equal(Vector3.zero, carTransform.position);
        Assert.Same(a, wrapper.currentGroup);
        Assert.False(car.Triggered);
        Assert.Equal(0, b.ObjectsOnGroup);
    }

    [Fact]
    public void AntiRollBarPushesAnAxlesGroundedWheelsApartByTheirTravelDifference()
    {
        GameObject body = new GameObject("TrafficCar");
        Rigidbody rigidbody = body.AddComponent<Rigidbody>();
        rigidbody.mass = 1000f;
        TrafficCarAntiRollBar bar = body.AddComponent<TrafficCarAntiRollBar>();
        WheelCollider Wheel(float x, float y, float z)
        {
            GameObject go = new GameObject("Wheel");
            go.transform.SetParent(body.transform);
            go.transform.localPosition = new Vector3(x, y, z);
            WheelCollider wheel = go.AddComponent<WheelCollider>();
            wheel.radius = 0.4f;
            wheel.suspensionDistance = 0.3f;
            return wheel;
        }
        bar.frontLeft = Wheel(-1, 0.55f, 1); // travel 0.5
        bar.frontRight = Wheel(1, 0.45f, 1); // travel 1/6
        bar.backLeft = Wheel(-1, 0.5f, -1);
        bar.backRight = Wheel(1, 0.5f, -1);

        // Front travels of 0.5 and 1/6 on a level body; all four wheels rest on the ground here.
        Frames(1);
        // Equal and opposite forces at the two front wheels leave the body's speed alone.
        Assert.Equal(0f, rigidbody.velocity.magnitude, 4);

        bar.frontRight.transform.localPosition = new Vector3(1, 2, 1); // off the ground: travel 1
        Frames(1);
        // (0.5 - 1) * 5000 = -2500, applied down the left wheel's up axis only: 2500 N up.
        Assert.Equal(2500f / 1000f * Time.fixedDeltaTime, rigidbody.velocity.y, 4);
    }

    [Fact]
    public void RandomRoutePicksTheLeastBusyConnection()
    {
        TrafficLineGroup a = Group(Vector3.zero, 0, 50);
        // Connections added in this order, so index 1 has the fewest objects.
        int[] busy = { 3, 1, 2 };
        foreach (int count in busy)
        {
            // All three groups lie at the same place, so only their object counts differ.
            TrafficLineGroup next = Group(new Vector3(0, 0, 60), 0, 10);
            next.ObjectsOnGroup = count;
            Connect(a, next);
        }
        RouteWrapperTraffic_v2 wrapper = Car(TasksType.RandomRoute, a);
        Frames(1);
        Assert.Equal(1, wrapper.GetNextCrossroadDirection(a.NextGroups));
    }

    [Fact]
    public void FixedRouteTakesTheRoutesNextGroupAndStopsBeforeADisabledOne()
    {
        TrafficLineGroup a = Group(Vector3.zero, 0, 8);
        TrafficLineGroup other = Group(new Vector3(20, 0, 10), 0, 8);
        TrafficLineGroup c = Group(new Vector3(0, 0, 10), 0, 8);
        TrafficLineGroup d = Group(new Vector3(0, 0, 20), 0, 8);
        d.Disabled = true;
        // The route lists c, not other, so the car must take connection index 1 and not the first.
        Connect(a, other);
        Connect(a, c);
        Connect(c, d);
        RouteWrapperTraffic_v2 wrapper = Car(TasksType.FixedRoute, a, c, d);

        // 15 frames at 0.1 s is 1.5 s, past the end of a.
        Frames(15, 0.1f); // a's end reached at 1 s
        Assert.Same(c, wrapper.currentGroup);
        Assert.False(wrapper.HasNextGroup());
    }

    [Fact]
    public void StopSignRefusesFirstThenLetsGoAfterHalfASecond()
    {
        TrafficLineGroup a = Group(Vector3.zero, 0, 8);
        a.stopSign = true;
        Connect(a, Group(new Vector3(0, 0, 10), 0, 8));
        RouteWrapperTraffic_v2 wrapper = Car(TasksType.RandomRoute, a);
        TrafficCarBehaviour car = wrapper.GetComponent<TrafficCarBehaviour>();

        // 28 frames at 0.05 s is 1.4 s: at z = 8, the sign, and still waiting.
        Frames(28, 0.05f); // the sign reached at 1 s, then 0.35 s of waiting
        Assert.Equal(8f, car.transform.position.z, 4);
        Assert.True(car.Sign);
        // Six more frames reach 1.7 s, past half a second of waiting, and the car moves on.
        Frames(6, 0.05f);
        Assert.True(car.transform.position.z > 8.1f);
        Assert.False(car.Sign);
    }

    [Fact]
    public void CurveTransitionReturnsAPointBuiltFromTheCurve()
    {
        TrafficLineGroup a = Group(new Vector3(1, 0, 0), 0);
        TrafficLineGroup b = Group(new Vector3(0, 0, 20), 0, 10);
        // The curve point is local to a: shifted by a's position (1, 0, 0) it becomes (6, 0, 10).
        Connect(a, b, TransitionPointType.Curve, new Vector3(5, 0, 10));
        // A triggered route keeps the car parked at a's only point.
        RouteWrapperTraffic_v2 wrapper = Car(TasksType.TriggeredRoute, a, b);
        Frames(1);

        // a has no crossing, so the light counts as green.
        Assert.True(wrapper.HasGreenLight());
        TrafficPointData point = wrapper.GetNextPoint();
        Assert.True(point.hasCurve);
        Assert.Equal(new Vector3(6, 0, 10), point.curvePoint);
        // The point returned is b's first point, at b's z of 20.
        Assert.Equal(new Vector3(0, 0, 20), point.cachedGlobalPosition);
        Assert.True(point.newGroup);
        Assert.Same(b, wrapper.currentGroup);
    }

    [Fact]
    public void CrossroadDirectionIsStraightRightOrLeftFromTheIncomingSide()
    {
        TrafficLineGroup a = Group(Vector3.zero, 0, 10);
        // Seen from the north side: south is straight ahead, west to the right, east to the left.
        a.incomingSide = CrossroadSide.North;
        RouteWrapperTraffic_v2 wrapper = Car(TasksType.RandomRoute, a);
        Frames(1);
        Assert.Equal(Direction.Straight, wrapper.GetCrossroadDirection(CrossroadSide.South));
        Assert.Equal(Direction.Right, wrapper.GetCrossroadDirection(CrossroadSide.West));
        Assert.Equal(Direction.Left, wrapper.GetCrossroadDirection(CrossroadSide.East));
    }
}
