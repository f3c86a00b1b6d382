using System.Collections.Generic;

using System.Linq;

using UnityEngine;

using UnityEngine.Audio;

using UnityStandardAssets.ImageEffects;

using Xunit;

// The engine stand-in keeps one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the example's scene and runs its frames, calling the monster as the player's
/// scripts would.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Replaced on every Meet, since Scene.Load builds a new scene and a new monster.
    /// </summary>
    private MonsterController monster;

    private Transform player;

    /// <summary>
    /// Reads the stub's internal state: "Movement", a registered state such as "Scream" or
    /// "Attack", or for one frame "Scream -&gt; Movement".
    /// </summary>
    private string State => monster.GetComponentInChildren<Animator>().state;

    /// <summary>
    /// Loads the scene, stands the monster at the origin facing +z and the player at playerAt,
    /// then sets the flashlight unless flashlightOff is null.
    /// </summary>
    private void Meet(Vector3 playerAt, bool? flashlightOff = false)
    {
        monster = Scene.Load(1);

        monster.Set(new List<Vector3> { new Vector3() });

        player = GameObject.FindGameObjectWithTag("Player").transform;

        player.position = playerAt;

        // The sight theory passes null to leave SetFlashLight uncalled; a player 10 ahead then
        // goes unnoticed, while the same player is noticed with the flashlight off.
        if (flashlightOff != null)
            monster.SetFlashLight(flashlightOff.Value, 5);

        monster.StepAudios(Scene.Steps, 0.5f, 1, 1);
    }

    /// <summary>Patrols between the origin and 40 ahead; returns the waypoint it walks to first.</summary>
    private Vector3 Patrol()
    {
        monster.Set(new List<Vector3> { new Vector3(), new Vector3(0, 0, 40) });

        // Picks whichever waypoint the monster is not standing on: z 0 gives (0, 0, 40) and z 40
        // gives the origin.
        return new Vector3(0, 0, 40 - monster.transform.position.z);
    }

    private bool Notices(float seconds = 0.3f)
    {
        // With the default 0.3 s this is 15 frames of 0.02 s; only the state at the end counts,
        // and a scream lasts 2.5 s, so a scream begun within the window is still seen.
        Engine.Run(seconds);

        return State == "Scream";
    }

    /// <summary>
    /// Gives null for a parameter never set, which lets a test show that stunB was never touched.
    /// </summary>
    private object Parameter(string name) => monster.GetComponentInChildren<Animator>().parameters.GetValueOrDefault(Animator.StringToHash(name));

    private static AudioSource Source(string name) => GameObject.Find(name).GetComponent<AudioSource>();

    private static bool Lost => GameObject.FindGameObjectWithTag("Putable").GetComponent<SuitcaseVController>().failed;

    private static GameObject Thing(string tag, int layer, Vector3 at, float radius)
    {
        GameObject thing = Scene.Make(tag, at, null);

        (thing.tag, thing.layer) = (tag, layer);

        Collider collider = thing.AddComponent<Collider>();

        (collider.radius, collider.isTrigger) = (radius, tag == "Light");

        return thing;
    }

    /// <summary>A closed door halfway along the patrol, at the height of the monster's door check.</summary>
    private static OpenController Door()
    {
        GameObject door = Thing("Interactable", Scene.DoorLayer, new Vector3(0, 2, 20), 0.5f);

        door.AddComponent<Animation>().clip = new AnimationClip { length = 1 };

        door.AddComponent<AudioSource>().clip = new AudioClip { length = 1 };

        OpenController opener = door.AddComponent<OpenController>();

        opener.door = true;

        return opener;
    }

    [Fact]
    public void LoadingSpreadsFourteenMedicinesOverTheFloorsAndPutsTheMonsterOnOneOfTheirSpots()
    {
        MonsterController loaded = Scene.Load(3);

        List<GameObject> medicines = Engine.scene.Where(o => o.name.StartsWith("Medicine")).ToList();

        // A medicine may sit in a drawer, a child of its spawn, so the drawer's parent is taken as
        // the spawn.
        List<Transform> spawns = medicines.Select(m => m.transform.parent.name.EndsWith("_drawer") ? m.transform.parent.parent : m.transform.parent).ToList();

        Assert.Equal(14, medicines.Select(m => m.name).Distinct().Count());

        // Fourteen distinct spawns means no two medicines share a spawn.
        Assert.Equal(14, spawns.Distinct().Count(s => s.CompareTag("Spawn_3rd") || s.CompareTag("Spawn_4th")));

        // Each floor has 9 spawns, and the 3rd floor must get between 6 and 8 of the 14 medicines.
        Assert.InRange(spawns.Count(s => s.CompareTag("Spawn_3rd")), 6, 8);

        Assert.Contains(spawns, s => s.position.Equals(loaded.transform.position));
    }

    [Fact]
    public void PatrolIdlesWalksToTheNextWaypointAndStopsWithinThreeUnitsWithSteps()
    {
        Meet(new Vector3(0, 0, -100));

        Vector3 next = Patrol(), start = monster.transform.position;

        // For the first 4.9 s it idles in place.
        Engine.Run(4.9f);

        Assert.Equal(start, monster.transform.position);

        Engine.Run(10);

        // It covers most of the 40 units, then stops 2.5 to 3 short of the waypoint.
        Assert.InRange((monster.transform.position - next).magnitude, 2.5f, 3);

        // One step a 1.25 m of the 37 walked, at full volume at top speed.
        Assert.InRange(Source("mSteps").oneShots.Count, 28, 30);

        Assert.All(Source("mSteps").oneShots, v => Assert.Equal(1, v, 3));

        // After 15 s more it has idled, walked back and stopped just as short of its start.
        Engine.Run(15);

        Assert.InRange((monster.transform.position - start).magnitude, 2.5f, 3);
    }

    [Fact]
    public void FromAnotherFloorNothingIsNoticedAndNoStepsPlay()
    {
        Meet(new Vector3(0, 5, 10));

        // Noise levels of 1 pass the falloff test's thresholds, yet a player 5 units higher is
        // still not noticed.
        monster.stepVolumeN = monster.objectVolumeN = 1;

        Assert.False(Notices());

        Patrol();

        Engine.Run(10);

        // It did patrol, so the missing steps come from the floor check, not from standing still.
        Assert.NotEqual(new Vector3(), monster.transform.position);

        Assert.Empty(Source("mSteps").oneShots);
    }

    [Fact]
    public void AClosedDoorAheadStopsTheMonsterWhichOpensItAndWalksOn()
    {
        Meet(new Vector3(0, 0, -100));

        OpenController door = Door();

        Vector3 next = Patrol();

        // By 9.7 s, after the idle and about 4.8 s at speed 4, the monster has come up to the door
        // at z 20 and started opening it.
        Engine.Run(9.7f);

        Vector3 stopped = monster.transform.position;

        Assert.True(door.opened && door.AnimationIsPlaying() && door.GetComponent<AudioSource>().isPlaying);

        Engine.Run(0.5f);

        // It stays put while the door's 1 s animation plays.
        Assert.Equal(stopped, monster.transform.position);

        Engine.Run(6);

        Assert.InRange((monster.transform.position - next).magnitude, 2.5f, 3);
    }

    [Fact]
    public void ADoorOffThePlayersFloorOpensWithoutItsSound()
    {
        // A height of 10 is the 4th floor in Scene, while the monster walks at 0.
        Meet(new Vector3(0, 10, -100));

        OpenController door = Door();

        Patrol();

        Engine.Run(9.7f);

        Assert.True(door.opened && !door.GetComponent<AudioSource>().isPlaying);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void ADrawerOrAnOpenDoorDoesNotStopIt(bool isDoor, bool opened)
    {
        Meet(new Vector3(0, 0, -100));

        OpenController door = Door();

        (door.door, door.opened) = (isDoor, opened);

        Vector3 next = Patrol();

        // 14.6 s is enough for the whole walk with no stop on the way.
        Engine.Run(14.6f);

        Assert.InRange((monster.transform.position - next).magnitude, 2.5f, 3);

        // Nothing played the door's animation.
        Assert.False(door.AnimationIsPlaying());
    }

    [Theory]
    [InlineData(0, 20, false, false, true)]
    [InlineData(20, 0, false, false, false)]
    [InlineData(0, 20, false, true, false)]
    [InlineData(0, 20, true, false, false)]
    [InlineData(0, 10, true, false, true)]
    [InlineData(0, 10, null, false, false)]
    public void SightNeedsTheFlashlightsRangeThirtyDegreesAheadAndAClearLine(float x, float z, bool? flashlightOff, bool wall, bool noticed)
    {
        Meet(new Vector3(x, 0, z), flashlightOff);

        if (wall)
            Thing("Wall", Scene.WallLayer, new Vector3(0, 2, 10), 0.5f);

        Assert.Equal(noticed, Notices());
    }

    [Theory]
    [InlineData(-5, 0.8f, 0, true)]
    [InlineData(-5, 0.7f, 0, false)]
    [InlineData(-7.5f, 0, 0.8f, true)]
    [InlineData(-7.5f, 0, 0.7f, false)]
    public void StepsAndObjectNoiseMustBeatTheirFalloff(float z, float steps, float objects, bool noticed)
    {
        // A negative z puts the player behind the monster, which faces +z, so only noise can lead
        // to a notice: steps at 5 units, object noise at 7.5.
        Meet(new Vector3(0, 0, z));

        (monster.stepVolumeN, monster.objectVolumeN) = (steps, objects);

        Assert.Equal(noticed, Notices());
    }

    [Fact]
    public void LightAroundOrAheadIsNoticedOnlyWithTheFlashlightOn()
    {
        foreach (bool off in new[] { false, true })
        {
            Meet(new Vector3(0, 0, -12), off);

            // At 3 units from the monster, the light's radius of 2.5 plus the body's 1 overlap, so
            // the engine reports a trigger entry; the player at -12 stays silent.
            Thing("Light", Scene.LightLayer, new Vector3(0, 0, -3), 2.5f);

            Assert.Equal(!off, Notices());

            Meet(new Vector3(0, 0, -12), off);

            // The second light is ahead of the monster instead.
            Thing("Light", Scene.LightLayer, new Vector3(0, 2, 10), 0.5f);

            Assert.Equal(!off, Notices());
        }
    }

    [Fact]
    public void TheFirstNoticeScreamsDisorientsThenChargesAndChases()
    {
        Meet(new Vector3(0, 0, 20));

        Assert.True(Notices());

        // The player steps away right after the notice, so the later moves come from the charge,
        // not from seeing the player.
        player.position = new Vector3(0, 0, 100);

        Engine.Run(0.7f);

        Assert.False(Source("Scream").isPlaying);

        Engine.Run(0.3f);

        // The scream sound starts between 1.0 and 1.3 s into the run, and until then the monster
        // has not moved.
        Assert.True(Source("Scream").isPlaying);

        Assert.Equal(new Vector3(), monster.transform.position);

        Engine.Run(1.5f);

        // At 2.8 s the player's view is blurred.
        Assert.True(Camera.main.GetComponent<BlurOptimized>().enabled);

        Engine.Run(4.6f);

        Vector3 chasing = monster.transform.position;

        Engine.Run(0.6f);

        Vector3 ended = monster.transform.position;

        Engine.Run(1);

        // Moving until 7.5 s after the notice, then idle.
        Assert.True(chasing.z > 0 && ended.z > chasing.z && ended.Equals(monster.transform.position));

        player.position = ended + new Vector3(0, 0, 15);

        // During the charge a player 15 ahead draws no scream, but the monster does move towards
        // them.
        Assert.False(Notices(1));

        Assert.True(monster.transform.position.z > ended.z);

        // Once the 30 s charge is over a notice screams again.
        player.position = new Vector3(0, 0, 200);

        // This brings the clock to 35 s, past the 30 s charge.
        Engine.Run(25);

        // Along the monster's facing, 15 units puts the player in view.
        player.position = monster.transform.position + 15 * monster.transform.forward;

        Assert.True(Notices());
    }

    [Fact]
    public void WithinTwoUnitsTheRoundIsLostAndTheMonsterStabsWhereItStands()
    {
        Meet(new Vector3(0, 0, 20));

        // Frames run until the loss, capped at 15 s.
        while (!Lost && Time.realtimeSinceStartup < 15)
            Engine.Frame(0.02f);

        Vector3 caught = monster.transform.position;

        Assert.True(State == "Attack" && Source("Stab").isPlaying && (player.position - caught).magnitude < 2);

        Engine.Run(2);

        Assert.Equal(caught, monster.transform.position);

        Meet(new Vector3(0, 0, -1.5f));

        // Within two units the round is lost even with the player behind the monster.
        Engine.Run(0.3f);

        Assert.True(Lost);

        // An attack on the frame its idle ends holds: no later notice screams.
        Meet(new Vector3(0, 0, -1.5f));

        Engine.Frame(5.1f);

        player.position = new Vector3(0, 0, 10);

        // Two seconds with the player 10 ahead and the flashlight on give no scream.
        Assert.False(Notices(2));
    }

    [Fact]
    public void StunHoldsItStopsTheScreamThenItIdles()
    {
        Meet(new Vector3(0, 0, 20));

        // At 1.3 s the scream sound is playing.
        Engine.Run(1.3f);

        player.position = new Vector3(0, 0, 100);

        monster._Stun(3);

        // The stun silences the scream at once and sets stunB.
        Assert.True(!Source("Scream").isPlaying && (bool)Parameter("stunB"));

        HashSet<object> stunF = new HashSet<object>();

        // stunF is sampled every 0.55 s over 2.75 s; more than one value shows that it changes
        // during the stun.
        for (int i = 0; i < 5; i++)
        {
            Engine.Run(0.55f);

            stunF.Add(Parameter("stunF"));
        }

        Assert.True(stunF.Count > 1 && (bool)Parameter("stunB"));

        Engine.Run(5);

        Assert.False((bool)Parameter("stunB"));

        // The monster never left the origin through the scream, the stun and the idle.
        Assert.Equal(new Vector3(), monster.transform.position);
    }

    [Fact]
    public void AZeroStunOrAStunDuringAnAttackChangesNothing()
    {
        Meet(new Vector3(0, 0, 20));

        Engine.Run(1.3f);

        monster._Stun(0);

        // A zero stun leaves the scream sound playing and never sets stunB.
        Assert.True(Source("Scream").isPlaying && Parameter("stunB") == null);

        Meet(new Vector3(0, 0, -1.5f));

        Engine.Run(0.3f);

        // The player at 1.5 units has already caused the attack, and the stun then sets nothing.
        monster._Stun(3);

        Assert.Null(Parameter("stunB"));
    }

    [Fact]
    public void RealTimeInAPauseEndsNeitherTheChaseNorTheCharge()
    {
        Meet(new Vector3(0, 0, 20));

        Engine.Run(3);

        player.position = new Vector3(0, 0, 100);

        // The game's pause stops the monster and its agent.
        monster.Pause(true);

        // A disabled agent gets zero velocity from the stub, so the monster stays put.
        monster.enabled = monster.GetComponent<NavMeshAgent>().enabled = false;

        // That is 80 frames of 0.5 s, which move the clock 40 s past both the chase and the charge
        // windows.
        Engine.Run(40, 0.5f);

        monster.enabled = monster.GetComponent<NavMeshAgent>().enabled = true;

        monster.Pause(false);

        Vector3 paused = monster.transform.position;

        Engine.Run(1);

        // More than 3 units in 1 s shows it is still chasing after the pause.
        Assert.True(monster.transform.position.z > paused.z + 3);

        Engine.Run(5);

        player.position = monster.transform.position + new Vector3(0, 0, 15);

        // Still inside the charge, so a player in view draws no scream.
        Assert.False(Notices());
    }

    [Fact]
    public void DisorientationBlursAndMutesForFifteenSecondsThenClears()
    {
        Meet(new Vector3(0, 0, -100));

        // This one frame runs every Start before Disorientation is called.
        Engine.Run(0.02f);

        Camera eye = Camera.main;

        AudioMixer mixer = eye.GetComponent<DisorientationController>().mainMixer;

        eye.GetComponent<DisorientationController>().Disorientation();

        Engine.Run(0.06f);

        // After three frames the far clip has dropped to 0.2.
        Assert.Equal(0.2f, eye.farClipPlane);

        // At 7.5 s the others' volume is at -80, the far clip is near 10 and the blur size is near
        // 5.
        Engine.Run(7.44f);

        Assert.True(mixer.GetFloat("othersVolume", out float volume) && volume == -80);

        Assert.InRange(eye.farClipPlane, 9.9f, 10.1f);

        Assert.InRange(eye.GetComponent<BlurOptimized>().blurSize, 4.9f, 5.1f);

        // Back to 1 s at 5 s, so 3.5 s in at 7.5 s.
        Assert.True(Source("Buzz").isPlaying && Mathf.Abs(Source("Buzz").time - 3.5f) < 0.1f);

        Engine.Run(7.6f);

        // At 15.1 s the volume is back to 0 and the far clip to the scene's 30, while the 7 s Buzz
        // clip has played past 6 s.
        Assert.True(mixer.GetFloat("othersVolume", out volume) && volume == 0 && eye.farClipPlane == 30);

        Assert.True(!eye.GetComponent<BlurOptimized>().enabled && Source("Buzz").isPlaying && Source("Buzz").time >= 6);
    }
}
