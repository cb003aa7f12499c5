/*
 * Plays background music on two AudioSource channels attached to one object that persists across
 * scenes and is reached statically through I. A play with a fade over a playing channel moves to
 * the other channel and fades the old one out, so the two sounds cross-fade. PlayIntroCore instead
 * plays an intro on channel 0 and schedules a loop clip on channel 1. Volume changes and fades are
 * handed to each channel's LibAudioPlay and advanced by this component's Update every frame. Stop
 * can save the playback time and a later Play can resume from it when the two save flags are set
 * in that order.
 */
using UnityEngine;

namespace UnityLib 
{
	/// <summary>
	/// BGM再生クラス
	/// </summary>
	public class LibBgmPlayer : MonoBehaviour
	{
		/// <summary>
		/// BGM最大チャンネル数
		/// </summary>
		private static readonly int BGM_CH_MAX = 2;
	
		/// <summary>
		/// インスタンス
		/// </summary>
		private static LibBgmPlayer s_instance = null;
		
		/// <summary>
		/// 再生ソース
		/// </summary>
		private LibAudioPlay[] m_Audios;
		
		/// <summary>
		/// 使用中のチャンネルインデックス
		/// </summary>
		private int m_UseIndex;
		
		/// <summary>
		/// BGMオフか？
		/// </summary>
		private bool m_bBgmOff;
		
		/// <summary>
		/// 消える前の再生時間を保存するフラグ
		/// </summary>
		private bool m_bStopSaveAudioTime;
		
		/// <summary>
		/// 保存した時間を使用するフラグ
		/// </summary>
		private bool m_bUseSaveAudioTime;
		
		/// <summary>
		/// 保存した時間
		/// </summary>
		private float m_SaveAudioTime;
		
		/// <summary>
		/// インスタンスプロパティ
		/// </summary>
		public static LibBgmPlayer I
		{
			get
			{
				return s_instance;
			}
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake()
		{
			// The static methods all go through I, so one instance must have run Awake before any
			// of them is called; a later instance's Awake replaces it.
			s_instance = this;
			m_Audios = new LibAudioPlay[BGM_CH_MAX];
			if(m_Audios != null) {
				for(int i = 0; i < m_Audios.Length; i++) {
					m_Audios[i] = new LibAudioPlay();
					// Both channels' AudioSources sit on this object, so DontDestroyOnLoad below
					// keeps them alive across scene loads along with the player.
					m_Audios[i].PlaySource = gameObject.AddComponent<AudioSource>();
				}
			}
			m_UseIndex = 0;
			m_bBgmOff = false;
			m_bStopSaveAudioTime = m_bUseSaveAudioTime = false;
			m_SaveAudioTime = 0.0f;
			
			DontDestroyOnLoad(this);
		}
		
		/// <summary>
		/// フレーム毎の処理
		/// </summary>
		private void Update()
		{
			// Each channel's Update advances its fade and stops ended clips, including a channel
			// that is being faded out.
			for(int i = 0; i < m_Audios.Length; i++) {
				m_Audios[i].Update();
			}
		}
		
		/// <summary>
		/// BGM再生
		/// </summary>
        /// <param name="name">BGM名称</param>
		/// <param name="baseVolume">ボリューム</param>
		/// <param name="bLoop">ループするか</param>
		/// <param name="fadeCount">フェードフレーム数(0でフェードなし)</param>
		public static void Play(string name, float baseVolume, bool bLoop, int fadeCount = 0)
		{
			I.PlayCore(name, baseVolume, bLoop, fadeCount);
		}
		
		/// <summary>
		/// BGM再生
		/// </summary>
		/// <param name="baseVolume">ボリューム</param>
		/// <param name="bLoop">ループするか</param>
		/// <param name="fadeCount">フェードフレーム数(0でフェードなし)</param>
		public void PlayCore(string name, float baseVolume, bool bLoop, int fadeCount)
		{
			//BGMオフチェック
			if(m_bBgmOff == true) {
				return;
			}

            AudioClip clip;
            // The clip lookup goes through LibResource. A missing clip is logged and the current
            // music is left untouched.
            LibResource.I.SearchAsset(name, out clip);
            if (clip == null)
            {
                LibDebugLog.Log("LibBgmPlayer.PlayCore : " + name + " not found");
                return;
            }

			int useIndex = m_UseIndex;
			if(m_Audios[useIndex] != null) {
				baseVolume = LibAudioUtility.CalcBgmVolumeClamp(baseVolume);	//ボリューム調整
				AudioSource audioSource = m_Audios[useIndex].PlaySource;
				if(audioSource == null) {
					return;
				}
				//フェードOUTなら、新しく作る
				if((audioSource.isPlaying == true) && (fadeCount > 0)) {
					// Flips between channels 0 and 1: ~0 & 1 is 1 and ~1 & 1 is 0. Stop runs
					// before m_UseIndex changes, so it fades out the old channel while the new one
					// fades in. Without a fade, the current channel is reused and its sound is
					// replaced at once.
					useIndex = ~m_UseIndex & 1;//次の使用インデックス
					
					Stop(fadeCount);//古い音を止める
				}
				
				//ボリューム計算
				float fStart = (fadeCount > 0) ? baseVolume*(1.0f/fadeCount) : baseVolume;
				
				//再生開始時間
				float fStartTime = 0.0f;
				// The saved time is used only once. The value and the flag are both cleared, so a
				// later Play starts from 0 unless SetUseSaveAudioTime(true) is called again.
				if(m_bUseSaveAudioTime == true) {
					fStartTime = m_SaveAudioTime;//保存していた時間を使用
					m_SaveAudioTime = 0.0f;
				}
				m_bUseSaveAudioTime = false;
				
				//再生とフェードイン設定
				m_Audios[useIndex].PlayCore(clip, name, fStart, bLoop, fStartTime);
				// m_UseIndex is updated before SetVolumeCore so the fade-in targets the new
				// channel. The sound starts at baseVolume/fadeCount and rises by 1/fadeCount of
				// the way per frame: baseVolume 0.8 with fadeCount 4 starts at 0.2 and reaches 0.8
				// on the fourth Update.
				m_UseIndex = useIndex;
				SetVolumeCore(baseVolume, fadeCount);
			}
		}
		
		/// <summary>
		/// イントロつきBGM再生
		/// </summary>
		/// <param name="introName">イントロ名</param>
		/// <param name="loopName">ループ名</param>
		/// <param name="baseVolume">ボリューム</param>
		/// <param name="bLoop">ループするか</param>
		public void PlayIntroCore(string introName, string loopName, float baseVolume, bool bLoop)
		{
			//BGMオフチェック
			if(m_bBgmOff == true) {
				return;
			}

			//止める
			StopCore(0);

            AudioClip introClip;
            // The current music is already stopped at this point, so a missing clip leaves no
            // music playing.
            LibResource.I.SearchAsset(introName, out introClip);
            if (introClip == null)
            {
                LibDebugLog.Log("LibBgmPlayer.PlayCore : " + introName + " not found");
                return;
            }

            AudioClip loopClip;
            LibResource.I.SearchAsset(loopName, out loopClip);
            if (loopClip == null)
            {
                LibDebugLog.Log("LibBgmPlayer.PlayCore : " + loopName + " not found");
                return;
            }

			//音の開始位置は保存解除
			m_bUseSaveAudioTime = false;
			
			baseVolume = LibAudioUtility.CalcBgmVolumeClamp(baseVolume);	//ボリューム調整
			
			// Channel 0 plays the intro once and channel 1 gets the loop clip. The loop is set up
			// by hand instead of through PlayCore so that it can start with PlayDelayed rather
			// than Play.
			for(uint i = 0; i < BGM_CH_MAX; i++) {
				AudioSource audioSource = m_Audios[(int)i].PlaySource;
				if(audioSource == null) {
					return;
				}
				//1チャンネル目はイントロを再生
				if(i == 0) {
					m_Audios[(int)i].PlayCore(introClip, introName, baseVolume, false, 0.0f);
				//2チャンネル目はループを予約として再生
				}
				else {
					// Init clears any previous name and fade on channel 1 before the loop clip is
					// assigned.
					m_Audios[(int)i].Init();
					m_Audios[(int)i].PlaySource.panLevel = 0.0f;
					m_Audios[(int)i].PlaySource.clip = loopClip;
					m_Audios[(int)i].m_Name = loopName;
					m_Audios[(int)i].PlaySource.volume = baseVolume;
					m_Audios[(int)i].PlaySource.loop = bLoop;
					//1チャンネレの長さが終わってすぐ再生
					m_Audios[(int)i].PlaySource.PlayDelayed(m_Audios[0].PlaySource.clip.length-0.04f);
					// Channel 1 becomes the current channel, so Stop, Pause and SetVolume act on
					// the loop. The intro on channel 0 ends on its own because it does not loop.
					m_UseIndex = (int)i;
				}
			}
		}
		
		/// <summary>
		/// どこでもBGM止める
		/// </summary>
		/// <param name="fadeCount">フェードフレーム数(0でフェードなし)</param>
		public static void Stop(int fadeCount = 0)
		{
			I.StopCore(fadeCount);
		}
		
		/// <summary>
		/// どこでもBGM止める
		/// </summary>
		/// <param name="fadeCount">フェードフレーム数(0でフェードなし)</param>
		public void StopCore(int fadeCount)
		{
			//演奏されていない
			if(m_Audios[m_UseIndex].Name == null) {
				// A null name marks an idle channel, so stopping with nothing playing does nothing
				// and saves no time.
				return;
			}
			//AudioSourceなし
			if(m_Audios[m_UseIndex].PlaySource == null) {
				return;
			}
			//消える前の再生時間を保存
			if(m_bStopSaveAudioTime == true) {
				// The time is saved only if SetStopSaveAudioTime(true) came first. The flag is
				// cleared either way, so each request saves at most one stop.
				m_SaveAudioTime = m_Audios[m_UseIndex].PlaySource.time;
			}
			m_bStopSaveAudioTime = false;
			
			//フェード無し
			if(fadeCount <= 0) {
				// An immediate stop runs LibAudioPlay.StopCore, which also frees the channel by
				// clearing its name.
				m_Audios[m_UseIndex].StopCore();
	        }
			//フェード付き
			else {
				// Fades from the current volume to 0 by 1/fadeCount per frame, for example 1/30
				// for 30 frames; the reserved stop then ends the sound and frees the channel.
				m_Audios[m_UseIndex].SetVolume(m_Audios[m_UseIndex].PlaySource.volume,0.0f,1.0f/fadeCount,true);
			}
		}
	
		/// <summary>
		/// ポーズ
		/// </summary>
		public static void Pause()
		{
			I.PauseCore();
		}
		
		/// <summary>
		/// ポーズ
		/// </summary>
		public void PauseCore()
		{
			//演奏されていない
			if(m_Audios[m_UseIndex].Name == null) {
				return;
			}
			//AudioSourceなし
			if(m_Audios[m_UseIndex].PlaySource == null) {
				return;
			}
			
			//ポーズ
			m_Audios[m_UseIndex].PlaySource.Pause();
			// Marking the channel as paused keeps LibAudioPlay.Update from treating the silent
			// non-looping source as finished.
			m_Audios[m_UseIndex].IsPause = true;
		}
		
		/// <summary>
		/// ポーズ解除
		/// </summary>
		public static void UnPause()
		{
		}
		
		/// <summary>
		/// ポーズ解除
		/// </summary>
		public void UnPauseCore()
		{
			//演奏されていない
			if(m_Audios[m_UseIndex].Name == null) {
				return;
			}
			//AudioSourceなし
			if(m_Audios[m_UseIndex].PlaySource == null) {
				return;
			}
			
			//ポーズしていたら再生しなおす
			if(m_Audios[m_UseIndex].IsPause == true) {
				m_Audios[m_UseIndex].PlaySource.Play();
				m_Audios[m_UseIndex].IsPause = false;
			}
		}
		
		/// <summary>
		/// 音量調節
		/// </summary>
		/// <param name="volume">ボリューム</param>
		/// <param name="fadeCount">フェードフレーム数(0でフェードなし)</param>
		public static void SetVolume(float volume, int fadeCount)
		{
			I.SetVolumeCore(volume, fadeCount);
		}
		
		/// <summary>
		/// 音量調節
		/// </summary>
		/// <param name="volume">ボリューム</param>
		/// <param name="fadeCount">フェードフレーム数(0でフェードなし)</param>
		public void SetVolumeCore(float volume, int fadeCount)
		{
			if(m_Audios[m_UseIndex].PlaySource != null) {
				//フェードなし
				if(fadeCount <= 0) {
					// A speed of 1.0 makes the next Update jump straight to the target volume. No
					// stop is reserved, so a volume of 0 leaves the sound playing silently.
					m_Audios[m_UseIndex].SetVolume(m_Audios[m_UseIndex].PlaySource.volume,volume,1.0f,false);
				}
				//フェード付き
				else {
					// For example, going from 1.0 to 0.5 with fadeCount 5 gives 0.9, 0.8, 0.7, 0.6
					// and 0.5 over five frames.
					m_Audios[m_UseIndex].SetVolume(m_Audios[m_UseIndex].PlaySource.volume,volume,(1.0f/fadeCount),false);
				}
			}
		}
		
		/// <summary>
		/// 消える前のBGM再生位置を保存するかどうかセット
		/// </summary>
		/// <param name="bSave">保存するか</param>
		public void SetStopSaveAudioTime(bool bSave)
		{
			// Read by the next StopCore, which stores the playback time and clears this flag.
			m_bStopSaveAudioTime = bSave;
		}
		
		/// <summary>
		/// 保存したBGM再生位置を使用するかどうかセット
		/// </summary>
		/// <param name="bUse">使用するか</param>
		public void SetUseSaveAudioTime(bool bUse)
		{
			// Read by the next PlayCore, which starts from the saved time and clears this flag;
			// PlayIntroCore clears it without using the time.
			m_bUseSaveAudioTime = bUse;
		}
		
	}

}//UnityLib
