/*
 * Drives a progress ratio from 0 to 1 that advances by 1/frame per Update call, repeated by the
 * frame speed. Play and Reset are protected, so a derived class starts playback. Callers then call
 * Update each frame and read the flags. When looping, the ratio wraps to 0 and the inverse flag
 * toggles instead of ending.
 */
using UnityEngine;

namespace UnityLib
{

public class LibRatioAnim
{
	//
	public bool
		IsPlayAnim {get {return(m_bPlayAnim);}}
	public bool	StopAnim {get{return(m_bStopAnim);}set{m_bStopAnim = value;}}
	public bool
		IsEndAnim{get{return(m_bEndAnim);}}			// アニメーションが終了したときにtrueが返る

	//
	protected float m_Ratio;

	protected float m_AddRatio;
	protected bool m_bPlayAnim;	
	protected bool m_bStopAnim;	
	protected bool m_bEndAnim;	
	protected bool m_bLoop;		
	protected bool m_bInverse;		

	protected int	m_FrameSpeed;	// アニメのフレーム進行速度

	//
	public LibRatioAnim(){
		Reset ();
	}

	// リセット。量変数の初期化
	protected void Reset(){
		m_Ratio = m_AddRatio = 0.0f;
		m_bPlayAnim = m_bStopAnim = m_bEndAnim = m_bLoop = m_bInverse = false;
		m_FrameSpeed = 1;
	}

	//
	protected void Play(int frame,bool bLoop){
		m_bPlayAnim = true;
		m_bInverse = false;
		m_Ratio = 0.0f;
		m_AddRatio = 1.0f / frame;
		m_bLoop = bLoop;
		if( frame <= 0 ){
			m_bPlayAnim = false;
		}
	}

	// frameになるようにセットする
	public void SetFrame( int frame ){
		// 手動でセットしたときのテスト用関数なので、アニメーションが無効のときはなにもしなくてよい
		if( m_AddRatio <= 0.0f ){
			return;	// アニメーションなし
		}
		float w;
		w = 0.0f;
		// With m_AddRatio 0.25, frame 3 gives 0.75, while frame 5 passes 1 and leaves the ratio
		// unchanged.
		for( int i=0; i<frame; i++ ){
			w += m_AddRatio;
			if( w > 1.0f ){	return;	}
		}
		m_Ratio = w;
		m_bEndAnim = false;
	}

	//
	public void Update(){
		if( !m_bPlayAnim || m_bEndAnim ){	return;	}	// アニメーション中でなければ何もしない

		//
		for( int i=0; i<m_FrameSpeed; i++ ){
			m_Ratio += m_AddRatio;
		}

		// 終了チェック
		if( m_Ratio > 1.0f ){
			m_bEndAnim = true;
			m_Ratio = 1.0f;

			if( m_bLoop ){	// ループする場合
				m_bEndAnim = false;
				m_Ratio = 0.0f;
				// 反転フラグを立てて、反転アニメを起こす
				m_bInverse = !m_bInverse;
			}
		}
	}

	//
	public void SetRandomFrame(){	// ランダムにアニメーションさせる
		if( !m_bPlayAnim ){	return;	}

		int frame = (int)(1.0f / m_AddRatio);
		// The int overload excludes the maximum, so with 4 frames the ratio becomes 0, 0.25, 0.5
		// or 0.75.
		int rand = Random.Range( 0, frame );
		m_Ratio = m_AddRatio * rand;
	}

	//
	public void SetAnimeFrameSpeed( int speed ){	// アニメのフレーム進行速度の設定。たまに使うか。
		m_FrameSpeed = speed;
		// A speed of 0 makes Update add nothing.
		if( m_FrameSpeed < 0 ){	m_FrameSpeed = 0;	}
	}

}	// class LibRatioAnim

}	// namespace UnityLib
