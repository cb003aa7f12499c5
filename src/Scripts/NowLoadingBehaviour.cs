/*
 * Shows a loading or connecting indicator that survives scene loads. Awake builds a hidden
 * two-frame animated sprite and four hidden UI sprites (base, ring and two labels). SetMode shows
 * the base, the ring and the label for that mode, restarts the frame animation, and sends any
 * other mode to Off, which hides everything. While a mode is set, Update spins the ring and
 * advances all sprites; m_Mode == MAX means inactive, which IsActive reports.
 */
using UnityEngine;

public class NowLoadingBehaviour : MonoBehaviour
{
	/// <summary>
	/// インスタンス
	/// </summary>
	private static NowLoadingBehaviour	s_instance	= null;

	/// <summary>
	/// ロード画像
	/// </summary>
	private UnityLib.LibSprite				m_LoadingSprite;

	/// <summary>
	/// ロード画像用のアニメ
	/// </summary>
	private UnityLib.LibSetSpriteAnimClip	m_LoadingAnimClip;

	/// <summary>
	/// UI画像
	/// </summary>
	private UnityLib.LibSprite[]			m_UI;
	
	/// <summary>
	/// ベース画像の座標
	/// </summary>
	private static readonly Vector3	BG_POS	= new Vector3(0.1f, -0.09f, 0);
	
	/// <summary>
	/// 輪の回転量
	/// </summary>
	private float							m_RingRotY;

	/// <summary>
	/// ロードダイアログの回転の１周期
	/// </summary>
	private static readonly float	ADD_ROT_Y	= 3.0f;

	/// <summary>
	/// ロードダイアログ画像の種類
	/// </summary>
	public enum E_UI
	{
		/// <summary>
		/// 無し
		/// </summary>
		NONE = -1,

		/// <summary>
		/// ベース
		/// </summary>
		BG = 0,

		/// <summary>
		/// 輪
		/// </summary>
		RING,

		/// <summary>
		/// ローディング
		/// </summary>
		LOADING,

		/// <summary>
		/// 通信中
		/// </summary>
		CONNECTING,

		/// <summary>
		/// 種類の数
		/// </summary>
		MAX
	}

	/// <summary>
	/// ロードモード
	/// </summary>
	public enum E_MODE
	{
		/// <summary>
		/// ローディング
		/// </summary>
		LOADING = 0,

		/// <summary>
		/// 通信中
		/// </summary>
		CONNECTIONG,

		/// <summary>
		/// 無し
		/// </summary>
		MAX
	}


	/// <summary>
	/// ロードモード
	/// </summary>
	private E_MODE	m_Mode	= E_MODE.MAX;

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	public static NowLoadingBehaviour I
	{
		get { return s_instance; }
	}

	/// <summary>
	/// 起動時処理
	/// </summary>
	private void Awake()
	{
		s_instance	= this;

		// MAX is the inactive value, so Update does nothing until SetMode is called.
		m_Mode		= E_MODE.MAX;

		{
			// Created with no texture; its frames come from m_LoadingAnimClip once SetMode
			// attaches it.
			m_LoadingSprite	= new UnityLib.LibSprite("", gameObject, "LoadingSprite");
			m_LoadingSprite.SetSortingLayerName("UiLoading");
			m_LoadingSprite.SetSortingOrder(10);// 前面
			m_LoadingSprite.SetPos(new Vector3(BG_POS.x-0.21f, BG_POS.y+0.20f, 0f));
			m_LoadingSprite.m_GameObject.SetActive(false);

			// Loads tex_loading_unit_00 and tex_loading_unit_01 as the two frames, each given 30
			// in its anim data.
			Sprite[]	workSp	= new Sprite[2];
			for (int i = 0; i < workSp.Length; i++)
			{
				string	texName	= "tex_loading_unit_" + string.Format("{0:D2}", i);
				UnityLib.LibResource.I.SearchAsset<Sprite>(texName, out workSp[i]);
			}
			UnityLib.LibSetSpriteAnimData[]	animData	=
			{
				new UnityLib.LibSetSpriteAnimData(workSp[0], 30),
				new UnityLib.LibSetSpriteAnimData(workSp[1], 30),
			};
			m_LoadingAnimClip	= new UnityLib.LibSetSpriteAnimClip(animData);
		}

		{
			string[]	TEX_NAME	=
			{
				"tex_loading_bg",
				"tex_loading_ring",
				"tex_loading_loading",
				"tex_loading_connecting",
			};
			// The base sorts at 0 and the ring and labels at 20, above it.
			int[]	SORTING_ORDER	=
			{
				0,
				20,
				20,
				20,
			};
			// Positions are offsets from BG_POS, and both labels share one spot because only one
			// is shown at a time.
			Vector3[]	POS	=
			{
				BG_POS,
				new Vector3(BG_POS.x-0.1f, BG_POS.y+0.20f, 0),
				new Vector3(BG_POS.x-0.1f, BG_POS.y-0.61f, 0),
				new Vector3(BG_POS.x-0.1f, BG_POS.y-0.61f, 0),
			};

			m_UI	= new UnityLib.LibSprite[(int)E_UI.MAX];
			for (int i = 0; i < (int)E_UI.MAX; i++)
			{
				m_UI[i]	= new UnityLib.LibSprite(TEX_NAME[i], gameObject, "ui"+i);
				m_UI[i].SetSortingLayerName("UiLoading");
				m_UI[i].SetSortingOrder(SORTING_ORDER[i]);
				m_UI[i].SetPos(POS[i]);
				m_UI[i].m_GameObject.SetActive(false);
			}
		}

		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// 更新時処理
	/// </summary>
	private void Update()
	{
		if (m_Mode == E_MODE.MAX)
		{
			return;
		}

		m_LoadingSprite.Update();

		for (int i = 0; i < m_UI.Length; i++)
		{
			if (i == (int)E_UI.RING)
			{
				// The angle grows by 3 each frame and is applied negated on z. Example: after 120
				// frames m_RingRotY is 360.
				m_RingRotY	+= ADD_ROT_Y;
				m_UI[i].SetRot(new Vector3(0, 0, -m_RingRotY));
			}
			m_UI[i].Update();
		}
	}

	/// <summary>
	/// 設定
	/// </summary>
	/// <param name="mode">モード</param>
	public void SetMode(E_MODE mode)
	{
		m_Mode	= mode;

		switch (m_Mode)
		{
		case E_MODE.LOADING:
		case E_MODE.CONNECTIONG:
			{
				m_UI[(int)E_UI.BG].m_GameObject.SetActive(true);
				m_UI[(int)E_UI.RING].m_GameObject.SetActive(true);
				// Each SetMode restarts the ring from angle 0.
				m_UI[(int)E_UI.RING].SetRot(Vector3.zero);
				m_RingRotY	= 0.0f;

				if (m_Mode == E_MODE.LOADING)
				{
					m_UI[(int)E_UI.LOADING].m_GameObject.SetActive(true);
					m_UI[(int)E_UI.CONNECTING].m_GameObject.SetActive(false);
				}
				else
				{
					m_UI[(int)E_UI.LOADING].m_GameObject.SetActive(false);
					m_UI[(int)E_UI.CONNECTING].m_GameObject.SetActive(true);
				}

				// Reattaches the clip each time so the frame animation restarts.
				m_LoadingSprite.m_SpriteAnim.SetAnimClip(m_LoadingAnimClip, true);
				m_LoadingSprite.m_GameObject.SetActive(true);
			}
			break;
		default:
			// MAX, or any value outside the two modes, turns the indicator off.
			Off();
			break;
		}
	}

	/// <summary>
	/// 無効にする
	/// </summary>
	public	void Off()
	{
		// Setting MAX makes Update return early, so the hidden sprites stop animating.
		m_Mode	= E_MODE.MAX;

		for (int i = 0; i < m_UI.Length; i++)
		{
			m_UI[i].m_GameObject.SetActive(false);
		}

		m_LoadingSprite.m_GameObject.SetActive(false);
	}

	public bool IsActive()
	{
		if (m_Mode != E_MODE.MAX)
		{
			return true;
		}
		return false;
	}
}
