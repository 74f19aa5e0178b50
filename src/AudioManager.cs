/*
 * Keeps one audio manager alive across scene loads, reachable through inst, and owns both
 * background music and one-shot effects. Awake flattens the inspector arrays into an int-keyed
 * table and a name-keyed clip table. PlaySound, PlayAnimationSound and PlayCubeCombineSound look
 * clips up in those tables and pass them to PlaySfx, which takes an idle AudioSource from a
 * growing pool. Environmental sounds register themselves and are driven by name. Music flows
 * through PlayBGM, the FadeOut coroutine and FadeInBGM, which coordinate through nextBGM,
 * isFadingBGM and the shared field t.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.oblelin.MiniGames;

[Serializable]
public class BaseSFX
{
    public string Name;
    public AudioClip Audio;
}
[Serializable]
public class BaseEnvSound
{
    public string Name;
    public EnvironmentalSound envSound;
}

#region SFX_EXTENSION
[Serializable]
public class CommonSFX : BaseSFX
{
    public COMMON_SOUNDS SFXEnum;
}
[Serializable]
public class AdventureSFX : BaseSFX
{
    public ADVENTURE_SOUNDS SFXEnum;
}
[Serializable]
public class GameplaySFX : BaseSFX
{
    public GAMEPLAY_SOUNDS SFXEnum;
}
[Serializable]
public class BoosterSFX : BaseSFX
{
    public BOOSTER_SOUNDS SFXEnum;
}
[Serializable]
public class BossSFX : BaseSFX
{
    public BOSS_SOUNDS SFXEnum;
}
[Serializable]
public class ComboSFX : BaseSFX
{
    public COMBO_STREAK SFXEnum;
}
public class SoundFXAttribute : PropertyAttribute
{
    public readonly bool ShouldShowEnums;

    public SoundFXAttribute(bool ShouldShowEnums)
    {
        this.ShouldShowEnums = ShouldShowEnums;
    }
}
#endregion

public class AudioManager : MonoBehaviour
{
    public static AudioManager inst;

    public const int MENUPOP = (int)COMMON_SOUNDS.PopupOpen;
    public const int MENUPOPOUT = (int)COMMON_SOUNDS.PopupClose;
    public int popUpStart = MENUPOP;
    public int popUpEnd = MENUPOPOUT;

    public static class GameSound
    {
        public const int GoalbAppear = (int)GAMEPLAY_SOUNDS.GoalAppear;
    }

    public AudioClip[] bgm;

    [SoundFX(false)]
    public CommonSFX[]      CommonSounds;
    [SoundFX(false)]
    public AdventureSFX[]   AdventureSounds;
    [SoundFX(false)]
    public GameplaySFX[]    GameplaySounds;
    [SoundFX(false)]
    public BoosterSFX[]     BoosterSounds;
    [SoundFX(false)]
    public BossSFX[]        BossSounds;
    [SoundFX(false)]
    public ComboSFX[]       ComboSounds;

    public BaseSFX[] AnimationSounds;

    /// <summary>
    /// Filled at runtime: each EnvironmentalSound adds its own entry in Start and removes it in
    /// OnDestroy, so a lookup by name finds only sounds that are still alive.
    /// </summary>
    public List<BaseEnvSound> EnvironmentalSounds;

    private bool isFadingBGM;

    public GameObject AudioSourceHolder;

    public AudioSource audioSourceBGM;           // background music
    /// <summary>
    /// Last music track requested; FadeOut reads it when a fade ends to decide which track to
    /// start, and NONE means stay silent.
    /// </summary>
    private BGM nextBGM = BGM.NONE;
    /// <summary>
    /// Pool of effect sources on AudioSourceHolder; it only grows, by one source for each extra
    /// overlapping effect.
    /// </summary>
    private List<AudioSource> audioList = new List<AudioSource>();

    private Dictionary<int, BaseSFX> allSounds = new Dictionary<int, BaseSFX>();
    /// <summary>
    /// Cube-combine ids already played in the current cycle of four.
    /// </summary>
    private List<int> playedeCombineSound;
    private Dictionary<string, AudioClip> animationSoundsLookup;
    private static readonly GAMEPLAY_SOUNDS[] cubeCombineSounds = new GAMEPLAY_SOUNDS[]{GAMEPLAY_SOUNDS.CubeCombineVar01,GAMEPLAY_SOUNDS.CubeCombineVar02,GAMEPLAY_SOUNDS.CubeCombineVar03,GAMEPLAY_SOUNDS.CubeCombineVar04};

    private void Awake()
    {
        inst = this;
        DontDestroyOnLoad(gameObject);

        // All six arrays share one key space, so an enum value may appear only once across them;
        // Dictionary.Add throws on a repeated key, which would abort Awake.
        foreach(CommonSFX c in CommonSounds)
        {
            allSounds.Add((int)c.SFXEnum, c);
        }
        foreach(AdventureSFX a in AdventureSounds)
        {
            allSounds.Add((int)a.SFXEnum, a);
        }
        foreach(GameplaySFX gp in GameplaySounds)
        {
            allSounds.Add((int)gp.SFXEnum, gp);
        }
        foreach(BoosterSFX b in BoosterSounds)
        {
            allSounds.Add((int)b.SFXEnum, b);
        }
        foreach(BossSFX bs in BossSounds)
        {
            allSounds.Add((int)bs.SFXEnum, bs);
        }
        foreach(ComboSFX cb in ComboSounds)
        {
            allSounds.Add((int)cb.SFXEnum, cb);
        }

        playedeCombineSound = new List<int>();

        animationSoundsLookup = new Dictionary<string, AudioClip>();
        foreach(BaseSFX snd in AnimationSounds)
        {
            // Entries without a clip are left out, so asking for their name later logs an error; a
            // repeated name would make Add throw.
            if(snd.Audio == null)
                continue;

            animationSoundsLookup.Add(snd.Name, snd.Audio);
        }
    }

    public void PlaySound(int soundID, float delay=0)
    {
        BaseSFX SFX;
        if(allSounds.TryGetValue(soundID, out SFX))
        {
            if(SFX.Audio != null)
                PlaySfx(SFX.Audio, delay);
        }
    }

    public void PlayEnvironmentSound(string clipName)
    {
        // Find returns the first entry whose name matches, and an unknown name logs and returns;
        // the three methods below use the same lookup.
        BaseEnvSound env = EnvironmentalSounds.Find(x => x.Name == clipName);
        if(env == null) { Debug.LogError("error in PlayEnvironmentSound - invalid audio clip name: " + clipName); return; }
        env.envSound.PlaySoundEvent();
    }
    public void PauseEnvironmentSound(string clipName)
    {
        BaseEnvSound env = EnvironmentalSounds.Find(x => x.Name == clipName);
        if(env == null) { Debug.LogError("error in PlayEnvironmentSound - invalid audio clip name: " + clipName); return; }
        env.envSound.PauseSoundEvent();
    }
    public void ResumeEnvironmentSound(string clipName)
    {
        BaseEnvSound env = EnvironmentalSounds.Find(x => x.Name == clipName);
        if(env == null) { Debug.LogError("error in PlayEnvironmentSound - invalid audio clip name: " + clipName); return; }
        env.envSound.ResumeSoundEvent();
    }
    public void StopEnvironmentSound(string clipName)
    {
        BaseEnvSound env = EnvironmentalSounds.Find(x => x.Name == clipName);
        if(env == null) { Debug.LogError("error in PlayEnvironmentSound - invalid audio clip name: " + clipName); return; }
        env.envSound.StopSoundEvent();
    }

    public void PlayAnimationSound(string clipName)
    {
        AudioClip clip;
        if(animationSoundsLookup.TryGetValue(clipName, out clip))
            PlaySfx(clip);
        else
            Debug.LogError("error in PlayAnimationSound - invalid audio clip name: " + clipName);
    }

    public void PlayCubeCombineSound()
    {
        // Plays the four variations in random order without repeats: when the draw hits one
        // already in the list, the method calls itself to draw again. Example: after Var02 and
        // Var04 have played, draws retry until Var01 or Var03 comes up, and after the fourth the
        // list is emptied and a new cycle begins.
        if(playedeCombineSound.Count < 4)
        {
            int index = UnityEngine.Random.Range(0,4);
            int newCombineSound = (int)cubeCombineSounds[index];
            if(playedeCombineSound.Exists(s => s == newCombineSound))
                PlayCubeCombineSound();
            else
            {
                PlaySound(newCombineSound);
                playedeCombineSound.Add(newCombineSound);
            }
        }
        else
        {
            playedeCombineSound = new List<int>();
            PlayCubeCombineSound();
        }
    }

    // Play Sfx: it will create new AudioSource if there is no available AudioSource in the list to play the sound clip 
    private void PlaySfx(AudioClip clip, float delay = 0)
    {
        // Reuses the first source that is not playing; a new source is added only when every
        // pooled one is busy.
        AudioSource audioSource = audioList.Find(m => !m.isPlaying);
        if(audioSource == null)
        {
            audioSource = AudioSourceHolder.AddComponent<AudioSource>() as AudioSource;
            audioList.Add(audioSource);
        }

        audioSource.clip = clip;
        audioSource.loop = false;
        // Volume follows the sound setting; without GameSetting.inst, a reused source keeps
        // whatever volume it had.
        if(GameSetting.inst != null)
            audioSource.volume = GameSetting.inst.soundOn ? 1f : 0f;

        if(delay > 0)
            audioSource.PlayDelayed(delay);
        else
            audioSource.Play();
    }

    private void Play(AudioSource audioSource, AudioClip clip, bool loop)
    {
        // Does nothing on a missing, disabled or already playing source, so callers stop the
        // source before switching clips.
        if(audioSource != null && audioSource.enabled && !audioSource.isPlaying)
        {
            audioSource.clip = clip;
            audioSource.loop = loop;
            audioSource.volume = 1f;

            if (audioSource.enabled)
                audioSource.Play();
        }
    }

    public void UpdatePosition()
    {
        // Moves the manager to the main camera's position shifted by half the screen size in
        // pixels on x and y; EnvironmentalSound measures listener distance from this position.
        transform.position = new Vector3(Camera.main.transform.position.x + Screen.width / 2f, Camera.main.transform.position.y + Screen.height / 2f, Camera.main.transform.position.z);
    }

    public void PlayBGM(BGM id, bool toFade = true)
    {
        // Requesting the track already requested does nothing, so repeated calls do not restart
        // the music.
        if (nextBGM != id)
        {
            // Switches at once when no fade is wanted or FadeOutBGM could not start one; otherwise
            // the switch happens when FadeOut finishes.
            if (!toFade || (toFade && !FadeOutBGM()))
            {
                audioSourceBGM.Stop();
                audioSourceBGM.volume = 1f;
                Play(audioSourceBGM, bgm[(int)id], true);
                audioSourceBGM.volume = GameSetting.inst.musicOn? 1f : 0f;
            }
            // Set after FadeOutBGM has cleared nextBGM to NONE, so a running fade picks this id up
            // when it ends.
            nextBGM = id;
        }
    }

    /// <summary>
    /// Starts a fade-out only while music is playing at full volume, and reports whether it did.
    /// Clearing nextBGM first means a direct call fades to silence, while PlayBGM sets the next
    /// track afterwards.
    /// </summary>
    public bool FadeOutBGM()
    {
        nextBGM = BGM.NONE;
        if (audioSourceBGM != null && audioSourceBGM.volume == 1 && audioSourceBGM.isPlaying)
        {
            StartCoroutine(FadeOut(audioSourceBGM));
            return true;
        }
        return false;
    }

    IEnumerator FadeOut(AudioSource audioSource)
    {
        float t = 0f;
        while (audioSource.volume > 0f)
        {
            // t grows by 0.7 per second, and each frame moves the volume t² of the way to zero: at
            // t 0.5 a frame removes a quarter of what is left. After about 1.43 seconds t reaches
            // 1 and the volume is set to 0.
            t += Time.deltaTime * 0.7f;
            if (t < 1f){
                audioSource.volume = Mathf.Lerp(audioSource.volume, 0f, t * t);}
            else {
                audioSource.volume = 0f;
                t = 1f;}
            yield return 0;
        }
        // Volume is restored to 1 after stopping, so the source is ready for the next track and
        // for FadeOutBGM's full-volume check.
        audioSource.Stop();
        audioSource.volume = 1;

        if (nextBGM != BGM.NONE)
        {
            Play(audioSource, bgm[(int)nextBGM], true);
            if (audioSource == audioSourceBGM)
                audioSource.volume = GameSetting.inst.musicOn ? 1f : 0;
        }
    }

    void OnApplicationPause(bool pause)
    {
        if(GameSetting.inst != null)
        {
            // Pausing mutes the music. On resume the music fades back in through FadeInBGM, and a
            // fade already running is restarted by setting t back to -1.
            if(pause)
            {
                Debug.Log("pause");
                audioSourceBGM.volume = 0f;
            }
            else
            {
                Debug.Log("resume");
                if(!isFadingBGM)
                {
                    t = -1f;
                    isFadingBGM = true;
                    StartCoroutine(FadeInBGM());
                }
                else
                {
                    t = -1f;
                }
            }
        }
    }
    #region SETTINGS
    public void StartFadeInBGM()
    {
        // A new fade-in starts only from silence and when none is running; otherwise t goes back
        // to -1, which restarts a running fade from its silent start.
        if(!isFadingBGM && audioSourceBGM.volume == 0)
        {
            t = -1f;
            isFadingBGM = true;
            StartCoroutine(FadeInBGM());
        }
        else
        {
            t = -1f;
        }
    }

    public void PauseBGM()
    {
        if(GameSetting.inst.musicOn)
        {
            audioSourceBGM.volume = 0;
        }
    }

    public void SwicthBGM(bool isOn)
    {
        // Ignored during a fade-in, so FadeInBGM keeps control of the volume.
        if(!isFadingBGM)
        {
            if(isOn) audioSourceBGM.volume = 1;
            else audioSourceBGM.volume = 0;
        }
        
    }

    public void SwitchSFX(bool isOn)
    {
        foreach(BaseEnvSound sfx in EnvironmentalSounds)
        {
            if(isOn)
                sfx.envSound.TurnOn();
            else
                sfx.envSound.TurnOff();
        }
    }

    /// <summary>
    /// Fade-in progress shared by FadeInBGM and the methods that start it, which set it to -1 to
    /// start or restart a fade.
    /// </summary>
    private float t;
    private IEnumerator FadeInBGM()
    {
        audioSourceBGM.volume = 0.001f;
        // Starting from -1, t rises by 0.5 per second. The first two seconds stay silent, and the
        // next two ramp the volume as t², so at t 0.5 the volume is 0.25. The music setting is
        // checked on every frame.
        while(t < 1)
        {
            t += Time.deltaTime * 0.5f;
            if(t < 0)
                audioSourceBGM.volume = 0f;
            else if(t < 1f)
            {
                if(GameSetting.inst.musicOn)
                {
                    audioSourceBGM.volume = Mathf.Lerp(0f, 1f, t*t);
                }
                else
                {
                    audioSourceBGM.volume = 0f;
                }
            }
            else if(GameSetting.inst.musicOn)
            {
                audioSourceBGM.volume = 1f;
            }
            else
            {
                audioSourceBGM.volume = 0f;
            }
            yield return 0;
        }
        isFadingBGM = false;
    }
    #endregion
}
