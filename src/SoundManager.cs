/*
 * Plays the game's music and sound effects and remembers whether each is switched on. Start reads
 * the saved choices from PlayerPrefs, applies them through the toggle methods, then starts the
 * background music. Each toggle flips its flag, swaps the button sprite, changes the sources and
 * saves On or Off. The event methods put a clip on one of four sources and play it, doing nothing
 * when that clip is unassigned.
 */
using UnityEngine;

/* Contains all the sounds used in the game. Also using this instance we can change the background music os sfx.
 */ 
public class SoundManager : MonoBehaviour {
	public AudioSource backgroundSource;
	public AudioSource sfxSource;
	public AudioSource sfxSource2;
	public AudioSource sfxSource3;
	public UI2DSprite backgroundMusicSprite;
	public UI2DSprite otherAudioSprite;
	public Sprite musicOnSprite;
	public Sprite musicOffSprite;
	public Sprite sfxOnSprite;
	public Sprite sfxOffSprite;
	public AudioClip backgroundMusic;
	public AudioClip buttonClick;
	public AudioClip diceRoll;
	public AudioClip pawnMove;
	public AudioClip onHouse;
	public AudioClip onSmash;
	public AudioClip onSentHome;
	public AudioClip onWin;
	public AudioClip onLose;
	public AudioClip findingMatch;
	public AudioClip timerRunningOut;

	private bool musicToggle = true;
	private bool sfxToggle = true;

	void Start () {
		//BACKGROUND MUSIC
		string musicStatus = PlayerPrefs.GetString("BackgroundMusic");
		// A missing value counts as On. The flag is set to the opposite of the wanted state so the
		// toggle call flips it back, applying the sprite, the source and the saved value. For a
		// saved Off, the flag becomes true and the toggle turns the music off.
		if( musicStatus == string.Empty || musicStatus == "On"){
			musicToggle = false;
			ToggleBackgroundMusic();
		}
		else{
			musicToggle = true;
			ToggleBackgroundMusic();
		}
		
		//SFX SOUNDS
		string sfxStatus = PlayerPrefs.GetString("SfxSounds");
		if(sfxStatus == string.Empty || sfxStatus == "On"){
			sfxToggle = false;
			ToggleSfxSounds();
		}
		else{
			sfxToggle = true;
			ToggleSfxSounds();
		}

		//PLAY BACKGROUND MUSIC
		PlayBGMusic();
	}
	
	public void ToggleBackgroundMusic(){
		if(musicToggle){
			musicToggle = false;
			backgroundMusicSprite.sprite2D = musicOffSprite;
			backgroundSource.Pause();
			
			PlayerPrefs.SetString("BackgroundMusic", "Off");
		}
		else{
			musicToggle = true;
			backgroundMusicSprite.sprite2D = musicOnSprite;
			backgroundSource.Play();

			PlayerPrefs.SetString("BackgroundMusic", "On");
		}
	}
	
	public void ToggleSfxSounds(){
		if(sfxToggle){
			sfxToggle = false;
			otherAudioSprite.sprite2D = sfxOffSprite;
			
			// Effects are silenced by disabling all three effect sources, so Play calls on them
			// give no sound while effects are off.
			sfxSource.enabled = false;
			sfxSource2.enabled = false;
			sfxSource3.enabled = false;
			
			PlayerPrefs.SetString("SfxSounds", "Off");
		}
		else{
			sfxToggle = true;
			otherAudioSprite.sprite2D = sfxOnSprite;
			
			sfxSource.enabled = true;
			sfxSource2.enabled = true;
			sfxSource3.enabled = true;
			
			PlayerPrefs.SetString("SfxSounds", "On");
		}
	}

	/***************BACKGROUND MUSIC*************/
	public void PlayBGMusic(){
		// Checks the saved value rather than the flag; an empty value, as on first launch, still
		// plays.
		if(backgroundMusic != null && PlayerPrefs.GetString("BackgroundMusic") != "Off"){
			backgroundSource.clip = backgroundMusic;
			backgroundSource.Play();
		}
	}

	/***************SOUND EFFECTS*************/
	private void PlaySFX(){
		sfxSource.Play();			
	}

	private void PlaySFX2(){
		sfxSource2.Play();
	}

	/// <summary>
	/// sfxSource is shared by the button, dice, house, sent-home, lose and timer sounds, so a new
	/// one replaces whichever is playing there.
	/// </summary>
	public void ButtonClick(){
		if(buttonClick != null){
			sfxSource.clip = buttonClick;
			PlaySFX();			
		}
	}

	public void DiceRoll(){
		if(diceRoll != null){
			sfxSource.clip = diceRoll;
			PlaySFX();			
		}
	}

	public void PawnMove(){
		if(pawnMove != null){
			// Pawn moves have their own source, so they can overlap the other effects.
			sfxSource3.clip = pawnMove;
			sfxSource3.Play();
		}			
	}

	public void OnHouse(){
		if(onHouse != null){
			sfxSource.clip = onHouse;
			PlaySFX();			
		}
	}

	public void OnSmash(){
		if(onSmash != null){
			sfxSource2.clip = onSmash;
			PlaySFX2();			
		}
	}

	public void OnSentHome(){
		if(onSentHome != null){
			sfxSource.clip = onSentHome;
			PlaySFX();			
		}
	}

	public void OnWin(){
		if(onWin != null){
			sfxSource2.clip = onWin;
			PlaySFX2();			
		}
	}

	public void OnLose(){
		if(onLose != null){
			sfxSource.clip = onLose;
			PlaySFX();
		}
	}

	public void FindingMatch(){
		if(findingMatch != null){
			// Reuses the music source and replaces the background clip; PlayBGMusic puts the music
			// clip back.
			backgroundSource.clip = findingMatch;
			backgroundSource.Play();
		}
	}
	
	public void TimerRunningOut(){
		if(timerRunningOut != null){
			sfxSource.clip = timerRunningOut;
			PlaySFX();			
		}
	}

}
