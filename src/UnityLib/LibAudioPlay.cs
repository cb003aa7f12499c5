/*
 * Plays one sound on one AudioSource and fades its volume over successive Update calls.
 * LibAudioPlay owns a LibAudioVolumeInterporate. SetVolume arms it, and each LibAudioPlay.Update
 * advances it one step and writes the result to AudioSource.volume. When a fade ends with a stop
 * reserved, the sound is stopped. LibAudioUtility clamps caller volumes into range before they
 * reach a player. The AudioSource must be assigned through PlaySource before PlayCore is called,
 * and the owner must call Update once per frame for fades and end-of-clip stops to happen.
 */
using UnityEngine;

namespace UnityLib {
    /// <summary>
    /// オーディオクラス
    /// </summary>
    public sealed class LibAudioUtility
    {
        /// <summary>
        /// BGMボリュームの下限値
        /// </summary>
        public static readonly float BGM_VOLUME_RATE_MIN = 0.0f;

        /// <summary>
        /// BGMボリュームの上限値
        /// </summary>
        public static readonly float BGM_VOLUME_RATE_MAX = 1.0f;

        /// <summary>
        /// SEボリュームの下限値
        /// </summary>
        public static readonly float SE_VOLUME_RATE_MIN = 0.0f;

        /// <summary>
        /// SEボリュームの上限値
        /// </summary>
        public static readonly float SE_VOLUME_RATE_MAX = 1.0f;

        /// <summary>
        /// BGMのマスターボリューム
        /// </summary>
        public static readonly float BGM_MASTER_VOLUME = 1.0f;

        /// <summary>
        /// SEのマスターボリューム
        /// </summary>
        public static readonly float SE_MASTER_VOLUME = 1.0f;

        /// <summary>
        /// BGMボリュームを最終的に計算してクランプ
        /// </summary>
        /// <param name="baseVolume">ベースボリューム</param>
        /// <returns>BGMボリューム</returns>
        public static float CalcBgmVolumeClamp(float baseVolume)
        {
            // With BGM_MASTER_VOLUME at 1.0 this only clamps: 1.3 gives 1.0, -0.2 gives 0.0, and
            // 0.5 stays 0.5.
            return Mathf.Clamp(baseVolume * BGM_MASTER_VOLUME, BGM_VOLUME_RATE_MIN, BGM_VOLUME_RATE_MAX);
        }

        /// <summary>
        /// SEボリュームを最終的に計算してクランプ
        /// </summary>
        /// <param name="baseVolume">ベースボリューム</param>
        /// <returns>効果音ボリューム</returns>
        public static float CalcSEVolumeClamp(float baseVolume)
        {
            // Same rule as the BGM version, using the SE master volume and limits.
            return Mathf.Clamp(baseVolume * SE_MASTER_VOLUME, SE_VOLUME_RATE_MIN, SE_VOLUME_RATE_MAX);
        }
    }

    /// <summary>
    /// ボリューム補間クラス
    /// </summary>
    public sealed class LibAudioVolumeInterporate
    {
        /// <summary>
        /// 開始値
        /// </summary>
        private float m_Start;

        /// <summary>
        /// 終了値
        /// </summary>
        private float m_End;

        /// <summary>
        /// 現在値
        /// </summary>
        private float m_Current;

        /// <summary>
        /// 進行度
        /// </summary>
        private float m_Ratio;

        /// <summary>
        /// 進む加減算値
        /// </summary>
        private float m_AddRatio;

        /// <summary>
        /// スタートフラグ
        /// </summary>
        private bool m_bStart;

        /// <summary>
        /// 現在値プロパティ
        /// </summary>
        public float Current
        {
            get
            {
                return m_Current;
            }
        }

        /// <summary>
        /// スタートしているか
        /// </summary>
        public bool IsStart
        {
            get
            {
                return m_bStart;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="start">開始値</param>
        /// <param name="end">終了値</param>
        /// <param name="interSpeed">進む速度</param>
        public void SetParam(float start, float end, float interSpeed)
        {
            m_Start = start;
            m_End = end;
            m_Current = start;
            // The ratio restarts from 0 even if a previous fade was mid-way, so the new fade
            // begins exactly at start rather than at the old Current.
            m_Ratio = 0.0f;
            // interSpeed is the ratio added per Update call, so a fade takes about 1/interSpeed
            // calls; 0.25 takes four.
            m_AddRatio = interSpeed;
            m_bStart = true;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <returns>更新したかどうか</returns>
        public bool Update()
        {
            //補間してない
            if (m_bStart == false)
            {
                // Returns false once idle, so LibAudioPlay.Update leaves the source volume alone.
                return false;
            }

            //ボリューム計算
            m_Ratio += m_AddRatio;
            // Clamping at 1 makes the last step land exactly on m_End and ends the fade. For
            // example, start 1, end 0 and speed 0.5 give 0.5 and then 0, and the next call returns
            // false.
            if (m_Ratio >= 1.0f)
            {
                m_Ratio = 1.0f;
                m_Current = m_End;
                m_bStart = false;
            }
            else
            {
                m_Current = m_Start + (m_End - m_Start) * m_Ratio;
            }

            // True is also returned for the finishing step, so the caller still copies the final
            // value after IsStart has turned false.
            return true;
        }
    }

    /// <summary>
    /// 再生クラス
    /// </summary>
    public sealed class LibAudioPlay
    {
        /// <summary>
        /// 再生ソース
        /// </summary>
        private AudioSource m_PlaySource;

        /// <summary>
        /// サウンド名
        /// </summary>
        public string m_Name;

        /// <summary>
        /// ボリューム補間クラス
        /// </summary>
        private LibAudioVolumeInterporate m_Inter;

        /// <summary>
        /// ポーズしているか
        /// </summary>
        private bool m_bPause;

        /// <summary>
        /// 停止予約
        /// </summary>
        private bool m_bStopReserv;

        /// <summary>
        /// 再生ソースプロパティ
        /// </summary>
        public AudioSource PlaySource
        {
            get
            {
                return m_PlaySource;
            }
            set
            {
                m_PlaySource = value;
            }
        }

        /// <summary>
        /// サウンド名プロパティ
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// ポーズしているかプロパティ
        /// </summary>
        public bool IsPause
        {
            get
            {
                return m_bPause;
            }
            set
            {
                m_bPause = value;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LibAudioPlay()
        {
            m_PlaySource = null;
            m_Inter = new LibAudioVolumeInterporate();

            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // A null name is what Update and LibBgmPlayer treat as nothing playing on this
            // channel.
            m_Name = null;
            m_bPause = false;
            m_bStopReserv = false;
            // The interpolator is replaced so that no fade from the previous sound carries over to
            // the next one.
            m_Inter = new LibAudioVolumeInterporate();

            // The source itself is kept so the channel can be reused; only its clip and position
            // are cleared.
            if(m_PlaySource != null) {
                m_PlaySource.clip = null;
                m_PlaySource.time = 0.0f;
            }
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="clip">クリップ</param>
        /// <param name="name">サウンド名</param>
        /// <param name="baseVolume">ベースボリューム</param>
        /// <param name="bLoop">ループするか</param>
        /// <param name="time">開始する時間</param>
        public void PlayCore(AudioClip clip, string name, float baseVolume, bool bLoop, float time, bool bOneShot=false)
        {
            //初期化
            Init();

            m_PlaySource.panLevel = 0.0f;

            // PlaySource must already be set. Init has just cleared clip and time, so everything
            // the sound needs is set again here.
            m_PlaySource.clip = clip;
            m_Name = name;
            m_PlaySource.volume = baseVolume;
            m_PlaySource.loop = bLoop;

            m_PlaySource.Play();

            //再生時間が長さを越えていたら0から再生
            if (clip.length <= time)
            {
                time = 0.0f;
            }
            // The time is applied after Play(). A start time at or beyond the clip length, such as
            // 12 s into a 10 s clip, has already been reset to 0 above.
            m_PlaySource.time = time;
        }

        /// <summary>
        /// ボリューム調節
        /// </summary>
        /// <param name="start">開始ボリューム</param>
        /// <param name="end">終了ボリューム</param>
        /// <param name="interSpeed">補間速度</param>
        /// <param name="bStopReserv">終わったら止めるか</param>
        public void SetVolume(float start, float end, float interSpeed, bool bStopReserv)
        {
            // This only arms the fade; the volume changes on later Update calls.
            m_Inter.SetParam(start, end, interSpeed);
            // When true, the sound stops as soon as this fade reaches its end volume, which is how
            // fade-outs end.
            m_bStopReserv = bStopReserv;
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void StopCore()
        {
            // With no source, nothing is stopped and the channel state is not reset.
            if (m_PlaySource != null)
            {
                m_PlaySource.Stop();

                // Init after Stop leaves the name null, so later Update calls and the BGM player's
                // checks see this channel as free.
                Init();
            }
        }

        /// <summary>
        /// 毎フレーム処理
        /// </summary>
        public void Update()
        {
            //チェック
            if ((m_Name == null) || (m_PlaySource == null) || (m_PlaySource.clip == null))
            {
                // A channel that was never played or has been stopped does nothing, and any
                // pending fade on it does not advance.
                return;
            }

            //ボリューム更新
            if (m_Inter.Update() == true)
            {
                m_PlaySource.volume = m_Inter.Current;
                //終わったら止める
                if ((m_Inter.IsStart == false) && (m_bStopReserv == true))
                {
                    // Return right away because StopCore has cleared the clip, which leaves the
                    // end-of-clip check below with nothing to test.
                    StopCore();
                    return;
                }
            }

            //ループしない音は再生が終わったら止める
            if ((m_PlaySource.loop == false) && (m_PlaySource.isPlaying == false) && (m_bPause == false))
            {
                // Pausing leaves isPlaying false, so the pause flag keeps a paused non-looping
                // sound from being stopped here. A looping sound is only stopped by StopCore or by
                // a reserved fade-out.
                StopCore();
            }
        }
    }
}
