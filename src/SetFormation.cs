/*
 * Runs a menu screen for editing battle parties and for the tutorial's party-select step. The
 * constructor builds every sprite and number/text font once. After that, SetMove switches the
 * state and does that state's one-time setup (fades, card layout, dialogs), and Update advances
 * the timed slides and handles touch each frame. Card layout comes from
 * MenuCommon.SetFormationDraw, which fills three lists by card position. Touch, drag, remove and
 * cost code all read those lists and write edits straight into GameData party slots. The owner
 * enters through InMenuTop or InPartySelect, calls Update every frame, and polls IsEnd and
 * IsVisualDictionaryStart.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using MiniJSON;				// Jsonシリアライズ
using WWUtil;

using UnityLib;

//----------------------------------------------------------
// 編成設定
//----------------------------------------------------------
public class SetFormation
{
	//----------------------------------------------------------
	// フォーメーションの入れ替え用ゴミ箱インデックス
	//----------------------------------------------------------
	public static readonly int UNIT_DUST_BOX_INDEX = 99;


	//----------------------------------------------------------
	// プレイヤーデフォ
	//----------------------------------------------------------
	private static readonly Vector3 FORMATION_DEF_POS = new Vector3( -0.42f, 1.74f, 0.0f );


	//----------------------------------------------------------
	// テキスト
	//----------------------------------------------------------
	private enum E_FONT
	{
		/// <summary>
		/// Values index m_Font. The constructor sizes m_Font from font_text_max.Length, not from
		/// MAX. Each per-font array there must list its entries in this order and be at least as
		/// long as font_text_max.
		/// </summary>
		PARTY_SELECT_INFO_TITLE,
		PARTY_SELECT_INFO,
		MAX,
	}
	/// <summary>
	/// Title colour for the party-select heading, given as 0-255 bytes and converted to floats.
	/// SetPartySelectInfo applies it directly. The fade code copies its rgb and swaps only the
	/// alpha, so the heading keeps its tint while fading.
	/// </summary>
	private static readonly Color PARTY_SELECT_TITLE_COL = LibSprite.CalcColByteToFloat( 255, 225, 110, 255 );



	//----------------------------------------------------------
	// 数字テキスト
	//----------------------------------------------------------
	private enum E_NUM_FONT
	{
		/// <summary>
		/// Values index m_NumFont and the four parallel arrays in the constructor. ZUKAN_NUM shows
		/// the party number. The ZUKAN_PAGE pair shows used and maximum cost in the side panel, and
		/// the COST pair shows the same on the formation panel. The UNIT pair shows occupied cards
		/// over Party.PARTY_UNIT_MAX.
		/// </summary>
		ZUKAN_NUM,
		ZUKAN_PAGE_BUNBO,
		ZUKAN_PAGE_BUNSHI,
		COST_BUNBO,
		COST_BUNSHI,
		UNIT_BUNBO,
		UNIT_BUNSHI,
		MAX,
	}



	//----------------------------------------------------------
	// UI
	//----------------------------------------------------------
	public enum E_UI
	{
		/// <summary>
		/// Values from LIST_PAGE_L up to MAX index m_UI and the three per-sprite arrays in the
		/// constructor, so all of them must keep this order. NONE sits at -1 so it can never be
		/// used as an array index.
		/// </summary>
		NONE = -1,

		LIST_PAGE_L = 0,
		LIST_PAGE_R,
		PARTY_NUM_BASE,
		PARTY_COST_BASE,
		PARTY_STRING,
		PARTY_HAZUSU_ICON,
		FORMATION_CHANGE_UNIT_ICON,
		MATCHING_SAVE_BUTTON,
		MATCHING_SAVE_CHECK_ICON,
		COMMON_DECISION_BUTTON,
		TONE_DOWN,
		COST_UNDER_LINE,
		UNIT_UNDER_LINE,
		COST_STR,
		UNIT_STR,
		COST_SLASH,
		UNIT_SLASH,
		TO_NORMAL_COST_FORMATION_BUTTON,
		TO_LOW_COST_FORMATION_BUTTON,

		MAX,
	}


	//----------------------------------------------------------
	// コンストラクタ
	//----------------------------------------------------------
	public SetFormation()
	{
		//----------------------------------------------------------
		// グループゲームオブジェクト
		//----------------------------------------------------------
		m_GameObject				= new GameObject( "SetFormation" );
		// The screen hangs under the menu's root object and starts hidden. Update does nothing
		// while the object is inactive, so nothing runs until SetMove activates it.
		m_GameObject.transform.parent	= MenuBehaviour.I.gameObject.transform;

		m_GameObject.SetActive( false );

		// Child that receives every card through AllCardSetParent. The party-switch slides move
		// only this object, so the cards slide while the UI sprites on the parent stay in place.
		m_PartyObject				= new GameObject( "Party" );
		m_PartyObject.transform.parent	= m_GameObject.transform;

		m_PartyObject.SetActive( true );


		//----------------------------------------------------------
		// UI
		//----------------------------------------------------------
		MenuBehaviour.E_SPRITE[] sprite_id_ary =
		{
			MenuBehaviour.E_SPRITE.LIST_PAGE_L,			// LIST_PAGE_L
			MenuBehaviour.E_SPRITE.LIST_PAGE_R,			// LIST_PAGE_R
			MenuBehaviour.E_SPRITE.PARTY_NUM_BASE,		// PARTY_NUM_BASE
			MenuBehaviour.E_SPRITE.PARTY_COST_BASE,		// PARTY_COST_BASE
			MenuBehaviour.E_SPRITE.PARTY_STRING,		// PARTY_STRING
			MenuBehaviour.E_SPRITE.FORMATION_HAZUSU_ICON,	// PARTY_HAZUSU_ICON
			MenuBehaviour.E_SPRITE.FORMATION_CHANGE_ICON,		// FORMATION_CHANGE_UNIT_ICON
			MenuBehaviour.E_SPRITE.MATCHING_SAVE_BUTTON,			// MATCHING_SAVE_BUTTON
			MenuBehaviour.E_SPRITE.MATCHING_SAVE_CHECK_ICON,		// MATCHING_SAVE_CHECK_ICON
			MenuBehaviour.E_SPRITE.COMMON_DECISION_BUTTON,		// COMMON_DECISION_BUTTON
			MenuBehaviour.E_SPRITE.NONE,		// TONE_DOWN
			MenuBehaviour.E_SPRITE.FORMATION_UNDER_LINE,		// COST_UNDER_LINE
			MenuBehaviour.E_SPRITE.FORMATION_UNDER_LINE,		// UNIT_UNDER_LINE
			MenuBehaviour.E_SPRITE.FORMATION_COST_STR,		// COST_STR
			MenuBehaviour.E_SPRITE.FORMATION_UNIT_STR,		// UNIT_STR
			MenuBehaviour.E_SPRITE.FORMATION_NUM_SLASH,		// COST_SLASH
			MenuBehaviour.E_SPRITE.FORMATION_NUM_SLASH,		// UNIT_SLASH
			MenuBehaviour.E_SPRITE.TO_NORMAL_COST_FORMATION_BUTTON,	// TO_NORMAL_COST_FORMATION_BUTTON
			MenuBehaviour.E_SPRITE.TO_LOW_COST_FORMATION_BUTTON,	// TO_LOW_COST_FORMATION_BUTTON
		};
		// Per-sprite sorting layer, in E_UI order. The party panel bases draw on "UiBack" behind
		// the cards, and the buttons and counters draw on "UiFore".
		string[] sorting_layer_name_ary =
		{
			"UiFore",		// LIST_PAGE_L
			"UiFore",		// LIST_PAGE_R
			"UiBack",		// PARTY_NUM_BASE
			"UiBack",		// PARTY_COST_BASE
			"UiBack",		// PARTY_STRING
			"UiBack",		// PARTY_HAZUSU_ICON
			"UiFore",		// FORMATION_CHANGE_UNIT_ICON
			"UiFore",		// MATCHING_SAVE_BUTTON
			"UiFore",		// MATCHING_SAVE_CHECK_ICON
			"UiFore",		// COMMON_DECISION_BUTTON
			"UiFore",		// TONE_DOWN
			"UiFore",		// COST_UNDER_LINE
			"UiFore",		// UNIT_UNDER_LINE
			"UiFore",		// COST_STR
			"UiFore",		// UNIT_STR
			"UiFore",		// COST_SLASH
			"UiFore",		// UNIT_SLASH
			"UiFore",		// TO_NORMAL_COST_FORMATION_BUTTON
			"UiFore",		// TO_LOW_COST_FORMATION_BUTTON
		};
		// Per-sprite sorting order, in E_UI order. PARTY_STRING (20) draws above its bases (10),
		// and MATCHING_SAVE_CHECK_ICON (110) draws above the save button (100) it marks.
		int[] sorting_order_ary =
		{
			100,		// LIST_PAGE_L
			100,		// LIST_PAGE_R
			10,			// PARTY_NUM_BASE	
			10,			// PARTY_COST_BASE	
			20,			// PARTY_STRING		
			10,			// PARTY_HAZUSU_ICON
			100,		// FORMATION_CHANGE_UNIT_ICON
			100,		// MATCHING_SAVE_BUTTON
			110,		// MATCHING_SAVE_CHECK_ICON
			100,		// COMMON_DECISION_BUTTON
			100,		// TONE_DOWN
			100,		// COST_UNDER_LINE
			100,		// UNIT_UNDER_LINE
			100,		// COST_STR
			100,		// UNIT_STR
			100,		// COST_SLASH
			100,		// UNIT_SLASH
			100,		// TO_NORMAL_COST_FORMATION_BUTTON
			100,		// TO_LOW_COST_FORMATION_BUTTON
		};

		// One sprite per E_UI value. Each is named "ui" plus its index so it can be found in the
		// hierarchy.
		m_UI						= new LibSprite[ (int)E_UI.MAX ];

		for( int ui = 0; ui < (int)E_UI.MAX; ui ++ )
		{
			// TONE_DOWN has no menu sprite. It is built from a "tex_dot" texture with a canvas the
			// size of FadeBehaviour.FADE_CHIP_BASE_SIZE and then scaled by 480/width and
			// 256/height. For any chip size this gives the same result as a 480 by 256 pixel
			// sprite.
			if( ui == (int)E_UI.TONE_DOWN )
			{
				Rect canvas_rect = new Rect( 0.0f, 0.0f, FadeBehaviour.FADE_CHIP_BASE_SIZE.x, FadeBehaviour.FADE_CHIP_BASE_SIZE.y );
				m_UI[ui]		= new LibSprite( "tex_dot", canvas_rect, LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS, m_GameObject, "ui" + ui );
				m_UI[ui].SetScale( new Vector3( 480.0f / FadeBehaviour.FADE_CHIP_BASE_SIZE.x, 256.0f / FadeBehaviour.FADE_CHIP_BASE_SIZE.y, 1.0f ) );
			}
			else
			{
				m_UI[ui]		= new LibSprite( MenuBehaviour.I.GetSprite( sprite_id_ary[ui] ), m_GameObject, "ui" + ui );
			}
			// Every UI sprite starts hidden. The entry loop in SetMove decides which ones to show
			// for the chosen mode.
			m_UI[ui].m_GameObject.SetActive( false );
			m_UI[ui].SetSortingLayerName( sorting_layer_name_ary[ui] );
			m_UI[ui].SetSortingOrder( sorting_order_ary[ui] );
		}

		//----------------------------------------------------------
		// 数字
		//----------------------------------------------------------
		LibFontDic.E_FONT_DIC_CTG[] font_id_ary =
		{
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,			// ZUKAN_NUM
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,			// ZUKAN_PAGE_BUNBO
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,			// ZUKAN_PAGE_BUNSHI
			LibFontDic.E_FONT_DIC_CTG.MENU_00_NO_07,			// COST_BUNBO
			LibFontDic.E_FONT_DIC_CTG.MENU_00_NO_07,			// COST_BUNSHI
			LibFontDic.E_FONT_DIC_CTG.MENU_00_NO_07,			// UNIT_BUNBO
			LibFontDic.E_FONT_DIC_CTG.MENU_00_NO_07,			// UNIT_BUNSHI
		};
		// Glyph capacity for each number font, in E_NUM_FONT order. It is passed to the
		// libFontDraw constructor, so it must stay parallel to font_id_ary.
		int[] num_ary = 
		{
			4, 3, 3, 2, 2, 1, 1,
		};
		string[] sorting_layer_name_num_ary =
		{
			"UiBack",		// ZUKAN_NUM
			"UiBack",		// ZUKAN_PAGE_BUNBO
			"UiBack",		// ZUKAN_PAGE_BUNSHI
			"UiFore",		// COST_BUNBO	
			"UiFore",		// COST_BUNSHI	
			"UiFore",		// UNIT_BUNBO
			"UiFore",		// UNIT_BUNSHI	
		};
		int[] sorting_order_num_ary =
		{
			20,		// ZUKAN_NUM
			20,		// ZUKAN_PAGE_BUNBO
			20,		// ZUKAN_PAGE_BUNSHI
			100,	// COST_BUNBO	
			100,	// COST_BUNSHI	
			100,	// UNIT_BUNBO	
			100,	// UNIT_BUNSHI	
		};

		m_NumFont						= new libFontDraw[ (int)E_NUM_FONT.MAX ];

		// Each font gets the default spacing of its own font category, looked up by the category's
		// enum value. Each also gets a colour animator, which the fades in SetMove rely on.
		for( int num = 0; num < (int)E_NUM_FONT.MAX; num ++ )
		{
			m_NumFont[num]				= new libFontDraw( "num_" + num, num_ary[num], LibFontDic.GetFontDic( font_id_ary[ num ] ), m_GameObject, false );
			m_NumFont[num].SetSortingLayerName( sorting_layer_name_num_ary[ num ] );
			m_NumFont[num].SetSortingOrder( sorting_order_num_ary[ num ] );
			m_NumFont[num].SetMergin( LibFontDic.DEF_MERGIN[ (int)font_id_ary[num] ] );
			m_NumFont[num].AddColorAnim();
		}

		// The party number is built right-aligned here, but SetMove switches it to LEFT before
		// drawing. The ZUKAN_PAGE pair aligns toward each other, numerator right and denominator
		// left, around the fixed positions passed to SetText.
		m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].ALIGN				= libFontDraw.E_ALIGN.RIGHT;
		m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].VALIGN				= libFontDraw.E_VALIGN.MIDDLE;
		m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNBO].ALIGN		= libFontDraw.E_ALIGN.LEFT;
		m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNBO].VALIGN		= libFontDraw.E_VALIGN.MIDDLE;
		m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNSHI].ALIGN		= libFontDraw.E_ALIGN.RIGHT;
		m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNSHI].VALIGN		= libFontDraw.E_VALIGN.MIDDLE;
		m_NumFont[(int)E_NUM_FONT.COST_BUNBO].ALIGN				= libFontDraw.E_ALIGN.RIGHT;
		m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].ALIGN			= libFontDraw.E_ALIGN.RIGHT;
		m_NumFont[(int)E_NUM_FONT.UNIT_BUNBO].ALIGN				= libFontDraw.E_ALIGN.RIGHT;
		m_NumFont[(int)E_NUM_FONT.UNIT_BUNSHI].ALIGN			= libFontDraw.E_ALIGN.RIGHT;


		//----------------------------------------------------------
		// 汎用フォント
		//----------------------------------------------------------
		string[] sorting_layer_name_fonts =
		{
			"UiFore",	// PARTY_SELECT_INFO_TITLE
			"UiFore",	// PARTY_SELECT_INFO
		};
		int[] sorting_order_fonts =
		{
			110,	// PARTY_SELECT_INFO_TITLE
			110,	// PARTY_SELECT_INFO
		};
		// Glyph capacity of the two text fonts: 10 for the title and 64 for the description.
		// m_Font is sized from this array.
		int[] font_text_max	= new int[]
		{
			10,			// PARTY_SELECT_INFO_TITLE
			64,		// PARTY_SELECT_INFO
		};
		libFontDraw.E_ALIGN[] align_ary	= new libFontDraw.E_ALIGN[]
		{
			libFontDraw.E_ALIGN.CENTER,	// PARTY_SELECT_INFO_TITLE
			libFontDraw.E_ALIGN.CENTER,	// PARTY_SELECT_INFO
		};
		libFontDraw.E_VALIGN[] valign_ary	= new libFontDraw.E_VALIGN[]
		{
			libFontDraw.E_VALIGN.TOP,	// PARTY_SELECT_INFO_TITLE
			libFontDraw.E_VALIGN.TOP,	// PARTY_SELECT_INFO
		};


		m_Font					= new libFontDraw[ font_text_max.Length ];

		for( int s = 0; s < m_Font.Length; s ++ )
		{
			// Both text fonts use FONT_32_0 with the first entry of DEF_MERGIN. Unlike the number
			// fonts, their last constructor argument is true.
			m_Font[s]				= new libFontDraw( "font" + s, font_text_max[s], LibFontDic.GetFontDic( LibFontDic.E_FONT_DIC_CTG.FONT_32_0 ), m_GameObject, true );
			m_Font[s].SetSortingLayerName( sorting_layer_name_fonts[s] );
			m_Font[s].SetSortingOrder( sorting_order_fonts[s] );
			m_Font[s].ALIGN			= align_ary[s];
			m_Font[s].VALIGN		= valign_ary[s];
			m_Font[s].SetMergin( LibFontDic.DEF_MERGIN[ 0 ] );
			m_Font[s].AddColorAnim();
		}


		//----------------------------------------------------------
		// ステート
		//----------------------------------------------------------
		m_State = E_STATE.NONE;
		m_MoveCount = 0;

		m_bModeEnd	= false;

		//----------------------------------------------------------
		// 表示系
		//----------------------------------------------------------
		m_FormationExistList.Clear();
		m_FormationUnitIdList.Clear();
		m_FormationBlankList.Clear();

		m_bZukanHazusuButton	= false;

		m_NowPartyRemainCost	= 0;

		m_bTouchStart			= false;
		m_TouchButtonNo			= -1;

		//セーブデータコピー
		m_BeforeSaveParty		= new GameData.SaveParty[ GameData.PARTY_SAVE_MAX ];
		for( int s = 0; s < m_BeforeSaveParty.Length; s ++ )
		{
			m_BeforeSaveParty[s]	= new GameData.SaveParty();
		}
		m_MatchingSavePartyNo	= 0;

		m_bFormationUnitTouch	= false;
		m_FormationUnitPos		= Vector3.zero;
		m_FormationDragEndPos	= Vector3.zero;
		m_bFormationDragMode	= false;
		m_FormationUnitIndex	= -1;
		m_FormationMoveCardIndex	= -1;

		m_UnitLongTouchCount	= 0;

		m_bCostFormation		= false;
	}


	//-------------------------------------------------------
	// 終了判定
	//-------------------------------------------------------
	public bool IsEnd
	{
		// Becomes true once an exit fade (SET_FORMATION_2_TOP or PARTY_SELECT_2_TUTORIAL) has run
		// for MENU_ALL_ALPHA_TIME frames. Entering through SetMove clears it again.
		get{ return m_bModeEnd; }
	}


	//-------------------------------------------------------
	// 図鑑へ遷移するかどうか
	//-------------------------------------------------------
	public bool IsVisualDictionaryStart
	{
		// Becomes true when the slide toward the card dictionary finishes. At that point the
		// screen object is already inactive, and entering again through SetMove clears the flag.
		get{ return m_bVisualDictionaryStart; }
	}

	//-------------------------------------------------------
	//
	// デストラクタ
	//
	//-------------------------------------------------------
	~SetFormation()
	{
		m_BeforeSaveParty		= null;
		m_Font				= null;
		m_NumFont			= null;
		m_UI				= null;

		m_GameObject		= null;
		m_PartyObject		= null;
	}


	//-------------------------------------------------------
	// 更新
	//-------------------------------------------------------
	public void Update()
	{
		// The whole state machine is skipped while the screen is inactive. CallbackUnitInfo hides
		// it while unit info is shown, so SET_FORMATION_UNIT_INFO polls nothing until that
		// callback shows the screen again.
		if( m_GameObject.activeInHierarchy )
		{
			//-------------------------------------------------------
			// パーティ編集画面更新
			//-------------------------------------------------------
			switch( m_State )
			{
				//-------------------------------------------------------
				// メニュートップから編成へ出現
				//-------------------------------------------------------
			case E_STATE.TOP_2_SET_FORMATION:
			case E_STATE.ZUKAN_2_SET_FORMATION_01:
			case E_STATE.TUTORIAL_2_PARTY_SELECT:
			case E_STATE.TUTORIAL_SET_FORMATION_00_TOP_2_SET_FORMATION:
				{
					// Entry slide. m_MoveCount counts frames, and SlowdownFloat eases x from
					// MENU_ALL_MOVE_X down to 0 across MENU_ALL_MOVE_TIME frames. On the frame the
					// count reaches that time, move stays 0.0, so the screen lands exactly at x =
					// 0 while the next state is chosen.
					m_MoveCount ++;
					float move = 0.0f;
					if( m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME ){
						move	= libMath.SlowdownFloat( MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME );
					}else{
						// Picks where the slide-in leads. The tutorial entry states go to their
						// dialogs. A normal entry while the tutorial flag is set at step 7 starts
						// the matching-save dialog. Anything else goes straight to the editing
						// main state without SetMove setup.
						if( m_State == E_STATE.TUTORIAL_2_PARTY_SELECT )
						{
							SetMove( E_STATE.PARTY_SELECT_DIALOG_00 );
						}
						else if( m_State == E_STATE.TUTORIAL_SET_FORMATION_00_TOP_2_SET_FORMATION )
						{
							SetMove( E_STATE.TUTORIAL_SET_FORMATION_00_SET_FORMATION_DIALOG_00 );
						}
						else
						if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 07 )
						{
							SetMove( E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DIALOG_00 );
						}
						else
						{
							m_State			= E_STATE.SET_FORMATION_MAIN;
						}
					}
					m_GameObject.transform.localPosition = new Vector3( move, 0.0f, 0.0f );
				}
				break;
			//-------------------------------------------------------
			// パーティ編集メイン
			//-------------------------------------------------------
			case E_STATE.SET_FORMATION_MAIN:
			case E_STATE.TUTORIAL_SET_FORMATION_00_SET_FORMATION_MAIN:
			case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN:
			case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN_01:
			case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00:
				{

					//カードタッチチェック用スプライト作成
					LibSprite[]	sprite_ary	= new LibSprite[]
					{
						m_UI[ (int)E_UI.LIST_PAGE_L ],
						m_UI[ (int)E_UI.LIST_PAGE_R ],
						MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 0 ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 1 ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 2 ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 3 ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 4 ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 5 ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 6 ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 7 ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 8 ),
						MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 9 ),
						m_UI[ (int)E_UI.MATCHING_SAVE_BUTTON ],
						m_UI[ (int)E_UI.TO_NORMAL_COST_FORMATION_BUTTON ],
						m_UI[ (int)E_UI.TO_LOW_COST_FORMATION_BUTTON ],
					};

					// Parallel to sprite_ary, which has 16 entries: the page arrows, the return
					// button, card positions 0 to 9 at indexes 3 to 12, the matching save button
					// and the two cost-mode buttons. m_TouchButtonNo indexes both arrays. The
					// flags only gate taps on release; pressing and dragging a card ignore them.
					bool[] input_check_ary	= new bool[]
					{
						true,	true,	true,
						true,	true,	true,	true,	true,	true,	true,
						true,	true,	true,	true,	true,	true,
					};

					//チュートリアル編集メイン以下は強制的に画面を絞る
					if( m_State == E_STATE.TUTORIAL_SET_FORMATION_00_SET_FORMATION_MAIN )
					{
						// In the first formation tutorial, only card position 3 stays tappable,
						// whichever of the three parties was chosen. Every other entry, including
						// the return button, is switched off.
						int party_no	= GameData.I.GetVal( GameData.E_VAL.TUTORIAL_SELECT_PARTY_NO );

						for( int s= 0; s < sprite_ary.Length; s ++ )
						{
							//炎編成 
							if( party_no == 0 )
							{
								if( sprite_ary[s] != MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 3 ) ){
									input_check_ary[s]	= false;
								}
							}else
							//水編成 
							if( party_no == 1 )
							{
								if( sprite_ary[s] != MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 3 ) ){
									input_check_ary[s]	= false;
								}
							}else
							//風編成 
							if( party_no == 2 )
							{
								if( sprite_ary[s] != MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 3 ) ){
									input_check_ary[s]	= false;
								}
							}
						}
					}
					//チュートリアル編集メイン以下は強制的に画面を絞る
					else if( m_State == E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN )
					{
						// At this tutorial step, only the matching save button responds.
						for( int s= 0; s < sprite_ary.Length; s ++ )
						{
							if( sprite_ary[s] != m_UI[ (int)E_UI.MATCHING_SAVE_BUTTON ] ){
								input_check_ary[s]	= false;
							}
						}
					}
					else if( m_State == E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN_01 )
					{
						// At this tutorial step, only the shared return button responds.
						for( int s= 0; s < sprite_ary.Length; s ++ )
						{
							if( sprite_ary[s] != MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) ){
								input_check_ary[s]	= false;
							}
						}
					}
					//ドラッグ系の場合、キャラのタップ以外全部切る
					else if( m_State == E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00 )
					{
						// In the drag tutorial every tap is refused. Pressing and dragging a card
						// do not read these flags, so the tutorial drag can still start, limited
						// by the step checks in the hold branch.
						for( int s= 0; s < sprite_ary.Length; s ++ )
						{
							input_check_ary[s]	= false;
						}
					}

					//1回のタッチを判定する
					bool bPrevTouch	= m_bTouchStart;
					// SpriteCollider2dCheck updates m_bTouchStart and m_TouchButtonNo by
					// reference. Comparing the result with the previous frame's flag splits input
					// into press (false to true), release (true to false) and hold (true to true).
					// bPushCol is treated as a hit on sprite_ary[m_TouchButtonNo].
					bool bPushCol		= GameManager.SpriteCollider2dCheck( GameManager.I.CameraObject, sprite_ary, ref m_bTouchStart, ref m_TouchButtonNo, false );
					
					// On press, all drag state from the last gesture is cleared and the
					// swap-target frame is hidden. Non-card buttons fall through the empty
					// branches, so only a card can begin a drag.
					if( !bPrevTouch && m_bTouchStart )
					{
						//カード入れ替え処理の初期化
						m_bFormationUnitTouch	= false;
						m_FormationUnitPos		= Vector3.zero;
						m_FormationDragEndPos	= Vector3.zero;
						m_FormationUnitIndex	= -1;
						m_FormationMoveCardIndex	= -1;
						m_UnitLongTouchCount	= 0;

						//カードの下に表示されている置き換えられるカードの枠
						m_UI[ (int)E_UI.FORMATION_CHANGE_UNIT_ICON ].m_GameObject.SetActive( false );

						//パーティー変更用タップ
						if( bPushCol )
						{
							//カード以外はタップ反応しない(タッチ反応用のスプライト上でタップされた場合)
							if( sprite_ary[m_TouchButtonNo] == MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) )
							{
							}
							else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.LIST_PAGE_L ] )
							{
							}
							else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.LIST_PAGE_R ] )
							{
							}
							else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.MATCHING_SAVE_BUTTON ] )
							{
							}
							else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.TO_NORMAL_COST_FORMATION_BUTTON ] )
							{
							}
							else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.TO_LOW_COST_FORMATION_BUTTON ] )
							{
							}
							else
							{
								//右からみる
								for( int p = 0; p < Unit.ROW_MAX*2; p ++ )
								{
									//キャラいない場合、ブランクリストの数が足りない場合は判定しない
									if( p >= m_FormationExistList.Count && m_FormationBlankList.Count <= 0 ){
										// Card positions past the occupied ones are blanks. When
										// the blank list is empty there is nothing to press at
										// those positions, so they are skipped.
										continue;
									}

									if( sprite_ary[m_TouchButtonNo] == MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, p ) )
									{
										//カードがいない枠だった場合でも初期のこと押したらタッチ状態にして、何もしない
										if( p < m_FormationExistList.Count )
										{
											// Only an occupied card arms a drag, and its current
											// position is kept as its home. Pressing a blank still
											// breaks the loop but leaves m_bFormationUnitTouch
											// false, so that release is handled as a plain tap.
											m_FormationUnitIndex	= p;
											m_bFormationUnitTouch	= true;

											//入れ替えるカードの初期座標
											LibSprite unit_base_sp	= MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, p );
											m_FormationUnitPos		= unit_base_sp.GetPos();

											//カード押下場所用チュートリアルステップ中はカード移動中中央下ボーダーの位置を変更する
											if( m_State == E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00
											&&	p == 3 )
											{
												// In the drag tutorial, pressing the taught card
												// (position 3) switches the arrow to the animated
												// slot 3 to slot 1 drag hint.
												TutorialDragArrawInitPos();
											}
										}

										break;
									}
								}
							}
						}
					}
					else if( bPrevTouch && !m_bTouchStart )
					{

						//カードの下に表示されている置き換えられるカードの枠
						m_UI[ (int)E_UI.FORMATION_CHANGE_UNIT_ICON ].m_GameObject.SetActive( false );

						//パーティー変更用タップ
						if( bPushCol )
						{
							//キャラのドラッグ中
							if( m_bFormationDragMode )
							{
								// Drop of a dragged card. m_FormationExistList maps the card
								// position to its party slot. For example, card position 0 might
								// map to slot 4 holding unit 12. Those two values are fixed before
								// any write so the swap below can use them.
								m_bFormationDragMode	= false;
								m_MoveCount				= 0;

								//自キャラ入れ替えチェック

								//キャラの戻る場所算出用スプライト
								LibSprite unit_base_sp	= MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, m_FormationUnitIndex );

								//入れ替え先のパーティに表示しているリストのindex
								int par_no				= m_FormationExistList[ m_FormationUnitIndex ];

								//入れ替え先にいたキャラクのユニットID(共用)
								int unit_id				= m_FormationUnitIdList[m_FormationUnitIndex];

								//入れ替え先のタッチしたカードのindex
								{
									//チュートリアル中一回しかドラッグしてはいけない
									bool bTutorialDrag	= false;
									// The drag tutorial accepts one target per party: party 0 must
									// drop on position 1, party 1 on position 0 and party 2 on
									// position 1. Any other drop, say party 1 onto position 1, is
									// turned into -1, so the card only glides back.
									if( m_State == E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00 )
									{
										bTutorialDrag		= true;

										//炎と風しか入れ替えられない
										int party_no		= GameData.I.GetVal( GameData.E_VAL.TUTORIAL_SELECT_PARTY_NO );
										int equal_index		= -1;
										switch( party_no )
										{
										case 0:
											equal_index		= 1;
											break;
										case 1:
											equal_index		= 0;
											break;
										case 2:
											equal_index		= 1;
											break;
										}

										//炎と風しか入れ替えられない
										if( m_FormationMoveCardIndex != equal_index ){
											m_FormationMoveCardIndex	= -1;
										}
									}
									
									// Dropping on the remove icon clears the party slot and
									// redraws at once, with no return glide. The hold branch never
									// lets this happen when only one card remains.
									if( m_FormationMoveCardIndex == UNIT_DUST_BOX_INDEX ){
										//キャラのゴミ箱入れ
										GameData.I.SetPartyUnitId( GetEditNowPartyNo(), par_no, -1 );
										SetFormationUnitDragAfterExec();
									}else{
										//キャラの交換
										//有効なカードのインデックスだったら
										if( m_FormationMoveCardIndex != -1 ){
											// Swap. The target card's sprite jumps to the dragged
											// card's home, and its old position becomes the
											// dragged card's new home. SET_FORMATION_DRAG_RETURN
											// then glides the dragged card from where it was
											// released into the target's place over 5 frames.
											m_State					= E_STATE.SET_FORMATION_DRAG_RETURN;

											//入れ替え先のカードのスプライト
											LibSprite change_base_sp	= MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, m_FormationMoveCardIndex );

											//これから移動する基準位置を確保
											m_FormationDragEndPos	= unit_base_sp.GetPos();										

											//入れ替え先のスプライトへ標準アニメのスタート位置を確保
											Vector3 end_pos			= change_base_sp.GetPos();
											change_base_sp.SetPos( m_FormationUnitPos );
											
											m_FormationUnitPos		= end_pos;

											//存在しているカード
											if( m_FormationMoveCardIndex < m_FormationExistList.Count ){
												//キャラのフォーメーション入れ替え
												int change_equal_par_no		= m_FormationExistList[m_FormationMoveCardIndex];
												int change_unit_id			= m_FormationUnitIdList[m_FormationMoveCardIndex];
												GameData.I.SetPartyUnitId( GetEditNowPartyNo(), change_equal_par_no, unit_id );
												GameData.I.SetPartyUnitId( GetEditNowPartyNo(), par_no, change_unit_id );

												//チュートリアル中の入れ替え操作は一回のみ
												if( bTutorialDrag ){
													GameData.I.SetVal( GameData.E_VAL.TUTORIAL_STEP, 9 );
												}
											}
											//存在しないカード
											else{
												//キャラのフォーメーション入れ替え
												int change_equal_par_no		= m_FormationBlankList[m_FormationMoveCardIndex-m_FormationExistList.Count];
												GameData.I.SetPartyUnitId( GetEditNowPartyNo(), par_no, -1 );
												GameData.I.SetPartyUnitId( GetEditNowPartyNo(), change_equal_par_no, unit_id );
											}
										}else{
											//もとにもどす
											m_State				= E_STATE.SET_FORMATION_DRAG_RETURN;
											m_FormationDragEndPos	= unit_base_sp.GetPos();	//終端Pos
										}
									}
								}
							}
							//キャラ以外を選んでいる場合
							else
							{
								//カード押下場所用チュートリアルステップ中はカード移動中中央下ボーダーの位置を変更する
								if( m_State == E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00
								&&	m_FormationUnitIndex == 3 )
								{
									// Releasing the taught card without dragging it in the drag
									// tutorial puts the tap arrow back in place of the drag hint.
									TutorialUnitArrow();
								}

								//カード入れ替え処理の初期化
								m_bFormationUnitTouch	= false;
								m_FormationUnitPos		= Vector3.zero;
								m_FormationDragEndPos	= Vector3.zero;
								m_FormationUnitIndex	= -1;
								m_FormationMoveCardIndex	= -1;

								// Tap actions only run for entries the current tutorial step
								// allows. The drag fields were already cleared above, so an
								// ignored tap leaves no half-armed drag.
								if( input_check_ary[m_TouchButtonNo] )
								{
									//【操作】カードタッチ
									if( sprite_ary[m_TouchButtonNo] == MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) )
									{
										// Return button. It saves when party data differs from the
										// snapshot taken on entry, when the shown party differs
										// from the current battle party, or when a matching send
										// is still pending. The current battle party number is set
										// before SaveGame so that choice is saved too, and only
										// then is any upload started.
										UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.CANCEL ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );

										//セーブ保存があった場合、保存
										if( GameData.I.IsSavePartyChange( ref m_BeforeSaveParty, m_MatchingSavePartyNo )
										||	MenuBehaviour.I.m_NowPartyNo != GameData.I.m_CurrentPartyNo
										||	GameData.I.IsFlag( GameData.E_FLAG.MATCHING_PARTY_SEND )
										){
											//編成バトルセーブ番号の問い合わせ
											if( m_State == E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN_01 )
											{
												GameData.I.SetVal( GameData.E_VAL.TUTORIAL_STEP, 11 );
												MenuBehaviour.I.SetTutorialArrowActive( false, Vector3.zero, false );
											}

											//現在のバトルパーティ番号を保存
											GameData.I.m_CurrentPartyNo		= MenuBehaviour.I.m_NowPartyNo;

											GameManager.I.SaveGame();

											//マッチングに送信
											if( GameData.I.IsFlag( GameData.E_FLAG.MATCHING_PARTY_SEND ) )
											{
												//パーティ送信
												Dictionary<string,object> matching_data = GameData.I.CreatePartyJsonData( m_MatchingSavePartyNo );
												// Uploads the party selected for matching as JSON
												// and shows the loading overlay. SET_FORMATION_SAVE
												// polls the connection. If the cost-match send flag
												// is also set, that state chains the second upload
												// after this one succeeds.
												GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.DATA_SETUP,		//!< API番号
																Json.Serialize(matching_data),
																0,
																0 );				//!< 押されたボタン番号

												NowLoadingBehaviour.I.SetMode( NowLoadingBehaviour.E_MODE.CONNECTIONG );
												m_State	= E_STATE.SET_FORMATION_SAVE;
											}
											else
											//フレンドレイド用送信
											if( GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_PARTY_SEND ) )
											{
												//パーティ送信
												Dictionary<string,object> matching_data = GameData.I.CreatePartyJsonData( GameData.COST_MATCHING_PARTY_NO );
												GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.COST_MATCH_DATA_SETUP,		//!< API番号
																Json.Serialize(matching_data),
																0,
																0 );				//!< 押されたボタン番号

												NowLoadingBehaviour.I.SetMode( NowLoadingBehaviour.E_MODE.CONNECTIONG );
												m_State	= E_STATE.SET_FORMATION_COST_MATCHING_SAVE;
											}
											else
											{
												SetMove( E_STATE.SET_FORMATION_2_TOP );
											}
										}
										else
										{
											SetMove( E_STATE.SET_FORMATION_2_TOP );
										}
									}
									//左
									else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.LIST_PAGE_L ] )
									{
										// The page arrows do nothing in low-cost mode, and nothing
										// happens when AddNowPartyNo refuses to move. The left
										// arrow uses the R slide: current cards move toward
										// +PARTY_ALL_MOVE_X and the new party enters from the
										// negative side. The right arrow below does the mirror.
										if( !m_bCostFormation && MenuBehaviour.I.AddNowPartyNo( -1 ) )
										{
											UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
											SetMove( E_STATE.SET_FORMATION_CHANGE_PARTY_R_00 );
										}
									}
									//右
									else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.LIST_PAGE_R ] )
									{
										if( !m_bCostFormation && MenuBehaviour.I.AddNowPartyNo( 1 ) )
										{
											UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
											SetMove( E_STATE.SET_FORMATION_CHANGE_PARTY_L_00 );
										}
									}
									//マッチングセーブ
									else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.MATCHING_SAVE_BUTTON ] )
									{
										// Marks the shown party as the one to upload for matching
										// and shows its check icon. Tapping the party that is
										// already marked, or tapping in low-cost mode, does
										// nothing. During the matching tutorial this also advances
										// to step 10 and its closing dialog.
										if( m_MatchingSavePartyNo != MenuBehaviour.I.m_NowPartyNo && !m_bCostFormation )
										{	
											UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
											m_MatchingSavePartyNo	= MenuBehaviour.I.m_NowPartyNo;

											//保存済みのチェックマークを表示
											m_UI[ (int)E_UI.MATCHING_SAVE_CHECK_ICON ].m_GameObject.SetActive( true );
											
											if( m_State == E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN )
											{
												GameData.I.SetVal( GameData.E_VAL.TUTORIAL_STEP, 10 );
												SetMove( E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DIALOG_01 );
												MenuBehaviour.I.SetTutorialArrowActive( false, Vector3.zero, false );
											}
										}
									}
									//フレンドレイド用選択ボタン
									else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.TO_NORMAL_COST_FORMATION_BUTTON ] )
									{
										// Only the button for the mode not currently active
										// responds, starting the slide that flips
										// m_bCostFormation.
										if( m_bCostFormation )
										{	
											UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
											SetMove( E_STATE.SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_00 );
										}
									}
									//フレンド機能選択ボタン
									else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.TO_LOW_COST_FORMATION_BUTTON ] )
									{
										if( !m_bCostFormation )
										{	
											UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
											SetMove( E_STATE.SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_00 );
										}
									}
									else
									{
										//右からみる
										for( int p = 0; p < Unit.ROW_MAX*2; p ++ )
										{
											//キャラいない場合、ブランクリストの数が足りない場合は判定しない
											if( p >= m_FormationExistList.Count && ( m_FormationExistList.Count >= Party.PARTY_UNIT_MAX || m_NowPartyRemainCost <= 0 ) ){
												continue;
											}

											if( sprite_ary[m_TouchButtonNo] == MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, p ) )
											{
												//カードをタップした場合
												if( p < m_FormationExistList.Count )
												{
													// Tapping an occupied card stores its party slot for
													// the dictionary screen and adds its Rarity back to
													// the remaining cost. For example, 5 remaining plus
													// a rarity-4 card gives 9, treating that card's cost
													// as free for a replacement. CalcRemainCost resets
													// this on the next layout rebuild.
													m_FormationChangeCurrentNo	= m_FormationExistList[p];

													//カードの残りコストを追加する
													{
														Param card_param	= ParamManager.I.GetParam( m_FormationUnitIdList[p] );
														if( null != card_param ){
															m_NowPartyRemainCost	+= card_param.Rarity;
														}
													}
													//ズカン・外すボタンを表示する
													m_bZukanHazusuButton		= true;
													// The remove option is withheld when this card is
													// the only one in the party.
													if( m_FormationExistList.Count <= 1 ){
														m_bZukanHazusuButton	= false;
													}
												}
												//枠をタップした場合
												else
												{	
													//外すボタンはみせない
													m_FormationChangeCurrentNo	= m_FormationBlankList[p-m_FormationExistList.Count];
													m_bZukanHazusuButton		= false;
												}
												
												UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
												
												//フォーメーションチュートリアル中のキャラタップ
												if( m_State == E_STATE.TUTORIAL_SET_FORMATION_00_SET_FORMATION_MAIN )
												{
													m_bZukanHazusuButton	= false;
													MenuBehaviour.I.SetTutorialArrowActive( false, Vector3.zero, false );
												}

												SetMove( E_STATE.SET_FORMATION_2_ZUKAN_00 );

												break;
											}
										}
									}
								}
							}
						}
						else if( m_bFormationDragMode )
						{
							// Released off every sprite while dragging. Nothing is written to
							// party data; the card just glides back from its current position to
							// its home.
							m_bFormationDragMode	= false;
							m_MoveCount				= 0;

							//キャラの戻る場所算出用スプライト
							LibSprite unit_base_sp	= MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, m_FormationUnitIndex );
							m_State					= E_STATE.SET_FORMATION_DRAG_RETURN;
							m_FormationDragEndPos	= unit_base_sp.GetPos();	//終端Pos
						}
					}
					else if( bPrevTouch && m_bFormationUnitTouch && m_FormationUnitIndex != -1 )
					{
						//ドラッグ移動モード開始
						if( !m_bFormationDragMode )
						{
							//ドラッグ移動の情報を取得
							float tcMoveCancelLength		= UnityLib.LibInput.I.CalcTouchStartMoveLengthCore();

							//チュートリアル中の制限
							bool bDragAccept	= true;
							if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) )
							{
								if( m_FormationUnitIndex != 3 )
								{
									bDragAccept			= false;
								}
								else if( GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) != 8 )
								{
									bDragAccept			= false;
								}
							}

							//ドラッグ開始位置を保存した位置から移動しているか
							if( tcMoveCancelLength >= 30.0f && bDragAccept )
							{
								//むりを入れスプライトを追加したため最背面でないとクリックできなくなってしまった。
								m_bFormationDragMode	= true;
								// The dragged card moves to the "CardFore" layer so it draws over
								// the other cards. SetFormationUnitDragAfterExec puts it back on
								// "UiFore".
								MenuBehaviour.I.SetCardSortingLayerName( m_FormationUnitIndex, "CardFore" );
							}
							else
							//ロングプレスを判定する
							{
								// A long press reaching UNIT_LONG_TOUCH_TIME frames opens unit
								// info. m_bTouchStart is cleared so that after the info closes a
								// new press is needed instead of this hold continuing.
								m_UnitLongTouchCount ++;
								if( m_UnitLongTouchCount >= MenuBehaviour.UNIT_LONG_TOUCH_TIME )
								{	
									UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
									
									m_bTouchStart		= false;
									m_UnitLongTouchCount	= 0;

									m_State				= E_STATE.SET_FORMATION_UNIT_INFO;

									int unit_id			= m_FormationUnitIdList[m_FormationUnitIndex];
									MenuBehaviour.I.StartUnitInfo( CallbackUnitInfo, unit_id, GameData.I.m_UnitSkillLv[unit_id] );

									MenuBehaviour.I.SetTutorialArrowActive( false, Vector3.zero, false );
								}
							}
						}
						//ドラッグ移動モード
						else
						{
							//カーソルドラッグ位置を取得
							Vector3	slide_pos	= Vector3.zero;
							// The touch point is built with z = 0 and converted to world space.
							// Assigning it to a Vector2 drops z, so the card follows the finger on
							// its own plane.
							LibInput.GetTouchMovePoint( ref slide_pos.x, ref slide_pos.y );

							//2D座標に変換
							Vector2	touch_world_pos = GameManager.I.CameraObject.camera.ScreenToWorldPoint( slide_pos );

							//キャラクタカードをスライドした位置へ移動
							LibSprite cursor_sp		= MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, m_FormationUnitIndex );
							cursor_sp.SetPos( touch_world_pos );				//!< カードのスライド計算

							//入れ替えられるカードのスプライトチェック
							m_FormationMoveCardIndex	= CalcTouchMoveUnderCardIndex( touch_world_pos );

							//自キャラが最後の一体の場合, ゴミ箱へ移動できない
							if( m_FormationMoveCardIndex == UNIT_DUST_BOX_INDEX && m_FormationExistList.Count <= 1 )
							{
								m_FormationMoveCardIndex	= -1;
								m_UI[ (int)E_UI.FORMATION_CHANGE_UNIT_ICON ].m_GameObject.SetActive( false );
							}
						}
					}
				}
				break;

			//-------------------------------------------------------
			// ユニット情報表示の終了待ち
			//-------------------------------------------------------
			case E_STATE.SET_FORMATION_UNIT_INFO:
				// Waits for the unit info view to finish. In the tutorial, the step value decides
				// the next state: step 6 returns to the tap lesson, 7 to the matching-button
				// lesson, 8 to the drag lesson and 10 to the return-button lesson. Other steps,
				// and play outside the tutorial, go back to normal editing.
				if( MenuBehaviour.I.IsUnitInfoEnd() ){
					if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) )
					{
						//ユニットインフォカードを見た
						if( GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) ==6
						)
						{
							m_State	= E_STATE.TUTORIAL_SET_FORMATION_00_SET_FORMATION_MAIN;
							TutorialUnitArrow();
						}
						//マッチングに送るの問いかけ 帰る
						else if( GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) ==7
						)
						{
							m_State	= E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN;
							MenuBehaviour.I.SetTutorialArrowActive( true, MenuBehaviour.I.GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.FORMATION_MATCHING_BUTTON ), false );
						}
						//カード持つのはじめ
						else if( GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) ==8
						)
						{
							m_State	= E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00;
							TutorialUnitArrow();
						}
						//戻るチュートリアルボタンを押してください
						else if( GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) ==10
						)
						{
							m_State	= E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN_01;
							MenuBehaviour.I.SetTutorialArrowActive( true, MenuBehaviour.I.GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.MENU_ALL_RETURN ), true );
						}
						else
						{
							m_State	= E_STATE.SET_FORMATION_MAIN;
						}
					}
					else
					{
						m_State	= E_STATE.SET_FORMATION_MAIN;
					}
				}
				break;

			//-------------------------------------------------------
			//編成からズカン
			//-------------------------------------------------------
			case E_STATE.SET_FORMATION_2_ZUKAN_00:
				// Slides the screen from 0 to -MENU_ALL_MOVE_X over MENU_ALL_MOVE_TIME frames,
				// matching the fade length SetMove chose for this exit. At the end it raises the
				// dictionary flag, hides the screen and returns before the per-frame UI updates.
				m_MoveCount	++;
				float move_x				= 0.0f;
				if( m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME ){
					move_x					= libMath.SlowdownFloat( 0.0f, -MenuBehaviour.MENU_ALL_MOVE_X, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME );
					m_GameObject.transform.localPosition = new Vector3( move_x, 0.0f, 0.0f );
				}else{
					m_bVisualDictionaryStart	= true;
					m_GameObject.SetActive( false );
					return;
				}
				break;

			//-------------------------------------------------------
			// フェードアウト
			//-------------------------------------------------------
			case E_STATE.SET_FORMATION_2_TOP:
			case E_STATE.PARTY_SELECT_2_TUTORIAL:
				m_MoveCount	++;
				// The fade-outs were started by SetMove using MENU_ALL_ALPHA_TIME, so the screen
				// ends exactly when they finish.
				if( m_MoveCount >= MenuBehaviour.MENU_ALL_ALPHA_TIME ){
					m_bModeEnd	= true;
					m_GameObject.SetActive( false );
				}
				break;

			//-------------------------------------------------------
			// セーブ中
			//-------------------------------------------------------
			case E_STATE.SET_FORMATION_SAVE:
			case E_STATE.SET_FORMATION_COST_MATCHING_SAVE:
				{
					//SAVEコネクション中
					if( !WWWWrapper.I.IsConnecting )
					{
						//コネクション成功
						if( WWWWrapper.I.IsWWWSuccess )
						{
							//デフォルトで次へ
							bool bNextLoad				= true;

							//通常のマッチング必要データセーブ時、フレンドレイド用必要データも保存する
							if( m_State == E_STATE.SET_FORMATION_SAVE )
							{
								// A successful matching upload clears its pending flag. If a
								// low-cost upload is also pending, the loading overlay stays up
								// and a second request is chained instead of leaving.
								GameData.I.SetFlag( GameData.E_FLAG.MATCHING_PARTY_SEND, false );

								//次の送信が必要な場合、コネクションを続ける
								if( GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_PARTY_SEND ) )
								{
									bNextLoad	= false;
								}
							}
							//フレンドレイド必要データセーブ時
							else if( m_State == E_STATE.SET_FORMATION_COST_MATCHING_SAVE )
							{
								GameData.I.SetFlag( GameData.E_FLAG.COST_MATCHING_PARTY_SEND, false );
							}

							// Saves after each successful upload so the cleared send flag
							// persists. If a later upload fails, only the unsent flag remains set.
							GameManager.I.SaveGame();

							//次の送信ではなければ
							if( bNextLoad )
							{
								NowLoadingBehaviour.I.Off();
								SetMove( E_STATE.SET_FORMATION_2_TOP );
							}else{
								//パーティ送信
								Dictionary<string,object> matching_data = GameData.I.CreatePartyJsonData( GameData.COST_MATCHING_PARTY_NO );
								GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.COST_MATCH_DATA_SETUP,		//!< API番号
												Json.Serialize(matching_data),
												0,
												0 );				//!< 押されたボタン番号

								m_State		= E_STATE.SET_FORMATION_COST_MATCHING_SAVE;
							}
						}
						//コネクション失敗
						else
						{
							// On failure the send flags are left as they were. The matching flag
							// is one of the return button's save conditions, so that upload is
							// offered again the next time the player leaves.
							NowLoadingBehaviour.I.Off();

							//エラーダイアログを表示
							DialogBehaviour.I.WWWErrorDialog();
							SetMove( E_STATE.CONNECT_ERROR_DIALOG );
						}
					}
				}
				break;

			//-------------------------------------------------------
			// セーブ中のダイアログ表示中
			//-------------------------------------------------------
			case E_STATE.CONNECT_ERROR_DIALOG:
				//WWWエラーダイアログが表示待機中はセーブがしょじできない
				if( !DialogBehaviour.I.IsDialog )
				{
					SetMove( E_STATE.SET_FORMATION_2_TOP );
				}
				break;

			//-------------------------------------------------------
			// パーティ切り替え(スライドアウト)
			//-------------------------------------------------------
			case E_STATE.SET_FORMATION_CHANGE_PARTY_L_00:
			case E_STATE.SET_FORMATION_CHANGE_PARTY_R_00:
			case E_STATE.SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_00:
			case E_STATE.SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_00:
			case E_STATE.PARTY_SELECT_CHANGE_PARTY_L_00:
			case E_STATE.PARTY_SELECT_CHANGE_PARTY_R_00:
				{
					// First half of a party or mode switch: the old cards slide out over
					// PARTY_ALL_MOVE_TIME frames. L states move toward the negative side and the
					// others toward +PARTY_ALL_MOVE_X. When the slide ends, the party number is
					// redrawn (shown number is index + 1, or 1 in low-cost mode) and the matching
					// _01 state rebuilds the cards.
					m_MoveCount		++;
					float par_move	= 0.0f;
					if( m_MoveCount < MenuBehaviour.PARTY_ALL_MOVE_TIME ){
						//左右
						if( m_State == E_STATE.SET_FORMATION_CHANGE_PARTY_L_00 || m_State == E_STATE.PARTY_SELECT_CHANGE_PARTY_L_00 ){
							par_move	= libMath.SlowdownFloat( 0.0f, -MenuBehaviour.PARTY_ALL_MOVE_X, m_MoveCount, MenuBehaviour.PARTY_ALL_MOVE_TIME );
						}else{
							par_move	= libMath.SlowdownFloat( 0.0f, MenuBehaviour.PARTY_ALL_MOVE_X, m_MoveCount, MenuBehaviour.PARTY_ALL_MOVE_TIME );
						}
						m_PartyObject.transform.localPosition = new Vector3( par_move, 0.0f, 0.0f );
					}else{
						//パーティ番号変更（通常カウント名で数える）
						if( !m_bCostFormation ){
							m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].SetText( Number.ConvString( MenuBehaviour.I.m_NowPartyNo+1, false, 2, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 4.77f, -1.83f ) );
						}else{
							m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].SetText( Number.ConvString( 1, false, 2, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 4.77f, -1.83f ) );
						}

						//ステート変更
						if( m_State == E_STATE.SET_FORMATION_CHANGE_PARTY_L_00 ){
							SetMove( E_STATE.SET_FORMATION_CHANGE_PARTY_L_01 );
						}else if( m_State == E_STATE.SET_FORMATION_CHANGE_PARTY_R_00 ){
							SetMove( E_STATE.SET_FORMATION_CHANGE_PARTY_R_01 );
						}else if( m_State == E_STATE.PARTY_SELECT_CHANGE_PARTY_L_00 ){
							SetMove( E_STATE.PARTY_SELECT_CHANGE_PARTY_L_01 );
						}else if( m_State == E_STATE.PARTY_SELECT_CHANGE_PARTY_R_00 ){
							SetMove( E_STATE.PARTY_SELECT_CHANGE_PARTY_R_01 );
						}else if( m_State == E_STATE.SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_00 ){
							SetMove( E_STATE.SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_01 );
						}else if( m_State == E_STATE.SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_00 ){
							SetMove( E_STATE.SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_01 );
						}
					}
				}
				break;
			case E_STATE.SET_FORMATION_CHANGE_PARTY_L_01:
			case E_STATE.SET_FORMATION_CHANGE_PARTY_R_01:
			case E_STATE.PARTY_SELECT_CHANGE_PARTY_L_01:
			case E_STATE.PARTY_SELECT_CHANGE_PARTY_R_01:
			case E_STATE.SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_01:
			case E_STATE.SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_01:
				{
					// Second half: the new cards come from the side opposite the exit and ease to
					// 0. When the count reaches PARTY_ALL_MOVE_TIME, par_move is still 0.0, so the
					// last frame places the party at exactly x = 0 before the mode-specific UI is
					// restored.
					m_MoveCount		++;
					float par_move	= 0.0f;
					if( m_MoveCount < MenuBehaviour.PARTY_ALL_MOVE_TIME ){
						//左右
						if( m_State == E_STATE.SET_FORMATION_CHANGE_PARTY_L_01 || m_State == E_STATE.PARTY_SELECT_CHANGE_PARTY_L_01 ){
							par_move	= libMath.SlowdownFloat( MenuBehaviour.PARTY_ALL_MOVE_X, 0.0f, m_MoveCount, MenuBehaviour.PARTY_ALL_MOVE_TIME );
						}else{
							par_move	= libMath.SlowdownFloat( -MenuBehaviour.PARTY_ALL_MOVE_X, 0.0f, m_MoveCount, MenuBehaviour.PARTY_ALL_MOVE_TIME );
						}
						m_PartyObject.transform.localPosition = new Vector3( par_move, 0.0f, 0.0f );
					}else{
						m_PartyObject.transform.localPosition = new Vector3( par_move, 0.0f, 0.0f );

						//エディットモードに戻る
						if( m_State == E_STATE.SET_FORMATION_CHANGE_PARTY_L_01 || m_State == E_STATE.SET_FORMATION_CHANGE_PARTY_R_01 ){
							m_State		= E_STATE.SET_FORMATION_MAIN;

							//チュートリアルシーンでは
							if( m_MatchingSavePartyNo == MenuBehaviour.I.m_NowPartyNo ){
								m_UI[ (int)E_UI.MATCHING_SAVE_CHECK_ICON ].m_GameObject.SetActive( true );
							}else{
								m_UI[ (int)E_UI.MATCHING_SAVE_CHECK_ICON ].m_GameObject.SetActive( false );
							}
						}else if( m_State == E_STATE.PARTY_SELECT_CHANGE_PARTY_L_01 || m_State == E_STATE.PARTY_SELECT_CHANGE_PARTY_R_01 ){
							m_State		= E_STATE.PARTY_SELECT_MAIN;

							// In party select, the heading and description are rewritten for the
							// party that slid in.
							SetPartySelectInfo( MenuBehaviour.I.m_NowPartyNo );
						//フレンドレイド用パーティへ（値切りチェックオン）
						}else if( m_State == E_STATE.SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_01 ){
							m_State		= E_STATE.SET_FORMATION_MAIN;

							// The colour animation is stopped before the alpha or colour is fixed,
							// so the value set here is the one left on the sprite.
							m_UI[ (int)E_UI.TO_NORMAL_COST_FORMATION_BUTTON ].m_ColorAnim.StopAnim	= true;
							m_UI[ (int)E_UI.TO_NORMAL_COST_FORMATION_BUTTON ].SetAlpha( 1.0f );
							m_UI[ (int)E_UI.TO_NORMAL_COST_FORMATION_BUTTON ].m_GameObject.SetActive( true );

							m_UI[ (int)E_UI.TO_LOW_COST_FORMATION_BUTTON ].m_GameObject.SetActive( false );

							//マッチング送信ボタンをオフに
							m_UI[ (int)E_UI.MATCHING_SAVE_BUTTON ].m_GameObject.SetActive( false );
							m_UI[ (int)E_UI.MATCHING_SAVE_CHECK_ICON ].m_GameObject.SetActive( false );

							//マッチングのパーティ表示データは編集できるものではないので操作を封じる

							//コスト選択
							m_UI[ (int)E_UI.LIST_PAGE_L ].m_ColorAnim.StopAnim	= true;
							// The page arrows are tinted with TAB_DISABLE_COL to show they are
							// off. The tap handler already ignores them while m_bCostFormation is
							// set.
							m_UI[ (int)E_UI.LIST_PAGE_L ].SetColor( MatchingRanking.TAB_DISABLE_COL );
							m_UI[ (int)E_UI.LIST_PAGE_R ].m_ColorAnim.StopAnim	= true;
							m_UI[ (int)E_UI.LIST_PAGE_R ].SetColor( MatchingRanking.TAB_DISABLE_COL );
						}
						//フレンドレイド用パーティへ（値切りチェックオフ）
						else if( m_State == E_STATE.SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_01 ){
							m_State		= E_STATE.SET_FORMATION_MAIN;

							m_UI[ (int)E_UI.TO_NORMAL_COST_FORMATION_BUTTON ].m_GameObject.SetActive( false );

							//フレンドレイドボタンをオンに
							m_UI[ (int)E_UI.TO_LOW_COST_FORMATION_BUTTON ].m_ColorAnim.StopAnim	= true;
							m_UI[ (int)E_UI.TO_LOW_COST_FORMATION_BUTTON ].SetAlpha( 1.0f );
							m_UI[ (int)E_UI.TO_LOW_COST_FORMATION_BUTTON ].m_GameObject.SetActive( true );


							//マッチング送信ボタンを戻す
							m_UI[ (int)E_UI.MATCHING_SAVE_BUTTON ].m_GameObject.SetActive( true );
							// Returning to normal mode restores the save button and shows the
							// check icon again if the shown party is the matching one.
							if( m_MatchingSavePartyNo == MenuBehaviour.I.m_NowPartyNo ){
								m_UI[ (int)E_UI.MATCHING_SAVE_CHECK_ICON ].m_GameObject.SetActive( true );
							}else{
								m_UI[ (int)E_UI.MATCHING_SAVE_CHECK_ICON ].m_GameObject.SetActive( false );
							}

							//コスト選択を解除
							m_UI[ (int)E_UI.LIST_PAGE_L ].m_ColorAnim.StopAnim	= true;
							// The page arrows are set back to opaque white.
							m_UI[ (int)E_UI.LIST_PAGE_L ].SetColor( UnityLib.LibSprite.CalcColByteToFloat( 255, 255, 255, 255 ) );
							m_UI[ (int)E_UI.LIST_PAGE_R ].m_ColorAnim.StopAnim	= true;
							m_UI[ (int)E_UI.LIST_PAGE_R ].SetColor( UnityLib.LibSprite.CalcColByteToFloat( 255, 255, 255, 255 ) );
						}
						
					}
				}
				break;

			//-------------------------------------------------------
			// ドラッグ移動の戻り
			//-------------------------------------------------------
			case E_STATE.SET_FORMATION_DRAG_RETURN:
				{
					// Glide after a drop. VelocityVector3 moves from the release point to the home
					// over 5 frames. On the fifth frame cursor_pos keeps m_FormationUnitPos, so
					// the card lands exactly before the layout is rebuilt from party data.
					m_MoveCount		++;

					//移動場所
					Vector3 cursor_pos	= m_FormationUnitPos;
					if( m_MoveCount < 5 ){
						cursor_pos	= libMath.VelocityVector3( m_FormationDragEndPos, m_FormationUnitPos, m_MoveCount, 5 );
					}else{
						m_State		= E_STATE.SET_FORMATION_MAIN;
					}

					//キャラクタカードをスライドした位置へ移動
					LibSprite cursor_sp		= MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, m_FormationUnitIndex );
					cursor_sp.SetPos( cursor_pos );				//!< カードのスライド計算

					if( m_State == E_STATE.SET_FORMATION_MAIN )
					{
						//キャラの入れ替え
						SetFormationUnitDragAfterExec();

						//ユニットインフォカードを見た
						if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) )
						{	
							if( GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 8 )
							{
								m_State	= E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00;
								TutorialUnitArrow();
							}
							else if( GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 9 )
							{
								SetMove( E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00_DIALOG_00 );
								MenuBehaviour.I.SetTutorialArrowActive( false, Vector3.zero, false );
							}
						}
					}
				}
				break;
			//-------------------------------------------------------
			// パーティ選択画面更新
			//-------------------------------------------------------
			case E_STATE.PARTY_SELECT_MAIN:
				{
					//カードタッチチェック用スプライト作成
					LibSprite[]	sprite_ary	= new LibSprite[]
					{
						m_UI[ (int)E_UI.LIST_PAGE_L ],
						m_UI[ (int)E_UI.LIST_PAGE_R ],
						m_UI[ (int)E_UI.COMMON_DECISION_BUTTON ],
					};

					//1回のタッチを判定する
					bool bPrevTouch	= m_bTouchStart;
					// Party select only offers the two arrows and the decision button. A press
					// does nothing and only a release over one of them acts, using the same
					// left/right slide pairing as the editing screen.
					bool bPushCol		= GameManager.SpriteCollider2dCheck( GameManager.I.CameraObject, sprite_ary, ref m_bTouchStart, ref m_TouchButtonNo, false );

					//パーティータップ判定
					if( !bPrevTouch && m_bTouchStart )
					{
					}
					else if( bPrevTouch && !m_bTouchStart && bPushCol )
					{
						if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.LIST_PAGE_L ] )
						{
							//作成済み2件じゃない場合は入れ替えられない
							if( MenuBehaviour.I.AddNowPartyNo( -1 ) )
							{
								UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								SetMove( E_STATE.PARTY_SELECT_CHANGE_PARTY_R_00 );
							}
						}
						//右
						else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.LIST_PAGE_R ] )
						{
							//作成済み2件じゃない場合は入れ替えられない
							if( MenuBehaviour.I.AddNowPartyNo( 1 ) )
							{
								UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								SetMove( E_STATE.PARTY_SELECT_CHANGE_PARTY_L_00 );
							}
						}
						else if( sprite_ary[m_TouchButtonNo] == m_UI[ (int)E_UI.COMMON_DECISION_BUTTON ] )
						{
							UnityLib.libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
							// The decision button opens the yes/no dialog for the party currently
							// shown.
							SetMove( E_STATE.PARTY_SELECT_DIALOG );
						}
					}
				}
				break;
			//-------------------------------------------------------
			// フェードアウト
			//-------------------------------------------------------
			case E_STATE.TUTORIAL_2_PARTY_SELECT_FAST:
				// Waits for the fade started elsewhere before showing the party-select dialog.
				if( FadeBehaviour.I.IsFadeEnd() )
				{
					SetMove( E_STATE.PARTY_SELECT_DIALOG_00 );
				}
				break;
			//-------------------------------------------------------
			// パーティセレクトダイアログ
			//-------------------------------------------------------
			case E_STATE.PARTY_SELECT_DIALOG_00:
				if( !DialogBehaviour.I.IsDialog )
				{
					SetMove( E_STATE.PARTY_SELECT_MAIN );
				}
				break;
			case E_STATE.PARTY_SELECT_DIALOG:
				// Button 0 starts the tutorial with the shown party. It stores the choice, sets
				// the step to 2, makes party 0 the current battle party and flags a matching
				// upload, then saves before fading out. Any other button returns to party select.
				if( !DialogBehaviour.I.IsDialog ){
					//『はい』チュートリアルスタート
					if( DialogBehaviour.I.TapButtonNo == 0 )
					{
						//チュートリアルフラグ開始
						GameData.I.SetTutorialSelectParty( MenuBehaviour.I.m_NowPartyNo );
						GameData.I.SetVal( GameData.E_VAL.TUTORIAL_STEP, 02 );
						GameData.I.SetVal( GameData.E_VAL.TUTORIAL_SELECT_PARTY_NO, MenuBehaviour.I.m_NowPartyNo );

						//現在のバトルパーティ番号を保存
						GameData.I.m_CurrentPartyNo		= 0;

						//マッチングのパーティ送信フラグをたてる
						GameData.I.SetFlag( GameData.E_FLAG.MATCHING_PARTY_SEND, true );
						GameManager.I.SaveGame();

						//フェードアウト
						SetMove( E_STATE.PARTY_SELECT_2_TUTORIAL );
					}
					//『いいえ』
					else
					{
						SetMove( E_STATE.PARTY_SELECT_MAIN );
					}
				}
				break;

			//-------------------------------------------------------
			// チュートリアルダイアログ終了待ち
			//-------------------------------------------------------
			case E_STATE.TUTORIAL_SET_FORMATION_00_SET_FORMATION_DIALOG_00:
				// When the dialog closes, the tap lesson starts and the arrow points at the card
				// to tap.
				if( !DialogBehaviour.I.IsDialog )
				{
					SetMove( E_STATE.TUTORIAL_SET_FORMATION_00_SET_FORMATION_MAIN );
					TutorialUnitArrow();
				}
				break;
			//-------------------------------------------------------
			// チュートリアルダイアログ終了待ち
			//-------------------------------------------------------
			case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DIALOG_00:
				// When the dialog closes, the drag lesson starts (entering it sets step 8) and the
				// arrow points at the card to drag.
				if( !DialogBehaviour.I.IsDialog )
				{
					SetMove( E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00 );
					TutorialUnitArrow();
				}
				break;
			//-------------------------------------------------------
			// チュートリアルダイアログ終了待ち
			//-------------------------------------------------------
			case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DIALOG_01:
				if( !DialogBehaviour.I.IsDialog )
				{
					// When the dialog closes, the arrow moves to the return button for the last
					// lesson.
					SetMove( E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN_01 );
					MenuBehaviour.I.SetTutorialArrowActive( true, MenuBehaviour.I.GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.MENU_ALL_RETURN ), true );
				}
				break;
			//-------------------------------------------------------
			// チュートリアルダイアログ終了待ち
			//-------------------------------------------------------
			case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00_DIALOG_00:
				if( !DialogBehaviour.I.IsDialog )
				{
					// After the post-drag dialog the step goes back to 7, and the matching-button
					// lesson starts with its arrow.
					GameData.I.SetVal( GameData.E_VAL.TUTORIAL_STEP, 07 );
					SetMove( E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN );
					MenuBehaviour.I.SetTutorialArrowActive( true, MenuBehaviour.I.GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.FORMATION_MATCHING_BUTTON ), false );
				}
				break;
			}

			//-------------------------------------------------------
			// UI平面更新
			//-------------------------------------------------------
			for( int m = 0; m < m_UI.Length; m ++ )
			{
				// Sprites and fonts are updated after the state logic, so colour animations
				// started in SetMove during this frame already advance this frame.
				m_UI[m].Update();
			}
			for( int m = 0; m < m_NumFont.Length; m ++ )
			{
				m_NumFont[m].Update();
			}
			for( int m = 0; m < m_Font.Length; m ++ )
			{
				m_Font[m].Update();
			}
		}
	}


	//-------------------------------------------------------
	// 図鑑からの戻り
	//-------------------------------------------------------
	public void InMenuTop( bool bStart )
	{
		// True means entry from the top menu; tutorial step 6 gets its own entry state there.
		// False means return from the card dictionary, which keeps the cost mode and entry
		// snapshot already held.
		if( bStart )
		{
			if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 6 )
			{
				SetMove( E_STATE.TUTORIAL_SET_FORMATION_00_TOP_2_SET_FORMATION );
			}
			else
			{
				SetMove( E_STATE.TOP_2_SET_FORMATION );
			}
		}
		else
		{
			SetMove( E_STATE.ZUKAN_2_SET_FORMATION_01 );
		}
	}


	//-------------------------------------------------------
	// トップから遷移
	//-------------------------------------------------------
	public void InPartySelect( bool bFast )
	{
		// The fast entry shows party select with no slide or fade, after the fade it waits on. The
		// other entry slides in like the editing screen.
		if( bFast )
		{
			SetMove( E_STATE.TUTORIAL_2_PARTY_SELECT_FAST );
		}
		else
		{
			SetMove( E_STATE.TUTORIAL_2_PARTY_SELECT );
		}
	}

	//-------------------------------------------------------
	// ステート変更
	//-------------------------------------------------------
	private void SetMove( E_STATE state )
	{
		// The state is stored before the switch, so the setup below can tell apart the states that
		// share a case. States with no case here only change m_State.
		m_State	= state;
		switch( m_State )
		{
		//-------------------------------------------------------
		// トップ、図鑑からメインへ遷移
		//-------------------------------------------------------
		case E_STATE.TOP_2_SET_FORMATION:
		case E_STATE.TUTORIAL_SET_FORMATION_00_TOP_2_SET_FORMATION:
		case E_STATE.TUTORIAL_2_PARTY_SELECT:
		case E_STATE.TUTORIAL_2_PARTY_SELECT_FAST:
		case E_STATE.ZUKAN_2_SET_FORMATION_01:
			{
				// Only a fresh entry from the top menu or the tutorial entry takes the save
				// snapshot and resets the dictionary page and low-cost mode. The tutorial also
				// fixes the matching party to 1. Returning from the dictionary keeps all of these.
				m_GameObject.SetActive( true );

				//パーティ初回の場合はセーブデータをコピー
				if( m_State == E_STATE.TOP_2_SET_FORMATION )
				{
					MenuBehaviour.I.SetTitleName( MenuBehaviour.E_SPRITE.TITLE_HENSEI );
					MenuBehaviour.I.SetTitleAlpha(  true );
					MenuBehaviour.I.SetReturnButtonAlpha(  true );

					GameData.I.GetSaveParty( ref m_BeforeSaveParty, ref m_MatchingSavePartyNo );

					m_ZukanPageNo					= 0;

					m_bCostFormation				= false;
				}else
				if( m_State == E_STATE.TUTORIAL_SET_FORMATION_00_TOP_2_SET_FORMATION )
				{
					MenuBehaviour.I.SetTitleName( MenuBehaviour.E_SPRITE.TITLE_HENSEI );
					MenuBehaviour.I.SetTitleAlpha(  true );
					
					GameData.I.GetSaveParty( ref m_BeforeSaveParty, ref m_MatchingSavePartyNo );

					m_ZukanPageNo					= 0;
					m_MatchingSavePartyNo			= 1;

					m_bCostFormation				= false;
				}

				//----------------------------------------------------------
				// 表示初期化
				//----------------------------------------------------------
				MenuBehaviour.I.AllCardSetParent( m_PartyObject );

				m_GameObject.SetActive( true );
				// The fast entry starts in place. The others start MENU_ALL_MOVE_X to the side for
				// Update to slide in.
				if( m_State == E_STATE.TUTORIAL_2_PARTY_SELECT_FAST )
				{
					m_GameObject.transform.localPosition = Vector3.zero;
				}
				else
				{
					m_GameObject.transform.localPosition = new Vector3( MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, 0.0f );
				}
				m_MoveCount					= 0;
				m_bModeEnd					= false;
				m_bVisualDictionaryStart	= false;

				// UI fades from alpha 0 to 1 over MENU_ALL_MOVE_TIME frames. The fast entry uses 0
				// frames and start equal to end, so it appears at once. Party select moves the
				// cards 2.2 to the right.
				Color anim_start		= new Color( 1.0f, 1.0f, 1.0f, 0.0f );
				Color anim_end			= new Color( 1.0f, 1.0f, 1.0f, 1.0f );
				int anim_time			= MenuBehaviour.MENU_ALL_MOVE_TIME;
				float x_pos_w			= 0.0f;

				//パーティセレクトの場合はカードとキャラクターの表示を変更する
				if( m_State == E_STATE.TUTORIAL_2_PARTY_SELECT_FAST )
				{
					anim_time				= 0;
					anim_start				= anim_end;
				}

				if( m_State == E_STATE.TUTORIAL_2_PARTY_SELECT
				||	m_State == E_STATE.TUTORIAL_2_PARTY_SELECT_FAST )
				{
					x_pos_w					= 2.2f;
				}

				// end_pos_ary is parallel to this list, not to E_UI. TONE_DOWN and
				// COMMON_DECISION_BUTTON are swapped relative to E_UI order.
				// FORMATION_CHANGE_UNIT_ICON is left out because only the drag code shows or hides
				// it.
				E_UI[] un_com_ary	= new E_UI[]
				{
					E_UI.LIST_PAGE_L,
					E_UI.LIST_PAGE_R,
					E_UI.PARTY_NUM_BASE,
					E_UI.PARTY_COST_BASE,
					E_UI.PARTY_STRING,
					E_UI.PARTY_HAZUSU_ICON,
					E_UI.MATCHING_SAVE_BUTTON,
					E_UI.MATCHING_SAVE_CHECK_ICON,

					E_UI.TONE_DOWN,
					E_UI.COMMON_DECISION_BUTTON,

					E_UI.COST_UNDER_LINE,
					E_UI.UNIT_UNDER_LINE,
					E_UI.COST_STR,
					E_UI.UNIT_STR,
					E_UI.COST_SLASH,
					E_UI.UNIT_SLASH,
					E_UI.TO_NORMAL_COST_FORMATION_BUTTON,
					E_UI.TO_LOW_COST_FORMATION_BUTTON,
				};
				Vector3[]	end_pos_ary	=
				{
					new Vector3( 3.95f, -2.33f, 0.0f ),
					new Vector3( 4.87f, -2.33f, 0.0f ),
					new Vector3( 4.41f, -1.86f, 0.0f ),
					new Vector3( 4.41f, -2.87f, 0.0f ),
					new Vector3( 4.28f, -1.83f, 0.0f ),
					new Vector3( 4.4f, -1.09f, 0.0f ),
					new Vector3( 2.76f, 1.88f, 0.0f ),
					new Vector3( 2.0f, 1.89f, 0.0f ),

					//下地は常に同じ位置にある
					new Vector3( -2.2f, 0.0f-0.33f, 0.0f ),
					new Vector3( -2.2f, 0.0f-2.57f, 0.0f ),

					//数字文字は常に同じ位置にある
					new Vector3( -2.2f, 0.36f, 0.0f ),
					new Vector3( -2.2f, -0.74f, 0.0f ),
					new Vector3( -2.54f, 1.05f, 0.0f ),
					new Vector3( -2.54f, -0.05f, 0.0f ),
					new Vector3( -2.16f, 0.65f, 0.0f ),
					new Vector3( -1.79f, -0.45f, 0.0f ),
					new Vector3( -2.67f, -2.62f, 0.0f ),
					new Vector3( -2.67f, -2.62f, 0.0f ),
				};

				// Party select hides the cost, unit, remove and save controls. Editing hides the
				// dim layer and the decision button. Everything else is then shown and faded in,
				// apart from the mode button that does not apply.
				for( int u = 0; u < un_com_ary.Length; u ++ )
				{
					//パーティセレクトの場合はカードがないため出さない & TONE_DOWN & 決定ボタンないので出さない
					if( m_State == E_STATE.TUTORIAL_2_PARTY_SELECT
					||	m_State == E_STATE.TUTORIAL_2_PARTY_SELECT_FAST )
					{
						if( un_com_ary[u] == E_UI.PARTY_COST_BASE
						||	un_com_ary[u] == E_UI.PARTY_HAZUSU_ICON
						||	un_com_ary[u] == E_UI.MATCHING_SAVE_BUTTON
						||	un_com_ary[u] == E_UI.MATCHING_SAVE_CHECK_ICON
						||	un_com_ary[u] == E_UI.COST_UNDER_LINE
						||	un_com_ary[u] == E_UI.UNIT_UNDER_LINE
						||	un_com_ary[u] == E_UI.COST_STR
						||	un_com_ary[u] == E_UI.UNIT_STR
						||	un_com_ary[u] == E_UI.COST_SLASH
						||	un_com_ary[u] == E_UI.UNIT_SLASH
						||	un_com_ary[u] == E_UI.TO_NORMAL_COST_FORMATION_BUTTON
						||	un_com_ary[u] == E_UI.TO_LOW_COST_FORMATION_BUTTON
						){
							m_UI[ (int)un_com_ary[u] ].m_GameObject.SetActive( false );
							continue;
						}
					}
					//DialogExpand節ではTONE_DOWNはでない
					//『ＯＫ』ボタンは最初はONにならない
					else
					{
						if( un_com_ary[u] == E_UI.TONE_DOWN
						||	un_com_ary[u] == E_UI.COMMON_DECISION_BUTTON
						){
							m_UI[ (int)un_com_ary[u] ].m_GameObject.SetActive( false );
							continue;
						}
					}



					//フレンドレイドボタン
					if( un_com_ary[u] == E_UI.TO_NORMAL_COST_FORMATION_BUTTON
					&& !m_bCostFormation )
					{
						m_UI[ (int)un_com_ary[u] ].SetAlpha( 1.0f );
						m_UI[ (int)un_com_ary[u] ].m_GameObject.SetActive( false );

						m_UI[ (int)un_com_ary[u] ].SetPos( end_pos_ary[u] );
					}
					else
					if( un_com_ary[u] == E_UI.TO_LOW_COST_FORMATION_BUTTON
					&& m_bCostFormation )
					{
						m_UI[ (int)un_com_ary[u] ].SetAlpha( 1.0f );
						m_UI[ (int)un_com_ary[u] ].m_GameObject.SetActive( false );
						m_UI[ (int)un_com_ary[u] ].SetPos( end_pos_ary[u] );
					}
					//フレンドレイドの場合は送信ボタンを表示しない
					else
					if( ( un_com_ary[u] == E_UI.MATCHING_SAVE_BUTTON || un_com_ary[u] == E_UI.MATCHING_SAVE_CHECK_ICON )
					  && m_bCostFormation )
					{
						// Low-cost mode never shows the matching save controls.
						m_UI[ (int)un_com_ary[u] ].m_GameObject.SetActive( false );
					}
					//しぶ　画面系
					else
					{
						//アルファを透明に
						m_UI[ (int)un_com_ary[u] ].SetAlpha( 0.0f );
						m_UI[ (int)un_com_ary[u] ].m_GameObject.SetActive( true );

						//座標移動
						m_UI[ (int)un_com_ary[u] ].SetPos( end_pos_ary[u] );

						if( un_com_ary[u] == E_UI.TONE_DOWN )
						{
							Color anim_start_tone	= new Color( 0.0f, 0.0f, 0.0f, 0.0f );
							Color anim_end_tone		= new Color( 0.0f, 0.0f, 0.0f, 1.0f );
							if( m_State == E_STATE.TUTORIAL_2_PARTY_SELECT_FAST )
							{
								anim_start_tone			= anim_end_tone;
							}

							//アルファを透明から表示するアニメーション
							m_UI[ (int)un_com_ary[u] ].m_ColorAnim.PlayAnim( anim_start_tone, anim_start_tone, anim_end_tone, anim_time, false );
						}
						else
						{
							//アルファを透明から表示するアニメーション
							m_UI[ (int)un_com_ary[u] ].m_ColorAnim.PlayAnim( anim_start, anim_start, anim_end, anim_time, false );
						}

						//マッチングに送信チェック NowPartyNoじゃない場合はそもそも出さない
						if( un_com_ary[u] == E_UI.MATCHING_SAVE_CHECK_ICON )
						{
							// The check icon appears only for the party marked for matching. When
							// it stays hidden, it is set to full alpha with its animation stopped,
							// so a later tap on the save button shows it fully opaque.
							if( m_MatchingSavePartyNo != MenuBehaviour.I.m_NowPartyNo )
							{
								m_UI[ (int)un_com_ary[u] ].m_GameObject.SetActive( false );

								//以降のマッチングSave切り替えタップ中にチェックが反応しないように処理しておく
								m_UI[ (int)un_com_ary[u] ].SetAlpha( 1.0f );
								m_UI[ (int)un_com_ary[u] ].m_ColorAnim.StopAnim	= true;
							}
						}
					}
				}

				//----------------------------------------------------------
				// カード表示
				//----------------------------------------------------------
				MenuBehaviour.I.AllCardSetActive( false );

				// いちまず表示している背面カードの情報をクリア
				m_FormationUnitIdList.Clear();
				m_FormationExistList.Clear();
				m_FormationBlankList.Clear();

				List<int>	self_getup_par_id_list	= null;

				MenuCommon.SetFormationDraw( 0, GameData.I.CreatePartyJsonData( GetEditNowPartyNo() ), new Vector3( FORMATION_DEF_POS.x + x_pos_w, FORMATION_DEF_POS.y, FORMATION_DEF_POS.z ),
								true, ref m_FormationExistList, ref m_FormationBlankList, ref m_FormationUnitIdList, false, ref self_getup_par_id_list, GetEditNowMaxCost() ); 
				MenuBehaviour.I.CardAlphaAnime( true, Unit.ROW_MAX*2, m_FormationExistList.Count, anim_start, anim_start, anim_end, anim_time, false );

				//----------------------------------------------------------
				// 残りコスト計算 & 表示
				//----------------------------------------------------------
				CalcRemainCost();

				//パーティ数を表示 s_no+1(No44マニュアル対応)
				m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].ALIGN				= libFontDraw.E_ALIGN.LEFT;
				if( !m_bCostFormation ){
					m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].SetText( Number.ConvString( MenuBehaviour.I.m_NowPartyNo+1, false, 2, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 4.77f, -1.83f ) );
				}else{
					m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].SetText( Number.ConvString( 1, false, 2, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 4.77f, -1.83f ) );
				}
				m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].SetAlpha( 0.0f );
				m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

				//パーティセレクトの場合は出さなくていい
				if( m_State != E_STATE.TUTORIAL_2_PARTY_SELECT
				&&	m_State != E_STATE.TUTORIAL_2_PARTY_SELECT_FAST )
				{

					//コスト総数表示
					m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNBO].SetText( Number.ConvString( GetEditNowMaxCost(), false, 4, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 4.96f, -2.82f ) );
					m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNBO].SetAlpha( 0.0f );
					m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNBO].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

					//コスト表示
					m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNSHI].SetText( Number.ConvString( GetEditNowMaxCost()-m_NowPartyRemainCost, false, 4, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 4.62f, -2.82f ) );
					m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNSHI].SetAlpha( 0.0f );
					m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNSHI].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

					//プレイヤーズ最大コスト表示
					m_NumFont[(int)E_NUM_FONT.COST_BUNBO].SetText( Number.ConvString( GetEditNowMaxCost(), false, 2, false, Color.white ), new Vector2( -1.47f, 0.65f ) );
					m_NumFont[(int)E_NUM_FONT.COST_BUNBO].SetAlpha( 0.0f );
					m_NumFont[(int)E_NUM_FONT.COST_BUNBO].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

					//プレイヤー表示
					m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].SetText( Number.ConvString( GetEditNowMaxCost()-m_NowPartyRemainCost, false, 2, false, Color.white ), new Vector2( -2.49f, 0.65f ) );
					m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].SetAlpha( 0.0f );
					m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

					//プレイヤー枚数最大表示
					m_NumFont[(int)E_NUM_FONT.UNIT_BUNBO].SetText( Number.ConvString( Party.PARTY_UNIT_MAX, false, 1, false, Color.white ), new Vector2( -1.47f, -0.45f ) );
					m_NumFont[(int)E_NUM_FONT.UNIT_BUNBO].SetAlpha( 0.0f );
					m_NumFont[(int)E_NUM_FONT.UNIT_BUNBO].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

					//プレイヤー表示
					m_NumFont[(int)E_NUM_FONT.UNIT_BUNSHI].SetText( Number.ConvString( m_FormationExistList.Count, false, 1, false, Color.white ), new Vector2( -2.12f, -0.45f ) );
					m_NumFont[(int)E_NUM_FONT.UNIT_BUNSHI].SetAlpha( 0.0f );
					m_NumFont[(int)E_NUM_FONT.UNIT_BUNSHI].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

				}else{

					//パーティー情報更新
					SetPartySelectInfo( MenuBehaviour.I.m_NowPartyNo );
					// With anim_time 0 (the fast entry) the text fade-in is skipped.
					if( anim_time > 0 )
					{
						Color anim_start_info	= new Color( PARTY_SELECT_TITLE_COL.r, PARTY_SELECT_TITLE_COL.g, PARTY_SELECT_TITLE_COL.b, 0.0f );
						Color anim_end_info		= new Color( PARTY_SELECT_TITLE_COL.r, PARTY_SELECT_TITLE_COL.g, PARTY_SELECT_TITLE_COL.b, 1.0f );
						m_Font[ (int)E_FONT.PARTY_SELECT_INFO_TITLE ].SetAlpha( 0.0f );
						m_Font[ (int)E_FONT.PARTY_SELECT_INFO_TITLE ].PlayColorAnim( anim_start_info, anim_start_info, anim_end_info, anim_time, false );
						m_Font[ (int)E_FONT.PARTY_SELECT_INFO ].SetAlpha( 0.0f );
						m_Font[ (int)E_FONT.PARTY_SELECT_INFO ].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );
					}
				}
			}
			break;
		//-------------------------------------------------------
		// メインからトップ・図鑑へ抜ける
		//-------------------------------------------------------
		case E_STATE.SET_FORMATION_2_TOP:
		case E_STATE.SET_FORMATION_2_ZUKAN_00:
		case E_STATE.PARTY_SELECT_2_TUTORIAL:
			{
				// The dictionary exit fades over MENU_ALL_MOVE_TIME to match the slide Update runs
				// for it. The other exits use MENU_ALL_ALPHA_TIME, which Update waits for before
				// ending.
				int anim_time	= MenuBehaviour.MENU_ALL_ALPHA_TIME;
				//取り除き
				if( m_State == E_STATE.SET_FORMATION_2_TOP )
				{
					MenuBehaviour.I.SetTitleAlpha( false );
					MenuBehaviour.I.SetReturnButtonAlpha( false );

					anim_time		= MenuBehaviour.MENU_ALL_ALPHA_TIME;
				}else
				//パーティセレクトへ
				if( m_State == E_STATE.PARTY_SELECT_2_TUTORIAL )
				{
					anim_time		= MenuBehaviour.MENU_ALL_ALPHA_TIME;
				}else
				//必ずスライド演出
				{
					anim_time		= MenuBehaviour.MENU_ALL_MOVE_TIME;
				}

				//アルファアニメーション(値変化)
				m_MoveCount		= 0;
				m_bModeEnd		= false;

				// Every listed UI sprite fades from alpha 1 to 0, whether or not it is shown. The
				// dim layer fades its black from opaque to clear.
				Color anim_start	= new Color( 1.0f, 1.0f, 1.0f, 1.0f );
				Color anim_end		= new Color( 1.0f, 1.0f, 1.0f, 0.0f );

				//----------------------------------------------------------
				// 表示初期化
				//----------------------------------------------------------
				E_UI[] un_com_ary	= new E_UI[]
				{
					E_UI.LIST_PAGE_L,
					E_UI.LIST_PAGE_R,
					E_UI.PARTY_NUM_BASE,
					E_UI.PARTY_COST_BASE,
					E_UI.PARTY_STRING,
					E_UI.PARTY_HAZUSU_ICON,
					E_UI.MATCHING_SAVE_BUTTON,
					E_UI.MATCHING_SAVE_CHECK_ICON,

					E_UI.TONE_DOWN,
					E_UI.COMMON_DECISION_BUTTON,

					E_UI.COST_UNDER_LINE,
					E_UI.UNIT_UNDER_LINE,
					E_UI.COST_STR,
					E_UI.UNIT_STR,
					E_UI.COST_SLASH,
					E_UI.UNIT_SLASH,
					E_UI.TO_NORMAL_COST_FORMATION_BUTTON,
					E_UI.TO_LOW_COST_FORMATION_BUTTON,
				};

				//これらUIは抜ける際は移動させない
				for( int u = 0; u < un_com_ary.Length; u ++ )
				{
					//DialogExpand節ではTONE_DOWNはでない
					if( un_com_ary[u] == E_UI.TONE_DOWN )
					{
						Color anim_start_tone	= new Color( 0.0f, 0.0f, 0.0f, 1.0f );
						Color anim_end_tone		= new Color( 0.0f, 0.0f, 0.0f, 0.0f );
						//アニメーション(値変化)
						m_UI[ (int)un_com_ary[u] ].m_ColorAnim.PlayAnim( anim_start_tone, anim_start_tone, anim_end_tone, anim_time, false );
					}
					else
					{
						m_UI[ (int)un_com_ary[u] ].m_ColorAnim.PlayAnim( anim_start, anim_start, anim_end, anim_time, false );
					}
				}

				//----------------------------------------------------------
				// カード表示
				//----------------------------------------------------------
				//カード表示を終了させる
				MenuBehaviour.I.CardAlphaAnime( false, Unit.ROW_MAX*2, m_FormationExistList.Count, anim_start, anim_start, anim_end, anim_time, false );

				//----------------------------------------------------------
				// パーティ数を表示
				//----------------------------------------------------------
				//アニメーション(値変化)
				m_NumFont[(int)E_NUM_FONT.ZUKAN_NUM].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

				//----------------------------------------------------------
				// コスト総数表示セット
				//----------------------------------------------------------
				//アニメーション(値変化)
				m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNBO].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );
				m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNSHI].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

				m_NumFont[(int)E_NUM_FONT.COST_BUNBO].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );
				m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

				m_NumFont[(int)E_NUM_FONT.UNIT_BUNBO].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );
				m_NumFont[(int)E_NUM_FONT.UNIT_BUNSHI].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );

				//----------------------------------------------------------
				// パーティセレクトだった場合はタイトルが違うので戻す
				//----------------------------------------------------------
				if( m_State ==  E_STATE.PARTY_SELECT_2_TUTORIAL )
				{
					// Only the party-select exit has heading text to fade, and it keeps the title
					// tint while its alpha drops.
					Color anim_start_info	= new Color( PARTY_SELECT_TITLE_COL.r, PARTY_SELECT_TITLE_COL.g, PARTY_SELECT_TITLE_COL.b, 1.0f );
					Color anim_end_info		= new Color( PARTY_SELECT_TITLE_COL.r, PARTY_SELECT_TITLE_COL.g, PARTY_SELECT_TITLE_COL.b, 0.0f );
					m_Font[ (int)E_FONT.PARTY_SELECT_INFO_TITLE ].PlayColorAnim( anim_start_info, anim_start_info, anim_end_info, anim_time, false );
					m_Font[ (int)E_FONT.PARTY_SELECT_INFO ].PlayColorAnim( anim_start, anim_start, anim_end, anim_time, false );
				}
			}
			break;
		//-------------------------------------------------------
		// ふぉーめーしょん変更(最初)
		//-------------------------------------------------------
		case E_STATE.SET_FORMATION_CHANGE_PARTY_L_00:
		case E_STATE.SET_FORMATION_CHANGE_PARTY_R_00:
		case E_STATE.SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_00:
		case E_STATE.SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_00:
		case E_STATE.PARTY_SELECT_CHANGE_PARTY_L_00:
		case E_STATE.PARTY_SELECT_CHANGE_PARTY_R_00:
			{
				//フレンドレイド編成へ
				if( m_State == E_STATE.SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_00 )
				{
					m_bCostFormation	= true;
				}else
				//フレンド機能編成へ
				if( m_State == E_STATE.SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_00 )
				{
					m_bCostFormation	= false;
				}
				//パーティの座標をもとにもどす
				m_PartyObject.transform.localPosition	= new Vector3( 0.0f, 0.0f, 0.0f );

				//----------------------------------------------------------
				// アルファ初期化
				//----------------------------------------------------------
				m_MoveCount				= 0;

				//カードアルファアニメーション
				Color anim_start		= new Color( 1.0f, 1.0f, 1.0f, 1.0f );
				Color anim_end		= new Color( 1.0f, 1.0f, 1.0f, 0.0f );

				MenuBehaviour.I.CardAlphaAnime( false, Unit.ROW_MAX*2, m_FormationExistList.Count, anim_start, anim_start, anim_end, MenuBehaviour.PARTY_ALL_MOVE_TIME, false );
			}
			break;
		//-------------------------------------------------------
		// ふぉーめーしょん変更(フォーメーション変更)
		//-------------------------------------------------------
		case E_STATE.SET_FORMATION_CHANGE_PARTY_L_01:
		case E_STATE.SET_FORMATION_CHANGE_PARTY_R_01:
		case E_STATE.SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_01:
		case E_STATE.SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_01:
		case E_STATE.PARTY_SELECT_CHANGE_PARTY_L_01:
		case E_STATE.PARTY_SELECT_CHANGE_PARTY_R_01:
			{
				//パーティの座標をあらかじめ移動させておく
				if( m_State == E_STATE.SET_FORMATION_CHANGE_PARTY_L_01 || m_State == E_STATE.PARTY_SELECT_CHANGE_PARTY_L_01 ){
					// The starting offset is the opposite of the exit direction, and the sign
					// matches the one Update eases from.
					m_PartyObject.transform.localPosition	= new Vector3( MenuBehaviour.PARTY_ALL_MOVE_X, 0.0f, 0.0f );
				}else{
					m_PartyObject.transform.localPosition	= new Vector3( -MenuBehaviour.PARTY_ALL_MOVE_X, 0.0f, 0.0f );
				}

				//----------------------------------------------------------
				// アルファ初期化
				//----------------------------------------------------------
				m_MoveCount				= 0;

				//選択UIの座標をアニメーションする
				float x_pos_w			= 0.0f;
				if( m_State == E_STATE.PARTY_SELECT_CHANGE_PARTY_L_01 || m_State == E_STATE.PARTY_SELECT_CHANGE_PARTY_R_01 )
				{
					x_pos_w				= 2.2f;
				}

				//カードアルファアニメーション
				Color anim_start		= new Color( 1.0f, 1.0f, 1.0f, 0.0f );
				Color anim_end		= new Color( 1.0f, 1.0f, 1.0f, 1.0f );

				// Rebuilds the cards for the new party while it is still off to the side, then
				// fades them in.
				MenuBehaviour.I.AllCardSetActive( false );

				//新しいパーティのカードを計算済み
				m_FormationUnitIdList.Clear();
				m_FormationExistList.Clear();
				m_FormationBlankList.Clear();

				List<int>	self_getup_id_list	= null;

				MenuCommon.SetFormationDraw( 0, GameData.I.CreatePartyJsonData( GetEditNowPartyNo() ), new Vector3( FORMATION_DEF_POS.x + x_pos_w, FORMATION_DEF_POS.y, FORMATION_DEF_POS.z ),
								true, ref m_FormationExistList, ref m_FormationBlankList, ref m_FormationUnitIdList, false, ref self_getup_id_list, GetEditNowMaxCost() ); 
				MenuBehaviour.I.CardAlphaAnime( true, Unit.ROW_MAX*2, m_FormationExistList.Count, anim_start, anim_start, anim_end, MenuBehaviour.PARTY_ALL_MOVE_TIME, false );

				//今表示しているパーティの残りコスト算出
				CalcRemainCost();
				
				//コスト総数表示
				if( m_State != E_STATE.PARTY_SELECT_CHANGE_PARTY_L_01
				&&	m_State != E_STATE.PARTY_SELECT_CHANGE_PARTY_R_01 )
				{
					m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNBO].SetText( Number.ConvString( GetEditNowMaxCost(), false, 4, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 4.96f, -2.82f ) );
					m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNSHI].SetText( Number.ConvString( GetEditNowMaxCost()-m_NowPartyRemainCost, false, 4, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 4.62f, -2.82f ) );
					m_NumFont[(int)E_NUM_FONT.COST_BUNBO].SetText( Number.ConvString( GetEditNowMaxCost(), false, 2, false, Color.white ), new Vector2( -1.47f, 0.65f ) );
					m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].SetText( Number.ConvString( GetEditNowMaxCost()-m_NowPartyRemainCost, false, 2, false, Color.white ), new Vector2( -2.49f, 0.65f ) );
					m_NumFont[(int)E_NUM_FONT.UNIT_BUNSHI].SetText( Number.ConvString( m_FormationExistList.Count, false, 1, false, Color.white ), new Vector2( -2.12f, -0.45f ) );
				}
			}
			break;

		//-------------------------------------------------------
		// 決定ダイアログ
		//-------------------------------------------------------
		case E_STATE.PARTY_SELECT_DIALOG_00:
			// Message-id dialog. PARTY_SELECT_DIALOG_00 in Update waits for it to close before
			// allowing selection.
			DialogBehaviour.I.StartDialogSimple( 52, 53, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
			break;
		case E_STATE.PARTY_SELECT_DIALOG:
			{
				//パーティ番号でメッセージを変える
				int s_msg	= 60;
				// The dialog text is chosen by the shown party (0, 1 or 2). Any other number keeps
				// the first party's message.
				switch( MenuBehaviour.I.m_NowPartyNo )
				{
				case 0:
					s_msg		= 60;
					break;
				case 1:
					s_msg		= 61;
					break;
				case 2:
					s_msg		= 62;
					break;
				}
				DialogBehaviour.I.StartDialogSimpleYesNo( 52, s_msg, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
			}
			break;
		//-------------------------------------------------------
		// ダイアログ・フォーメーションメインへ移動
		//-------------------------------------------------------
		case E_STATE.TUTORIAL_SET_FORMATION_00_SET_FORMATION_DIALOG_00:
			{
				// Pages shown one after another, each given by a title id and a body id. Update
				// moves on when the whole sequence has closed.
				DialogBehaviour.ContinueDialogParam[] continue_dialog_ary	= new DialogBehaviour.ContinueDialogParam[ 2 ];

				continue_dialog_ary[0]		= new DialogBehaviour.ContinueDialogParam();
				continue_dialog_ary[0].titleId		= 91;
				continue_dialog_ary[0].infoId		= 92;

				continue_dialog_ary[1]		= new DialogBehaviour.ContinueDialogParam();
				continue_dialog_ary[1].titleId		= 89;
				continue_dialog_ary[1].infoId		= 93;

				DialogBehaviour.I.StartContinueDialog( continue_dialog_ary, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
			}
			break;
		//-------------------------------------------------------
		// ダイアログ・フォーメーションドラッグ
		//-------------------------------------------------------
		case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DIALOG_00:
			{
				DialogBehaviour.ContinueDialogParam[] continue_dialog_ary	= new DialogBehaviour.ContinueDialogParam[ 1 ];

				continue_dialog_ary[0]		= new DialogBehaviour.ContinueDialogParam();
				continue_dialog_ary[0].titleId		= 89;
				continue_dialog_ary[0].infoId		= 94;

				DialogBehaviour.I.StartContinueDialog( continue_dialog_ary, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
			}
			break;
		//-------------------------------------------------------
		// マッチング登録後・ダイアログ
		//-------------------------------------------------------
		case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DIALOG_01:
			// The return button is made visible again so the next lesson can point at it.
			DialogBehaviour.I.StartDialogSimple( 95, 97, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
			MenuBehaviour.I.SetReturnButtonAlpha(  true );
			break;
		//-------------------------------------------------------
		// フォーメーションドラッグ
		//-------------------------------------------------------
		case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00:
			// The hold branch accepts dragging only at step 8, and DRAG_RETURN loops back to this
			// lesson while the step is still 8.
			GameData.I.SetVal( GameData.E_VAL.TUTORIAL_STEP, 8 );
			break;
		//-------------------------------------------------------
		// フォーメーションドラッグ後・ダイアログ
		//-------------------------------------------------------
		case E_STATE.TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00_DIALOG_00:
			{
				DialogBehaviour.ContinueDialogParam[] continue_dialog_ary	= new DialogBehaviour.ContinueDialogParam[ 3 ];

				continue_dialog_ary[0]		= new DialogBehaviour.ContinueDialogParam();
				continue_dialog_ary[0].titleId		= 89;
				continue_dialog_ary[0].infoId		= 157;

				continue_dialog_ary[1]		= new DialogBehaviour.ContinueDialogParam();
				continue_dialog_ary[1].titleId		= 89;
				continue_dialog_ary[1].infoId		= 158;

				continue_dialog_ary[2]		= new DialogBehaviour.ContinueDialogParam();
				continue_dialog_ary[2].titleId		= 95;
				continue_dialog_ary[2].infoId		= 96;

				DialogBehaviour.I.StartContinueDialog( continue_dialog_ary, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
			}
			break;
		}
	}

	//-------------------------------------------------------
	// 残りコスト計算
	//-------------------------------------------------------
	private void CalcRemainCost()
	{
		// Starts from the cost cap for the current mode and subtracts each listed unit's Rarity,
		// then clamps to 0 to cap. For example, a cap of 30 with rarities 5, 8 and 10 leaves 7. A
		// total of 35 would give -5 and clamp to 0.
		m_NowPartyRemainCost	= GetEditNowMaxCost();
		for( int u = 0; u < m_FormationUnitIdList.Count; u ++ )
		{
			Param unit_param	= ParamManager.I.GetParam( m_FormationUnitIdList[u] );
			m_NowPartyRemainCost	-= unit_param.Rarity;
		}
		m_NowPartyRemainCost	= libMath.Clamp( m_NowPartyRemainCost, 0, GetEditNowMaxCost() );
	}

	//-------------------------------------------------------
	// タッチドラッグ中の重なりカードチェック
	//-------------------------------------------------------
	private int CalcTouchMoveUnderCardIndex( Vector2 world_pos )
	{
		// Returns the first visible card position, other than the dragged one, whose rect contains
		// the point, and moves the highlight frame onto it. Only if no card is hit is the remove
		// icon checked, returning UNIT_DUST_BOX_INDEX. Otherwise it returns -1 and hides the
		// frame.
		int new_index		= -1;

		//リストに表示しているカードと当たり判定をチェック
		if( m_bFormationUnitTouch && m_FormationUnitIndex != -1 )
		{			
			for( int p = 0; p < Unit.ROW_MAX*2; p ++ )
			{
				//ドラッグでタッチしているカードは拾わない
				if( p == m_FormationUnitIndex ){
					continue;
				}

				//スプライトチェック
				LibSprite collision_sprite		= MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, p );

				//非表示になっている場合はチェックしない
				if( !collision_sprite.m_GameObject.activeInHierarchy ){
					// Hidden cards are skipped, so a drag can only land on positions the current
					// layout actually shows.
					continue;
				}

				//重なっているカードだった場合はそれを入れ替える対象状態にしる
				if( collision_sprite.IsRectCheck( world_pos ) ){
					new_index		= p;

					//選択状態に入れ替える
					m_UI[ (int)E_UI.FORMATION_CHANGE_UNIT_ICON ].m_GameObject.SetActive( true );

					m_UI[ (int)E_UI.FORMATION_CHANGE_UNIT_ICON ].SetPos( collision_sprite.GetPos() );

					break;
				}
			}
		}

		//カードが見つからず、ゴミ箱と重なっている場合
		if( new_index == -1 ){
			// The remove icon counts only while it is shown, so it never becomes a target on
			// screens that hide it.
			if( m_UI[ (int)E_UI.PARTY_HAZUSU_ICON ].m_GameObject.activeInHierarchy && m_UI[ (int)E_UI.PARTY_HAZUSU_ICON ].IsRectCheck( world_pos ) ){
				new_index	= UNIT_DUST_BOX_INDEX;

				m_UI[ (int)E_UI.FORMATION_CHANGE_UNIT_ICON ].m_GameObject.SetActive( true );
				m_UI[ (int)E_UI.FORMATION_CHANGE_UNIT_ICON ].SetPos( m_UI[ (int)E_UI.PARTY_HAZUSU_ICON ].GetPos() );
			}
		}

		//カードが見つからなかった場合
		if( new_index == -1 ){
			m_UI[ (int)E_UI.FORMATION_CHANGE_UNIT_ICON ].m_GameObject.SetActive( false );
		}

		return new_index;
	}

	//-------------------------------------------------------
	// 実際にキャラクターを入れ替える
	//-------------------------------------------------------
	private void SetFormationUnitDragAfterExec()
	{
		//オーダー変更
		MenuBehaviour.I.SetCardSortingLayerName( m_FormationUnitIndex, "UiFore" );

		//表示カードの情報を再計算
		MenuBehaviour.I.AllCardSetActive( false );

		m_FormationUnitIdList.Clear();
		m_FormationExistList.Clear();
		m_FormationBlankList.Clear();

		List<int>	self_getup_id_list	= null;

		MenuCommon.SetFormationDraw( 0, GameData.I.CreatePartyJsonData( GetEditNowPartyNo() ), new Vector3( FORMATION_DEF_POS.x, FORMATION_DEF_POS.y, FORMATION_DEF_POS.z ),
									true, ref m_FormationExistList, ref m_FormationBlankList, ref m_FormationUnitIdList, false, ref self_getup_id_list, GetEditNowMaxCost() ); 

		//プレイヤー再計算
		CalcRemainCost();
		m_NumFont[(int)E_NUM_FONT.ZUKAN_PAGE_BUNSHI].SetText( Number.ConvString( GetEditNowMaxCost()-m_NowPartyRemainCost, false, 4, false, new Color( 255.0f, 255.0f, 255.0f, 128.0f ) ), new Vector2( 4.62f, -2.82f ) );
		m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].SetText( Number.ConvString( GetEditNowMaxCost()-m_NowPartyRemainCost, false, 2, false, Color.white ), new Vector2( -2.49f, 0.65f ) );
		m_NumFont[(int)E_NUM_FONT.UNIT_BUNSHI].SetText( Number.ConvString( m_FormationExistList.Count, false, 1, false, Color.white ), new Vector2( -2.12f, -0.45f ) );
			    
		//今編成しているキャラを表示
		MenuBehaviour.I.CardAlphaAnime( true, Unit.ROW_MAX*2, m_FormationExistList.Count, 
										new Color( 1.0f, 1.0f, 1.0f, 1.0f ), new Color( 1.0f, 1.0f, 1.0f, 1.0f ), new Color( 1.0f, 1.0f, 1.0f, 1.0f ),
										0, false );

 		//初期化
		m_bFormationUnitTouch	= false;
		m_FormationUnitPos		= Vector3.zero;
		m_FormationDragEndPos	= Vector3.zero;
		m_bFormationDragMode		= false;
		m_FormationUnitIndex	= -1;
		m_FormationMoveCardIndex	= -1;
	}

	//-------------------------------------------------------
	// コールバック
	//-------------------------------------------------------
	private void CallbackUnitInfo(bool bIn)
	{
		// The screen is hidden while unit info is open, which also stops Update. Showing it again
		// lets SET_FORMATION_UNIT_INFO notice that the info has ended.
		if( bIn ){
			//画面本体引っ込
			m_GameObject.SetActive( false );
		}else{
			m_GameObject.SetActive( true );
		}

		MenuBehaviour.I.CallbackUnitInfo( bIn );

		//チュートリアル中は戻るボタンはオンにしない
		if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL )
		&&  GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) <= 8 )
		{
			// Keeps the return button off during tutorial steps up to 8, after MenuBehaviour has
			// handled the info view.
			MenuBehaviour.I.SetReturnButtonActive(false);
		}
	}

	//-------------------------------------------------------
	// パーティ種類から内容を決める
	//-------------------------------------------------------
	private void SetPartySelectInfo( int no )
	{
		//パーティセレクト
		int s_msg_ttl		= 54;
		// Picks the heading and description message ids for party 0, 1 or 2. Any other number
		// keeps the first party's pair.
		int s_msg_info		= 55;
		switch( no )
		{
		case 0:
			s_msg_ttl		= 54;
			s_msg_info		= 55;
			break;
		case 1:
			s_msg_ttl		= 56;
			s_msg_info		= 57;
			break;
		case 2:
			s_msg_ttl		= 58;
			s_msg_info		= 59;
			break;
		}
		m_Font[ (int)E_FONT.PARTY_SELECT_INFO_TITLE ].SetText( CmnMsgManager.I.GetMsg( s_msg_ttl ), new Vector2( -2.2f, 0.6f ) );
		m_Font[ (int)E_FONT.PARTY_SELECT_INFO_TITLE ].SetColor( PARTY_SELECT_TITLE_COL );
		m_Font[ (int)E_FONT.PARTY_SELECT_INFO ].SetText( CmnMsgManager.I.GetMsg( s_msg_info ), new Vector2( -2.2f, 0.09f ) );
	}

	//-------------------------------------------------------
	// TIP
	//-------------------------------------------------------
	private void TutorialUnitArrow()
	{
		//タップすべきユニットに矢印
		int party_no		= GameData.I.GetVal( GameData.E_VAL.TUTORIAL_SELECT_PARTY_NO );
		Vector3 tap_pos		= FORMATION_DEF_POS;

		//炎と風のカード
		if( party_no == 0 )
		{
			tap_pos.y			= FORMATION_DEF_POS.y + MenuCommon.CARD_OFFSET_Y*3+0.0f;
		}else
		if( party_no == 1 )
		{
			tap_pos.y			= FORMATION_DEF_POS.y + MenuCommon.CARD_OFFSET_Y*3+0.0f;
		}else
		if( party_no == 2 )
		{
			tap_pos.y			= FORMATION_DEF_POS.y + MenuCommon.CARD_OFFSET_Y*3+0.0f;
		}
		tap_pos.x			-= 0.0f+1.1f;
		tap_pos.y			+= -0.16f+0.32f;
		MenuBehaviour.I.SetTutorialArrowActive( true, tap_pos, false );
	}

	//-------------------------------------------------------
	// TIPセット
	//-------------------------------------------------------
	private void TutorialDragArrawInitPos()
	{
		// Drag hint from card position 3 down to position 1. Both y values share the same +0.16
		// shift: 1.74 + 3 * CARD_OFFSET_Y + 0.16 to 1.74 + CARD_OFFSET_Y + 0.16. The value 60 is
		// passed as the second argument of SetTutorialArrowDragMove.
		int party_no		= GameData.I.GetVal( GameData.E_VAL.TUTORIAL_SELECT_PARTY_NO );
		float src_start_pos_y	= 0.0f;
		float dst_end_pos_y		= 0.0f;

		//炎と風のカード
		if( party_no == 0 )
		{
			src_start_pos_y		= FORMATION_DEF_POS.y + MenuCommon.CARD_OFFSET_Y*3+0.0f;
			dst_end_pos_y		= FORMATION_DEF_POS.y + MenuCommon.CARD_OFFSET_Y*1+0.0f;
		}else
		if( party_no == 1 )
		{
			src_start_pos_y		= FORMATION_DEF_POS.y + MenuCommon.CARD_OFFSET_Y*3+0.0f;
			dst_end_pos_y		= FORMATION_DEF_POS.y + MenuCommon.CARD_OFFSET_Y*1+0.0f;
		}else
		if( party_no == 2 )
		{
			src_start_pos_y		= FORMATION_DEF_POS.y + MenuCommon.CARD_OFFSET_Y*3+0.0f;
			dst_end_pos_y		= FORMATION_DEF_POS.y + MenuCommon.CARD_OFFSET_Y*1+0.0f;
		}

		src_start_pos_y		+= -0.16f+0.32f;
		dst_end_pos_y		+= -0.16f+0.32f;

		MenuBehaviour.I.SetTutorialArrowDragMove( true, 60, src_start_pos_y, dst_end_pos_y );
	}


	//-------------------------------------------------------
	// 現在編集中のパーティ番号を取得
	//-------------------------------------------------------
	public int GetEditNowPartyNo(){
		// In low-cost mode every read and write goes to the fixed COST_MATCHING_PARTY_NO slot
		// instead of the party chosen with the arrows.
		int par_no		= MenuBehaviour.I.m_NowPartyNo;
		if( m_bCostFormation )
		{
			par_no		= GameData.COST_MATCHING_PARTY_NO;
		}
		return par_no;
	}

	//-------------------------------------------------------
	// 現在編集中のコストを取得
	//-------------------------------------------------------
	private int GetEditNowMaxCost(){
		// The cost cap follows the same mode switch, so cost counters and CalcRemainCost use
		// COST_MATCH_PARTY_COST_MAX in low-cost mode.
		int	to_max	= GameData.PARTY_COST_MAX;
		if( m_bCostFormation )
		{
			to_max	= GameData.COST_MATCH_PARTY_COST_MAX;
		}
		return to_max;
	}


	//-------------------------------------------------------
	// 変数
	//-------------------------------------------------------
	private E_STATE			m_State;			//!< ステート
	private LibSprite[]		m_UI;				//!< UIスプライト
	private libFontDraw[]	m_Font;				//!< フォント

	//現在フォーメーションに入っているユニットのIDとIndex
	public List<int>	m_FormationUnitIdList = new List<int>();
	/// <summary>
	/// Party slot index for each occupied card position. Its Count is the number of occupied cards
	/// and the first index of the blank positions.
	/// </summary>
	private List<int>	m_FormationExistList = new List<int>();
	/// <summary>
	/// Party slot index for each blank card position. Entry k belongs to card position
	/// occupied-count + k.
	/// </summary>
	private List<int>	m_FormationBlankList = new List<int>();

	private GameObject		m_GameObject;		//!< ゲームオブジェクト
	private GameObject		m_PartyObject;		//!< パーティゲームオブジェクト

	/// <summary>
	/// Frame counter shared by every timed state. SetMove and the drag release reset it, so only
	/// one timed action can run at a time.
	/// </summary>
	private int			m_MoveCount;		//!< 移動カウント

	private bool		m_bModeEnd;			//!< 終了判定

	/// <summary>
	/// Party slot the player picked for the dictionary: an occupied unit's slot or a blank's slot.
	/// </summary>
	public int			m_FormationChangeCurrentNo;	//!< ズカンを見ようとしたフォーメーション対象者
	private bool			m_bVisualDictionaryStart;	//!< ズカンモードへ移動できる
	public int			m_ZukanPageNo;				//!< ズカン表示しているページ番号
	public bool			m_bZukanHazusuButton;		//!< ズカンの外すボタン
	/// <summary>
	/// Remaining cost for the shown party. A card tap adds that card's Rarity back on top of
	/// CalcRemainCost's value.
	/// </summary>
	public int			m_NowPartyRemainCost;		//!< 現在表示中のパーティ残りコスト

	private libFontDraw[]		m_NumFont;			//!< 数字フォント

	//タッチ管理
	private bool		m_bTouchStart;		//!< タッチを開始した
	/// <summary>
	/// Index into the sprite array of the current frame's state. The editing and party-select
	/// arrays differ, so it means nothing across states.
	/// </summary>
	private int			m_TouchButtonNo = -1;	//!< 押下されているカード

	//編集開始時点のパーティセーブデータ
	private GameData.SaveParty[]	m_BeforeSaveParty;	//!< フォーメーションセーブの変更したかどうか
	/// <summary>
	/// Party marked for matching upload. Loaded on entry, forced to 1 in the tutorial entry, and
	/// changed by the matching save button.
	/// </summary>
	private int						m_MatchingSavePartyNo;	//!< マッチング送信データセーブの変更したかどうか

	//ユニットドラッグ管理
	private bool		m_bFormationUnitTouch;		//!< タッチを開始した
	/// <summary>
	/// Home of the dragged card, taken at press. After a swap it is replaced by the target's
	/// position so the glide ends there.
	/// </summary>
	private Vector3		m_FormationUnitPos = Vector3.zero;			//!< 編成している味方のキャラクターカードの本来の座標
	/// <summary>
	/// Where the card was released, used as the glide's starting point.
	/// </summary>
	private Vector3		m_FormationDragEndPos = Vector3.zero;		//!< 編成している味方のキャラクターカードを長押し/ドラッグ開始した最終座標(移動は時間がかかる)	
	/// <summary>
	/// True from the 30-unit move until release. While true, the card follows the finger and
	/// targets are tracked.
	/// </summary>
	private bool		m_bFormationDragMode;			//!< 編成している味方のキャラクターカードを長押し/ドラッグ開始した
	/// <summary>
	/// Card position armed at press, or -1. Only occupied positions are ever stored.
	/// </summary>
	private int			m_FormationUnitIndex = -1;		//!< 編成している味方のキャラクターカードを長押し/ドラッグ開始したIndex
	private int			m_FormationMoveCardIndex = -1;	//!< 編成変更するカードとしてホールド中(無効時:-1, ゴミ箱選択中:UNIT_DUST_BOX_INDEX)
	/// <summary>
	/// Frames held without starting a drag, compared against MenuBehaviour.UNIT_LONG_TOUCH_TIME.
	/// </summary>
	private int			m_UnitLongTouchCount;		//!< ユニット長押し中のステートタイマー


	/// <summary>
	/// Switches party number, cost cap, matching controls and page arrows to the low-cost party.
	/// Only the mode-switch slides change it after entry.
	/// </summary>
	private bool			m_bCostFormation;		//!< 低コスト編成を編集中

	/// <summary>
	/// Entry work for each state is done in SetMove and per-frame work in Update. States such as
	/// SET_FORMATION_MAIN that are set by direct assignment skip the entry setup.
	/// </summary>
	private enum E_STATE
	{
		NONE,

		TOP_2_SET_FORMATION,		//!< メニューからパーティモードセレクトへ移動
		SET_FORMATION_MAIN,			//!< パーティモードセレクトメイン
		SET_FORMATION_2_ZUKAN_00,	//!< パーティモードセレクトから図鑑へ移動
		ZUKAN_2_SET_FORMATION_01,	//!< パーティモードセレクトから戻ってきた
		SET_FORMATION_2_TOP,		//!< パーティモードセレクトからMENUへ戻る

		SET_FORMATION_SAVE,			//!< フォーメーション保存

		SET_FORMATION_CHANGE_PARTY_L_00,	//!< パーティ番号変更
		SET_FORMATION_CHANGE_PARTY_L_01,
		SET_FORMATION_CHANGE_PARTY_R_00,
		SET_FORMATION_CHANGE_PARTY_R_01,

		SET_FORMATION_DRAG_RETURN,			//!< ドラッグ移動前に戻す

		SET_FORMATION_UNIT_INFO,			//!< ユニットインフォの表示/非表示

		CONNECT_ERROR_DIALOG,				//!< コネクションエラー表示中

		SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_00,	//!< フレンドレイド用パーティへ（値切りチェックオン）へ切り替えるためのアニメ
		SET_FORMATION_CHANGE_NORMAL_2_LOW_COST_01,
		SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_00,	//!< フレンド機能用パーティ（値切りチェックオフ）へ切り替えるためのアニメ
		SET_FORMATION_CHANGE_LOW_COST_2_NORMAL_01,

		SET_FORMATION_COST_MATCHING_SAVE,			//!< フレンドレイド用バトルパーティークエスト自体のフォーメーションセーブ

		TUTORIAL_2_PARTY_SELECT,	//!< メニューからチュートリアルパーティセレクトへ移動
		TUTORIAL_2_PARTY_SELECT_FAST,	//!< 一気にアニメ無しでパーティセレクト表示

		PARTY_SELECT_DIALOG_00,		//!< パーティセレクト決定ダイアログ

		PARTY_SELECT_MAIN,				//!< パーティセレクトメイン
		PARTY_SELECT_CHANGE_PARTY_L_00,	//!< パーティ番号変更
		PARTY_SELECT_CHANGE_PARTY_L_01,
		PARTY_SELECT_CHANGE_PARTY_R_00,
		PARTY_SELECT_CHANGE_PARTY_R_01,

		PARTY_SELECT_DIALOG,		//!< パーティセレクト決定ダイアログ

		PARTY_SELECT_2_TUTORIAL,	//!< チュートリアルへ

		TUTORIAL_SET_FORMATION_00_TOP_2_SET_FORMATION,//!< チュートリアル・メニューからパーティモードセレクトへ移動
		TUTORIAL_SET_FORMATION_00_SET_FORMATION_DIALOG_00,//!< チュートリアル・パーティセレクトダイアログ
		TUTORIAL_SET_FORMATION_00_SET_FORMATION_MAIN,	//!< チュートリアル・パーティセレクトメイン

		TUTORIAL_SET_FORMATION_01_SET_FORMATION_DIALOG_00,//!< チュートリアル・フォーメーションへアドバイス
		TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00,//!< チュートリアル・フォーメーションドラッグ

		TUTORIAL_SET_FORMATION_01_SET_FORMATION_DRAG_00_DIALOG_00,	//!< チュートリアル・フォーメーションドラッグ・ダイアログ

		TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN,	//!< チュートリアル・フォーメーションドラッグ・メイン

		TUTORIAL_SET_FORMATION_01_SET_FORMATION_DIALOG_01,	//!< チュートリアル・マッチングフォーメーションを登録する最終確認

		TUTORIAL_SET_FORMATION_01_SET_FORMATION_MAIN_01,	//!< チュートリアル・メイン・メイン最後に戻るボタンを教える
	}
} // public class SetFormation {
