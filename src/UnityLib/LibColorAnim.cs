using UnityEngine;

namespace UnityLib
{
	/// <summary>
	/// 色アニメーションクラス
	/// </summary>
	public sealed class LibColorAnim : LibRatioAnim
	{
		/// <summary>
		/// 現在色
		/// </summary>
		private Color m_NowColor;
		
		/// <summary>
		/// 最小色
		/// </summary>
		private Color m_MinColor;
		
		/// <summary>
		/// 最大色
		/// </summary>
		private Color m_MaxColor;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LibColorAnim()
		{
			// Sets the white default and the base state, so CalcNowColor returns white before any
			// PlayAnim.
			Reset();
		}
		
		/// <summary>
		/// 初期化
		/// </summary>
		public void Reset()
		{
			// Opaque white for all three, so an idle animation leaves the sprite colour unchanged.
			m_NowColor = m_MinColor = m_MaxColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
			base.Reset();
		}
		
		/// <summary>
		/// アニメ開始
		/// </summary>
		/// <param name="nowColor">現在の色</param>
		/// <param name="minColor">最小色(ネガティブ止まり時は最大色)</param>
		/// <param name="maxColor">最大色(ネガティブ止まり時は最小色)</param>
		/// <param name="frame">1周 or ネガティブ片道のフレーム数</param>
		/// <param name="bLoop">ループするかどうか</param>
		public void PlayAnim(Color nowColor, Color minColor, Color maxColor, int frame, bool bLoop = false)
		{
			// Resets first so colours and base progress from a previous animation do not carry
			// over.
			Reset();
			
			m_NowColor = nowColor;
			m_MinColor = minColor;
			m_MaxColor = maxColor;
			
			Play(frame, bLoop);
		}
		
		/// <summary>
		/// 現在色作成(更新処理)
		/// </summary>
		/// <returns>現在色</returns>
		public Color CalcNowColor()
		{
			//アニメしてない
			if(!m_bPlayAnim) {
				// When idle, returns the last computed colour, so the final frame of an animation
				// stays applied.
				return m_NowColor;
			}
			
			//アニメ中
			//ネガではない
			if(!m_bInverse) {
				// Per-channel blend. Min alpha 0, max alpha 1 and ratio 0.5 give alpha 0.5.
				m_NowColor = m_MinColor + (m_MaxColor - m_MinColor) * m_Ratio;
			}
			//ネガ
			else {
				// The inverse direction swaps the endpoints and runs from max toward min.
				m_NowColor = m_MaxColor + (m_MinColor - m_MaxColor) * m_Ratio;
			}
			
			return m_NowColor;
		}
	}

}
