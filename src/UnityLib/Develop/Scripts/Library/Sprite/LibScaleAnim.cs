/*
 * Interpolates a Vector3 scale between a minimum and a maximum, using the ratio, play flag and
 * inverse flag inherited from LibRatioAnim. PlayAnim stores the three scales and starts the base
 * animation. CalcNowScale turns the current ratio into a scale, going from min to max normally or
 * from max to min when inverted. It returns the last scale unchanged while the animation is
 * stopped.
 */
using UnityEngine;

namespace UnityLib
{
    /// <summary>
    /// 拡縮アニメーション
    /// </summary>
    public sealed class LibScaleAnim :LibRatioAnim
    {
        private Vector3 m_NowScale;
        private Vector3 m_MinScale;
        private Vector3 m_MaxScale;

        public LibScaleAnim()
        {
            Reset();
        }

        public void Reset()
        {
            // Sets all three scales to (1,1,1), so a reset animation reports unit scale.
            m_NowScale = m_MinScale = m_MaxScale = new Vector3(1f, 1f, 1f);

            base.Reset();
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="nowScale">現在スケール値.</param>
        /// <param name="minScale">最小スケール値.</param>
        /// <param name="maxScale">最大スケール値.</param>
        /// <param name="frame">１ループのフレーム数</param>
        /// <param name="bLoop">ループ再生を行うかどうか</param>
        public void PlayAnim(Vector3 nowScale, Vector3 minScale, Vector3 maxScale, int frame, bool bLoop = false)
        {
            // Clears any earlier run before the new scales are stored. While stopped, CalcNowScale
            // returns nowScale as it was given.
            Reset();

            m_NowScale = nowScale;
            m_MinScale = minScale;
            m_MaxScale = maxScale;

            Play(frame, bLoop);
        }

        /// <summary>
        /// 更新用
        /// </summary>
        public Vector3 CalcNowScale()
        {
            //アニメは停止中なら更新しない
            if (m_bPlayAnim == false)
            {
                return m_NowScale;
            }

            //反転しているか否か
            if (m_bInverse == false)
            {
                // For example, with min (1,1,1), max (2,2,2) and a ratio of 0.25, the scale is
                // (1.25,1.25,1.25).
                m_NowScale = m_MinScale + ((m_MaxScale - m_MinScale) * m_Ratio);
            }
            else
            {
                // With the same bounds and a ratio of 0.25, the scale is (1.75,1.75,1.75).
                m_NowScale = m_MaxScale + ((m_MinScale - m_MaxScale) * m_Ratio);
            }

            return m_NowScale;
        }
    }

}
