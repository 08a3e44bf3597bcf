// The bird's movement in the example's level, driven through the Input stand-in: take-off, flight, brake, landing, hop,
// boundary, hits and the input manager's stick rules.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlyingTests : Game
{
    /// <summary>
    /// The bird view's Animator, read by the tests for its "Flying", "WingFlap" and "Hit" bools.
    /// </summary>
    static Animator Looks => Player.View.Animator;
    /// <summary>
    /// Reads the camera controller's "m_isFlying" field by name; the unboxing cast throws if the
    /// returned value is not a bool.
    /// </summary>
    static bool CameraFlying => (bool)Manager.CameraController.Get("m_isFlying");

    // A press is read by the physics step after its frame, so a press followed by a frame without a step is missed.
    static void TakeOff()
    {
        // Tries at most four presses and stops as soon as the bird is off the ground. Each try is
        // a press frame, a release frame, then 0.2 s, which leaves the physics step time to read
        // the press. If the bird never lifts, it returns quietly and the caller's assertions
        // report it.
        for (int i = 0; i < 4 && Player.IsOnGround; i++)
        {
            Press("Action");
            Run(0.2f);
        }
    }

    /// <summary>
    /// Takes off, then holds Action for flapSeconds to keep flapping before letting go. With the
    /// default 2 s, the first test expects a height above 2.
    /// </summary>
    static void Cruise(float flapSeconds = 2f)
    {
        TakeOff();
        Input.SetButton("Action", true);
        Run(flapSeconds);
        Input.SetButton("Action", false);
    }

    static bool RunUntil(Func<bool> done, float seconds)
    {
        // The frame budget is seconds times the target frame rate; for example, 10 s at 60 fps
        // allows 600 frames. A zero or negative frame rate runs no frames. done is checked again
        // after the loop, so the result is true only if the condition holds when the budget ends
        // or the loop stops early.
        for (int i = 0; i < seconds * Application.targetFrameRate && !done(); i++)
        {
            Application.RunFrame();
        }
        return done();
    }

    [Fact]
    public void ActionTakesOffFlappingFliesAndASlowDescentLandsOnTheGround()
    {
        Start();
        // The collider is fetched before take-off, so the material checks below compare the same
        // collider object.
        var body = (Collider)Player.Get("m_collisionCollider");

        TakeOff();
        Assert.False(Player.IsOnGround);
        Assert.InRange(Player.ThrustForces.CurrentTakeOffValue, 0.2f, 0.25f);
        Assert.True(Looks.GetBool("Flying"));
        Assert.True(CameraFlying);
        // This is a reference check: the collider must hold the very in-air material object from
        // the bird.
        Assert.Same(Player.Get("m_inAirPhysicsMaterial"), body.material);

        Cruise();
        Assert.True(Player.ThrustForces.TookOFF);
        Assert.True(Player.Position.y > 2f);
        Run(2f);
        // After 2 s with no input, the flight speed must settle between 18 and 20.5.
        Assert.InRange(Player.Speed, 18f, 20.5f);

        Input.SetButton("Brake", true);
        Assert.True(RunUntil(() => Player.IsOnGround, 10f));
        Assert.Equal(Vector3.zero, Player.Rigidbody.velocity);
        Assert.False(Looks.GetBool("Flying"));
        Assert.False(CameraFlying);
        Assert.Null(body.material);
        // Landing on plain ground leaves the bird unparented, unlike the truck landing below.
        Assert.Null(Player.transform.parent);
        // Errors holds every error and exception logged since the test's Game was built.
        Assert.Empty(Errors);
    }

    [Fact]
    public void BrakingBelowTheSpeedRatioTurnsGravityOffSoTheBirdHovers()
    {
        Start();
        Cruise(0.6f);
        // The ratio must start above 0.2, so braking has to bring it down through the threshold.
        Assert.True(Player.GetSpeedRatio() > 0.2f);

        Input.SetButton("Brake", true);
        Assert.True(RunUntil(() => !Player.Rigidbody.useGravity, 3f));
        Assert.True(Player.GetSpeedRatio() < 0.1f);
        // The first 0.1 s lets the change settle. Then vertical speed may drift by only 0.1 over
        // 0.3 s, which a body under gravity would exceed.
        Run(0.1f);
        float fall = Player.Rigidbody.velocity.y;
        Run(0.3f);
        Assert.False(Player.IsOnGround);
        Assert.InRange(Player.Rigidbody.velocity.y, fall - 0.1f, fall + 0.1f);

        Input.SetButton("Brake", false);
        Run(0.2f);
        Assert.True(Player.Rigidbody.useGravity);
        // With the brake released, gravity must return and make the fall at least 1 faster within
        // 0.2 s.
        Assert.True(Player.Rigidbody.velocity.y < fall - 1f);
    }

    [Fact]
    public void WalkingIntoAnObstacleLowerThanTheTopRayHopsOverItButNotOverATallOne()
    {
        // Skips the intro: no Submit press and no 3 s run.
        Start(false);
        GameObject wall = Place("Wall", new Vector3(0, 0.5f, 2.5f), "Environment");
        Scenes.Box<BoxCollider>(wall, new Vector3(4, 1, 3));
        Input.SetAxis("Vertical", 1);
        Run(1.5f);
        // The bird must stop short of the wall centred at z 2.5 and stay grounded without locking
        // the stick.
        Assert.InRange(Player.Position.z, 0.5f, 1f);
        Assert.True(Player.IsOnGround);
        Assert.False(Player.InputManager.LeftStickVerticalAxisLocked);

        // The wall is shrunk to 0.3 high and re-centred at y 0.15 so it sits on the ground, low
        // enough to hop.
        wall.transform.localScale = new Vector3(1, 0.3f, 1);
        wall.transform.position = new Vector3(0, 0.15f, 2.5f);
        Run(1.5f);
        Assert.True(Player.Position.y > 0.4f);
        Assert.True(Player.Position.z > 1.5f);
        Assert.True(Looks.GetBool("WingFlap"));
        Assert.True(Player.InputManager.LeftStickVerticalAxisLocked);
    }

    [Fact]
    public void LettingGoAfterWalkingLeavesTheBirdStandingStill()
    {
        Start();
        Input.SetAxis("Horizontal", 1);
        Run(0.5f);
        Input.SetAxis("Horizontal", 0);
        Run(1f);
        Vector3 stop = Player.Position;
        Run(1f);
        Assert.True(Player.IsOnGround);
        // After a 1 s settle, the position must not change at all.
        Assert.Equal(stop, Player.Position);
    }

    [Fact]
    public void TheBirdWalksAsFastAlongXAsAlongZ()
    {
        Start();
        var speeds = new List<float>();
        // Between headings, the axis is zeroed and 1 s runs, so each measurement starts from rest.
        foreach (Vector3 heading in new[] { Vector3.right, Vector3.back })
        {
            Player.RotationMovement.AlignForwardToVector(heading);
            Input.SetAxis("Vertical", 1);
            Run(1f);
            speeds.Add(Player.Speed);
            Input.SetAxis("Vertical", 0);
            Run(1f);
        }
        // Both speeds must agree within 0.05.
        Assert.Equal(speeds[1], speeds[0], 0.05f);
    }

    [Fact]
    public void PressedAgainstTheFarmerTheBirdTurnsAwayAndWalksOff()
    {
        Start();
        Walk(1.15f, 3.5f);
        // The bird ends held between z -2.7 and -2.5. The second walk must carry it past -1.5.
        Assert.InRange(Player.Position.z, -2.7f, -2.5f);
        Walk(1.15f, 2f);
        Assert.True(Player.Position.z > -1.5f);
    }

    [Fact]
    public void LandingOnAMovingObjectRidesItUntilTheNextTakeOff()
    {
        Start();
        TakeOff();
        // The truck is put under the airborne bird at its current z, on the "Vehicle" layer.
        Scenes.Box<BoxCollider>(Place("Truck", new Vector3(0, 0.25f, Player.Position.z), "Vehicle"), new Vector3(2, 0.5f, 2));
        Assert.True(RunUntil(() => Player.IsOnGround, 2f));
        Assert.Equal("Truck", Player.transform.parent.name);

        TakeOff();
        Assert.Null(Player.transform.parent);
    }

    [Fact]
    public void ABoundaryFadesAndHalfASecondLaterTurnsTheBirdBack()
    {
        Start();
        var fades = new List<float[]>();
        // Every "Fade" payload is collected, so the test can count fades as well as read them.
        UnibusEvent.Unibus.Subscribe<float[]>("Fade", fades.Add);
        Cruise();
        Assert.True(RunUntil(() => fades.Count > 0, 10f));
        Assert.Equal(new[] { 1, 0.5f, 0, 1 }, fades[0]);

        // At 0.4 s the bird still faces +z, and by 0.6 s it faces back and moves back faster than
        // 10.
        Run(0.4f);
        Assert.True(Player.Transform.forward.z > 0.9f);
        Run(0.2f);
        Assert.True(Player.Transform.forward.z < -0.9f);
        Assert.True(Player.Rigidbody.velocity.z < -10f);
        Run(2f);
        Assert.True(Player.Position.z < 80f);
        // Only one fade may happen across the turn.
        Assert.Single(fades);
    }

    [Fact]
    public void AHardHitOnAWallShakesTheCameraAndPausesTheLift()
    {
        Start();
        Scenes.Box<BoxCollider>(Place("Wall", new Vector3(0, 5, 45), "Environment"), new Vector3(20, 10, 1));
        Transform camera = Manager.CameraController.MainCamera.transform;
        // The camera's rest position is taken before flight, so the shake and its end can be
        // compared to it.
        Vector3 rest = camera.localPosition;
        Cruise();
        Assert.False(Looks.GetBool("Hit"));

        Assert.True(RunUntil(() => Player.LiftForce.HitEnvironment, 5f));
        Assert.True(Looks.GetBool("Hit"));
        Assert.NotEqual(rest, camera.localPosition);
        Run(0.5f);
        // After 0.5 s the hit flag must clear, and the camera must be back exactly at rest.
        Assert.False(Player.LiftForce.HitEnvironment);
        Assert.Equal(rest, camera.localPosition);
    }

    [Fact]
    public void AStepThatEndsWhollyInsideAWallPushesTheBirdBackInFrontOfIt()
    {
        Start();
        Cruise();
        Input.SetAxis("Horizontal", 1);
        Run(0.05f);
        Input.SetAxis("Horizontal", 0);
        Run(0.5f);
        // A turned bird is thinner on y than on x and z; the wall's face lies between its front now and its back after a step.
        Bounds box = ((Collider)Player.Get("m_collisionCollider")).bounds;
        // This is the midpoint of the front now and the back after one step. For example, min 10,
        // max 11 and a step of 0.4 give (11 + 10 + 0.4) / 2 = 10.7.
        float face = (box.max.z + box.min.z + Player.Rigidbody.velocity.z * Time.fixedDeltaTime) / 2;
        // Centring a one-unit-deep wall half a unit beyond face puts its near side at face.
        Scenes.Box<BoxCollider>(Place("Wall", new Vector3(0, 5, face + 0.5f), "Environment"), new Vector3(20, 10, 1));
        Run(2f);
        Assert.True(Player.IsOnGround);
        Assert.InRange(Player.Position.z, face - 1, face);
        Assert.InRange(Player.Position.y, 0.1f, 0.2f);
    }

    [Fact]
    public void TheVerticalStickStaysLockedAfterTakeOffAndInvertedControlsFlipThePitch()
    {
        Start();
        Input.SetAxis("Vertical", 0.1f);
        Cruise(1.5f);
        Run(0.5f);
        Assert.True(Player.InputManager.LeftStickVerticalAxisLocked);
        // Take-off with 0.1 held must leave the pitch level.
        Assert.InRange(Player.Transform.forward.y, -0.01f, 0.01f);

        Input.SetAxis("Vertical", 1);
        Run(0.5f);
        Assert.True(Player.Transform.forward.y > 0.15f);

        Input.SetAxis("Vertical", 0);
        Manager.SetOption("Inverted controls", true);
        // One frame span with the stick at zero passes before the push under inverted controls.
        Run(0.1f);
        Input.SetAxis("Vertical", 1);
        Run(0.5f);
        Assert.True(Player.Transform.forward.y < -0.15f);
    }

    [Fact]
    public void APluggedJoystickIsToldAndDrivesTheBirdAndTheMouseMapsToMinusTwoToTwo()
    {
        Start();
        var told = new List<bool>();
        UnibusEvent.Unibus.Subscribe<bool>("JoystickPlugged", told.Add);
        Input.SetJoystickNames("Pad");
        Input.SetAxis("Vertical", 1);
        Run(0.5f);
        // With a pad named, Vertical alone must not move the bird, to three decimals;
        // LeftStickVertical must.
        Assert.Equal(0f, Player.Position.z, 3);
        Input.SetAxis("LeftStickVertical", 1);
        Run(0.5f);
        Assert.True(Player.Position.z > 0.3f);

        Input.SetJoystickNames("");
        Input.mousePosition = new Vector3(Screen.width, Screen.height / 4f, 0);
        Run(0.1f);
        Assert.Equal(new[] { true, false }, told);
        // The mouse maps 0 to screen size onto -2 to 2. For example, x at the width gives 2, and y
        // at a quarter of the height gives -2 + 4 × 0.25 = -1.
        Assert.Equal(2f, Player.InputManager.MouseX, 3);
        Assert.Equal(-1f, Player.InputManager.MouseY, 3);
    }
}
