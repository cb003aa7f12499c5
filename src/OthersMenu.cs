using UnityEngine;
using UnityLib;

/// <summary>
/// その他
/// </summary>
public sealed class OthersMenu {

	//==========================================================================
	// ■ 定数
	//==========================================================================
	/// <summary> ボタンの最大数 </summary>
	private static readonly int IN_PAGE_BUTTON_MAX = 4;

	/// <summary> メインでのページ数最大値 </summary>
	private static readonly int MAIN_CTG_PAGE_MAX = 3;


	//==========================================================================
	// ■ 列挙
	//==========================================================================
	/// <summary>
	/// UIスプライトのID
	/// </summary>
	public enum E_UI {
		/// <summary> スプライトに無い </summary>
		NONE = -1,
		/// <summary>
		/// The four button bases must stay consecutive, because the code indexes them as
		/// BUTTON_BASE_00 + i for i from 0 to 3. Every E_UI value is also an index into the three
		/// tables in the constructor, so these 11 entries and those tables must keep the same order
		/// and count.
		/// </summary>
		BUTTON_BASE_00,
		BUTTON_BASE_01,
		BUTTON_BASE_02,
		BUTTON_BASE_03,

		/// <summary> 左送りページングボタン </summary>
		LIST_PAGE_L,
		/// <summary> 右送りページングボタン </summary>
		LIST_PAGE_R,

		///<summary> クレジット左背景 </summary>
		CREDIT_BG_LEFT,
		///<summary> クレジット右背景 </summary>
		CREDIT_BG_RIGHT,
		///<summary> クレジット文字（１行目） </summary>
		CREDIT_00,
		///<summary> クレジット文字（２行目） </summary>
		CREDIT_01,
		///<summary> トーンダウン </summary>
		TONE_DOWN,

		/// <summary> Enumの終端 </summary>
		MAX,
	}

	/// <summary>
	/// 文字スプライトID
	/// </summary>
	private enum E_FONT {
		/// <summary> 項目文字 </summary>
		BUTTON_FONT_00,
		/// <summary>
		/// There is one font per button slot. m_Font[i] is made a child of button BUTTON_BASE_00 +
		/// i, so this enum may not have more entries than there are button bases.
		/// </summary>
		BUTTON_FONT_01,
		BUTTON_FONT_02,
		BUTTON_FONT_03,
		/// <summary> Enumの終端 </summary>
		MAX,
	}

	/// <summary> 内部ステート </summary>
	private enum E_STATE {
		/// <summary>
		/// The _00/_01 pairs are the two halves of one transition. For help, _00 slides the current
		/// list out to the left and _01 slides the new list in. For credit, _00 fades to black and
		/// _01 shows or hides the overlay and fades back in. NONE lasts until InMenuTop is called.
		/// </summary>
		NONE,
		TOP_2_OTHER_MENU,
		OTHER_MENU_MAIN,
		OTHER_MENU_2_TOP,
		OTHER_MENU_2_HELP_00,
		OTHER_MENU_2_HELP_01,
		HELP_MAIN,
		HELP_2_OTHER_MENU_00,
		HELP_2_OTHER_MENU_01,
		HELP_DIALOG,
		OTHER_MENU_2_CREDIT_00,
		OTHER_MENU_2_CREDIT_01,
		CREDIT_MAIN,
		CREDDIT_2_OTHER_MENU_00,
		CREDDIT_2_OTHER_MENU_01,
		PURCHASE_HISTORY,
	}

	/// <summary>
	/// メイン内容
	/// </summary>
	private enum E_MAIN_CTG {
		NONE = -1,
		/// <summary>
		/// 新着情報
		/// </summary>
		NEW_INFO,

		/// <summary>
		/// ヘルプ
		/// </summary>
		HELP,

		/// <summary>
		/// 利用規約
		/// </summary>
		ACCEPTABLE_USE_POLICY,

		/// <summary>
		/// プライバシー・ポリシー
		/// </summary>
		PRIVACY_POLICY,

		/// <summary>
		/// 特商法ページ（決済法ページ）
		/// </summary>
		ACT_ON_SETTLEMENT,

		/// <summary>
		/// 特定商取引法に基づく表記
		/// </summary>
		TOKUTEI_SYOU,

		/// <summary>
		/// 購入履歴
		/// </summary>
		PURCHASE_HISTORY,

		/// <summary>
		/// 他ゲーム紹介ページ
		/// </summary>
		CYVITRA_OTHER_GAME,

		/// <summary>
		/// クレジット
		/// </summary>
		CREDIT,

		/// <summary>
		/// 著作権
		/// </summary>
		COPYRIGHT,

		/// <summary> Enumの終端 </summary>
		MAX,
	}

	//==========================================================================
	// ■ メンバ変数
	//==========================================================================
	/// <summary>ステート</summary>
	private E_STATE m_State;

	/// <summary>UI</summary>
	private LibSprite[] m_UI;
	/// <summary>選択ボタン文字描画</summary>
	private libFontDraw[] m_Font;
	/// <summary>親となるゲームオブジェクト</summary>
	private GameObject m_GameObject;
	/// <summary>移動カウント</summary>
	private int m_MoveCount;

	/// <summary>終了フラグ</summary>
	private bool m_bModeEnd;

	/// <summary>開始フラグ</summary>
	private bool m_bTouchStart;

	/// <summary>押下ボタンのNo</summary>
	private int m_TouchButtonNo = -1;

	/// <summary> 描画中のメイン内容リスト </summary>
	private E_MAIN_CTG[] m_MainDrawCtgArray = new E_MAIN_CTG[IN_PAGE_BUTTON_MAX];

	/// <summary>描画中のヘルプ内容リスト</summary>
	private CmnMsgManager.E_HELP_CTG[] m_HelpDrawCtgArray = new CmnMsgManager.E_HELP_CTG[IN_PAGE_BUTTON_MAX];
	
	/// <summary> メイン内容のページNo</summary>
	private int m_MainCtgPageNo;

	/// <summary> ヘルプページNo</summary>
	private int m_HelpPageNo;

	/// <summary> ヘルプページのMAX</summary>
	private int m_HelpPageMax;

	/// <summary> ヘルプページ表示数</summary>
	private int m_HelpDrawNum;

	/// <summary> クレジットが付く場合はtrue</summary>
	private bool m_bCredit;


	//==========================================================================
	// ■ プロパティ
	//==========================================================================
	/// <summary>
	/// 終了チェック
	/// </summary>
	public bool IsEnd {
		// This is set only when the OTHER_MENU_2_TOP fade-out finishes, and SetMove clears it
		// again when the menu is entered.
		get { return m_bModeEnd; }
	}


	//==========================================================================
	// ■ メソッド
	//==========================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public OthersMenu() {
		// ゲームオブジェクトを生成
		m_GameObject = new GameObject("GacyaPlay");
		// The root object is hidden until SetMove activates it. While it is inactive, Update
		// returns at once and does nothing.
		m_GameObject.transform.parent = MenuBehaviour.I.gameObject.transform;
		m_GameObject.SetActive(false);
		
		//--------------------------------------
		// スプライト初期化
		//--------------------------------------
		// スプライトテーブル
		MenuBehaviour.E_SPRITE[] cGraphTable = {
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.LIST_PAGE_L,MenuBehaviour.E_SPRITE.LIST_PAGE_R,
			MenuBehaviour.E_SPRITE.UNIT_INFO_BG,MenuBehaviour.E_SPRITE.UNIT_INFO_BG,
			MenuBehaviour.E_SPRITE.CREDIT_00,
			MenuBehaviour.E_SPRITE.CREDIT_01,
			MenuBehaviour.E_SPRITE.NONE
		};

		// スプライトレイヤーテーブル
		string[] cSpLayerTable = {
			GameDefine.UI_FORE,GameDefine.UI_FORE,
			GameDefine.UI_FORE,GameDefine.UI_FORE,
			GameDefine.UI_FORE,GameDefine.UI_FORE,
			GameDefine.UI_FORE,GameDefine.UI_FORE,
			GameDefine.UI_FORE,GameDefine.UI_FORE,
			GameDefine.UI_FORE
		};

		// スプライトオーダーテーブル
		int[] cSpLayerOrderTable = {
			0,0,
			0,0,
			100,100,
			300,300,
			310,310,
			305
		};

		// スプライトを生成する
		m_UI = new LibSprite[(int)E_UI.MAX];
		// TONE_DOWN is built from the "tex_dot" texture at the fade chip size, so its NONE entry
		// in cGraphTable is never read. Every other slot uses a menu sprite, and every sprite
		// starts inactive.
		for (int i = 0; i < m_UI.Length; i++) {
			if (i == (int)E_UI.TONE_DOWN) {
				Rect	rect = new Rect(0, 0, FadeBehaviour.FADE_CHIP_BASE_SIZE.x,
				FadeBehaviour.FADE_CHIP_BASE_SIZE.y );
				
				m_UI[i] = new LibSprite("tex_dot", rect,
				LibSprite.CENTER_PIVOT , GameManager.BASE_SPRITE_PIXEL_TO_UNITS,
				m_GameObject,"ui"+i );
				
				
				// スケールを合わせる
				m_UI[i].SetScale(FadeBehaviour.FADE_CHIP_BASE_SCALE);
			}
			else {
				// UIリソースを入手
				Sprite sprite = MenuBehaviour.I.GetSprite(cGraphTable[i]);
				// UI生成
				m_UI[i] = new LibSprite(sprite, m_GameObject, "ui" + i);
			}

			//　生成直後は描画を止める
			m_UI[i].m_GameObject.SetActive(false);

			// スプライトレイヤー
			m_UI[i].SetSortingLayerName(cSpLayerTable[i]);			
      
			// スプライトオーダー
			m_UI[i].SetSortingOrder(cSpLayerOrderTable[i]);

			// Both credit backgrounds use the same UNIT_INFO_BG sprite. The right one is mirrored
			// later, when OTHER_MENU_2_CREDIT_01 is entered.
			if (i == (int)E_UI.CREDIT_BG_LEFT || i == (int)E_UI.CREDIT_BG_RIGHT) {
				m_UI[i].SetScale(new Vector3(1.01f, 1.01f,1.01f));
			}
		}

		// フォントの基本的な設定
		string[] cFontLayerTable = {GameDefine.UI_FORE, 
									GameDefine.UI_FORE,
									GameDefine.UI_FORE,
									GameDefine.UI_FORE
									};
		
		// 選択始スプライトオーダー
		int[] cFontLayerOrderTable = {	10,
										10,
		                             	10,
		                             	10
										};
		
		// プライオリティ
		int[]	cTextMaxTable = {	20,
								20,
								20,
								20
							};
		
		// 配置
		UnityLib.libFontDraw.E_ALIGN[] cAlignTable = {	UnityLib.libFontDraw.E_ALIGN.CENTER,
				UnityLib.libFontDraw.E_ALIGN.CENTER,
				UnityLib.libFontDraw.E_ALIGN.CENTER,
				UnityLib.libFontDraw.E_ALIGN.CENTER
		};
		
		// 配置
		UnityLib.libFontDraw.E_VALIGN[] cVAlignTable = {	UnityLib.libFontDraw.E_VALIGN.MIDDLE,
				UnityLib.libFontDraw.E_VALIGN.MIDDLE,
				UnityLib.libFontDraw.E_VALIGN.MIDDLE,
				UnityLib.libFontDraw.E_VALIGN.MIDDLE
		};
		
		
		// Each font is parented to its button sprite, so activating or hiding a button also shows
		// or hides its label. Sort order 10 puts the label above the button's order 0.
		m_Font = new libFontDraw[(int)E_FONT.MAX];



		for (int i = 0; i < m_Font.Length; i++){
			
			m_Font[i] = new libFontDraw("font" + i, cTextMaxTable[i],
			                            UnityLib.LibFontDic.GetFontDic(UnityLib.LibFontDic.E_FONT_DIC_CTG.FONT_32_0),
			                            m_UI[(int)E_UI.BUTTON_BASE_00 + i].m_GameObject, true);
			
			// レイヤー
			m_Font[i].SetSortingLayerName(cFontLayerTable[i]);
			
			// オーダー
			m_Font[i].SetSortingOrder(cFontLayerOrderTable[i]);
			
			m_Font[i].ALIGN = cAlignTable[i];
			m_Font[i].VALIGN = cVAlignTable[i];
			// All fonts take the margin stored at index BUTTON_FONT_00 of DEF_MERGIN.
			m_Font[i].SetMergin(UnityLib.LibFontDic.DEF_MERGIN[(int)E_FONT.BUTTON_FONT_00]);
			
			// The colour animation added here is what PlayColorAnim drives during the fades in
			// SetMove and in the page draws.
			m_Font[i].AddColorAnim();
			
		}



		//--------------------------------------
		// 内部データ初期化
		//--------------------------------------
		// ステートを初期化
		m_State = E_STATE.NONE;
		// 動きカウントを初期化
		m_MoveCount = 0;

		// 終了フラグを初期化
		m_bModeEnd = false;

		// 押し始めフラグを初期化
		m_bTouchStart = false;

		// 押下ボタンの番号を初期化
		m_TouchButtonNo = -1;

		// ボタンページ番号を0に
		m_MainCtgPageNo = 0;

		// ヘルプページ番号を0に
		m_HelpPageNo = 0;

		// ヘルプページ最大を0に
		m_HelpPageMax = 0;

		// This flag chooses the overlay text: true shows CREDIT_00, false shows CREDIT_01. It is
		// set just before the credit transition starts.
		m_bCredit = false;
	}

	/// <summary>
	/// デストラクタ
	/// </summary>
	~OthersMenu() {
		// 参照を削除する
		m_Font = null;
		m_UI = null;
		m_GameObject = null;
	}

	/// <summary>
	/// 更新版
	/// </summary>
	public void Update(){
		// Nothing, not even the sprite and font updates, runs until SetMove has activated the root
		// object.
		if (m_GameObject.activeInHierarchy == false) {
			return;
		}

		// After this switch, every sprite and font is updated once per frame. The only exception
		// is the frame on which OTHER_MENU_2_TOP ends, which returns early.
		switch(m_State){
		// These three slide-in states share one movement: x eases from MENU_ALL_MOVE_X down to 0
		// over MENU_ALL_MOVE_TIME frames, and then the state moves on to the matching main screen.
		case E_STATE.TOP_2_OTHER_MENU:	// トップからやってくる
		case E_STATE.OTHER_MENU_2_HELP_01:
		case E_STATE.HELP_2_OTHER_MENU_01:	// ヘルプの項目からやってくる

			// カウントアップ
			m_MoveCount++;

			{
				// X移動
				float fPosX = 0;

				// 移動時間内かどうか
				if (m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME) {
					// This is the eased position for frame m_MoveCount. On the frame the count
					// reaches the limit, this branch is skipped and fPosX stays 0, so the list
					// lands exactly at the origin.
					fPosX = libMath.SlowdownFloat(MenuBehaviour.MENU_ALL_MOVE_X, 0,m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME);
				}
				else {
					// トップからやってくる
					if (m_State == E_STATE.TOP_2_OTHER_MENU
					    || m_State == E_STATE.HELP_2_OTHER_MENU_01) {
						SetMove (E_STATE.OTHER_MENU_MAIN);
					}
					else if (m_State == E_STATE.OTHER_MENU_2_HELP_01) {
						SetMove (E_STATE.HELP_MAIN);
					}
				}

				m_GameObject.transform.localPosition = new Vector3(fPosX, 0, 0);
			}

			break;

		case E_STATE.OTHER_MENU_MAIN:
		{

			// The order of this table sets the meaning of m_TouchButtonNo: 0 to 3 are the item
			// buttons, 4 and 5 are the arrows, and 6 is the return button, which is shared with
			// MenuBehaviour.
			UnityLib.LibSprite[] pSpriteTable = {	m_UI[(int)E_UI.BUTTON_BASE_00],
				m_UI[(int)E_UI.BUTTON_BASE_01],
				m_UI[(int)E_UI.BUTTON_BASE_02],
				m_UI[(int)E_UI.BUTTON_BASE_03],
				m_UI[(int)E_UI.LIST_PAGE_L],
				m_UI[(int)E_UI.LIST_PAGE_R],
				MenuBehaviour.I.GetSprite(MenuBehaviour.E_UI.RETURN_BUTTON)
			};


			// 前回押し始めフラグをゲット
			bool bLastTouchFlag = m_bTouchStart;
			
			// タッチ判定
			bool bTouchCheck = GameManager.SpriteCollider2dCheck(GameManager.I.CameraObject,
			                                                     pSpriteTable, ref m_bTouchStart, ref m_TouchButtonNo, false);

			// 押し始め
			if (bLastTouchFlag == false && m_bTouchStart) {

				// 何もしない
			}
			else if (bLastTouchFlag &&  m_bTouchStart == false && bTouchCheck) {
					
				// This branch is reached only on the frame a touch that had started ends with
				// SpriteCollider2dCheck returning true. m_TouchButtonNo is then looked up in
				// pSpriteTable by identity.
				if (pSpriteTable [m_TouchButtonNo] == m_UI [(int)E_UI.LIST_PAGE_L]) {
					// SE再生
					libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK),
					                 LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

					// No bounds check is made here. LR_ButtonDraw hides the left arrow on page 0
					// and the right arrow on the last page. The redraw passes bFast=true, so the
					// new items appear at once with no fade.
					m_MainCtgPageNo--;
					MainCtgPageDraw(m_MainCtgPageNo, true);
				} else if (pSpriteTable [m_TouchButtonNo] == m_UI [(int)E_UI.LIST_PAGE_R]) {
					// SE再生
					libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK),
					                 LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

					m_MainCtgPageNo++;
					MainCtgPageDraw(m_MainCtgPageNo, true);
				} else if (pSpriteTable [m_TouchButtonNo] == MenuBehaviour.I.GetSprite (MenuBehaviour.E_UI.RETURN_BUTTON)) {
					// SE再生
					libSEPlayer.Play (GameSound.GetSeName (E_SE_ID.CANCEL),
						LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

					// その他メニューから脱出
					SetMove (E_STATE.OTHER_MENU_2_TOP);	// 移動パターン作成
				}
				else
				{
					// The touched button's slot i picks the category that the last MainCtgPageDraw
					// stored in m_MainDrawCtgArray[i].
					for(int i = 0;i < IN_PAGE_BUTTON_MAX; i++)
					{
						if (pSpriteTable [m_TouchButtonNo] == m_UI [(int)E_UI.BUTTON_BASE_00 +i]) {
							
							{
								// SE再生
								libSEPlayer.Play (GameSound.GetSeName (E_SE_ID.OK),
									LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

								switch(m_MainDrawCtgArray[i])
								{
								// The link entries open an external page and leave the state at
								// OTHER_MENU_MAIN, so the list stays usable afterwards.
								case E_MAIN_CTG.NEW_INFO:
									Application.OpenURL("http://game-publisher.example/55wars/index.html");
									break;
								case E_MAIN_CTG.ACCEPTABLE_USE_POLICY:
									Application.OpenURL("http://game-publisher.example/rules/index.html");
									break;
								case E_MAIN_CTG.PRIVACY_POLICY:
									Application.OpenURL("http://game-publisher.example/55wars/privacy.html");
									break;
								case E_MAIN_CTG.ACT_ON_SETTLEMENT:
									Application.OpenURL("http://game-publisher.example/55wars/sikin.html");
									break;
								case E_MAIN_CTG.TOKUTEI_SYOU:
									Application.OpenURL("http://game-publisher.example/55wars/tokusyo.html");
									break;

								
								// Help does not open a dialog. It starts the slide-out that leads
								// to the help list.
								case E_MAIN_CTG.HELP:
									SetMove (E_STATE.OTHER_MENU_2_HELP_00);	// 移動パターン作成
									break;


								case E_MAIN_CTG.CYVITRA_OTHER_GAME:
									Application.OpenURL("http://goo.gl/MhSiwa");
									break;

								case E_MAIN_CTG.CREDIT:
								{
									m_bCredit = true;
									SetMove (E_STATE.OTHER_MENU_2_CREDIT_00);	// 移動パターン作成
								}
								break;
								case E_MAIN_CTG.COPYRIGHT:
								{
									m_bCredit = false;
									SetMove (E_STATE.OTHER_MENU_2_CREDIT_00);	// 移動パターン作成
								}
									break;

								// The return button and arrows are hidden while the dialog is up,
								// and the PURCHASE_HISTORY case in Update restores them once the
								// dialog closes. The item buttons stay as they are.
								case E_MAIN_CTG.PURCHASE_HISTORY:
									MenuBehaviour.I.SetReturnButtonActive(false);
									m_UI [(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive(false);
									m_UI [(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive(false);

									SetMove(E_STATE.PURCHASE_HISTORY);

									break;
								}
							}
						}
					}
				}
			}	
		}
			break;

		// This waits the same MENU_ALL_ALPHA_TIME frames that SetMove gave the fade-out. It then
		// reports the end, hides everything and returns, skipping the final sprite and font
		// updates.
		case E_STATE.OTHER_MENU_2_TOP:	// トップ画面へ戻る

			// カウントアップ
			m_MoveCount++;

			// フェードアウトが終わったら終了
			if (m_MoveCount >= MenuBehaviour.MENU_ALL_ALPHA_TIME) {
				m_bModeEnd = true;

				AllDisable();

				m_GameObject.SetActive(false);
				return;
			}
			break;

		// Both slide-outs move x from 0 to -MENU_ALL_MOVE_X while the buttons fade out over the
		// same MENU_ALL_MOVE_TIME frames. On the last frame, everything is hidden and the matching
		// _01 state takes over.
		case E_STATE.OTHER_MENU_2_HELP_00:	// ヘルプの項目へ
		case E_STATE.HELP_2_OTHER_MENU_00:	// ヘルプの項目から退場
		{
			
			// カウントアップ
			m_MoveCount++;
			
			{
				// X移動
				float fPosX = 0;
				
				// 移動時間内かどうか
				if (m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME) {
					fPosX = libMath.SlowdownFloat(0,-MenuBehaviour.MENU_ALL_MOVE_X,m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME);
				}
				else{
					// 移動先のステートを作成する
					// ヘルプの項目へ
					if(m_State == E_STATE.OTHER_MENU_2_HELP_00){
						
						// 一時的にその他ボタン描画をすべて不許可にする
						AllDisable();
						
						// 移動状況を作成
						SetMove(E_STATE.OTHER_MENU_2_HELP_01);
						
					}
					// ヘルプの項目から退場
					else if (m_State == E_STATE.HELP_2_OTHER_MENU_00) {
						
						// 一時的にその他ボタン描画をすべて不許可にする
						AllDisable();
						
						// 移動状況を作成
						SetMove(E_STATE.HELP_2_OTHER_MENU_01);


					}

					// SetMove for the _01 state has just placed the root at MENU_ALL_MOVE_X.
					// Writing the same value here keeps the assignment below from snapping the
					// root back to 0.
					fPosX = MenuBehaviour.MENU_ALL_MOVE_X;
				}
				
				m_GameObject.transform.localPosition = new Vector3(fPosX, 0, 0);
			}
		}
			break;
		case E_STATE.HELP_MAIN:	// ヘルプ画面

		{
				// This uses the same index layout as the main list's touch table: buttons 0 to 3,
				// arrows 4 and 5, return button 6.
				UnityLib.LibSprite[] pSpriteTable = {m_UI [(int)E_UI.BUTTON_BASE_00],
				m_UI [(int)E_UI.BUTTON_BASE_01],
				m_UI [(int)E_UI.BUTTON_BASE_02],
				m_UI [(int)E_UI.BUTTON_BASE_03],
				m_UI [(int)E_UI.LIST_PAGE_L],
				m_UI [(int)E_UI.LIST_PAGE_R],
				MenuBehaviour.I.GetSprite (MenuBehaviour.E_UI.RETURN_BUTTON)
					};
				// 前回押し始めフラグをゲット
				bool bLastTouchFlag = m_bTouchStart;
				
				// タッチ判定
				bool bTouchCheck = GameManager.SpriteCollider2dCheck (GameManager.I.CameraObject,
					                          pSpriteTable, ref m_bTouchStart, ref m_TouchButtonNo, false);
				
				// 押し始め
				if (bLastTouchFlag == false && m_bTouchStart) {
					
				} else if (bLastTouchFlag && m_bTouchStart == false && bTouchCheck) {


					if (pSpriteTable [m_TouchButtonNo] == m_UI [(int)E_UI.LIST_PAGE_L]) {
						
						// SE再生
						libSEPlayer.Play (GameSound.GetSeName (E_SE_ID.OK),
							LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

						// Help pages work like main pages, and their right arrow is limited by
						// m_HelpPageMax.
						m_HelpPageNo--;

						HelpPageDraw (m_HelpPageNo,true);
					}
					else if (pSpriteTable [m_TouchButtonNo] == m_UI [(int)E_UI.LIST_PAGE_R]) {
						
						// SE再生
						libSEPlayer.Play (GameSound.GetSeName (E_SE_ID.OK),
							LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

						m_HelpPageNo++;

						HelpPageDraw(m_HelpPageNo,true);
					}
						
					else if (pSpriteTable [m_TouchButtonNo] == MenuBehaviour.I.GetSprite (MenuBehaviour.E_UI.RETURN_BUTTON)) {
						// SE再生
						libSEPlayer.Play (GameSound.GetSeName (E_SE_ID.CANCEL),
							LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

						// ヘルプメニューから脱出
						SetMove (E_STATE.HELP_2_OTHER_MENU_00);	// 移動パターン作成
					}
					else{
						
						// Slot i maps to m_HelpDrawCtgArray[i]. GetHelpMsgId fills in the body and
						// title message ids for the dialog. The return button and arrows are
						// hidden until HELP_DIALOG sees that the dialog has closed.
						for(int i = 0;i < IN_PAGE_BUTTON_MAX; i++){
							
							if (pSpriteTable [m_TouchButtonNo] == m_UI [(int)E_UI.BUTTON_BASE_00 + i]) {
								
								{
									// SE再生
									libSEPlayer.Play (GameSound.GetSeName (E_SE_ID.OK),
										LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
								
									int	iMsgId =0;
									int iTitleMsgId = 0;
																					
									CmnMsgManager.I.GetHelpMsgId(m_HelpDrawCtgArray[i],ref iMsgId,ref iTitleMsgId);
									
									// ダイアログ開始
									DialogBehaviour.I.StartDialogSimple(iMsgId,iTitleMsgId,
									                                    DialogBehaviour.E_IN_TYPE.ALPHA_IN);

									MenuBehaviour.I.SetReturnButtonActive(false);
									m_UI [(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive(false);
									m_UI [(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive(false);

									
									SetMove(E_STATE.HELP_DIALOG);
								}
							}
						}
					}
				}
			}
			break;
			

		// The state is set directly here, not through SetMove, so the help page is not redrawn.
		// Only the return button and arrows come back. Touch state is cleared so the next press on
		// the list starts fresh.
		case E_STATE.HELP_DIALOG:
			
			// ダイアログが終わったら
			if (DialogBehaviour.I.IsDialog == false) {
				
				MenuBehaviour.I.SetReturnButtonActive(true);
				LR_ButtonDraw(m_HelpPageNo,m_HelpPageMax,true);
				
				m_State = E_STATE.HELP_MAIN;
				
				// その他の項目はタッチ開始を解除
				m_TouchButtonNo = -1;
				m_bTouchStart = false;
			}
			
			break;

		// This mirrors HELP_DIALOG, but restores the main list's arrows for m_MainCtgPageNo and
		// returns to OTHER_MENU_MAIN.
		case E_STATE.PURCHASE_HISTORY:
			
			// ダイアログが終わったら
			if (DialogBehaviour.I.IsDialog == false) {
				
				MenuBehaviour.I.SetReturnButtonActive(true);
				LR_ButtonDraw(m_MainCtgPageNo,MAIN_CTG_PAGE_MAX,true);
				
				m_State = E_STATE.OTHER_MENU_MAIN;
				
				// その他の項目はタッチ開始を解除
				m_TouchButtonNo = -1;
				m_bTouchStart = false;
			}
			
			break;

		// Each credit half waits for the fade that SetMove started: first to black, then from
		// black with the overlay showing, then CREDIT_MAIN.
		case E_STATE.OTHER_MENU_2_CREDIT_00:

			// フェードが終わったら
			if(FadeBehaviour.I.IsFadeEnd()){
				SetMove(E_STATE.OTHER_MENU_2_CREDIT_01);
			}
			break;
		case E_STATE.OTHER_MENU_2_CREDIT_01:
			
			// フェードが終わったら
			if(FadeBehaviour.I.IsFadeEnd()){
				SetMove(E_STATE.CREDIT_MAIN);
			}
			break;

		// The credit screen has no buttons. Any touch that starts and then ends anywhere on screen
		// leaves it, using LibInput directly instead of a sprite check.
		case E_STATE.CREDIT_MAIN:
			{
				bool	bLastTouchFlag = m_bTouchStart;
				
				if(bLastTouchFlag == false && UnityLib.LibInput.I.IsTouchStart){
					m_bTouchStart = true;
				}
				else if(bLastTouchFlag && m_bTouchStart && UnityLib.LibInput.I.IstouchEnd){
					
					m_bTouchStart = false;

					// SE再生
					libSEPlayer.Play (GameSound.GetSeName (E_SE_ID.CANCEL),
						LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

					// クレジット画面から脱出
					SetMove (E_STATE.CREDDIT_2_OTHER_MENU_00);	// 移動パターン作成
				}
				
			}
			break;
			
		// The exit runs the entry steps in reverse. The main list was never hidden, so it is
		// showing again when OTHER_MENU_MAIN is set, and the fade object is then switched off.
		case E_STATE.CREDDIT_2_OTHER_MENU_00:
			
			// フェードが終わったら
			if(FadeBehaviour.I.IsFadeEnd()){	
				SetMove(E_STATE.CREDDIT_2_OTHER_MENU_01);
			}
			break;
			
		case E_STATE.CREDDIT_2_OTHER_MENU_01:
			
			// フェードが終わったら
			if(FadeBehaviour.I.IsFadeEnd()){	
				SetMove(E_STATE.OTHER_MENU_MAIN);
				
				FadeBehaviour.I.SetActive(false);
			}
			break;
		}

		// 表示オブジェクト群の更新
		for (int i = 0; i < m_UI.Length; i++){
			// These per-frame updates are what advance the colour animations started by SetMove
			// and the page draws.
			m_UI[i].Update();
		}
		
		for (int i = 0; i < m_Font.Length; i++){
			m_Font[i].Update();
		}
		
	}
	
	/// <summary>
	/// MENUトップから持ってきた後に歩く時
	/// </summary>
	public void InMenuTop(){
		// This is the only public way into the menu. It resets the page numbers and starts the
		// slide-in from the top screen.
		SetMove(E_STATE.TOP_2_OTHER_MENU);
	}
	
	/// <summary>
	/// ステート設定
	/// </summary>
	private void	SetMove(E_STATE	state){		

		// ステート代入
		m_State = state;
		
		// ステートに応じた初期設定
		switch(m_State){
			
			// トップからやってくる
		case E_STATE.TOP_2_OTHER_MENU:	
		case E_STATE.HELP_2_OTHER_MENU_01:	// 項目からやってくる
			
		{
			// The title is set both on entry from the top and on return from help. Only entry from
			// the top also shows the title and return button and resets the page state.
			MenuBehaviour.I.SetTitleName(MenuBehaviour.E_SPRITE.TITLE_OTHER);		

			if (m_State == E_STATE.TOP_2_OTHER_MENU) {
				// タイトルを表示する
				MenuBehaviour.I.SetTitleAlpha(true);

				// 戻りボタンを表示する
				MenuBehaviour.I.SetReturnButtonAlpha(true);

				// ボタンページ番号を0に
				m_MainCtgPageNo = 0;

				// ヘルプページ番号を0に
				m_HelpPageNo = 0;

				// ヘルプページ最大を0に
				m_HelpPageMax = 0;

				// The help page count is the ceiling of E_HELP_CTG.MAX / 4. For example, MAX 10
				// gives 2 by integer division and 2.5 as a float, so it becomes 3. MAX 8 stays at
				// 2.
				float	fDivNum =  (float)CmnMsgManager.E_HELP_CTG.MAX / (float)(IN_PAGE_BUTTON_MAX);
				
				m_HelpPageMax = (int)CmnMsgManager.E_HELP_CTG.MAX / IN_PAGE_BUTTON_MAX;

				if(fDivNum > m_HelpPageMax)
				{
					m_HelpPageMax++;
				}
			}
			
			// 描画を許可する
			m_GameObject.SetActive(true);
			
			// 原点に移動して止まる
			m_GameObject.transform.localPosition = new Vector3(MenuBehaviour.MENU_ALL_MOVE_X, 0, 0);

			
			// 移動カウントを初期化
			m_MoveCount = 0;

			// 終了フラグを初期化
			m_bModeEnd = false;
			
			// The page is drawn with bFast=false, so the buttons fade in while the root slides
			// from MENU_ALL_MOVE_X to 0. On return from help, the kept m_MainCtgPageNo brings back
			// the same page.
			MainCtgPageDraw(m_MainCtgPageNo, false);			
			
		}
			
			break;

		// Clearing touch state here means a touch carried over from the transition cannot count as
		// a release on the list.
		case E_STATE.OTHER_MENU_MAIN:		

			// 移動カウントを初期化
			m_MoveCount = 0;

			// タッチ開始を解除
			m_bTouchStart = false;
			m_TouchButtonNo = -1;
			break;

		case E_STATE.OTHER_MENU_2_TOP:
		case E_STATE.OTHER_MENU_2_HELP_00:	// ヘルプの項目へ;
		case E_STATE.HELP_2_OTHER_MENU_00:	// ヘルプの項目から退場

			// Leaving to the top fades over MENU_ALL_ALPHA_TIME, which is the count Update waits
			// for. The help transitions fade over MENU_ALL_MOVE_TIME so the fade matches the
			// slide.
			int iAlphaFrame = 0;

			// トップ画面へ戻る
			if (m_State == E_STATE.OTHER_MENU_2_TOP) {
				iAlphaFrame = MenuBehaviour.MENU_ALL_ALPHA_TIME;

				// タイトルを消す
				MenuBehaviour.I.SetTitleAlpha(false);

				// 戻りボタンを消す
				MenuBehaviour.I.SetReturnButtonAlpha(false);

				iAlphaFrame = MenuBehaviour.MENU_ALL_ALPHA_TIME;
			} else {
				iAlphaFrame = MenuBehaviour.MENU_ALL_MOVE_TIME;
			}

			// 移動カウントを初期化
			m_MoveCount = 0;
			
			// 終了フラグを初期化
			m_bModeEnd = false;

			Color	cFromColor1 = new Color(1,1,1,1);
			Color	cFromColor0 = new Color(1,1,1,0);

			// Only the buttons, arrows and their labels fade out. The credit sprites are not part
			// of these transitions.
			E_UI[] FadeOutUITable = {	E_UI.BUTTON_BASE_00,
				E_UI.BUTTON_BASE_01,
				E_UI.BUTTON_BASE_02,
				E_UI.BUTTON_BASE_03,
				E_UI.LIST_PAGE_L,
				E_UI.LIST_PAGE_R
			};
			
			// UIのフェードアウト
			for(int i = 0; i < FadeOutUITable.Length;i++){
				m_UI[(int)FadeOutUITable[i]].m_ColorAnim.PlayAnim(cFromColor1,cFromColor1,cFromColor0,iAlphaFrame,false);						
			}

			// フォントのフェードアウト
			for(int i = 0; i < m_Font.Length;i++){
				m_Font[i].PlayColorAnim(cFromColor1,cFromColor1,cFromColor0,iAlphaFrame,false);
			}

			
			break;

		// The help list starts at MENU_ALL_MOVE_X and fades in as Update slides it to 0.
		// m_HelpPageNo is reset only on entry from the top, so the last help page viewed is shown
		// again.
		case E_STATE.OTHER_MENU_2_HELP_01:	
			
			// 原点に移動して止まる
			m_GameObject.transform.localPosition = new Vector3(MenuBehaviour.MENU_ALL_MOVE_X, 0, 0);
			
			// 移動カウントを初期化
			m_MoveCount = 0;

			HelpPageDraw(m_HelpPageNo,false);
			break;
			
		case E_STATE.HELP_MAIN:	// ヘルプ画面
			break;
			
		// The dialog is opened once here, and Update polls IsDialog until it closes.
		case E_STATE.PURCHASE_HISTORY:	

			DialogBehaviour.I.PurchaseHistoryDialog();
			break;

		// The fade object is switched on and fades from clear to black over FADE_TIME. The _00
		// state waits in Update for it to finish.
		case E_STATE.OTHER_MENU_2_CREDIT_00:
		{
			FadeBehaviour.I.SetActive(true);
			FadeBehaviour.I.SetFade(new Color(0,0,0,0),new Color(0,0,0,1),UnitInfo.FADE_TIME);
		}
		break;

		case E_STATE.OTHER_MENU_2_CREDIT_01:
			{
				E_UI[] CreditUITable = {		E_UI.CREDIT_BG_LEFT,
											E_UI.CREDIT_BG_RIGHT,
											E_UI.CREDIT_00,
											E_UI.CREDIT_01,
											E_UI.TONE_DOWN
				};

				// The positions line up with CreditUITable entry by entry. The right background is
				// turned 180 degrees about Y to mirror the shared sprite. Sort orders 300, 305 and
				// 310 layer the backgrounds, then the tone-down, then the text.
				Vector3[] UIPosTable = {	new Vector3(0.01f,-0.49f,0),
											new Vector3(0.0f,-0.49f,0),
											new Vector3(0,0.1f,0),
											new Vector3(0,0,0),
											Vector3.zero
				};

				for(int i = 0; i < CreditUITable.Length;i++){
				
					m_UI[(int)CreditUITable[i]].SetPos(UIPosTable[i]);

					if(CreditUITable[i] == E_UI.CREDIT_BG_RIGHT){
					
					// 左右反転表示状態にする
					m_UI[(int)CreditUITable[i]].SetRot(new Vector3(0,180,0));
					}
					else{
						// Only one text sprite is activated: when m_bCredit is false, CREDIT_00 is
						// skipped, and when it is true, CREDIT_01 is skipped.
						if(CreditUITable[i] == E_UI.CREDIT_00 && m_bCredit == false){
							continue;
						}
						else if(CreditUITable[i] == E_UI.CREDIT_01 && m_bCredit == true){
							continue;								
						}
						else if(CreditUITable[i] == E_UI.TONE_DOWN){
							m_UI[(int)CreditUITable[i]].SetColor(new Color(0,0,0,0.5f));
						}
					}
					
					m_UI[(int)CreditUITable[i]].m_GameObject.SetActive(true);
				}

				// This fade is started while the screen is black, so it reveals the overlay that
				// was just activated.
				FadeBehaviour.I.SetFade(new Color(0,0,0,1),new Color(0,0,0,0),UnitInfo.FADE_TIME);
				
			}
			break;

		case E_STATE.CREDIT_MAIN:

		{
			// フェードのタッチ判定を全面で止める
			FadeBehaviour.I.SetActive(false);

		}
			break;
		case E_STATE.CREDDIT_2_OTHER_MENU_00:
		{
			FadeBehaviour.I.SetActive(true);
			FadeBehaviour.I.SetFade(new Color(0,0,0,0),new Color(0,0,0,1),UnitInfo.FADE_TIME);
		}
			break;
		// The five credit sprites are hidden while the screen is black, and the fade back from
		// black then shows the main list again.
		case E_STATE.CREDDIT_2_OTHER_MENU_01:
		{
			E_UI[] CreditUITable = {		E_UI.CREDIT_BG_LEFT,
											E_UI.CREDIT_BG_RIGHT,
											E_UI.CREDIT_00,
											E_UI.CREDIT_01,
											E_UI.TONE_DOWN
				};

			for(int i = 0; i < CreditUITable.Length;i++){
				
				m_UI[(int)CreditUITable[i]].m_GameObject.SetActive(false);
			}

			FadeBehaviour.I.SetFade(new Color(0,0,0,1),new Color(0,0,0,0),UnitInfo.FADE_TIME);
		}
			break;
	
		}
	}
	
	//==========================================================================
	/// <summary>
	/// ヘルプ画面項目のページング描画
	/// </summary>
	/// <param name="no">ページNo</param>
	/// <param name="bFast">速さが必要な場合はtrueを送る</param>
	private	void	HelpPageDraw(int no,bool bFast){

		// m_HelpDrawNum counts how many slots on this page have a valid help category. AllDisable
		// first hides every sprite, including the arrows and the credit overlay, and empties every
		// label, so only this page's buttons come back.
		m_HelpDrawNum = 0;
		
		Color	cFromColor0,cFromColor1;
		cFromColor0 = new Color(1,1,1,0);
		cFromColor1 = new Color(1,1,1,1);
		
		AllDisable();

		// 描画するヘルプアイテムを格納
		for(int i = 0;i < IN_PAGE_BUTTON_MAX;i++){
			// Slot i on page no shows category no*4+i, and filling stops at the first id that is
			// out of range. For example, with MAX 10, page 2 yields ids 8 and 9, then stops at 10,
			// so two buttons are shown.
			CmnMsgManager.E_HELP_CTG  eCtg = (CmnMsgManager.E_HELP_CTG)(no * IN_PAGE_BUTTON_MAX + i);

			if((int)eCtg <= -1 ||
			   (int)eCtg >= (int)CmnMsgManager.E_HELP_CTG.MAX){
				break;
			}
			
			m_HelpDrawCtgArray [m_HelpDrawNum] = eCtg;
			m_HelpDrawNum++;			

		}

		for(int i = 0;i < m_HelpDrawNum; i++){
		
			m_UI[(int)E_UI.BUTTON_BASE_00 + i].m_GameObject.SetActive(true);
			// The buttons stack 1.2 units apart, at y 1.42, 0.22, -0.98 and -2.18 for slots 0 to
			// 3.
			m_UI[(int)E_UI.BUTTON_BASE_00 + i].SetPos(new Vector3(0.39f,1.42f - 1.2f*i));
			

			int		iTitleMsgId	= 0;
			int 	iMsgId		= 0;
			
			CmnMsgManager.I.GetHelpMsgId(m_HelpDrawCtgArray[i],ref iMsgId,ref iTitleMsgId);

			m_Font[i].SetText(CmnMsgManager.I.GetMsg(iMsgId),
			                  new Vector2(0, 0.03f));


			// In fast mode, any running button fade is stopped and the button is shown fully
			// opaque, and the label's colour animation is left alone. Otherwise, the button and
			// label fade in from alpha 0 over MENU_ALL_MOVE_TIME frames.
			if(bFast){
				m_UI[(int)E_UI.BUTTON_BASE_00 + i].m_ColorAnim.StopAnim = true;
				m_UI[(int)E_UI.BUTTON_BASE_00 + i].SetAlpha(1);
			}
			else{

				m_UI[(int)E_UI.BUTTON_BASE_00 + i].SetAlpha(0);
				m_UI[(int)E_UI.BUTTON_BASE_00 + i].m_ColorAnim.PlayAnim(cFromColor0, cFromColor0,cFromColor1,MenuBehaviour.MENU_ALL_MOVE_TIME,false);				

				m_Font[i].PlayColorAnim(cFromColor0, cFromColor0,cFromColor1,MenuBehaviour.MENU_ALL_MOVE_TIME,false);
			}

		}

		LR_ButtonDraw(no,m_HelpPageMax,bFast);

	}
	//==========================================================================
	/// <summary>
	/// メイン内容のページング描画
	/// </summary>
	/// <param name="no">ページNo</param>
	/// <param name="bFast">速さが必要な場合はtrueを送る</param>
	private	void	MainCtgPageDraw(int no,bool bFast){
		
		int	iDrawIdx = 0;
		
		Color	cFromColor0,cFromColor1;
		cFromColor0 = new Color(1,1,1,0);
		cFromColor1 = new Color(1,1,1,1);
		
		AllDisable();
		
		// 描画するメイン項目を格納
		for(int i = 0;i < IN_PAGE_BUTTON_MAX;i++){
			// This uses the same page-to-category mapping as HelpPageDraw. Here the items are
			// counted in iDrawIdx, and the buttons are set up inside the same loop.
			E_MAIN_CTG eCtg = (E_MAIN_CTG)(no * IN_PAGE_BUTTON_MAX + i);
			
			if((int)eCtg <= -1 ||
			   (int)eCtg >= (int)E_MAIN_CTG.MAX){
				break;
			}
			
			m_MainDrawCtgArray [iDrawIdx] = eCtg;
			
			iDrawIdx++;

			m_UI[(int)E_UI.BUTTON_BASE_00 + i].m_GameObject.SetActive(true);
			m_UI[(int)E_UI.BUTTON_BASE_00 + i].SetPos(new Vector3(0.39f,1.42f - 1.2f*i));
			
			int	iMsgId = 0;
			
			// Each category picks the message id of its label text, which is looked up through
			// CmnMsgManager.GetMsg.
			switch(eCtg){
			case E_MAIN_CTG.NEW_INFO:	// 新着情報
				iMsgId = 150;
				break;
			case E_MAIN_CTG.HELP:	// ヘルプ
				iMsgId = 148;
				break;
			case E_MAIN_CTG.CYVITRA_OTHER_GAME:	// 他ゲーム紹介ページ
				iMsgId = 152;
				break;

			case E_MAIN_CTG.CREDIT:	// クレジット
				iMsgId = 149;
				break;
			case E_MAIN_CTG.COPYRIGHT:	// 著作権
				iMsgId = 156;
				break;
				
			case E_MAIN_CTG.ACCEPTABLE_USE_POLICY:	// 利用規約
				iMsgId = 194;
				break;
			case E_MAIN_CTG.PRIVACY_POLICY:	// プライバシー・ポリシー
				iMsgId = 195;
				break;
			case E_MAIN_CTG.ACT_ON_SETTLEMENT:	// 特商法ページ（決済法ページ）
				iMsgId = 196;
				break;
			case E_MAIN_CTG.TOKUTEI_SYOU:	// 特定商取引法に基づく表記
				iMsgId = 197;
				break;
			case E_MAIN_CTG.PURCHASE_HISTORY:	// 購入履歴
				iMsgId = 198;
				break;
			}
			
			m_Font[i].SetText(CmnMsgManager.I.GetMsg(iMsgId),
			                  new Vector2(0, 0.03f));
			
			// This is the same fast-or-fade choice as in HelpPageDraw.
			if(bFast){
				m_UI[(int)E_UI.BUTTON_BASE_00 + i].m_ColorAnim.StopAnim = true;
				m_UI[(int)E_UI.BUTTON_BASE_00 + i].SetAlpha(1);
			}
			else{
				
				m_UI[(int)E_UI.BUTTON_BASE_00 + i].SetAlpha(0);
				m_UI[(int)E_UI.BUTTON_BASE_00 + i].m_ColorAnim.PlayAnim(cFromColor0, cFromColor0,cFromColor1,MenuBehaviour.MENU_ALL_MOVE_TIME,false);				
				
				m_Font[i].PlayColorAnim(cFromColor0, cFromColor0,cFromColor1,MenuBehaviour.MENU_ALL_MOVE_TIME,false);
			}
			
		}

		LR_ButtonDraw(no,MAIN_CTG_PAGE_MAX,bFast);
	}

	//==========================================================================
	/// <summary>
	/// 左右矢印描画
	/// </summary>
	/// <param name="no">比較するページNo</param>
	/// <param name="max">ページMAX</param>
	/// <param name="bFast">速さが必要な場合はtrueを送る</param>
	private void	LR_ButtonDraw(int no, int max, bool bFast){
		// The left arrow shows when no > 0, and the right arrow shows when no < max - 1. For
		// example, with max 3, page 0 shows only the right arrow, page 1 shows both, and page 2
		// shows only the left. With max 1 or less, neither shows.
		Color	cFromColor0,cFromColor1;
		cFromColor0 = new Color(1,1,1,0);
		cFromColor1 = new Color(1,1,1,1);
		
		// 左矢印
		if(no <= 0){
			
			m_UI[(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive(false);
		}
		else{
			m_UI[(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive(true);
			m_UI[(int)E_UI.LIST_PAGE_L].SetPos(new Vector3(-3.65f,-0.29f));
			
			if(bFast){
				m_UI[(int)E_UI.LIST_PAGE_L].m_ColorAnim.StopAnim = true;
				m_UI[(int)E_UI.LIST_PAGE_L].SetAlpha(1);
			}
			else{
				m_UI[(int)E_UI.LIST_PAGE_L].SetAlpha(0);
				m_UI[(int)E_UI.LIST_PAGE_L].m_ColorAnim.PlayAnim(cFromColor0, cFromColor0,cFromColor1,MenuBehaviour.MENU_ALL_MOVE_TIME,false);
			}
		}
		
		// 右矢印
		if(no >= max - 1){
			
			m_UI[(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive(false);
		}
		else{
			m_UI[(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive(true);
			m_UI[(int)E_UI.LIST_PAGE_R].SetPos(new Vector3(4.46f,-0.29f));
			
			if(bFast){
				m_UI[(int)E_UI.LIST_PAGE_R].m_ColorAnim.StopAnim = true;
				m_UI[(int)E_UI.LIST_PAGE_R].SetAlpha(1);
			}
			else{
				m_UI[(int)E_UI.LIST_PAGE_R].SetAlpha(0);
				m_UI[(int)E_UI.LIST_PAGE_R].m_ColorAnim.PlayAnim(cFromColor0, cFromColor0,cFromColor1,MenuBehaviour.MENU_ALL_MOVE_TIME,false);
			}
		}

	}

	
	//==========================================================================
	/// <summary>
	/// すべてのオブジェクトを不許可にする
	/// </summary>
	private	void	AllDisable(){
		// オブジェクトを非アクティブにする
		for(int i = 0;  i < m_UI.Length; i++){
		
			// Every sprite's colour animation is stopped and the sprite is deactivated, including
			// the arrows and the credit sprites.
			m_UI[i].m_ColorAnim.StopAnim = true;

			// GameObject非アクティブ
			m_UI[i].m_GameObject.SetActive(false);
		}
		
		// フォントの文字を解放
		for(int i = 0;  i < m_Font.Length; i++){			
			// The labels are emptied instead of hidden, because they are already hidden along with
			// their parent buttons. The page draws set text only on the slots they use.
			m_Font[i].ReleaseText();
		}
		
	}
}
