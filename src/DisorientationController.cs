/*
 * Runs a timed disorientation effect on the main camera. Disorientation restarts a 15 second run
 * with blur, a buzz sound and othersVolume at -80 dB, and Update plays it out until all three are
 * restored. Start must run first, since it fetches the blur and the buzz.
 */
using UnityEngine;

using UnityStandardAssets.ImageEffects;

using UnityEngine.Audio;

public class DisorientationController: MonoBehaviour
{
    private Camera cam;

    private BlurOptimized blurOptimized;

    private AudioSource buzz;

    private float duration = 15;

    private float timer;

    public AudioMixer mainMixer;

    public void MainMixerSet(float volume){

		mainMixer.SetFloat("othersVolume", volume);
    }

    public void Disorientation()
    {
		timer = 0;

		blurOptimized.enabled = true;

		buzz.Play();

		MainMixerSet(-80);	
    }

    void Start()
    {
		cam = Camera.main;

        blurOptimized = GetComponent<BlurOptimized>();

        buzz = GameObject.Find("Buzz").GetComponent<AudioSource>();
	}

    void Update()
    {
		if (blurOptimized.enabled == false)
			return;

		timer += Time.deltaTime;

		if (timer < duration)
		{
			float t = timer / duration;

			// At t = 0.5 the view reaches 10 units and the blur size is 5.
			float farClip = t * 20;

			cam.farClipPlane = farClip < 0.2f ? 0.2f : farClip;

			blurOptimized.blurSize = (1 - t) * 10;

			if (buzz.time > 5)
				buzz.time = 1;
		}
		else
		{
			cam.farClipPlane = 30;

			blurOptimized.enabled = false;

			buzz.time = 6;

			MainMixerSet(0);
		}

	}
}
