/*
 * Plays an ambient sound on this object's AudioSource. In Start it registers itself by name with
 * AudioManager and can scale its audible range with the object tagged Map. Each frame it sets the
 * volume from a fade level and, in stereo mode, from a distance falloff. TurnOn and TurnOff
 * animate the fade level, and the SoundEvent methods are called by name through AudioManager.
 */
using UnityEngine;
using System.Collections;

public class EnvironmentalSound : MonoBehaviour 
{
	[SerializeField]
	[Header("3D Sound Stereo Mode")]
	bool StereoSupport;
	
	[Header("Optional For AnimationEvent")]
	[SerializeField]
	string Name;
	
	[SerializeField]
	AudioClip[] variations;

	[SerializeField]	
    [Header("Use this to adjust sound distance at runtime")]
	bool StopScalingDistance;
	
	[Header("(Map Only)Check this once per object")]
	[SerializeField]
	bool ScaleDistance = true;

	private BaseEnvSound package;

	protected AudioSource audioSource;
	
	private float fadeVolume;
	private float distanceModifier;
	private float cacheDistance;
	
	private Transform mapObject;

    private bool initialized = false;

	void Start()
	{

		audioSource = GetComponent<AudioSource>();
		package = new BaseEnvSound();
		package.Name = Name;
		package.envSound = this;
		
        // cacheDistance holds the range at map scale 1; for example, a maxDistance of 10 with a
        // map x scale of 2 becomes 20.
        if(ScaleDistance)
        {
            mapObject = GameObject.FindGameObjectWithTag("Map").transform;
            
            cacheDistance = audioSource.maxDistance;
            UpdateDistance();
        }

		// Needs AudioManager.inst to be set before Start; OnDestroy removes this same package
		// object.
		AudioManager.inst.EnvironmentalSounds.Add(package);

        if (GameSetting.inst != null)
        {
            if (GameSetting.inst.soundOn)
                fadeVolume = 1;
            else
                fadeVolume = 0;
        }
        else
        {
            fadeVolume = 1;
        }

		// A spatialBlend of 0 makes the source 2D, so Update applies the distance falloff by hand.
		if(StereoSupport)
        {
            audioSource.spatialBlend = 0;
        }

        initialized = true;
    }

    private void OnStateChange()
    {
    }

    void OnDestroy()
	{
		AudioManager.inst.EnvironmentalSounds.Remove(package);
	}
	
	void OnValidate()
    {
        if (!initialized)
            return;

        if (ScaleDistance && !StopScalingDistance)
	    {
		    mapObject = GameObject.FindGameObjectWithTag("Map").transform;
		    audioSource = GetComponent<AudioSource>();
		    // An Inspector change to maxDistance becomes the new unscaled base: 30 at scale 2
		    // stores 15.
		    cacheDistance = audioSource.maxDistance / mapObject.localScale.x;
    	}
    }

	void Update()
	{
		if(Main.doUpdateLayout && ScaleDistance && !StopScalingDistance)
		{
			UpdateDistance();
		}
		
		if(StereoSupport)
		{
			// Linear falloff from full volume at the listener to zero at maxDistance; with a
			// maxDistance of 20 and a distance of 5, the modifier is 0.75.
			distanceModifier = Mathf.Max(0, audioSource.maxDistance - GetDistanceToListener()) / audioSource.maxDistance;
		}
		else
		{
		    // no change as default.
		    distanceModifier = 1;
		}

        audioSource.volume = fadeVolume * distanceModifier;
	}
	
	private float GetDistanceToListener()
	{
		return Vector3.Distance(AudioManager.inst.transform.position, this.transform.position);
	}
	
	private void UpdateDistance()
	{
		audioSource.maxDistance = cacheDistance * mapObject.localScale.x;
	}

	private IEnumerator TurnOnCoroutine()
	{

        float t = 0f;
		// Runs for about one second of frame time, then pins the fade level at its end value.
		while(t < 1f)
		{
			fadeVolume = MathUtils.Linear(0f, 1f, t);
			t += Time.deltaTime;
			yield return null;
		}
		
		fadeVolume = 1f;
		
		yield return null;
	}

	private IEnumerator TurnOffCoroutine()
	{
        float t = 0f;
		while(t < 1f)
		{
			fadeVolume = MathUtils.Linear(1f, 0f, t);
			t += Time.deltaTime;
			yield return null;
		}
		
		fadeVolume = 0f;
		
		yield return null;
	}
	
	public void TurnOn()
	{
		StartCoroutine(TurnOnCoroutine());
	}

	public void TurnOff()
	{
		StartCoroutine(TurnOffCoroutine());
	}


    public void PlaySoundEvent()
    {
        // Random.Range with int bounds excludes the upper bound, so any variation can be picked.
        audioSource.clip = variations[Random.Range(0, variations.Length)];
        audioSource.Play();
    }
    public void PauseSoundEvent()
    {
        audioSource.Pause();
    }
    public void ResumeSoundEvent()
    {
        audioSource.UnPause();
    }
    public void StopSoundEvent()
    {
        audioSource.Stop();
    }
}
