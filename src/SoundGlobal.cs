using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sound global.
/// Plays music and sounds.
/// Updated with enums of all sounds used for keyless indexing.
/// </summary>

public class SoundGlobal : MonoBehaviour {

	public AudioSource efxSource;							//Drag a reference to the audio source which will play the sound effects.
	public AudioSource musicSource;                         //Drag a reference to the audio source which will play the music.

    public AudioClip _battleMusic;                          //Looping battle music
    public AudioClip _battleIntro;                          //Battle intro song
    public AudioClip _victoryMusic;                         //Victory music song
    public AudioClip _menuMusic;                            //Looping menu stuff
    public AudioClip _menuIntro;                            //Menu intro

	public Dictionary<Constants.SOUND_EFFECTS, AudioClip> _soundEffects = null;	//The collection of sfx
	
	public float lowPitchRange = .95f;						//The lowest a sound effect will be randomly pitched.
	public float highPitchRange = 1.05f;					//The highest a sound effect will be randomly pitched.

	public static SoundGlobal instance = null;				//Allows other scripts to call functions from SoundGlobal.

	//Awake is always called before any Start functions
	void Awake()
	{
		//Check if instance already exists
		if (instance == null)
			//if not, set instance to this
			instance = this;
		//If instance already exists and it's not this:
		else if (instance != this)
			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a SoundGlobal.
			Destroy(gameObject);

        // Clips load here rather than in Start so they exist before any Play call from another
        // script's Start.
        _battleMusic = Resources.Load("Music/Battle") as AudioClip;
        _battleIntro = Resources.Load("Music/Battle_Intro") as AudioClip;
        _victoryMusic = Resources.Load("Music/Victory") as AudioClip;

        _menuMusic = Resources.Load("Music/Menu") as AudioClip;
        _menuIntro = Resources.Load("Music/Menu_Intro") as AudioClip;

		//Sets this to not be destroyed when reloading scene
		DontDestroyOnLoad(gameObject);
	}

    // Use this for initialization
    void Start()
    {
        //Load sounds
        _soundEffects = new Dictionary<Constants.SOUND_EFFECTS, AudioClip>();

        _soundEffects.Add(Constants.SOUND_EFFECTS.HIT_NORMAL, Resources.Load("Sounds/hit03") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.HIT_CRITICAL, Resources.Load("Sounds/hit02_fast") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.HIT_DIE, Resources.Load("Sounds/hit01") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.DEFEND, Resources.Load("Sounds/defend02") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.HEAL, Resources.Load("Sounds/heal00") as AudioClip);
        
        _soundEffects.Add(Constants.SOUND_EFFECTS.COIN_DROP, Resources.Load("Sounds/coin_mix01") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.COIN_LONG, Resources.Load("Sounds/coin_long") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.MATCH_MADE, Resources.Load("Sounds/whoosh02_short") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.ITEM_GET, Resources.Load("Sounds/whooA_A") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.WIN, Resources.Load("Sounds/star_fast01") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.LOSE, Resources.Load("Sounds/defend01") as AudioClip);
        
        _soundEffects.Add(Constants.SOUND_EFFECTS.CHIRP, Resources.Load("Sounds/chirp2") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.RAIN, Resources.Load("Sounds/thunder3") as AudioClip);
        _soundEffects.Add(Constants.SOUND_EFFECTS.WIND, Resources.Load("Sounds/wind") as AudioClip);
    }

    public void StopMusic()
    {
        // Cancels any pending intro, delay or volume-restore coroutine so it cannot restart music
        // after the fade.
        StopAllCoroutines();
        StartCoroutine(_FadeOut());
    }

    public void PlayMusic()
    {
        if (!musicSource.isPlaying)
        {
            _PlayNewMusic();
        }
    }

    public void PlayBattleMusic()
    {
        // Stopping coroutines first keeps a pending menu intro-to-loop switch from overriding the
        // battle track.
        StopAllCoroutines();
        StartCoroutine(_DelayWhileLoadingBattleMusic());
    }

    public void PlayVictoryMusic()
    {
        // Stopping coroutines first keeps a pending intro-to-loop switch from replacing the victory
        // music.
        StopAllCoroutines();
        StartCoroutine(_DelayWhileLoadingOneShotMusic(_victoryMusic, 5f));
    }

    public void PlayMenuMusic()
    {
        StopAllCoroutines();
        StartCoroutine(_DelayWhileLoadingMenuMusic());
    }


    //Plays sound effects
    public void PlayEventSound(Constants.SOUND_EFFECTS sfx)
    {
        if (!GuiGlobals.Instance.SoundOn())
            return;

        // Ducks the music under the effect; the coroutine below restores 0.95 after four seconds.
        musicSource.volume = 0.1f;
        PlaySingle(sfx);
        StartCoroutine(_DelayIncreaseMusicVolume(4f, 0.95f));
    }

    IEnumerator _DelayIncreaseMusicVolume(float delay = 4f, float volume = 0.95f)
    {
        yield return new WaitForSeconds(delay);
        musicSource.volume = volume;
    }

    IEnumerator _DelayWhileLoadingMusic(AudioClip music, bool waitForFinish = false)
    {
        // The argument is a local copy, so a null clip never becomes non-null and this loop would
        // spin forever.
        while (music == null)
            yield return null;

        if (waitForFinish)
        {
            while (musicSource.isPlaying)
                yield return null;

            yield return new WaitForSeconds(1.5f);
            StartCoroutine(_FadeOut(music));
        }
        else 
            _PlayNewMusic(music);
    }

    IEnumerator _DelayWhileLoadingOneShotMusic(AudioClip music, float delay)
    {
        while (music == null)
            yield return null;

        AudioClip previous = musicSource.clip;
        if (musicSource.isPlaying)
        {
            StartCoroutine(_FadeOut());

            // Waits for _FadeOut to reach exactly zero, which it sets once volume drops to 0.1 or
            // below.
            while (musicSource.volume > 0)
                yield return null;
        }

        // previous is the clip before the fade, so it resumes after the one-shot ends following
        // the delay.
        _PlayNewMusicOnce(music, previous, delay);
    }

    IEnumerator _DelayWhileLoadingBattleMusic()
    {
        // Only the loop clip's load state is checked; the intro is assumed to be ready with it.
        while (_battleMusic.loadState != AudioDataLoadState.Loaded)
            yield return null;

        if (musicSource.isPlaying)
        {
            StartCoroutine(_FadeOut());

            while (musicSource.volume > 0)
                yield return null;
        }

        // Plays the intro once, then switches to the looping battle track after 1.3 seconds.
        _PlayNewMusicOnce(_battleIntro, _battleMusic, 1.3f);
    }

	IEnumerator _DelayWhileLoadingMenuMusic() {
		while ( _menuIntro.loadState != AudioDataLoadState.Loaded
            || _menuMusic.loadState != AudioDataLoadState.Loaded )
			yield return null;
		
		if (musicSource.isPlaying) 
        {
			StartCoroutine(_FadeOut());
			
			while (musicSource.volume > 0)
				yield return null;
		}

        // The 12.7 second delay sets when the menu loop takes over from the intro.
        _PlayNewMusicOnce(_menuIntro, _menuMusic, 12.7f);
	}

    IEnumerator _FadeOut(AudioClip music = null, float delta = 1f)
    {
        while (musicSource.volume > .1f)
        {
            // Lerps toward zero each frame, so the fade is roughly exponential and slows near zero,
            // e.g. at 60 fps volume drops by about 1.7% per frame.
            musicSource.volume = Mathf.Lerp(musicSource.volume, 0, Time.deltaTime * delta);
            yield return null;
        }

        musicSource.volume = 0;
        if (music != null)
            _PlayNewMusic(music);
        else
            musicSource.Stop();
    }

    /// <summary>
    /// With no argument this replays the current clip; the menu intro is never looped and is
    /// swapped for the menu loop.
    /// </summary>
    void _PlayNewMusic(AudioClip music = null)
    {
        if (music != null)
            musicSource.clip = music;

        // Also covers a null clip, so PlayMusic on a fresh source starts the menu loop.
        if (musicSource.clip == null || musicSource.clip == _menuIntro)
            musicSource.clip = _menuMusic;

        musicSource.volume = 0.95f;

        if (GuiGlobals.Instance.SoundOn())
            musicSource.Play();
    }

    /// <summary>
    /// Calls to this always pass newMusic as the intro and oldMusic as the clip that loops
    /// afterwards.
    /// </summary>
    void _PlayNewMusicOnce(AudioClip newMusic, AudioClip oldMusic, float delay = 1.3f)
    {
        musicSource.volume = 0.95f;

        if (GuiGlobals.Instance.SoundOn())
        {
            musicSource.Stop();
            // Setting clip to the intro keeps isPlaying checks and _PlayNewMusic's intro swap
            // consistent during the intro.
            musicSource.clip = newMusic;
            musicSource.PlayOneShot(newMusic);
            StartCoroutine(PlayMusicAfterDelay(oldMusic, delay));
        }
        else
            musicSource.clip = oldMusic;
    }

    IEnumerator PlayMusicAfterDelay(AudioClip oldMusic, float delay)
    {
        // With sound off there is no wait, so the loop clip is set at once and nothing plays.
        if (GuiGlobals.Instance.SoundOn())
            yield return new WaitForSeconds(delay);
        musicSource.clip = oldMusic;
        musicSource.volume = 0.95f;
        
        if (GuiGlobals.Instance.SoundOn())
            musicSource.Play();
    }

	//Used to play single sound clips.
	public void PlaySingle(Constants.SOUND_EFFECTS sfx)
	{
        if (!GuiGlobals.Instance.SoundOn())
            return;

        // Indexing throws KeyNotFoundException for an effect never added in Start, or if this is
        // called before Start.
        if (_soundEffects[sfx] == null)
            return;

        efxSource.clip = _soundEffects[sfx];
		efxSource.Play ();
	}
}
