using System;

using System.Linq;

using UnityEngine;

using UnityStandardAssets.ImageEffects;

// Plays one round as Unity would: loads the scene, then runs frames of 1/50 s and prints a line a
// second until the suitcase records the loss or 180 s have passed.
int seed = args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount;

MonsterController monster = Scene.Load(seed);

// As the player's flashlight (on, 5 units of light) and the game's sound set-up would.
monster.SetFlashLight(false, 5);

monster.StepAudios(Scene.Steps, 0.5f, 1, 1);

Console.WriteLine($"Seed {seed}");

foreach (GameObject medicine in Engine.scene.Where(o => o.name.StartsWith("Medicine")))
    Console.WriteLine($"{medicine.name} in {medicine.transform.parent.name} at {medicine.transform.position}");

SuitcaseVController suitcase = GameObject.FindGameObjectWithTag("Putable").GetComponent<SuitcaseVController>();

Camera eye = Camera.main;

BlurOptimized blur = eye.GetComponent<BlurOptimized>();

AudioSource steps = GameObject.Find("mSteps").GetComponent<AudioSource>();

Animator animator = monster.GetComponentInChildren<Animator>();

while (Time.realtimeSinceStartup < 179.99f && !suitcase.failed)
{
    int stepsBefore = steps.oneShots.Count;

    for (int frame = 0; frame < 50 && !suitcase.failed; frame++)
        Engine.Frame(0.02f);

    string playing = string.Join(" ", Engine.All<AudioSource>().Where(s => s.isPlaying).Select(s => s.name));

    Console.WriteLine($"{Time.realtimeSinceStartup,6:F2} s  monster {monster.transform.position} {animator.state,-8} blur {(blur.enabled ? blur.blurSize.ToString("F1") : "off")}  far clip {eye.farClipPlane,4:F1}  steps {steps.oneShots.Count - stepsBefore}  playing {playing}");
}

Console.WriteLine(suitcase.failed ? "The monster reached the player: the round is lost." : "The player lasted 180 s.");
