/*
 * Plays short effects on dedicated AudioSources and hands music requests to IntroloopPlayer.
 * Effects are chosen either by index into the sounds array or passed in as clips, and soundOn
 * gates every effect call. PlayMusic is gated by musicOn and looks up its track through GetClip.
 * Awake records the starting volumes of both music sources, and FadeIn later uses the first of
 * these as its target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
		private static AudioManager instance;
		private IntroloopAudio lastPlayedMusic;

		public enum Music
		{
				Title,
				StartGameFX,
				Stage,
				Fight,
				PlayerDeath,
				StartArea
		}

		public bool musicOn = true;
		public bool soundOn = true;

		public AudioSource audioMusic;
		public AudioSource audioMusicCh2;
		public AudioSource audioUI;
		public AudioSource audioItem;
		public AudioSource audioGem;
		public AudioSource audioPlayer;
		public AudioSource audioPlayerDeath;
		public AudioSource audioAttack;
		public AudioSource audioWeapon;
		public AudioSource audioEnemyHit;
		public AudioSource audioEnemyDeath;

		public IntroloopAudio titleMusic;
		public IntroloopAudio startGameFXMusic;
		public IntroloopAudio startAreaMusic;
		public IntroloopAudio lowerCastleMusic;
		public IntroloopAudio fightMusic;
		public IntroloopAudio playerDeathMusic;

		public AudioClip[] sounds;

		private float audioMusicNormalVolume;
		private float audioMusicCh2NormalVolume;

		#region Singleton

		public static AudioManager Instance {
				get { return instance; }
		}

		public bool IsPlayingMusic {
				get { return IntroloopPlayer.Instance.IsPlaying; }
		}

		#endregion

		void Awake ()
		{
				instance = this;
				audioMusicNormalVolume = audioMusic.volume;
				audioMusicCh2NormalVolume = audioMusicCh2.volume;
		}

		public IntroloopAudio GetAreaMusic ()
		{
				// Uses the music of the room behind the door the player last came through.
				return GetClip (PlayerManager.Instance.lastEnteredDoor.RoomMusic);
		}

		public void PlayItemCollected (int soundClip)
		{
				// An index out of range throws, while an empty slot reads as false and nothing
				// plays. Assigning a new clip cuts off whatever the source was playing.
				if (sounds [soundClip] && soundOn) {
						audioItem.clip = sounds [soundClip];
						audioItem.Play ();
				}
		}

		public void PlayGemCollected (int soundClip)
		{
				if (sounds [soundClip] && soundOn) {
						audioGem.clip = sounds [soundClip];
						audioGem.Play ();
				}
		}

		public void PlayUISound (int soundClip)
		{
				if (sounds [soundClip] && soundOn) {
						audioUI.clip = sounds [soundClip];
						audioUI.Play ();
				}
		}

		public void PlayPlayerSound (AudioClip soundClip)
		{
				if (soundClip && soundOn) {
						audioPlayer.clip = soundClip;
						audioPlayer.Play ();
				}
		}

		public void PlayAttack (AudioClip soundClip)
		{
				if (soundClip && soundOn) {
						audioAttack.clip = soundClip;
						audioAttack.Play ();
				}
		}

		public void PlayWeaponHit (AudioClip soundClip)
		{
				if (soundClip && soundOn) {
						audioWeapon.clip = soundClip;
						audioWeapon.Play ();
				}
		}

		public void PlayPlayerDeath ()
		{
				PlayMusic (Music.PlayerDeath);
		}

		public void StopMusic ()
		{
				IntroloopPlayer.Instance.Stop ();
		}

		/// <summary>
		/// startTime is not used here; IntroloopPlayer fades the track in.
		/// </summary>
		public void PlayMusic (Music request, float startTime = 0.0f)
		{
				if (musicOn) {
						IntroloopPlayer.Instance.PlayFade(GetClip (request));
				}
		}

		IEnumerator Crossfade (AudioSource fadeOut, AudioSource fadeIn, float time = 0.5f)
		{
				float i = 0.0f;
				float rate = 1.0f / time;
				fadeIn.volume = 0f;
				fadeIn.Play ();
				// i grows by deltaTime times rate each frame and the whole of i is applied, so the
				// steps get larger. With time 0.5 at 60 frames per second, each step is about
				// 0.033 bigger than the last, and a volume of 1 reaches 0 after 8 frames (0.033
				// times 36 is about 1.2).
				while (fadeOut.volume > 0) {
						i += Time.deltaTime * rate;
						fadeOut.volume -= i;
						fadeIn.volume += i;
						yield return null;
				}

				// The loop exits at or below zero; this sets exactly zero before stopping.
				fadeOut.volume = 0.0f;
				fadeOut.Stop ();
		}

		// this script turns off an audio clip by fading it to black
		IEnumerator FadeOut (AudioSource fadeOut, float time = 1.0f)
		{
				// A source that is not playing needs no fade, so the coroutine ends at once.
				if (!fadeOut.isPlaying)
						yield break;
				float i = 0.0f;
				float rate = 1.0f / time;
				while (fadeOut.volume > 0) {
						i += Time.deltaTime * rate;
						fadeOut.volume -= i;
						yield return null;
				}

				fadeOut.volume = 0.0f;

				fadeOut.Stop ();
		}

		// this script fades up an audio clip from black i.e. turns it on
		IEnumerator FadeIn (AudioSource fadeIn, float time = 1.0f)
		{
				// A source that is already playing keeps its current volume.
				if (fadeIn.isPlaying)
						yield break;
				float i = 0.0f;
				float rate = 1.0f / time;
				fadeIn.Play ();
				// The target is the starting volume of audioMusic, whichever source is passed in.
				// The last line snaps to it because the final step can overshoot.
				while (fadeIn.volume < audioMusicNormalVolume) {
						i += Time.deltaTime * rate;
						fadeIn.volume += i;
						Debug.Log (string.Format ("Fading Volume: out:{0} time:{1}", fadeIn.volume, i));
						yield return null;
				}
				fadeIn.volume = audioMusicNormalVolume;
		}

		public IntroloopAudio GetClip (Music request)
		{
				IntroloopAudio audio = null;
				switch (request) {
						case Music.Title:
								audio = titleMusic;
								// Volume is written onto the IntroloopAudio asset on each request;
								// Stage plays at 0.5 and every other track at 1.0.
								audio.Volume = 1.0f;
								break;
						case Music.StartGameFX:
								audio = startGameFXMusic;
								audio.Volume = 1.0f;
								break;
						case Music.Stage:
								audio = lowerCastleMusic;
								audio.Volume = 0.5f;
								break;
						case Music.Fight:
								audio = fightMusic;
								audio.Volume = 1.0f;
								break;
						case Music.PlayerDeath:
								audio = playerDeathMusic;
								audio.Volume = 1.0f;
								break;
						case Music.StartArea:
								audio = startAreaMusic;
								audio.Volume = 1.0f;
								break;

				}
				return audio;
		}

		public void PlayEnemyHit (int soundClip)
		{
				if (sounds [soundClip] && soundOn) {
						audioEnemyHit.clip = sounds [soundClip];
						audioEnemyHit.Play ();
				}
		}

		public void PlayEnemyDeath (int soundClip)
		{
				if (sounds [soundClip] && soundOn) {
						audioEnemyDeath.clip = sounds [soundClip];
						audioEnemyDeath.Play ();
				}
		}
}
