/*
 * Adds three spoken clips named english, chinese and poetry to the card result object. The clips
 * are found after the base class has prepared the FSM, avatar and background music. Each Play
 * method starts its own clip and stops the other two, so only one of them sounds at a time. A
 * missing clip node is logged and then skipped by every Play method. The references are dropped
 * when resources are cleared.
 */
using Assets.Scripts.Logicals.Games.Game_Card.UI;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card
{
	public class CardVoiceObject : CardResultObject
	{
		private const string ENGLISH_GO = "english";
		private const string CHINESE_GO= "chinese";
		private const string POETRY_GO = "poetry";

		private AudioSource m_chineseAudio;
		private AudioSource m_englishAudio;
		private AudioSource m_poetryAudio;

		private VoiceBtnUI m_voiceBtnUI;
	    
		/// <summary>
		/// The base class clears its own references first; the clip fields are then nulled so no
		/// Play call reaches sources from a previous resource object.
		/// </summary>
		protected override void _OnClearRes()
		{
			base._OnClearRes();
			m_chineseAudio = null;
			m_englishAudio = null;
			m_poetryAudio = null;
			m_voiceBtnUI = null;
		}

		/// <summary>
		/// The base runs first, so the FSM, avatar and background music are already set up when the
		/// clips are searched.
		/// </summary>
		protected override void _ResLoaded()
		{
			base._ResLoaded();
			InitAudio();
		}

		private void InitAudio() {
			m_chineseAudio = SearchNode<AudioSource>(CHINESE_GO);
			// A missing node is logged but does not stop the search for the remaining two clips.
			if (m_chineseAudio == null) {
				LogError("未发现名为{0}的音效节点", CHINESE_GO);
			}
			else
			{
				//restore the initial settings
				m_chineseAudio.playOnAwake = false;
				// Non-looping means each clip plays through once per Play call.
				m_chineseAudio.loop = false;
			}

			m_englishAudio = SearchNode<AudioSource>(ENGLISH_GO);
			if (m_englishAudio == null)
			{
				LogError("未发现名为{0}的音效节点", ENGLISH_GO);
			}
			else
			{
				//restore the initial settings
				m_englishAudio.playOnAwake = false;
				m_englishAudio.loop = false;
			}
			
			m_poetryAudio = SearchNode<AudioSource>(POETRY_GO);
			if (m_poetryAudio == null)
			{
				LogError("未发现名为{0}的音效节点", POETRY_GO);
			}
			else
			{
				//restore the initial settings
				m_poetryAudio.playOnAwake = false;
				m_poetryAudio.loop = false;
			}
		}

		/// <summary>
		/// Only the base behaviour runs here, so tracking still starts and stops the background
		/// music but never touches the three clips.
		/// </summary>
		protected override void _OnTrackingFound()
		{
			base._OnTrackingFound();
		}

		protected override void _OnTrackingLost()
		{
			base._OnTrackingLost();
		}

		/// <summary>
		/// If English is already playing, it continues from its current position while any Chinese
		/// or poetry clip is cut off.
		/// </summary>
		public void PlayEnglish() {
			if(m_englishAudio!=null&&!m_englishAudio.isPlaying)
				m_englishAudio.Play();
			if(m_chineseAudio!=null&&m_chineseAudio.isPlaying)
				m_chineseAudio.Stop();
			if(m_poetryAudio!=null&&m_poetryAudio.isPlaying)
				m_poetryAudio.Stop();
		}

		public void PlayChinese() {
			if(m_chineseAudio!=null&&!m_chineseAudio.isPlaying)
				m_chineseAudio.Play();
			if(m_englishAudio!=null&&m_englishAudio.isPlaying)
				m_englishAudio.Stop();
			if(m_poetryAudio!=null&&m_poetryAudio.isPlaying)
				m_poetryAudio.Stop();
		}

		/// <summary>
		/// A null check guards every clip, so this works even when only some of the nodes were
		/// found.
		/// </summary>
		public void PlayPoetry() {
			if(m_poetryAudio!=null&&!m_poetryAudio.isPlaying)
				m_poetryAudio.Play();
			if(m_chineseAudio!=null&&m_chineseAudio.isPlaying)
				m_chineseAudio.Stop();
			if(m_englishAudio!=null&&m_englishAudio.isPlaying)
				m_englishAudio.Stop();
		}
	}
}
