using UnityEngine;

using UnityEngine.Audio;

using UnityStandardAssets.ImageEffects;

/// <summary>
/// Unity's part: builds in code the scene that the scripts look up, with blank placeholders for
/// the art, and loads it.
/// </summary>
public static class Scene
{
    public const int WallLayer = 8, LightLayer = 9, DoorLayer = 10;

    /// <summary>The game's step sounds, for StepAudios.</summary>
    public static readonly AudioClip[] Steps = { new AudioClip { name = "step", length = 0.3f } };

    /// <summary>
    /// Builds and loads the scene: SpawnController's Awake spreads the medicines and creates the
    /// monster, which is returned.
    /// </summary>
    public static MonsterController Load(int seed)
    {
        Engine.New();

        Random.InitState(seed);

        string[] kinds = { "cupboard_A", "desk_A", "locker_A" };

        // The 3rd floor lies at height 0 and the 4th at 10, each with a 3 x 3 grid of spawns 50
        // apart, the widest spacing that 6 pickups on a floor ask for.
        for (int i = 0; i < 18; i++)
        {
            GameObject spawn = Make(kinds[i % 3], new Vector3(i % 3 * 50, i < 9 ? 0 : 10, i % 9 / 3 * 50), null);

            spawn.tag = i < 9 ? "Spawn_3rd" : "Spawn_4th";

            if (i % 3 < 2)
                Make(kinds[i % 3].Replace("_A", "_drawer"), new Vector3(0, 0.5f, 0), spawn);
        }

        for (int i = 1; i <= 14; i++)
            Resources.Add("Prefabs/Medicines/Medicine_" + i.ToString("00"), new GameObject("Medicine_" + i.ToString("00")));

        GameObject enemy = new GameObject("ENEMY");

        MonsterController monster = enemy.AddComponent<MonsterController>();

        (monster.maskWatch, monster.maskLight, monster.maskOpen) = (1 << WallLayer, 1 << LightLayer, 1 << DoorLayer);

        enemy.AddComponent<NavMeshAgent>().speed = 4;

        Collider body = enemy.AddComponent<Collider>();

        (body.isTrigger, body.radius) = (true, 1);

        Animator animator = Make("Model", new Vector3(), enemy).AddComponent<Animator>();

        animator.AddState("screamT", "Scream", 2.5f);

        animator.AddState("attackT", "Attack", 1);

        Resources.Add("Prefabs/Monster/ENEMY", enemy);

        Make("Player", new Vector3(75, 0, 60), null).AddComponent<MovementController>().gameObject.tag = "Player";

        Make("Suitcase", new Vector3(75, 0, 62), null).AddComponent<SuitcaseVController>().gameObject.tag = "Putable";

        foreach (var (name, length) in new[] { ("Scream", 2f), ("Stab", 0.5f), ("mSteps", 0.3f), ("Buzz", 7f) })
            new GameObject(name).AddComponent<AudioSource>().clip = new AudioClip { name = name, length = length };

        GameObject eye = new GameObject("Main Camera") { tag = "MainCamera" };

        eye.AddComponent<Camera>().farClipPlane = 30;

        eye.AddComponent<BlurOptimized>().enabled = false;

        eye.AddComponent<DisorientationController>().mainMixer = new AudioMixer();

        new GameObject("Spawner").AddComponent<SpawnController>();

        Engine.Load();

        return GameObject.Find("ENEMY").GetComponent<MonsterController>();
    }

    /// <summary>A blank placeholder object at a position, under a parent if one is given.</summary>
    public static GameObject Make(string name, Vector3 position, GameObject parent)
    {
        GameObject made = new GameObject(name);

        made.transform.parent = parent?.transform;

        made.transform.localPosition = position;

        return made;
    }
}
