/*
 * Runs a ranking screen inside the menu. It slides in, fetches the player's own ranking and then
 * the top ranking list through two HTTP calls, shows ten rows per page, and slides out when the
 * return button is pressed or a request fails. Callers construct it once, call InMenuTop to start
 * it, call Update every frame and poll IsEnd to learn when the slide-out has finished. After
 * construction every state change goes through SetMove, which does the one-time entry work, while
 * Update does the per-frame work. RankingJsonParse fills m_RankList and m_MyRankNo from the
 * responses, and RankDraw writes them into the sprites and font objects built once in the
 * constructor.
 */
using UnityEngine;
using UnityLib;

public sealed class MatchingRanking
{
	/// <summary>
	/// Name rows, one font object per on-screen row. MAX sizes m_Font and must stay equal to
	/// PAGE_DRAW_MAX, because RankDraw indexes m_Font by row.
	/// </summary>
	private enum E_FONT
	{
		RANK_01_NAME,
		RANK_02_NAME,
		RANK_03_NAME,
		RANK_04_NAME,
		RANK_05_NAME,
		RANK_06_NAME,
		RANK_07_NAME,
		RANK_08_NAME,
		RANK_09_NAME,
		RANK_10_NAME,

		MAX,
	};

	/// <summary>
	/// Number font slots: 0 to 9 hold the rank column, 10 to 19 the rate column, and the last two
	/// the page counter. RankDraw addresses the first two groups as 0+row and 10+row, so this order
	/// must not change.
	/// </summary>
	private enum E_NUM_FONT
	{
		RANK_01_RANK,
		RANK_02_RANK,
		RANK_03_RANK,
		RANK_04_RANK,
		RANK_05_RANK,
		RANK_06_RANK,
		RANK_07_RANK,
		RANK_08_RANK,
		RANK_09_RANK,
		RANK_10_RANK,

		RANK_01_RATE,
		RANK_02_RATE,
		RANK_03_RATE,
		RANK_04_RATE,
		RANK_05_RATE,
		RANK_06_RATE,
		RANK_07_RATE,
		RANK_08_RATE,
		RANK_09_RATE,
		RANK_10_RATE,

		LIST_PAGE_BUNBO,
		LIST_PAGE_BUNSHI,

		MAX,
	};

	/// <summary>
	/// Indices into m_UI. The constructor's sprite, layer and order tables are read in this same
	/// order, so a new entry here needs a matching entry in each of those tables. NONE is not used
	/// as an index.
	/// </summary>
	public enum E_UI
	{
		NONE = -1,

		RANKING_WINDOW,
		RANKING_MYRANK_BUTTON,
		RANKING_MYRANK_STR,
		RANKING_RANK1ST_STR,
		RANKING_RANK1ST_BUTTON,
		RANKING_PAGE_WINDOW,
		LIST_PAGE_L,
		LIST_PAGE_R,

		MAX,
	};

	/// <summary>
	/// Normal path: InMenuTop enters TO_RANKING, then MY_RANK_CONNECT_WAIT, RANK1ST_CONNECT_WAIT,
	/// RANKING_MAIN and finally RANKING_TO_RETURN. A failed request in either wait state goes to
	/// CONNECT_ERROR_DIALOG and from there to RANKING_TO_RETURN.
	/// </summary>
	private enum E_STATE
	{
		NONE = 0,
		TO_RANKING,
		MY_RANK_CONNECT_WAIT,
		RANK1ST_CONNECT_WAIT,
		CONNECT_ERROR_DIALOG,
		RANKING_MAIN,
		RANKING_TO_RETURN,
	};

	/// <summary>
	/// Selects which list is shown, and is also the index into m_RankList and m_MyRankNo.
	/// </summary>
	private enum E_RANK_CTG
	{
		MY_RANK,
		RANK_1ST,

		MAX,
	};

	/// <summary>
	/// One parsed row: the position number, the name decoded from the entry's optional "json" field
	/// (empty when that field is absent or unreadable), and the rate.
	/// </summary>
	private class RankParam {
		public int rank;
		public string name;
		public int rate;
	}

	/// <summary>
	/// Root of the whole screen. Sprites are created under it and fonts under the window sprite, so
	/// moving or deactivating the root moves or hides everything.
	/// </summary>
	private UnityEngine.GameObject m_GameObject = null;

	private MatchingRanking.E_STATE m_State = MatchingRanking.E_STATE.NONE;

	private LibSprite[]			m_UI = null;
	private libFontDraw[]		m_Font = null;
	private libFontDraw[]		m_NumFont = null;

	/// <summary>
	/// Frame counter for the slide-in and slide-out, reset to 0 on entering TO_RANKING and
	/// RANKING_TO_RETURN.
	/// </summary>
	private int					m_MoveCount = 0;
	private bool				m_bModeEnd = false;

	/// <summary>
	/// Touch state passed by reference to GameManager.SpriteCollider2dCheck every frame in
	/// RANKING_MAIN. m_TouchButtonNo indexes that frame's button array, not m_UI.
	/// </summary>
	private bool				m_bTouchStart = false;
	private int					m_TouchButtonNo = -1;

	private E_RANK_CTG			m_RankCtg = E_RANK_CTG.MY_RANK;
	private System.Collections.Generic.List<RankParam>[] m_RankList = new System.Collections.Generic.List<RankParam>[(int)E_RANK_CTG.MAX];
	/// <summary>
	/// The player's rank number per category, -1 until the own-rank response is parsed. RankDraw
	/// colours the row whose rank equals this value.
	/// </summary>
	private int[]				m_MyRankNo = new int[(int)E_RANK_CTG.MAX];

	/// <summary>
	/// Zero-based page of the top-ranking list. m_PageMax is the page count set when that list is
	/// parsed, and RankDraw shows m_NowPageNo+1 against it.
	/// </summary>
	private int					m_NowPageNo = 0;
	private int					m_PageMax = 0;

	/// <summary>
	/// Rows per page, which is also the number of name, rank and rate slots.
	/// </summary>
	private static readonly int PAGE_DRAW_MAX = 10;

	/// <summary>
	/// Grey tint for the tab that is not selected. The SetMove fades keep its RGB and only vary its
	/// alpha.
	/// </summary>
	public static readonly Color TAB_DISABLE_COL = LibSprite.CalcColByteToFloat(128, 128, 128, 255);
	private static readonly Color MY_RANK_NAME_COL = LibSprite.CalcColByteToFloat(255, 210, 65, 255);

	/// <summary>
	/// Becomes true once the slide-out completes. SetMove clears it when the screen is entered and
	/// when the slide-out starts.
	/// </summary>
	public bool IsEnd
	{
		get { return m_bModeEnd; }
	}

	//------------------------------------------------------------------------------
	public MatchingRanking()
	{
		///////////////////////////////////////////////////////////////////////
		//	アクティブ状態
		m_GameObject = new GameObject("MatchingRanking");
		// The root hangs under the menu behaviour's object and starts inactive, so Update does
		// nothing until InMenuTop activates it.
		m_GameObject.transform.parent = MenuBehaviour.I.gameObject.transform;
		m_GameObject.SetActive(false);

		///////////////////////////////////////////////////////////////////////
		//	ＵＩ
		MenuBehaviour.E_SPRITE[] sUiSprID = new MenuBehaviour.E_SPRITE[]
		{
			MenuBehaviour.E_SPRITE.RANKING_WINDOW,
			MenuBehaviour.E_SPRITE.RANKING_TAB_BUTTON,
			MenuBehaviour.E_SPRITE.RANKING_MYRANK_STR,
			MenuBehaviour.E_SPRITE.RANKING_RANK1ST_STR,
			MenuBehaviour.E_SPRITE.RANKING_TAB_BUTTON,
			MenuBehaviour.E_SPRITE.RANKING_PAGE_WINDOW,
			MenuBehaviour.E_SPRITE.LIST_PAGE_L,
			MenuBehaviour.E_SPRITE.LIST_PAGE_R,
		};
		string[] sUiSortingLayer = new string[]
		{
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
		};
		// Higher orders draw in front: the window at 0, the tab buttons and page window at 10, the
		// tab labels at 20 above their buttons, and the page arrows at 30.
		int[] sUiSortingOrder = new int[]
		{
			0,
			10,
			20,
			20,
			10,
			10,
			30,
			30,
		};



		// One hidden sprite per E_UI entry. Both tab buttons use the same sprite and are told
		// apart only by their slot.
		m_UI = new LibSprite[(int)E_UI.MAX];
		for( int sNo=0; sNo<(int)E_UI.MAX; sNo++ )
		{
			m_UI[sNo] = new LibSprite( MenuBehaviour.I.GetSprite( sUiSprID[sNo] ), m_GameObject, "ui" + sNo );
			m_UI[sNo].m_GameObject.SetActive( false );
			m_UI[sNo].SetSortingLayerName( sUiSortingLayer[sNo] );
			m_UI[sNo].SetSortingOrder( sUiSortingOrder[sNo] );
		}
		///////////////////////////////////////////////////////////////////////
		//	アニメーションフォント
		LibFontDic.E_FONT_DIC_CTG[] sNumFontCtg = new LibFontDic.E_FONT_DIC_CTG[(int)E_NUM_FONT.MAX] {
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,

			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,

			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,
		};
		// Character capacity per slot: 8 for each rank and rate, 3 for each page number.
		int[] sNumDrawMax = new int[(int)E_NUM_FONT.MAX] {
			8,
			8,
			8,
			8,
			8,
			8,
			8,
			8,
			8,
			8,

			8,
			8,
			8,
			8,
			8,
			8,
			8,
			8,
			8,
			8,

			3,
			3,
		};
		string[] sNumSortingLayer = new string[(int)E_NUM_FONT.MAX] {
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",

			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",

			"UiFore",
			"UiFore",
		};
		int[] sNumSortingOrder = new int[(int)E_NUM_FONT.MAX] {
			10,
			10,
			10,
			10,
			10,
			10,
			10,
			10,
			10,
			10,

			10,
			10,
			10,
			10,
			10,
			10,
			10,
			10,
			10,
			10,

			20,
			20,
		};
		// Ranks are centred and rates right-aligned. The two page numbers are aligned left and
		// right respectively.
		libFontDraw.E_ALIGN[] sNumAlign = new libFontDraw.E_ALIGN[]
		{
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,

			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,

			libFontDraw.E_ALIGN.LEFT,
			libFontDraw.E_ALIGN.RIGHT,
		};

		m_NumFont = new libFontDraw[(int)E_NUM_FONT.MAX];
		for( int sNo=0; sNo<(int)E_NUM_FONT.MAX; sNo++ )
		{
			// Number fonts are created under the ranking window sprite, so they follow its slide.
			// RankDraw later moves the two page-number slots under the page window.
			m_NumFont[sNo] = new libFontDraw( "num_" + sNo, sNumDrawMax[sNo], LibFontDic.GetFontDic( sNumFontCtg[sNo] ),
				m_UI[ (int)E_UI.RANKING_WINDOW ].m_GameObject, false );
			m_NumFont[sNo].SetSortingLayerName( sNumSortingLayer[sNo] );
			m_NumFont[sNo].SetSortingOrder( sNumSortingOrder[sNo] );
			m_NumFont[sNo].ALIGN = sNumAlign[sNo];
			m_NumFont[sNo].SetMergin( LibFontDic.DEF_MERGIN[(int)sNumFontCtg[sNo] ] );
			m_NumFont[sNo].AddColorAnim();
		}
		///////////////////////////////////////////////////////////////////////
		//	テキストフォント
		string[] sFontSortingLayer = new string[(int)E_FONT.MAX] {
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
		};
		int[] sFontSortingOrder = new int[(int)E_FONT.MAX] {
			10,
			10,
			10,
			10,
			10,
			10,
			10,
			10,
			10,
			10,
		};
		int[] sFontDrawMax = new int[(int)E_FONT.MAX] {
			12,
			12,
			12,
			12,
			12,
			12,
			12,
			12,
			12,
			12,
		};
		// Ten name slots, each holding up to 12 characters in the FONT_32_0 dictionary, all
		// left-aligned.
		m_Font = new libFontDraw[(int)E_FONT.MAX];
		for( int sNo=0; sNo<(int)E_FONT.MAX; sNo++ )
		{
			m_Font[sNo] = new libFontDraw( "font" + sNo, sFontDrawMax[sNo], LibFontDic.GetFontDic( LibFontDic.E_FONT_DIC_CTG.FONT_32_0 ),
				m_UI[ (int)E_UI.RANKING_WINDOW ].m_GameObject, true );
			m_Font[sNo].SetSortingLayerName( sFontSortingLayer[sNo] );
			m_Font[sNo].SetSortingOrder( sFontSortingOrder[sNo] );
			m_Font[sNo].ALIGN = libFontDraw.E_ALIGN.LEFT;
			m_Font[sNo].SetMergin( LibFontDic.DEF_MERGIN[0] );
			m_Font[sNo].AddColorAnim();
		}
		//	変数をクリア
		m_State = MatchingRanking.E_STATE.NONE;
		m_MoveCount = 0;
		m_bModeEnd = false;
		m_bTouchStart = false;
		m_TouchButtonNo = -1;

		m_RankCtg = E_RANK_CTG.MY_RANK;
		// The two lists are created once here and afterwards only cleared, so entries of
		// m_RankList are never null.
		for( int sNo = 0; sNo<(int)E_RANK_CTG.MAX; sNo++ )
		{
			m_RankList[sNo] = new System.Collections.Generic.List<RankParam>();
			m_RankList[sNo].Clear();
		}
		for( int sNo = 0; sNo<(int)E_RANK_CTG.MAX; sNo++ )
		{
			// -1 marks the own rank as not yet known.
			m_MyRankNo[sNo] = -1;
		}

		m_NowPageNo = 0;
		m_PageMax = 0;
	}	// MatchingRanking()

	//------------------------------------------------------------------------------
	// デストラクタ
	~MatchingRanking()
	{
		// The finalizer only drops references. It does not destroy the GameObjects created in the
		// constructor.
		m_RankList = null;
		m_MyRankNo = null;
		m_UI = null;
		m_NumFont = null;
		m_Font = null;
		m_GameObject = null;
	}	// ~MatchingRanking()

	//------------------------------------------------------------------------------
	public void Update()
	{
		// All per-frame work, including the sprite and font updates, is skipped while the root is
		// inactive: before InMenuTop and after the slide-out ends.
		if( m_GameObject.activeInHierarchy )
		{
			switch( m_State )
			{
			//---------------------------------------------------
			//	状態：ランキングへ
			case E_STATE.TO_RANKING:
				m_MoveCount++;

				// 移動
				float sX = 0.0f;
				// Eases x from MENU_ALL_MOVE_X to 0 over MENU_ALL_MOVE_TIME frames. On the final
				// frame sX stays 0, so the screen lands exactly at the origin while the title
				// changes and the first request starts.
				if( m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME )
				{
					sX = libMath.SlowdownFloat( MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME );
				} else {
					MenuBehaviour.I.SetTitleName( MenuBehaviour.E_SPRITE.TITLE_RANKING );
					SetMove( E_STATE.MY_RANK_CONNECT_WAIT );
				}
				m_GameObject.transform.localPosition = new Vector3( sX, 0.0f, 0.0f );
				break;

			//---------------------------------------------------
			//	状態：メイン処理
			case E_STATE.RANKING_MAIN:
				// This order defines m_TouchButtonNo: 0 is return, 1 the own-rank tab, 2 the
				// top-rank tab, 3 the left arrow and 4 the right arrow. Buttons are matched below
				// by comparing sprite references.
				LibSprite[] sSpriteList1 = new LibSprite[]
				{
					MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ),
					m_UI[(int)E_UI.RANKING_MYRANK_BUTTON],
					m_UI[(int)E_UI.RANKING_RANK1ST_BUTTON],
					m_UI[(int)E_UI.LIST_PAGE_L],
					m_UI[(int)E_UI.LIST_PAGE_R],
				};
				bool sBeforeTS1 = m_bTouchStart;
				bool sRet1 = GameManager.SpriteCollider2dCheck( GameManager.I.CameraObject,
					sSpriteList1, ref m_bTouchStart, ref m_TouchButtonNo, false );

				// A button acts only on release. The touch flag must go from true to false in this
				// frame and the check must report a hit. A new press only changes the flag.
				if( sBeforeTS1 == false && m_bTouchStart == true ) {
					//	StartTouchする対象なし
				} else
				if( sBeforeTS1 == true && m_bTouchStart == false && sRet1 == true ) {
					if( sSpriteList1[m_TouchButtonNo] == MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) )
					{
						libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.CANCEL ),
						                 LibAudioUtility.SE_VOLUME_RATE_MAX );
						SetMove( E_STATE.RANKING_TO_RETURN );
					} else
					if( sSpriteList1[m_TouchButtonNo] == m_UI[(int)E_UI.RANKING_MYRANK_BUTTON] )
					{
						// Pressing the tab that is already selected does nothing and plays no
						// sound.
						if( m_RankCtg == E_RANK_CTG.RANK_1ST ) {
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ),
							                 LibAudioUtility.SE_VOLUME_RATE_MAX );
							//	自分のランクへ戻す
							m_RankCtg = E_RANK_CTG.MY_RANK;
							// The own-rank view always draws from row 0 and leaves m_NowPageNo
							// unchanged, so switching back to the top-ranking tab reopens the page
							// last shown there.
							RankDraw( m_RankCtg, 0 );
						}
					} else
					if( sSpriteList1[m_TouchButtonNo] == m_UI[(int)E_UI.RANKING_RANK1ST_BUTTON] )
					{
						if( m_RankCtg == E_RANK_CTG.MY_RANK ) {
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ),
							                 LibAudioUtility.SE_VOLUME_RATE_MAX );
							//	上位ランキングへ切り替え
							m_RankCtg = E_RANK_CTG.RANK_1ST;
							RankDraw( m_RankCtg, m_NowPageNo );
						}
					} else
					if( sSpriteList1[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_L] )
					{
						// Page bounds are kept by RankDraw, which hides the left arrow on page 0
						// and the right arrow on the last page. An arrow is therefore only present
						// when a neighbouring page exists.
						libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ),
						                 LibAudioUtility.SE_VOLUME_RATE_MAX );
						//	前のページへ
						m_NowPageNo--;
						RankDraw( m_RankCtg, m_NowPageNo );
					} else
					if( sSpriteList1[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_R] )
					{
						libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ),
						                 LibAudioUtility.SE_VOLUME_RATE_MAX );
						//	次のページへ
						m_NowPageNo++;
						RankDraw( m_RankCtg, m_NowPageNo );
					}
				} else {
					//	すべて発火せず
				}
				break;

			//---------------------------------------------------
			//	状態：ランキング終了⇒メニューへ戻る
			case E_STATE.RANKING_TO_RETURN:
				m_MoveCount++;

				// 移動
				float sX2 = 0.0f;
				// Eases x from 0 to -MENU_ALL_MOVE_X. When the count reaches MENU_ALL_MOVE_TIME
				// the screen ends: IsEnd turns true, the root is hidden, and AllDisable resets the
				// sprites and empties the text and lists. The break skips the position write for
				// that last frame.
				if( m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME )
				{
					sX2 = libMath.SlowdownFloat( 0.0f, -MenuBehaviour.MENU_ALL_MOVE_X, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME );
				} else {
					m_bModeEnd = true;
					m_GameObject.SetActive( false );
					AllDisable();
					break;
				}
				m_GameObject.transform.localPosition = new Vector3( sX2, 0.0f, 0.0f );
				break;

			//---------------------------------------------------
			//	状態：通信待ち
			case E_STATE.MY_RANK_CONNECT_WAIT:
			case E_STATE.RANK1ST_CONNECT_WAIT:
				// Both wait states poll the shared WWWWrapper and read the response only after
				// IsConnecting turns false. The current state decides which parser runs.
				if( WWWWrapper.I.IsConnecting == false )
				{
					//	通信終わった
					if( WWWWrapper.I.IsWWWSuccess == true )
					{
						//	通信成功
						if( m_State == E_STATE.MY_RANK_CONNECT_WAIT )
						{
							// The own-rank response is parsed first, and only then does SetMove
							// issue the top-ranking request, so the two calls never overlap on the
							// wrapper.
							RankingJsonParse( E_RANK_CTG.MY_RANK, WWWWrapper.I.GetWWWText() );
							//	ランキングリスト取得へ
							SetMove( E_STATE.RANK1ST_CONNECT_WAIT );
						} else
						if( m_State == E_STATE.RANK1ST_CONNECT_WAIT )
						{
							RankingJsonParse( E_RANK_CTG.RANK_1ST, WWWWrapper.I.GetWWWText() );
							//	メイン処理へ
							SetMove( E_STATE.RANKING_MAIN );
						}
					} else {
						//	通信失敗
						NowLoadingBehaviour.I.Off();
						// The loading indicator is switched off before the error dialog opens. The
						// screen then waits in CONNECT_ERROR_DIALOG.
						DialogBehaviour.I.WWWErrorDialog();
						SetMove( E_STATE.CONNECT_ERROR_DIALOG );
					}
				}
				break;

			//---------------------------------------------------
			//	ダイアログ閉じました
			case E_STATE.CONNECT_ERROR_DIALOG:
				// Once the dialog closes, the screen slides out without ever drawing a ranking.
				if( DialogBehaviour.I.IsDialog == false )
				{
					SetMove( E_STATE.RANKING_TO_RETURN );
				}
				break;
			}	// switch( m_State )

			//-------------------------------------------------
			//	ＵＩ、フォント
			for( int sCnt=0; sCnt<m_UI.Length; sCnt++ ) {
				m_UI[sCnt].Update();
			}
			for( int sCnt=0; sCnt<m_Font.Length; sCnt++ ) {
				m_Font[sCnt].Update();
			}
			for( int sCnt=0; sCnt<m_NumFont.Length; sCnt++ ) {
				m_NumFont[sCnt].Update();
			}
		}	// if( m_GameObject.activeInHierarchy ) {
	}	//	Update


	//------------------------------------------------------------------------------
	//	メインメニューからランキングへ行ってきた
	public void InMenuTop()
	{
		// Entry point from the main menu. It must be called before Update does anything, and
		// calling it again restarts the screen with empty lists.
		SetMove( E_STATE.TO_RANKING );
	}

	//------------------------------------------------------------------------------
	private void SetMove( E_STATE state )
	{
		// The state is stored first; the switch then does the one-time entry work for that state.
		m_State = state;
		switch( m_State )
		{
		//---------------------------------------------------
		//	状態：ランキングへ
		case E_STATE.TO_RANKING:
			// Resets the selection, page and counters, and places the root at the off-screen x
			// that Update eases toward 0.
			m_GameObject.SetActive( true );
			m_bModeEnd = false;
			m_MoveCount = 0;

			m_RankCtg = E_RANK_CTG.MY_RANK;
			m_NowPageNo = 0;
			m_PageMax = 0;

			m_GameObject.transform.localPosition = new Vector3( MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, 0.0f );
			//	アニメーション
			Color col1 = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
			Color col2 = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			// The window, tab buttons and tab labels fade in from alpha 0 at fixed positions.
			// Every element except the window is first reparented under the window, so its
			// position is relative to the window.
			E_UI[] sAnimUi1 = new E_UI[] {
				E_UI.RANKING_WINDOW,
				E_UI.RANKING_MYRANK_BUTTON,
				E_UI.RANKING_MYRANK_STR,
				E_UI.RANKING_RANK1ST_STR,
				E_UI.RANKING_RANK1ST_BUTTON,
			};

			Vector3[] sPos = new Vector3[]
			{
				new Vector3(  0.57f, -0.35f, 0.00f ),
				new Vector3( -3.39f,  2.35f, 0.00f ),
				new Vector3( -3.39f,  2.35f, 0.00f ),
				new Vector3( -1.69f,  2.35f, 0.00f ),
				new Vector3( -1.69f,  2.35f, 0.00f ),
			};

			for( int sCnt=0; sCnt<sAnimUi1.Length; sCnt++ )
			{
				if( sAnimUi1[sCnt] != E_UI.RANKING_WINDOW )
				{
					m_UI[(int)sAnimUi1[sCnt]].m_GameObject.transform.parent = m_UI[(int)E_UI.RANKING_WINDOW].m_GameObject.transform;
				}
				m_UI[(int)sAnimUi1[sCnt]].m_GameObject.SetActive( true );
				m_UI[(int)sAnimUi1[sCnt]].SetPos( sPos[sCnt] );
				// The unselected tab fades into the grey tint instead of white. m_RankCtg was just
				// set to MY_RANK, so here only the top-rank button takes the grey.
				if(
					(m_RankCtg == E_RANK_CTG.MY_RANK && sAnimUi1[sCnt] == E_UI.RANKING_RANK1ST_BUTTON)
					||( m_RankCtg == E_RANK_CTG.RANK_1ST && sAnimUi1[sCnt] == E_UI.RANKING_MYRANK_BUTTON)
				) {
					Color sColOff = new Color( TAB_DISABLE_COL.r, TAB_DISABLE_COL.g, TAB_DISABLE_COL.b, 0.0f );
					Color sColOn = new Color( TAB_DISABLE_COL.r, TAB_DISABLE_COL.g, TAB_DISABLE_COL.b, 1.0f );
					m_UI[(int)sAnimUi1[sCnt]].m_ColorAnim.PlayAnim(
						sColOff, sColOff, sColOn, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
				} else {
					m_UI[(int)sAnimUi1[sCnt]].m_ColorAnim.PlayAnim( col1, col1, col2, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
				}
			}
			// Old results are discarded, so each visit shows freshly fetched data.
			for( int sCnt=0; sCnt<m_RankList.Length; sCnt++ ) {
				m_RankList[sCnt].Clear();
			}
			for( int sCnt=0; sCnt<m_MyRankNo.Length; sCnt++ ) {
				m_MyRankNo[sCnt] = -1;
			}
			break;

		//---------------------------------------------------
		//	状態：メイン処理
		case E_STATE.RANKING_MAIN:
			// Both responses have been parsed by this point. The loading indicator shown since the
			// first request is switched off and the current category is drawn from page 0.
			NowLoadingBehaviour.I.Off();
			RankDraw( m_RankCtg, 0 );
			break;

		//---------------------------------------------------
		//	状態：メニューへ戻る
		case E_STATE.RANKING_TO_RETURN:
			// Starts the slide-out. All eight UI elements, every name slot and every number slot
			// fade to alpha 0 over the same number of frames as the movement in Update. The
			// unselected tab fades out from its grey.
			m_MoveCount = 0;
			m_bModeEnd = false;
			Color col3 = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			Color col4 = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
			E_UI[] sAnimUi2 = new E_UI[] {
				E_UI.RANKING_WINDOW,
				E_UI.RANKING_MYRANK_BUTTON,
				E_UI.RANKING_MYRANK_STR,
				E_UI.RANKING_RANK1ST_STR,
				E_UI.RANKING_RANK1ST_BUTTON,
				E_UI.RANKING_PAGE_WINDOW,
				E_UI.LIST_PAGE_L,
				E_UI.LIST_PAGE_R,
			};

			for( int sCnt=0; sCnt<sAnimUi2.Length; sCnt++ )
			{
				if(
					(m_RankCtg == E_RANK_CTG.MY_RANK && sAnimUi2[sCnt] == E_UI.RANKING_RANK1ST_BUTTON)
					||( m_RankCtg == E_RANK_CTG.RANK_1ST && sAnimUi2[sCnt] == E_UI.RANKING_MYRANK_BUTTON)
				) {
					Color sColOff = new Color( TAB_DISABLE_COL.r, TAB_DISABLE_COL.g, TAB_DISABLE_COL.b, 0.0f );
					Color sColOn = new Color( TAB_DISABLE_COL.r, TAB_DISABLE_COL.g, TAB_DISABLE_COL.b, 1.0f );
					m_UI[(int)sAnimUi2[sCnt]].m_ColorAnim.PlayAnim(
						sColOn, sColOn, sColOff, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
				} else {
					m_UI[(int)sAnimUi2[sCnt]].m_ColorAnim.PlayAnim( col3, col3, col4, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
				}
			}
			for( int sCnt=0; sCnt<m_Font.Length; sCnt++ )
			{
				m_Font[sCnt].PlayColorAnim( col3, col3, col4, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
			}
			for( int sCnt=0; sCnt<m_NumFont.Length; sCnt++ )
			{
				m_NumFont[sCnt].PlayColorAnim( col3, col3, col4, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
			}
			break;

		//---------------------------------------------------
		//	状態：自分のランキング通信待機
		case E_STATE.MY_RANK_CONNECT_WAIT:
			// The request kind depends on the battle flag, with MATCHING_BATTLE checked first. If
			// neither flag is set, no request is started here.
			if (GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE))
			{
				GameHttp.I.HttpAPI(GameHttp.E_HTTP_API.MY_RANKING, null, 0, 0);
			}
			else if (GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE))
			{
				GameHttp.I.HttpAPI(GameHttp.E_HTTP_API.COST_MATCH_MY_RANKING, null, 0, 0);
			}
			// The loading indicator stays on through the second request. It is switched off in
			// RANKING_MAIN or on an error.
			NowLoadingBehaviour.I.SetMode( NowLoadingBehaviour.E_MODE.CONNECTIONG );
			break;

		//---------------------------------------------------
		//	状態：1stランキング通信待機
		case E_STATE.RANK1ST_CONNECT_WAIT:
			if (GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE))
			{
				// The second request follows the same flag order as the first.
				GameHttp.I.HttpAPI(GameHttp.E_HTTP_API.RANKING, null, 1, 100);
			}
			else if (GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE))
			{
				GameHttp.I.HttpAPI(GameHttp.E_HTTP_API.COST_MATCH_RANKING, null, 1, 100);
			}
			break;

		//---------------------------------------------------
		//	WWW接続エラー
		case E_STATE.CONNECT_ERROR_DIALOG:
			// No entry work is needed, because Update opened the dialog before switching to this
			// state.
			break;
		}	// switch( m_State )
	}	//	SetMove()

	//------------------------------------------------------------------------------
	//	ランク描画
	private void RankDraw( E_RANK_CTG ctg, int page )
	{
		//	画面を一旦リリース
		int sDrawTop = 0;		//	描画開始位置（ページング描画に使用）
		// Only the top-ranking list pages; the own-rank list always starts at entry 0. Example:
		// page 2 draws entries 20 to 29.
		if( ctg == E_RANK_CTG.RANK_1ST )
		{
			sDrawTop = PAGE_DRAW_MAX * page;
		}
		// Every slot is cleared before it is filled, so rows past the end of the list stay blank.
		// For example, a 25-entry list on page 2 fills rows 0 to 4 and leaves rows 5 to 9 empty.
		for( int sCnt=0; sCnt<PAGE_DRAW_MAX; sCnt++ )
		{
			m_Font[0+sCnt].ReleaseText();
			m_NumFont[0+sCnt].ReleaseText();
			m_NumFont[10+sCnt].ReleaseText();

			if( m_RankList[(int)ctg].Count <= sDrawTop + sCnt ) {
				continue;
			}
			//	名前描画
			m_Font[0+sCnt].SetText( m_RankList[(int)ctg][sDrawTop+sCnt].name,
				new Vector2( -1.97f,  1.52f-0.42f*sCnt ) );

			// Rows are 0.42 units apart, starting at y 1.52 for names. Highlighting compares rank
			// numbers, so the own row is marked in whichever list contains it.
			if( m_RankList[(int)ctg][sDrawTop+sCnt].rank == m_MyRankNo[(int)ctg] ) {
				m_Font[0+sCnt].SetColor( MY_RANK_NAME_COL );
			}
			// The rank goes to number slot row at x -3.31 and the rate to slot 10+row at x 3.78,
			// both on the same row pitch as the names.
			m_NumFont[0+sCnt].SetText(  Number.ConvString( m_RankList[(int)ctg][sDrawTop+sCnt].rank,
				false, 6, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( -3.31f, 1.51f-0.42f*sCnt ) );
			m_NumFont[10+sCnt].SetText( Number.ConvString( m_RankList[(int)ctg][sDrawTop+sCnt].rate,
				false, 6, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2(  3.78f, 1.51f-0.42f*sCnt ) );
		}
		//	ページのオンオフ
		E_UI[] sRanking = new E_UI[]
		{
			E_UI.RANKING_PAGE_WINDOW,
			E_UI.LIST_PAGE_L,
			E_UI.LIST_PAGE_R,
		};
		Vector3[] sPos = new Vector3[]
		{
			new Vector3(  2.96f,  2.33f, 0.00f ),
			new Vector3( -4.59f,  0.12f, 0.00f ),
			new Vector3(  4.54f,  0.12f, 0.00f ),
		};
		// The page window and arrows are moved under the ranking window. They are shown at fixed
		// positions only for the top-ranking list and hidden for the own-rank list.
		for( int sCnt=0; sCnt<sRanking.Length; sCnt++ )
		{
			m_UI[(int)sRanking[sCnt]].m_GameObject.transform.parent = m_UI[(int)E_UI.RANKING_WINDOW].m_GameObject.transform;
			if(
				sRanking[sCnt] == E_UI.RANKING_PAGE_WINDOW
				||sRanking[sCnt] == E_UI.LIST_PAGE_L
				||sRanking[sCnt] == E_UI.LIST_PAGE_R
			){
				if( ctg == E_RANK_CTG.MY_RANK ) {
					m_UI[(int)sRanking[sCnt]].m_GameObject.SetActive( false );
				} else
				if( ctg == E_RANK_CTG.RANK_1ST ) {
					m_UI[(int)sRanking[sCnt]].m_GameObject.SetActive( true );
					m_UI[(int)sRanking[sCnt]].SetPos( sPos[sCnt] );
				}
			}
		}
		//	ランキング切替ボタンの色
		m_UI[(int)E_UI.RANKING_MYRANK_BUTTON].m_ColorAnim.StopAnim = true;
		// Any running tab fade is stopped before the colours are set directly, so a fade started
		// on entry cannot overwrite the selection tint afterwards.
		m_UI[(int)E_UI.RANKING_RANK1ST_BUTTON].m_ColorAnim.StopAnim = true;
		if( ctg == E_RANK_CTG.MY_RANK )
		{
			// Own-rank view: the selected tab is white, the other is grey, and the page counter
			// text is cleared.
			m_UI[(int)E_UI.RANKING_MYRANK_BUTTON].SetColor( new Color( 1.0f, 1.0f, 1.0f, 1.0f ) );
			m_UI[(int)E_UI.RANKING_RANK1ST_BUTTON].SetColor( TAB_DISABLE_COL );
			//	ページ番号
			m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].ReleaseText();
			m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNSHI].ReleaseText();
		} else
		if( ctg == E_RANK_CTG.RANK_1ST ) {
			// Top-rank view: the counter slots move under the page window. LIST_PAGE_BUNBO shows
			// m_PageMax and LIST_PAGE_BUNSHI shows m_NowPageNo+1, e.g. 3 and 1 on the first of
			// three pages.
			m_UI[(int)E_UI.RANKING_MYRANK_BUTTON].SetColor( TAB_DISABLE_COL );
			m_UI[(int)E_UI.RANKING_RANK1ST_BUTTON].SetColor( new Color( 1.0f, 1.0f, 1.0f, 1.0f ) );
			//	ページ番号
			m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].SetParent( m_UI[(int)E_UI.RANKING_PAGE_WINDOW].m_GameObject );
			m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNSHI].SetParent( m_UI[(int)E_UI.RANKING_PAGE_WINDOW].m_GameObject );
			m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].SetText(  Number.ConvString( m_PageMax,
				false, 3, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 0.62f, 0.01f ) );
			m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNSHI].SetText( Number.ConvString( m_NowPageNo+1,
				false, 3, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 0.23f, 0.01f ) );
			//	ページング可能？
			if( m_NowPageNo <= 0 ) {
				// All arrows were activated above, so the bounds only need to hide them. Page 0
				// hides the left arrow. With m_PageMax 3, page 2 gives 3 >= 3 and hides the right
				// one. An empty list has m_PageMax 1, so both arrows are hidden.
				m_UI[(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive( false );
			}
			if( (m_NowPageNo+1) >= m_PageMax ) {
				m_UI[(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive( false );
			}
		}
	}	//	RankDraw()

	//------------------------------------------------------------------------------
	//	一旦ディアクティブ
	private void AllDisable()
	{
		//	UI
		for( int sCnt=0; sCnt<m_UI.Length; sCnt++ )
		{
			// Stops each fade and restores alpha 1 before hiding the sprite, so no half-faded
			// alpha is left for the next visit.
			m_UI[sCnt].m_ColorAnim.StopAnim = true;
			m_UI[sCnt].SetAlpha( 1.0f );
			m_UI[sCnt].m_GameObject.SetActive( false );
		}
		for( int sCnt=0; sCnt<m_Font.Length; sCnt++ )
		{
			// Every text slot is released, including the page counter.
			m_Font[sCnt].ReleaseText();
		}
		for( int sCnt=0; sCnt<m_NumFont.Length; sCnt++ )
		{
			m_NumFont[sCnt].ReleaseText();
		}
		//	ランクリストをリリース（メモリ節約のため
		for( int sCnt=0; sCnt<m_RankList.Length; sCnt++ ) {
			// The lists are emptied here and again on the next TO_RANKING.
			m_RankList[sCnt].Clear();
		}
	}	//	AllDisable()

	//------------------------------------------------------------------------------
	private void RankingJsonParse( E_RANK_CTG ctg, string text )
	{
		// The two responses have different shapes. The own-rank one is a top-level array of
		// entries; the top-ranking one is an object whose "ranking" field holds the array. Each
		// entry needs "no" and "rate", while "json" is optional and supplies the name.
		if( ctg == E_RANK_CTG.MY_RANK )
		{
			//	自分のランキング
			System.Collections.Generic.List<object> sJson =
				MiniJSON.Json.Deserialize( text ) as System.Collections.Generic.List<object>;
			for( int sCnt=0; sCnt<sJson.Count; sCnt++ )
			{
				System.Collections.Generic.Dictionary<string, object> sRank =
					sJson[sCnt] as System.Collections.Generic.Dictionary<string, object>;
				// Values pass through ToString before Int32.Parse, so whichever numeric type the
				// deserializer produced is read as an int.
				int sRankNo = System.Int32.Parse( sRank["no"].ToString() );
				int sRate = System.Int32.Parse( sRank["rate"].ToString() );
				string sName = string.Empty;
				if( sRank.ContainsKey( "json" ) == true ) {
					sName = GetUserNameFromPartyJson( (string)sRank["json"] );
				}
				RankParam sParam = new RankParam();
				sParam.rank = sRankNo;
				sParam.name = sName;
				sParam.rate = sRate;
				// Each entry also overwrites the own rank for both categories. With several
				// entries, the last entry's number is the one highlighted, both here and in the
				// top-ranking list.
				m_RankList[(int)ctg].Add( sParam );
				//	自分の順位（どちらのリストでも強調する）
				m_MyRankNo[(int)E_RANK_CTG.MY_RANK] = m_MyRankNo[(int)E_RANK_CTG.RANK_1ST] = sRankNo;
			}
		} else
		if( ctg == E_RANK_CTG.RANK_1ST )
		{
			//	ランキング
			System.Collections.Generic.Dictionary<string, object> sJson =
				MiniJSON.Json.Deserialize( text ) as System.Collections.Generic.Dictionary<string, object>;
			System.Collections.Generic.List<object> sRankList =
				sJson["ranking"] as System.Collections.Generic.List<object>;
			for( int sCnt=0; sCnt<sRankList.Count; sCnt++ )
			{
				System.Collections.Generic.Dictionary<string, object> sRank =
					sRankList[sCnt] as System.Collections.Generic.Dictionary<string, object>;
				int sRankNo = System.Int32.Parse( sRank["no"].ToString() );
				int sRate = System.Int32.Parse( sRank["rate"].ToString() );
				string sName = string.Empty;
				if( sRank.ContainsKey( "json" ) == true ) {
					sName = GetUserNameFromPartyJson( (string)sRank["json"] );
				}
				RankParam sParam = new RankParam();
				sParam.rank = sRankNo;
				sParam.name = sName;
				sParam.rate = sRate;
				m_RankList[(int)ctg].Add( sParam );
			}
			if( sRankList.Count > 0 )
			{
				//	ページ
				float sSub = (float)sRankList.Count/(float)PAGE_DRAW_MAX;
				// The page count is the number of entries divided by 10, rounded up. For example,
				// 25 entries give 2.5 against 2, so 3 pages, and 20 entries give exactly 2. An
				// empty list still counts as 1 page, which keeps the counter and the arrow bounds
				// in RankDraw valid.
				m_PageMax = sRankList.Count/PAGE_DRAW_MAX;
				if( sSub > (float)m_PageMax ) {
					m_PageMax++;
				}
			} else {
				//	ページ
				m_PageMax = 1;
			}
		}
	}	//	RankingJsonParse()

	//------------------------------------------------------------------------------
	private string GetUserNameFromPartyJson( string text )
	{
		// Decodes an entry's "json" field in four steps: Base64 to bytes, bytes to UTF-8 text,
		// text to a JSON object, then a read of "UserName". A step that throws is logged and
		// yields an empty string, as do a null input, a non-object result and a missing key, so a
		// bad entry shows a blank name and the list parse continues.
		if( text == null ) {
			return string.Empty;
		}
		byte[] sGetByteData = null;
		string sGetText = null;
		try {
			sGetByteData = System.Convert.FromBase64String( text );
		} catch ( System.Exception e ) {
			LibDebugLog.Log("Convert.FromBase64String Exception : " + e.Message );
			return string.Empty;
		}
		try {
			sGetText = System.Text.Encoding.UTF8.GetString( sGetByteData );
		} catch ( System.Exception e ) {
			LibDebugLog.Log("Encoding.UTF8.GetString Exception : " + e.Message );
			return string.Empty;
		}
		//	分解
		System.Collections.Generic.Dictionary<string, object> sJson = null;
		try {
			sJson = MiniJSON.Json.Deserialize( sGetText ) as System.Collections.Generic.Dictionary<string, object>;
		} catch ( System.Exception e ) {
			LibDebugLog.Log("Json.Deserialize Exception : " + e.Message );
			return string.Empty;
		}
		if( sJson == null || sJson.ContainsKey( "UserName" ) == false ) {
			return string.Empty;
		}
		return (string)sJson["UserName"];
	}
}
