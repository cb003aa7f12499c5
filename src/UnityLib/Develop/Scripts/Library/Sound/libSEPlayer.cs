/*
 * Plays sound effects on a fixed pool of 16 AudioSources on one persistent GameObject, looking
 * each clip up by name through LibResource. Awake registers the component as the static instance,
 * so the static wrappers need it in the scene first. Play either starts a clip on the first
 * channel that is neither playing nor paused and returns that channel number, or, with a delay,
 * queues the request for Update to start later. The returned channel numbers are the indices that
 * Stop, Pause and UnPause take.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityLib
{
    public class libSEPlayer : MonoBehaviour
    {
        private static libSEPlayer s_instance;

        private static readonly int SE_CH_MAX = 16;

        /// <summary>
        /// One LibAudioPlay per channel; the array index is the channel number returned by Play.
        /// </summary>
        private LibAudioPlay[] m_Audios;

        /// <summary>
        /// Returned when a sound is queued with a delay, its clip is missing, or every channel is
        /// busy.
        /// </summary>
        public static readonly int SE_PLAY_INVALID_NO = -1;

        /// <summary>
        /// 遅延再生用リスト
        /// </summary>
        List<DelayParam> m_DelayList = new List<DelayParam>();
        class DelayParam
        {
            public string name;
            public float baseVolume;
            public bool bLoop;
            /// <summary>
            /// Remaining delay counted in Update calls, i.e. frames, not seconds.
            /// </summary>
            public int delay;
        }

        public static libSEPlayer I
        {
            get
            {
                return s_instance;
            }
        }

        void Awake()
        {
            // A later instance's Awake replaces this static reference.
            s_instance = this;


            //チャンネル作成
            m_Audios = new LibAudioPlay[SE_CH_MAX];
            if (m_Audios != null)
            {
                for (int i = 0; i < m_Audios.Length; i++)
                {
                    m_Audios[i] = new LibAudioPlay();
                    m_Audios[i].PlaySource = this.gameObject.AddComponent<AudioSource>();
                }
            }

            // Keeps the player and all its channels alive across scene loads.
            DontDestroyOnLoad(this);
        }

        void Update()
        {
            //遅延再生
            for (int i = m_DelayList.Count - 1; i >= 0; i--)
            {
                // Walking the list backwards means removing the current entry shifts no entry
                // still to be visited. For example, a delay of 3 counts 2, 1, 0 and plays on the
                // third Update after the call.
                m_DelayList[i].delay--;
                if (m_DelayList[i].delay <= 0)
                {
                    // Goes through PlayCore with delay 0, so it takes a channel like a direct
                    // call; that channel number is not passed on.
                    this.PlayCore(m_DelayList[i].name,
                               m_DelayList[i].baseVolume,
                               m_DelayList[i].bLoop,
                               0);
                    m_DelayList.Remove(m_DelayList[i]);
                }
            }

            //各チャンネルに通知
            for (int i = 0; i < m_Audios.Length; i++)
            {
                m_Audios[i].Update();
            }
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <returns>チャンネル番号</returns>
        /// <param name="name">Name.</param>
        /// <param name="baseVolume">Base volume.</param>
        /// <param name="bLoop">If set to <c>true</c> b loop.</param>
        public static int Play(string name, float baseVolume = 1.0f, bool bLoop = false, int delay = 0)
        {
            return I.PlayCore(name, baseVolume, bLoop, delay);
        }

        public int PlayCore(string name, float baseVolume, bool bLoop, int delay)
        {
            int retChNo = SE_PLAY_INVALID_NO;
            // A queued request has no channel yet, so -1 is returned for it.
            if(delay > 0)
            {
                DelayParam delayParam = new DelayParam();
                delayParam.name = name;
                delayParam.baseVolume = baseVolume;
                delayParam.bLoop = bLoop;
                delayParam.delay = delay;
                m_DelayList.Add(delayParam);
                return retChNo;
            }

            AudioClip clip = null;
            LibResource.I.SearchAsset(name, out clip);

            if (clip == null)
            {             
                LibDebugLog.Log("libSEPlayer.PlayCore : " + name + " not found");
                return retChNo;
            }

            for (int i = 0; i < m_Audios.Length; i++)
            {
                // Paused channels are skipped so they can resume later. With all 16 busy, the
                // sound is dropped and -1 returned.
                if (m_Audios[i].IsPause)
                {
                    continue;
                }

                AudioSource chSource = m_Audios[i].PlaySource;
                if (chSource.isPlaying)
                {
                    continue;
                }

                // Volume is clamped by LibAudioUtility before playing.
                baseVolume = LibAudioUtility.CalcSEVolumeClamp(baseVolume);
                m_Audios[i].PlayCore(clip, name, baseVolume, bLoop, 0.0f, false);
                retChNo = i;
                break;
            }

            return retChNo;
        }

        /// <summary>
        /// 再生停止
        /// </summary>
        /// <param name="playNo">Play no.</param>
        public static void Stop(int playNo)
        {
            I.StopCore(playNo);
        }

        public void StopCore(int playNo)
        {
            // A channel that has never played has no Name and is ignored, and an idle, unpaused
            // channel is also left alone.
            if (m_Audios[playNo].Name == null)
            {
                return;
            }
            if (m_Audios[playNo].PlaySource.isPlaying == false && m_Audios[playNo].IsPause == false)
            {
                return;
            }

            m_Audios[playNo].StopCore();
        }

        /// <summary>
        /// 再生停止
        /// </summary>
        public static void StopAll()
        {
            I.StopAllCore();
        }

        public  void StopAllCore()
        {
            for (int i = 0; i < m_Audios.Length; i++)
            {
                m_Audios[i].StopCore();
            }
        }

        public static void Pause(int playNo)
        {
            I.PauseCore(playNo);
        }


        public void PauseCore(int playNo)
        {
            if (m_Audios[playNo].Name == null)
            {
                return;
            }
            // Only a channel that is playing and not yet paused gets paused, so UnPauseAll later
            // restarts just those channels and not idle ones.
            if (m_Audios[playNo].PlaySource.isPlaying == false)
            {
                return;
            }
            if (m_Audios[playNo].IsPause)
            {
                return;
            }

            m_Audios[playNo].PlaySource.Pause();
            m_Audios[playNo].IsPause = true;
        }

        public static void PauseAll()
        {
            I.PauseAllCore();
        }

        public void PauseAllCore()
        {
            for (int i = 0; i < m_Audios.Length; i++)
            {
                PauseCore(i);
            }
        }

        public static void UnPause(int playNo)
        {
            I.UnPauseCore(playNo);
        }


        public void UnPauseCore(int playNo)
        {
            if (m_Audios[playNo].Name == null)
            {
                return;
            }

            if (m_Audios[playNo].IsPause == false)
            {
                return;
            }

            // Restarts only channels marked paused and clears the mark.
            m_Audios[playNo].PlaySource.Play();
            m_Audios[playNo].IsPause = false;
        }

        public static void UnPauseAll()
        {
            I.UnPauseAllCore();
        }

        public void UnPauseAllCore()
        {
            for (int i = 0; i < m_Audios.Length; i++)
            {
                UnPauseCore(i);
            }
        }
    }
}
