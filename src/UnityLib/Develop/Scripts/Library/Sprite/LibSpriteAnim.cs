/*
 * Steps a frame counter through a clip of sprites, each shown for a set number of frames, forwards
 * or backwards, once or looping. SetAnimClip sums the per-sprite counts into the total and starts
 * play. Each Update moves the counter by the frame speed and handles the end or the wrap.
 * CalcNowAnimSprite maps the counter back to a sprite by running totals, and LibSprite.Update
 * calls these two in that order once per frame while IsPlayAnim is true.
 */
using UnityEngine;
using System;

namespace UnityLib
{
    /// <summary>
    /// スプライトアニメクラスが使う、Sprite返却情報
    /// スプライトアニメ情報
    /// 
	/// </summary>
	public struct LibSetSpriteAnimData
    {
        public Sprite m_Sprite;
        /// <summary>
        /// Number of frames this sprite stays on screen.
        /// </summary>
        public int m_Count;

        public LibSetSpriteAnimData(Sprite sprite, int count)
        {
            m_Sprite = sprite;
            m_Count = count;
        }
    }
    /// <summary>
    /// スプライトアニメ情報配列
    /// </summary>
	public struct LibSetSpriteAnimClip
    {
        public LibSetSpriteAnimData[] m_Anim;
        public LibSetSpriteAnimClip(LibSetSpriteAnimData[] anim)
        {
            m_Anim = anim;
        }
    }
	/// <summary>
	/// スプライトアニメクラス
	/// </summary>
    public sealed class LibSpriteAnim
    {
        private LibSetSpriteAnimClip m_SetSpriteClip;

        private int m_NowFrame;
        private int m_FrameSpeed;           //フレームをnowFrameに加算する際の数値(値が高いとアニメが早く再生される)

        //アニメーション速度 5 : nowFrame => 5, 10, 15 ,20 ...
        //アニメーション速度 1 : nowFrame => 1, 2,  3,  4  ...

        private int m_AnimMaxFrame;
        /// <summary>
        /// Set by SetAnimClip and cleared only by Reset, so it stays true after a non-looping clip
        /// ends; IsEndAnim tells that case apart.
        /// </summary>
        private bool m_bPlayAnim;
        /// <summary>
        /// While true, Update returns early and the frame holds.
        /// </summary>
        private bool m_bStopAnim;
        private bool m_bEndAnim;
        private bool m_bLoop;
        private bool m_bInverse;      //反転アニメするか否か

        public LibSpriteAnim()
        {
            // Reset leaves m_FrameSpeed alone, so the speed set here or by SetAnimeFrameSpeed
            // carries over to later SetAnimClip calls.
            Reset();

            m_FrameSpeed = 1;
        }

        //アニメが再生中かどうか
        public bool IsPlayAnim
        {
            get { return m_bPlayAnim; }
        }
        //アニメ実行中にアニメを停止するか
        public bool StopAnim
        {
            get { return m_bStopAnim; }
            set { m_bStopAnim = value; }
        }
        //アニメが終わったかどうか取得
        public bool IsEndAnim
        {
            get { return m_bEndAnim; }
        }

        /// <summary>
        /// アニメ状態の反転を行うかどうか
        /// </summary>
        public bool InverseAnim
        {
            get { return m_bInverse; }
            set { m_bInverse = value; }
        }

        /// <summary>
        /// 自身の現在のnowFrameを返す
        /// </summary>
        public int NowFrame
        {
            get { return m_NowFrame; }
        }

        private void Reset()
        {
            m_NowFrame = 0;
            m_AnimMaxFrame = 0;
            m_bPlayAnim = false;
            m_bStopAnim = false;
            m_bEndAnim = false;
            m_bLoop = false;
            m_bInverse = false;
        }

        public void SetAnimClip(LibSetSpriteAnimClip spriteClip, bool bLoop, bool bInverse = false)
        {
            Reset();

            m_SetSpriteClip = spriteClip;
            m_bPlayAnim = true;
            m_bStopAnim = false;
            m_bLoop = bLoop;
            m_bInverse = bInverse;

            int sumFrame = 0;

            // For example, counts 3 and 2 give m_AnimMaxFrame 5, and an inverse clip starts at 5
            // and counts down.
            foreach (LibSetSpriteAnimData data in m_SetSpriteClip.m_Anim)
            {
                sumFrame += data.m_Count;
            }
            m_AnimMaxFrame = sumFrame;

            //反転ならば、最大フレームからデクリメントしていく
            if (m_bInverse)
            {
                m_NowFrame = m_AnimMaxFrame;
            }
        }
        /// <summary>
		/// Sets the frame. アニメのフレームをセットする。
		/// </summary>
		/// <param name="frame">Frame.</param>
        public void SetAnimFrame(int frame)
        {
            // Frames outside 0..max-1 are ignored and the current frame stays.
            if( (frame < 0) || (m_AnimMaxFrame <= frame) )
            {
                return;
            }
            m_NowFrame = frame;
        }

        public void SetRandomAnimFrame()
        {
            if (m_AnimMaxFrame <= 0)
            {
                return;
            }
            // Random.Range with ints excludes the upper bound, so the result is 0..max-1.
            m_NowFrame = UnityEngine.Random.Range(0, m_AnimMaxFrame);
        }

        /// <summary>
        /// Frame + SPEEDを行った場合のフレーム加算値を設定する
        /// </summary>
        /// <param name="speed"></param>
        public void SetAnimeFrameSpeed(int speed)
        {
            m_FrameSpeed = speed;
            // Negative speeds become 0, which holds the frame still; direction comes from
            // InverseAnim instead.
            if (m_FrameSpeed < 0)
            {
                m_FrameSpeed = 0;
            }
        }

        /// <summary>
        /// 入力したスプライトアニメーション配列データに入っているスプライトの
        /// どれかのスプライトを入力し、1ゲームフレーム内でアニメーション処理を行う
        /// これを、入力したスプライトアニメーション回数分繰り返し、アニメ再生を行う
        /// </summary>
        public void Update()
        {            
            //アニメーション中でなければ処理を行わない・停止するようにしている場合も同様
            if (m_bPlayAnim == false)
            {
                return;
            }
            if (m_bStopAnim == true)
            {
                return;
            }

            //スピードチューニングした値を使う
            if (m_bInverse == false)
            {
                m_NowFrame += m_FrameSpeed;
            }
            else
            {
                m_NowFrame -= m_FrameSpeed;
            }

            //現在のフレームがAnimataionオブジェクトに設定した数値を
            //超えていないか判定し、エンド処理
            //(ループ再生の場合はここでリセットが入る)
            if (m_NowFrame >= m_AnimMaxFrame)
            {
                // At the forward end a non-looping clip holds the last frame and sets IsEndAnim,
                // while a looping clip restarts at 0. For example, with max 5 and speed 2 the
                // frame goes 2, 4, then 6 becomes 0 if looping or 5 otherwise.
                m_bEndAnim = true;
                int frame = m_AnimMaxFrame;
                if (m_bLoop == true)
                {
                    m_bEndAnim = false;
                    frame = 0;
                }
                m_NowFrame = frame;
            }
            else if (m_NowFrame <= 0)
            {
                // At the backward end a looping clip jumps back to max; otherwise the frame holds
                // at 0 and IsEndAnim is set.
                m_bEndAnim = true;
                int frame = m_AnimMaxFrame;
                if (m_bLoop == true)
                {
                    m_bEndAnim = false;
                }
                else
                {
                    frame = 0;
                }
                m_NowFrame = frame;
            }
        }


        /// <summary>
        /// 現在のフレームの
        /// スプライトアニメデータから
        /// 使用しているスプライトを取得する。
        /// </summary>
        /// <returns></returns>
        public Sprite CalcNowAnimSprite()
        {
            if (m_bPlayAnim == false)
            {
                return null;
            }

            int sumFrame = 0;
            foreach (LibSetSpriteAnimData data in m_SetSpriteClip.m_Anim)
            {
                sumFrame += data.m_Count;
                // Returns the first sprite whose running total reaches the frame. With counts 3
                // and 2, frames 0 to 3 give the first sprite and 4 to 5 the second.
                if (sumFrame >= m_NowFrame)
                {
                    return data.m_Sprite;
                }
            }
            // Null when the frame is past the summed counts.
            return null;
        }

    }
}
