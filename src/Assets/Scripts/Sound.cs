/*
 * Plays sound effects and per-level music through two AudioSource components on the same object,
 * the first for effects and the second for music. Effects are skipped when the stored sound
 * setting was off at Start. Music is loaded one frame after SetStyle and starts silent. It becomes
 * audible only when PlaySFXSnippet or PlayLastLevelMusic raises the volume, and Update then lowers
 * it at the current fade speed until it reaches zero.
 */
using UnityEngine;
using System.Collections;

public class Sound : MonoBehaviour {

	public AudioClip sfxPlugIn;
	public AudioClip sfxPlugin2;
	public AudioClip sfxPlugOut;
	public AudioClip sfxStartAmp;
	public AudioClip sfxSnap;
	public AudioClip sfxSelect;
	public AudioClip sfxSwipe;
	public AudioClip sfxSwitch;
	public AudioClip sfxAmpExplosion;
	public AudioClip win;
	public AudioClip sfxLevelStart;
	public AudioClip[] sfxSnippet;

	private AudioSource sfxSource;
	private AudioSource musicSource;

	private bool sfxOn = true;
	private int musicFadeOutSpeed;

	private AudioClip lastLevelMusic;

	private int levelStyle = -1;
	
	void Start () {

		// Relies on component order: the object needs at least two AudioSources, effects first and
		// music second.
		AudioSource[] audioSources = GetComponents<AudioSource>();
		sfxSource = audioSources[0];
		musicSource = audioSources[1];
		sfxOn = Settings.GetSFXOn();

	}
	
	public void SetStyle( int s, bool lastLevel ){

		// levelStyle starts at -1, so the first call with any non-negative style always loads
		// music, and repeated calls with the same style keep the current track.
		if( levelStyle != s ){
			levelStyle = s;
			StartCoroutine(LoadMusic());
		}

		if( lastLevel ){
			StartCoroutine(LoadLastLevelMusic());
		}

	}

	IEnumerator LoadLastLevelMusic(){

		yield return 0;

		string file = "Music/musicLastLevel";
		
		Debug.Log("Loading last level music.");
		lastLevelMusic = Resources.Load(file) as AudioClip;

	}

	IEnumerator LoadMusic(){
		
		yield return 0;

		// Styles are zero-based but files are numbered from one, so style 0 loads Music/music1.
		string file = "Music/music"+(levelStyle + 1);
		Debug.Log(file);
		AudioClip musicClip = Resources.Load(file) as AudioClip;

		musicSource.clip = musicClip;
		musicSource.Play();
		musicSource.volume = 0.0f;

	}

	public void PlaySFXPlugin(){

		if( sfxOn ){
			sfxSource.PlayOneShot(sfxPlugIn);
		}
	}

	public void PlaySFXPlugin2(){

		if( sfxOn ){
			sfxSource.PlayOneShot(sfxPlugin2);
		}
	}

	public void PlaySFXSnap(){

		if( sfxOn ){
			sfxSource.PlayOneShot(sfxSnap,0.05f);
		}
	}
	
	public void PlaySFXSelect(){

		if( sfxOn ){
			sfxSource.PlayOneShot(sfxSelect);
		}
	}
	
	public void PlaySFXSwitch(){

		if( sfxOn ){
			sfxSource.PlayOneShot(sfxSwitch);
		}
	}

	public void PlaySFXStartAmp(){

		if( sfxOn ){
			sfxSource.PlayOneShot(sfxStartAmp);
		}
	}

	public void PlaySFXLevelStart(){
		
		if( sfxOn ){
			sfxSource.PlayOneShot(sfxLevelStart);
		}
	}

	public void PlaySFXAmpExplosion(){

		if( sfxOn ){
			sfxSource.PlayOneShot(sfxAmpExplosion,2.0f);
		}
	}

	public void PlaySFXSnippet( bool win ){

		if( sfxOn ){
			// A win keeps the music at 0.8 with no fade; otherwise it plays at 0.3 and fades at
			// speed 10.
			musicSource.volume = win ? 0.8f : 0.3f;
			musicFadeOutSpeed = win ? 0 : 10;
		}	
	}

	public void PlayLastLevelMusic(){
	
		if( sfxOn ){
			
			musicSource.clip = lastLevelMusic;
			musicSource.Play();
			musicSource.volume = 0.8f;

		}	
	}

	public void FadeOutSnippet(){
		musicFadeOutSpeed = 5;
	}

	public void StopMusic(){
		musicSource.volume = 0.0f;
		musicFadeOutSpeed = 0;
	}

	void Update(){
	
			if( musicSource.volume != 0 && musicFadeOutSpeed != 0 ){

				// Multiplies by a per-frame factor; at speed 5 and a 0.02 s frame the volume drops
				// by 10 percent each frame.
				musicSource.volume *= (1.0f - musicFadeOutSpeed*Time.deltaTime);

				if( musicSource.volume <= 0.001f ){
					musicSource.volume = 0.0f;
					musicFadeOutSpeed = 0;
				}

			}

	}

}
