/*
 * After resources load, this looks up three AudioSource nodes named english, chinese and poetry
 * and sets each to play once and not on awake. The three Play methods start one clip and stop the
 * other two, so at most one of the three is heard at a time. Any node that is not found stays null
 * and is simply skipped by every method, with no log.
 */
using Assets.Scripts.Logicals.Games.Game_Card.UI;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card
{
	public class CardVoiceLogic:CardResultLogic
	{
		private class Names{
			public const string ENGLISH_GO = "english";
			public const string CHINESE_GO = "chinese";
			public const string POETRY_GO = "poetry";
		}
		
		private AudioSource m_chineseAudio;
		private AudioSource m_englishAudio;
		private AudioSource m_poetryAudio;

		protected override void OnResLoaded()
		{
			base.OnResLoaded();
			
			//音效节点初始化
			InitAudio();
		}

		/// <summary>
		/// Each lookup is independent, so a card may provide any subset of the three clips.
		/// </summary>
		private void InitAudio() {
			m_chineseAudio = SearchNode<AudioSource>(Names.CHINESE_GO);
			if (m_chineseAudio != null)
			{
				//restore the initial settings
				m_chineseAudio.playOnAwake = false;
				m_chineseAudio.loop = false;
			}
			
			m_englishAudio = SearchNode<AudioSource>(Names.ENGLISH_GO);
			if (m_englishAudio != null)
			{
				//restore the initial settings
				m_englishAudio.playOnAwake = false;
				m_englishAudio.loop = false;
			}
			
			m_poetryAudio = SearchNode<AudioSource>(Names.POETRY_GO);
			if (m_poetryAudio != null)
			{
				//restore the initial settings
				m_poetryAudio.playOnAwake = false;
				m_poetryAudio.loop = false;
			}
		}

		/// <summary>
		/// A clip that is already playing is left running rather than restarted; for example,
		/// calling PlayEnglish twice does not rewind the English clip.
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
