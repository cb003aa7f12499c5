/*
 * Runs the battle-select menu screen as a per-frame state machine. The constructor builds every
 * sprite and label under one hidden root GameObject. InMenuTop chooses the entry state, and Update
 * advances m_State once per frame: it slides the root in or out, reads button taps, and polls HTTP
 * requests and dialog closing. SetMove is where a state's one-time entry work happens (showing,
 * placing and fading sprites, opening dialogs, starting requests), while Update does the per-frame
 * work and picks the next state. The owner polls IsEnd, IsConfirmationStart, IsRankingStart and
 * IsGacyaStart to learn when to hand control to another screen.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityLib;
using UnityEngine;

public class BattleSelect
{
	// 状態.
	private enum E_STATE : int
	{
		/// <summary>
		/// Initial state set by the constructor; Update has no case for it, so nothing happens
		/// until InMenuTop calls SetMove and activates the root.
		/// </summary>
		NONE,
		/// <summary>
		/// The *_2_* states are transitions; Update animates them frame by frame and moves on when
		/// m_MoveCount reaches the animation length. The *_MAIN states wait for taps.
		/// </summary>
		TOP_2_BATTLE_SELECT,	// トップ→バトルセレクト.
		BATTLE_SELECT_MAIN,		// セレクトメイン.
		BATTLE_SELECT_2_TOP,	// セレクト→トップ.
		BATTLE_SELECT_2_CONFIRMATION,	// セレクト→確認画面.
		CONFIRMATION_2_BATTLE_SELECT,	// 確認画面→セレクト.
		MATCHING_WAIT,					// マッチング待ち.
		MATCHING_WAIT_ERROR_DIALOG,		// マッチング待ちエラーダイアログ出力.
		/// <summary>
		/// The _00/_01 pairs split a screen change in two: _00 slides the current buttons out to
		/// the left, and when that finishes Update calls SetMove on _01, which builds the new
		/// screen and slides it in from the right.
		/// </summary>
		BATTLE_SELECT_2_NORMAL_BATTLE_00,	// セレクト→ノーマルバトル.
		BATTLE_SELECT_2_NORMAL_BATTLE_01,	// セレクト→ノーマルバトル.
		NORMAL_BATTLE_MAIN,					// ノーマルバトルメイン.
		NORMAL_BATTLE_2_CONFIRMATION,		// ノーマルバトル→確認画面.
		NORMAL_BATTLE_2_BATTLE_SELECT,		// ノーマルバトル→セレクト.
		CONFIRMATION_2_NORMAL_BATTLE,		// 確認画面→ノーマルバトル.
		BATTLE_RETURN_NORMAL_BATTLE,		// ノーマルバトルへ戻る.
		BATTLE_RETURN_BATTLE_SELECT,		// セレクトへ戻る.
		BATTLE_SELECT_2_RANKING,			// ランキング.
		NORMAL_BATTLE_FIRST_FLOOR_DOWN_DIALOG,	// ノーマルバトル一層落下確率ダイアログ出力.
		BATTLE_SELECT_FIRST_MATCHING_DIALOG,	// マッチング初回プレイダイアログ出力.
		/// <summary>
		/// These two states do pre-matching network work. When they finish they read m_NextState to
		/// decide whether to continue to the matching screen or the ranking screen.
		/// </summary>
		MATCHING_BEFORE_WIN_LOSE_RSV_SEND,		// マッチング前の勝敗リクエスト送信.
		MATCHING_BEFORE_PARTY_SEND,				// マッチング前の部隊送信.
		NORMAL_BATTLE_CLEAR_BONUS_DIALOG,		// ノーマルバトルクリア報酬ダイアログ出力.
		NORMAL_BATTLE_2_GACYA,					// ノーマルバトル→ガチャ.
		BATTLE_SELECT_FIRST_RANKING_DIALOG,		// ランキング初回プレイダイアログ出力.
		NORMAL_BATTLE_2_NORMAL_BATTLE,		// ノーマルバトル→ノーマルバトル.
		BATTLE_RETURN_TECHNICAL_BATTLE,		// テクニカルバトルへ戻る.
		/// <summary>
		/// Same _00 (slide out) / _01 (slide in) split as the normal-battle pair, used to reach the
		/// screen with the normal and low-cost match buttons.
		/// </summary>
		BATTLE_SELECT_2_MATCHING_MAIN_00,	// セレクト→マッチングメイン.
		BATTLE_SELECT_2_MATCHING_MAIN_01,	// セレクト→マッチングメイン.
		MATCHING_MAIN,						// マッチングメイン.
		MATCHING_MAIN_2_BATTLE_SELECT,		// マッチングメイン→バトルセレクト.
		BATTLE_SELECT_CONNECT_ERROR_DIALOG,	// バトルセレクトコネクトエラーダイアログ出力.
		MATCHING_MAIN_2_CONFIRMATION,		// マッチングメイン→確認画面.
		BATTLE_SELECT_2_RANKING_MAIN_00,	// セレクト→ランキングメイン.
		BATTLE_SELECT_2_RANKING_MAIN_01,	// セレクト→ランキングメイン.
		RANKING_MAIN,						// ランキングメイン.
		RANKING_MAIN_2_RANKING,				// ランキングメイン→ランキング.
		COST_MATCHING_FIRST_DIALOG,			// コストマッチング初回プレイダイアログ.

		// チュートリアル用
		TUTORIAL_FIRST_BATTLE_00_TOP_2_BATTLE_SELECT,	// チュートリアル:トップ→バトルセレクト.
		/// <summary>
		/// The tutorial states reuse the same Update cases as their normal counterparts, but they
		/// allow only one button to be tapped (see TuSprTouchEnable).
		/// </summary>
		TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_MAIN,	// チュートリアル:セレクトメイン.
		TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_00,	// チュートリアル:セレクト→ノーマルバトル.
		TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_01,	// チュートリアル:セレクト→ノーマルバトル.
		TUTORIAL_FIRST_BATTLE_00_NORMAL_BATTLE_MAIN,	// チュートリアル:ノーマルバトルメイン.
		TUTORIAL_FLOOR_OPEN_00_NORMAL_BATTLE_DIALOG,	// チュートリアル:1層クリアダイアログ.
		TUTORIAL_FLOOR_OPEN_00_NORMAL_BATTLE_MAIN,		// チュートリアル:ノーマルバトルメイン.
		TUTORIAL_FLOOR_OPEN_00_BATTLE_SELECT_MAIN,	// チュートリアル:セレクトメイン.
	}

	//マッチング結果Http通信状態.
	private enum E_MATCHING_RESULT_STATE : int
	{
		/// <summary>
		/// Sub-state of MATCHING_BEFORE_WIN_LOSE_RSV_SEND. HTTP_START sends one pending win/lose
		/// report, WAIT polls for its reply, and END moves on once no counter is above zero. WAIT
		/// loops back to HTTP_START after each successful reply.
		/// </summary>
		HTTP_START,
		WAIT,
		END,
	}

	//ノーマルバトルカテゴリ.
	private enum E_NORMAL_BATTLE_CTG : int
	{
		/// <summary>
		/// Besides naming the list being shown, the value indexes NORMAL_BATTLE_WORLD_NUM and
		/// decides which colour table, area sprite and GameManager stage field are used.
		/// </summary>
		NORMAL_1,		//ノーマルバトル1.
		TECHNICAL_1,	//テクニカルバトル1.
		MAX,
	}

	// 定数.
	public enum E_UI {
		/// <summary>
		/// Each value is also an index into m_UI and into the parallel SpriteTex_Table, Layer_Table
		/// and order_Table in the constructor. A new member needs an entry at the same position in
		/// all three tables, or the construction loop pairs sprites with the wrong slots or runs
		/// past a table. MAX is the sprite count (50).
		/// </summary>
		NONE = -1,

		NORMAL_BATTLE_BUTTON = 0,	// ノーマルバトル.
		MATCHING_BATTLE_BUTTON,		// マッチングバトル.

		NORMAL_BATTLE_BUTTON_BASE,	// ノーマルバトル.
		MATCHING_BATTLE_BUTTON_BASE,// マッチングバトル.

		NORMAL_BATTLE_BUTTON_ICON,	// ノーマルバトル　アイコン.
		MATCHING_BATTLE_BUTTON_ICON,// マッチングバトル　アイコン.

		// ノーマルバトル確認.
		NORMAL_BATTLE_WINDOW,
		/// <summary>
		/// The ten area icons must stay consecutive: code reaches slot i as
		/// NORMAL_BATTLE_AREA_ICON_01 + i for i from 0 to 9.
		/// </summary>
		NORMAL_BATTLE_AREA_ICON_01,
		NORMAL_BATTLE_AREA_ICON_02,
		NORMAL_BATTLE_AREA_ICON_03,
		NORMAL_BATTLE_AREA_ICON_04,
		NORMAL_BATTLE_AREA_ICON_05,
		NORMAL_BATTLE_AREA_ICON_06,
		NORMAL_BATTLE_AREA_ICON_07,
		NORMAL_BATTLE_AREA_ICON_08,
		NORMAL_BATTLE_AREA_ICON_09,
		NORMAL_BATTLE_AREA_ICON_10,
		/// <summary>
		/// Key overlays, one per slot, reached as NORMAL_BATTLE_KEY_ICON_01 + i. They are drawn
		/// above the area icons (sorting order 20 against 10).
		/// </summary>
		NORMAL_BATTLE_KEY_ICON_01,
		NORMAL_BATTLE_KEY_ICON_02,
		NORMAL_BATTLE_KEY_ICON_03,
		NORMAL_BATTLE_KEY_ICON_04,
		NORMAL_BATTLE_KEY_ICON_05,
		NORMAL_BATTLE_KEY_ICON_06,
		NORMAL_BATTLE_KEY_ICON_07,
		NORMAL_BATTLE_KEY_ICON_08,
		NORMAL_BATTLE_KEY_ICON_09,
		NORMAL_BATTLE_KEY_ICON_10,
		/// <summary>
		/// Marker drawn over the current stage. It is left at alpha 0 by NormalBattleStageIconDraw
		/// and made to pulse once the list is on screen.
		/// </summary>
		NORMAL_BATTLE_CURRENT_ICON,
		NORMAL_BATTLE_TITLE_BG,
		LIST_PAGE_L,
		LIST_PAGE_R,

		// ランキングバトル.
		RANKING_BUTTON,				// ランキング.
		RANKING_BUTTON_BASE,		// ランキング.
		RANKING_BUTTON_ICON,		// ランキング　アイコン.

		GO_GACYA_BUTTON,	// ガチャ.

		// テクニカルバトル確認.
		TECHNICAL_BATTLE_AREA_ICON_01_01,
		TECHNICAL_BATTLE_AREA_ICON_01_02,
		TECHNICAL_BATTLE_AREA_ICON_01_03,
		TECHNICAL_BATTLE_AREA_ICON_01_04,
		TECHNICAL_BATTLE_AREA_ICON_01_05,
		TECHNICAL_BATTLE_AREA_ICON_01_06,
		TECHNICAL_BATTLE_AREA_ICON_01_07,
		TECHNICAL_BATTLE_AREA_ICON_01_08,
		TECHNICAL_BATTLE_AREA_ICON_01_09,

		TECHNICAL_BATTLE_BUTTON,			// テクニカルバトル.
		TECHNICAL_BATTLE_BUTTON_BASE,		// テクニカルバトル.
		TECHNICAL_BATTLE_BUTTON_ICON,		// テクニカルバトル　アイコン.

		/// <summary>
		/// Starts with the go-to-technical sprite. SetMove swaps in the go-to-normal sprite when
		/// the technical list is shown.
		/// </summary>
		GO_ANOTHER_BATTLE_BUTTON,		// 別バトルへのボタン.

		//マッチング.
		NORMAL_MATCHING_BATTLE_BUTTON,		// マッチングバトルボタン.
		/// <summary>
		/// The two match-type buttons on the matching/ranking screen. Their labels are m_Font
		/// children, so the text follows the buttons' position and visibility.
		/// </summary>
		LOW_COST_MATCHING_BATTLE_BUTTON,	// 低コストマッチングバトルボタン.

		MAX,
	}

	/// <summary>
	/// Current state. Code assigns it directly when a state needs no entry work, and calls SetMove
	/// when it does.
	/// </summary>
	private E_STATE m_State;
	/// <summary>
	/// Where to go after a multi-step detour. The pre-matching send states store a marker here
	/// (MATCHING_WAIT or BATTLE_SELECT_2_RANKING) that routes to the matching or ranking screen.
	/// COST_MATCHING_FIRST_DIALOG stores MATCHING_MAIN or RANKING_MAIN here, and its SetMove case
	/// reads it, so it must be set before that SetMove call.
	/// </summary>
	private E_STATE m_NextState;
	/// <summary>
	/// Title-bar tint for each normal page, indexed by m_CurrentBattleWorld. Its five entries match
	/// the five normal pages in NORMAL_BATTLE_WORLD_NUM.
	/// </summary>
	static readonly UnityEngine.Color[] BATTLE_TITLE_BG_COL = new UnityEngine.Color[] {
		UnityLib.LibSprite.CalcColByteToFloat(35, 110, 255, 255),	// 青.
		UnityLib.LibSprite.CalcColByteToFloat(110, 200, 50, 255),	// 緑.
		UnityLib.LibSprite.CalcColByteToFloat(230, 45, 45, 255),	// 赤.
		UnityLib.LibSprite.CalcColByteToFloat(255, 200, 10, 255),	// 黄色.
		UnityLib.LibSprite.CalcColByteToFloat(140, 70, 230, 255),	// 紫.
	};
	/// <summary>
	/// Tint for each technical page, indexed by m_CurrentBattleWorld. It colours the title bar and
	/// slots 0–8 of the list; its three entries match the three technical pages.
	/// </summary>
	public static readonly UnityEngine.Color[] TECHNICAL_BATTLE_COL = new UnityEngine.Color[] {
		UnityLib.LibSprite.CalcColByteToFloat(110, 85, 255, 255),	// 青より.
		UnityLib.LibSprite.CalcColByteToFloat(255, 230, 85, 255),	// 黄色.
		UnityLib.LibSprite.CalcColByteToFloat(70, 210, 175, 255),	// 緑より.
	};
	/// <summary>
	/// Money paid by the clear-bonus dialog handler in Update, indexes 0–4 for normal areas 1–5.
	/// Each amount is paid at most once because the matching flag is set before AddMoney.
	/// </summary>
	static readonly ulong[] AREA_CLEAR_BONUS = new ulong[] {
		30000,
		30000,
		30000,
		30000,
		90000,
	};
	/// <summary>
	/// Money for technical areas 1–3, paid by the same handler after all normal-area bonuses have
	/// been claimed.
	/// </summary>
	static readonly ulong[] TECHNICAL_CLEAR_BONUS = new ulong[] {
		90000,
		90000,
		90000,
	};

	/// <summary>
	/// Indexes m_Font and the three per-label tables in the constructor, which must each have one
	/// entry per value.
	/// </summary>
	private enum E_FONT : int
	{
		WORLD_NAME,
		NORMAL_MATCHING_BATTLE_BUTTON,
		LOW_COST_MATCHING_BATTLE_BUTTON,
		MAX,
	};

	/// <summary>
	/// One two-character stage number for each of the ten slots on a page, reached as STAGE_01 + i.
	/// </summary>
	private enum E_NUM_FONT : int
	{
		STAGE_01,
		STAGE_02,
		STAGE_03,
		STAGE_04,
		STAGE_05,
		STAGE_06,
		STAGE_07,
		STAGE_08,
		STAGE_09,
		STAGE_10,
		MAX,
	};

	/// <summary>
	/// Page count per category, indexed by E_NORMAL_BATTLE_CTG: 5 for normal and 3 for technical.
	/// The last page (count − 1) hides the right arrow and gets the final boss icon, and the
	/// technical page is clamped to it.
	/// </summary>
	static readonly int[] NORMAL_BATTLE_WORLD_NUM = { 5, 3 };
	/// <summary>
	/// Stages per page. Slot i on page w holds stage w * 10 + i + 1; for example, page 2, slot 0 is
	/// stage 21. Slot 9 is always the boss.
	/// </summary>
	static readonly int NORMAL_BATTLE_WORLD_STAGE_MAX = 10;
	
	/// <summary>
	/// Per-slot state worked out by CalcNormalBattleIconCtg. Only OPEN and OPEN_CURRENT slots can
	/// be selected; LOCK_00 shows a key, and LOCK_01 shows the black icon (or the boss sprite on
	/// slot 9).
	/// </summary>
	private enum E_STAGE_ICON_CTG : int
	{
		OPEN,		//開通ずみ.
		OPEN_CURRENT,	//ステージ表示中.
		LOCK_00,	//カギ.
		LOCK_01,	//クリア済みステージに合わせたロック.

	}

	/// <summary>
	/// Every sprite this screen uses, indexed by E_UI and all children of m_GameObject. Entry
	/// states first hide them all with BattleSelectAllDisable, then show only their own.
	/// </summary>
	private LibSprite[] m_UI;
	/// <summary>
	/// Root of the whole screen. Slides move its localPosition.x, and deactivating it stops both
	/// the state logic and the sprite updates in Update.
	/// </summary>
	private GameObject m_GameObject;		// ゲームオブジェクト.
	/// <summary>
	/// Frames spent in the current transition. SetMove resets it to 0, and Update compares it with
	/// MENU_ALL_MOVE_TIME (slides) or MENU_ALL_ALPHA_TIME (fade back to the top menu).
	/// </summary>
	private int m_MoveCount;
	private bool m_bModeEnd;
	private bool m_bConfirmationStart;
	private bool m_bRankingStart;
	private bool m_bGacyaStart;

	/// <summary>
	/// Press state updated by GameManager.SpriteCollider2dCheck. A tap counts on the frame this
	/// goes from true to false while the check still reports a hit.
	/// </summary>
	private bool m_bTouchStart;
	/// <summary>
	/// Index into the ButtonSpr array of the current state, not into m_UI, so the same number means
	/// a different button on each screen; -1 means none.
	/// </summary>
	private int m_TouchButtonNo = -1;
	/// <summary>
	/// Absolute stage number of the slot pressed or chosen. Set to -1 at each new press on the
	/// stage list; on release it becomes the chosen stage and is copied into GameManager.
	/// </summary>
	private int m_SelectBattleStage = 1;
	private int m_LongTouchCount;

	private E_NORMAL_BATTLE_CTG m_NormalBattleCtg;			// ノーマルバトル or テクニカルバトル.
	/// <summary>
	/// Zero-based page shown in the stage list, inside the current category's range
	/// 0..NORMAL_BATTLE_WORLD_NUM[ctg] − 1. The page arrows change it, and SetMove derives it from
	/// the last stage played.
	/// </summary>
	private int m_CurrentBattleWorld;
	/// <summary>
	/// Ten entries, one per slot on the current page, refilled by CalcNormalBattleIconCtg every
	/// time the list is drawn.
	/// </summary>
	private E_STAGE_ICON_CTG[] m_StageIconCtg;
	
	private libFontDraw[] m_Font;
	private libFontDraw[] m_NumFont;

	/// <summary>
	/// Progress of the win/lose report loop. SetMove resets it to HTTP_START on entering
	/// MATCHING_BEFORE_WIN_LOSE_RSV_SEND.
	/// </summary>
	private E_MATCHING_RESULT_STATE m_MatchingResultState;

	// 終了したか.
	public bool IsEnd
	{
		// Set when the fade back to the top menu finishes. The root is deactivated at the same
		// moment, so Update stays idle until InMenuTop runs again.
		get { return m_bModeEnd; }
	}

	// 確認画面へ移行するか.
	public bool IsConfirmationStart
	{
		// Set when any of the three confirmation slide-outs ends; SetMove clears it on re-entry to
		// a list or selection screen.
		get { return m_bConfirmationStart; }
	}

	// ランキングへ移行するか.
	public bool IsRankingStart
	{
		// Set when BATTLE_SELECT_2_RANKING or RANKING_MAIN_2_RANKING finishes sliding out.
		get { return m_bRankingStart; }
	}

	// ガチャへ移行するか.
	public bool IsGacyaStart
	{
		// Set when NORMAL_BATTLE_2_GACYA finishes. It stays true until the next list entry, so
		// InMenuTop can send the player back to the stage list and SetMove keeps the same page
		// instead of recomputing it.
		get { return m_bGacyaStart; }
	}
	
	
	// コンストラクタ.
	public BattleSelect()
	{
		// ゲームオブジェクト.
		m_GameObject = new GameObject("BattleSelect");
		// The root hangs under MenuBehaviour's object; every sprite and label below hangs under
		// the root, so one localPosition change slides the whole screen.
		m_GameObject.transform.parent = MenuBehaviour.I.gameObject.transform;
		// Starts hidden; Update does nothing until InMenuTop or SetMove activates it.
		m_GameObject.SetActive( false );

		// 画像テーブル.
		MenuBehaviour.E_SPRITE[] SpriteTex_Table = {
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_BUTTON,
			MenuBehaviour.E_SPRITE.MATCHING_BATTLE_BUTTON,
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_BUTTON_ICON,
			MenuBehaviour.E_SPRITE.MATCHING_BATTLE_BUTTON_ICON,

			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_WINDOW,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_CURRENT_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_BATTLE_TITLE_BG,
			MenuBehaviour.E_SPRITE.LIST_PAGE_L,
			MenuBehaviour.E_SPRITE.LIST_PAGE_R,


			MenuBehaviour.E_SPRITE.RANKING_BUTTON,
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.RANKING_BUTTON_ICON,

			MenuBehaviour.E_SPRITE.GO_GACYA_BUTTON,
			
			//テクニカル確認画面.
			MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_00,
			MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_00,
			MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_00,
			MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_00,
			MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_00,
			MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_00,
			MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_00,
			MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_00,
			MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_00,

			MenuBehaviour.E_SPRITE.TEC_BATTLE_BUTTON,
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.TEC_BATTLE_BUTTON_ICON,

			MenuBehaviour.E_SPRITE.GO_TECHNICAL_BATTLE_BUTTON,

			//マッチング.
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
		};
		// Sorting layer for each m_UI slot, parallel to SpriteTex_Table and E_UI; every entry is
		// the foreground UI layer.
		string[] Layer_Table = {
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

			"UiFore",
			"UiFore",
			"UiFore",

			"UiFore",

			"UiFore",
			"UiFore",
		};
		// Sorting order for each m_UI slot: button bases and the list window at 0, labels and area
		// icons at 10, technical bars at 15, keys at 20, and the gacha button at 30. Stage numbers
		// use 30 too, so they sit above the keys.
		int[] order_Table = {
			10,
			10,
			0,
			0,
			10,
			10,

			 0,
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
			20,
			20,
			20,
			20,
			20,
			20,
			20,
			20,
			20,
			10,
			10,
			10,

			10,
			 0,
			10,

			30,

			 15,
			 15,
			 15,
			 15,
			 15,
			 15,
			 15,
			 15,
			 15,

			10,
			0,
			10,

			10,

			  //マッチング.
			  0,
			  0,
		};

		// 画像配列.
		m_UI = new LibSprite[(int)E_UI.MAX];
		
		// Builds one LibSprite per E_UI value from the table entries at the same index, named "ui"
		// plus the index, all hidden until a state shows them. GO_ANOTHER_BATTLE_BUTTON and the
		// base bars get placeholder sprites here that SetMove may swap.
		for (int i = 0; i < (int)E_UI.MAX; i++)
		{
			m_UI[i] = new LibSprite(MenuBehaviour.I.GetSprite(SpriteTex_Table[i]), m_GameObject, "ui" + i);

			m_UI[i].m_GameObject.SetActive( false );
			m_UI[i].SetSortingLayerName(Layer_Table[i]);
			m_UI[i].SetSortingOrder(order_Table[i]);
		}


		// フォント.
		string[] s_Layer_Table = {
			"UiFore",
			"UiFore",
			"UiFore",
		};
		// Sorting orders for the labels: the page name at 20, over the window and list, and the
		// two match-button labels at 10, over their base sprites at 0.
		int[] s_order_Table = {
			20,
			10,
			10,
		};
		// Character capacity per label: 12 for the page name, 16 for each match-button label.
		int[] s_fontTextMax_Table = {
			12,
			16,
			16,
		};
		libFontDraw.E_ALIGN[] f_align = new libFontDraw.E_ALIGN[]{
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
		};
		libFontDraw.E_VALIGN[] f_valign = new libFontDraw.E_VALIGN[]{
			libFontDraw.E_VALIGN.MIDDLE,
			libFontDraw.E_VALIGN.MIDDLE,
			libFontDraw.E_VALIGN.MIDDLE,
		};

		m_Font = new libFontDraw[(int)E_FONT.MAX];

		// Creates the three labels, all with the same font dictionary and centred both ways; each
		// gets a colour animator so it can fade with the sprites.
		for( int i = 0; i < m_Font.Length; i++ )
		{
			// 文字.
			m_Font[i] = new libFontDraw( "font"+i, s_fontTextMax_Table[i], LibFontDic.GetFontDic( LibFontDic.E_FONT_DIC_CTG.FONT_32_0 ), m_GameObject, true );
			m_Font[i].SetSortingLayerName(s_Layer_Table[i]);
			m_Font[i].SetSortingOrder(s_order_Table[i]);
			m_Font[i].ALIGN = f_align[i];
			m_Font[i].VALIGN = f_valign[i];
			m_Font[i].SetMergin( LibFontDic.DEF_MERGIN[0] );
			m_Font[i].AddColorAnim();
		}

		// The match labels are parented to their button sprites, so they take the buttons'
		// position and are shown and hidden with them.
		m_Font[(int)E_FONT.NORMAL_MATCHING_BATTLE_BUTTON].SetParent(m_UI[(int)E_UI.NORMAL_MATCHING_BATTLE_BUTTON].m_GameObject);
		m_Font[(int)E_FONT.LOW_COST_MATCHING_BATTLE_BUTTON].SetParent(m_UI[(int)E_UI.LOW_COST_MATCHING_BATTLE_BUTTON].m_GameObject);

		// 文字テーブル.
		LibFontDic.E_FONT_DIC_CTG[] FontCtg_Table = {
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_05
		};

		// Two characters per stage label, which is the width given to Number.ConvString when
		// NormalBattleStageIconDraw formats the number.
		int[] numFontTextMax_Table = {
			2,
			2,
			2,
			2,
			2,
			2,
			2,
			2,
			2,
			2
		};

		string[] layer_Table = {
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore",
			"UiFore"
		};

		// Stage numbers sit at order 30, above the area icons (10), technical bars (15) and keys
		// (20).
		int[] order_Ctg = {
			30,
			30,
			30,
			30,
			30,
			30,
			30,
			30,
			30,
			30,
		};


		// One number label per slot. Each is reparented to the list window and placed under its
		// icon each time the list is drawn.
		m_NumFont = new libFontDraw[(int)E_NUM_FONT.MAX];

		for (int i = 0; i < (int)E_NUM_FONT.MAX; i++)
		{
			// 文字.
			m_NumFont[i] = new libFontDraw( "num_"+i, numFontTextMax_Table[i], LibFontDic.GetFontDic( FontCtg_Table[i] ), m_GameObject, false );
			m_NumFont[i].SetSortingLayerName(layer_Table[i]);
			m_NumFont[i].SetSortingOrder(order_Ctg[i]);
			m_NumFont[i].SetMergin( LibFontDic.DEF_MERGIN[(int)FontCtg_Table[i]] );
			m_NumFont[i].ALIGN = libFontDraw.E_ALIGN.CENTER;
			m_NumFont[i].AddColorAnim();
		}

		// 初期化.
		m_State = E_STATE.NONE;
		// Counters and hand-off flags start cleared; nothing runs until InMenuTop picks a state.
		m_MoveCount = 0;
		m_bModeEnd = false;
		m_bConfirmationStart = false;
		m_bRankingStart = false;

		m_bTouchStart = false;
		m_TouchButtonNo = -1;
		m_LongTouchCount = 0;
		m_bGacyaStart = false;

		// Defaults to the normal list on page 0. SetMove recomputes the page from the last stage
		// played when the list is entered.
		m_NormalBattleCtg = E_NORMAL_BATTLE_CTG.NORMAL_1;
		m_CurrentBattleWorld = 0;
		m_SelectBattleStage = 1;
		

		// Sized to stages per page. Every slot starts OPEN until CalcNormalBattleIconCtg fills in
		// real values.
		m_StageIconCtg = new E_STAGE_ICON_CTG[NORMAL_BATTLE_WORLD_STAGE_MAX];

		for (int i = 0; i < m_StageIconCtg.Length; i++)
		{
			m_StageIconCtg[i] = E_STAGE_ICON_CTG.OPEN;
		}
	}

	// インスタンスが使用不可になる際に呼ばれるメソッド.
	~BattleSelect()
	{
		// Clears the references only; no Destroy call is made on m_GameObject or its children
		// here.
		m_Font = null;
		m_StageIconCtg = null;
		m_NumFont = null;
		m_UI = null;

		
		m_GameObject = null;
	}

	// 更新.
	public void Update()
	{
		// The whole state machine and every sprite update are skipped while the root is inactive.
		// States that hand off deactivate it, so they freeze in place until InMenuTop starts a new
		// entry.
		if (m_GameObject.activeInHierarchy)
		{
			switch (m_State)
			{
				//////////////
				// ｲﾝ処理 //
				case E_STATE.TOP_2_BATTLE_SELECT:
				// Slide-in states. The root moves from MENU_ALL_MOVE_X to 0 over
				// MENU_ALL_MOVE_TIME frames, then the state settles into a main state or a dialog.
				case E_STATE.CONFIRMATION_2_BATTLE_SELECT:
				case E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_01:
				case E_STATE.CONFIRMATION_2_NORMAL_BATTLE:
				case E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_01:
				case E_STATE.BATTLE_SELECT_2_RANKING_MAIN_01:
				case E_STATE.TUTORIAL_FIRST_BATTLE_00_TOP_2_BATTLE_SELECT:	// チュートリアル:トップ→バトルセレクト.
				case E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_01:	// チュートリアル:セレクト→ノーマルバトル.
					{
						// The count is incremented first, so the last eased frame is
						// MENU_ALL_MOVE_TIME − 1. On the frame the count reaches
						// MENU_ALL_MOVE_TIME, x keeps its default of 0, which places the root
						// exactly at rest.
						++m_MoveCount;

						float	x = 0;

						if (m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME)
						{
							// 右側から入ってくる.
							x = libMath.SlowdownFloat( MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME );
						}
						else
						{
							if (m_State == E_STATE.TOP_2_BATTLE_SELECT || m_State == E_STATE.CONFIRMATION_2_BATTLE_SELECT)
							{
								// Tutorial step 3 lands on the variant of the selection main state
								// where only the return button works.
								if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 3 ){
									m_State = E_STATE.TUTORIAL_FLOOR_OPEN_00_BATTLE_SELECT_MAIN;
								}else{
									m_State = E_STATE.BATTLE_SELECT_MAIN;
								}
							}
							else if (m_State == E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_01 ||
								m_State == E_STATE.CONFIRMATION_2_NORMAL_BATTLE)
							{
								//ノーマルバトル1層目の確率落下判定.
								if ( GameData.I.IsFlag( GameData.E_FLAG.NOW_N_BTL_DOWN_INFO ) )
								{
									SetMove (E_STATE.NORMAL_BATTLE_FIRST_FLOOR_DOWN_DIALOG);
								}
								else
								{
									// クリア報酬チェック
									bool ok = false;

									// A pending normal bonus is detected by the current stage
									// being the first stage of the next area (11, 21, 31, 41)
									// while that area's bonus flag is unset. Area 5 is tested with
									// the all-clear flag instead; technical floors 11, 21 and 31
									// play the same role for technical areas 1–3.
									if( GameData.I.m_CurrentNormalBattleStage == 11 && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_1_CLEAR_BONUS ) ){
										ok = true;
									}
									if( GameData.I.m_CurrentNormalBattleStage == 21 && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_2_CLEAR_BONUS ) ){
										ok = true;
									}
									if( GameData.I.m_CurrentNormalBattleStage == 31 && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_3_CLEAR_BONUS ) ){
										ok = true;
									}
									if( GameData.I.m_CurrentNormalBattleStage == 41 && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_4_CLEAR_BONUS ) ){
										ok = true;
									}
									if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR ) && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_5_CLEAR_BONUS ) ){
										ok = true;
									}
									if( GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR) == 11 && !GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_1_CLEAR_BONUS ) ){
										ok = true;
									}
									if( GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR) == 21 && !GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_2_CLEAR_BONUS ) ){
										ok = true;
									}
									if( GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR) == 31 && !GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_3_CLEAR_BONUS ) ){
										ok = true;
									}
									
									if( ok ){
										
										SetMove (E_STATE.NORMAL_BATTLE_CLEAR_BONUS_DIALOG);
									}else{
										m_State = E_STATE.NORMAL_BATTLE_MAIN;
									}
								}
								// The current-stage marker was left at alpha 0 by
								// NormalBattleStageIconDraw. Its pulse from alpha 0 to 0.6 over 30
								// frames starts only once the slide is over, and only if this page
								// has a current stage.
								if (m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_GameObject.activeInHierarchy)
								{
									m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_ColorAnim.PlayAnim(
										new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f),
										new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f),
										new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.6f),
										30,
										true);
								}
							}
							else if (m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_TOP_2_BATTLE_SELECT)
							{
								// After the tutorial's slide-in, an arrow points at the
								// normal-battle button, which is the only button that tutorial
								// state accepts.
								SetMove( E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_MAIN );
								// 矢印出現.
								MenuBehaviour.I.SetTutorialArrowActive( true, MenuBehaviour.I.GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.BATTLE_SELECT_N_BTL ), false );
							}
							else if (m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_01)
							{
								SetMove( E_STATE.TUTORIAL_FIRST_BATTLE_00_NORMAL_BATTLE_MAIN );
								// 矢印出現.
								MenuBehaviour.I.SetTutorialArrowActive( true, MenuBehaviour.I.GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.BATTLE_SELECT_N_BTL_FLOOR_1 ), false );
								if (m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_GameObject.activeInHierarchy)
								{
									m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_ColorAnim.PlayAnim(
										new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f),
										new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f),
										new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.6f),
										30,
										true);
								}
							}
							else if (m_State == E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_01)
							{
								// Matching and ranking share MATCHING_MAIN and RANKING_MAIN.
								// SetMove on the _01 state has already placed the two match
								// buttons and set their labels.
								SetMove(E_STATE.MATCHING_MAIN);
							}
							else if (m_State == E_STATE.BATTLE_SELECT_2_RANKING_MAIN_01)
							{
								SetMove(E_STATE.RANKING_MAIN);
							}
						}

						// Written every slide-in frame, including the final one where x is 0.
						m_GameObject.transform.localPosition = new UnityEngine.Vector3(x, 0, 0);
					}
					break;

				case E_STATE.BATTLE_SELECT_MAIN:
				case E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_MAIN:
				case E_STATE.TUTORIAL_FLOOR_OPEN_00_BATTLE_SELECT_MAIN:
					{
						// タッチ
						UnityLib.LibSprite[] ButtonSpr = new UnityLib.LibSprite[]{
							m_UI[(int)E_UI.NORMAL_BATTLE_BUTTON_BASE],
							m_UI[(int)E_UI.TECHNICAL_BATTLE_BUTTON_BASE],
							m_UI[(int)E_UI.MATCHING_BATTLE_BUTTON_BASE],
							m_UI[(int)E_UI.RANKING_BUTTON_BASE],
							MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ),
						};
						bool[] TuSprTouchEnable = new bool[]{
							true,
							true,
							true,
							true,
							true,
						};
						// The first-battle tutorial accepts only the normal-battle button, and the
						// floor-open tutorial accepts only the return button. Every other entry is
						// disabled by comparing sprite references.
						if( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_MAIN ){
							for( int i = 0; i < ButtonSpr.Length; i++ ){
								if( ButtonSpr[i] != m_UI[(int)E_UI.NORMAL_BATTLE_BUTTON_BASE] ){
									TuSprTouchEnable[i] = false;
								}
							}
						}else
						if(	m_State == E_STATE.TUTORIAL_FLOOR_OPEN_00_BATTLE_SELECT_MAIN ){
							for( int i = 0; i < ButtonSpr.Length; i++ ){
								if( ButtonSpr[i] != MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) ){
									TuSprTouchEnable[i] = false;
								}
							}
						}

						bool bOldTouch = m_bTouchStart;
						bool bHit = GameManager.SpriteCollider2dCheck (GameManager.I.CameraObject, ButtonSpr, ref m_bTouchStart, ref m_TouchButtonNo, false );
						// A tap is a release on a button after a press: the touch was held last
						// frame, is up now, and the check still reports a hit.
						if (bOldTouch && m_bTouchStart == false && bHit)
						{
							// break leaves the switch, so a disabled button is ignored, but the
							// sprite and font updates after the switch still run this frame.
							if( TuSprTouchEnable[m_TouchButtonNo] == false ){
								break;
							}
							if ( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.NORMAL_BATTLE_BUTTON_BASE] )
							{
								// ノーマルバトル.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								// The category must be set before SetMove, because the
								// BATTLE_SELECT_2_NORMAL_BATTLE_01 entry it leads to reads it to
								// pick the page, colours and icons.
								m_NormalBattleCtg = E_NORMAL_BATTLE_CTG.NORMAL_1;
								if( m_State == E_STATE.BATTLE_SELECT_MAIN ){
									SetMove(E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_00);
								}else
								if( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_MAIN ){
									SetMove( E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_00 );
									MenuBehaviour.I.SetTutorialArrowActive( false, UnityEngine.Vector3.zero, false );
								}
							}
							else if (ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.TECHNICAL_BATTLE_BUTTON_BASE])
							{
								// テックバトル.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								m_NormalBattleCtg = E_NORMAL_BATTLE_CTG.TECHNICAL_1;
								SetMove(E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_00);
							}
							else if (ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.MATCHING_BATTLE_BUTTON_BASE])
							{
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								//マッチング初回プレイ.
								if( GameData.I.IsFlag( GameData.E_FLAG.FIRST_MATCHING_DIALOG ) == false ){
									SetMove(E_STATE.BATTLE_SELECT_FIRST_MATCHING_DIALOG);
								}else
								//マッチング勝敗通信リクエスト.
								if( GameData.I.GetVal(GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT) > 0
								 || GameData.I.GetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT)> 0
								 || GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT) > 0
								 || GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT)> 0
								){
									SetMove(E_STATE.MATCHING_BEFORE_WIN_LOSE_RSV_SEND);
									m_NextState = E_STATE.MATCHING_WAIT;
								}else
								//パーティ送信チェック.
								if( GameData.I.IsFlag( GameData.E_FLAG.MATCHING_PARTY_SEND ) ||
									GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_PARTY_SEND) ){
									SetMove(E_STATE.MATCHING_BEFORE_PARTY_SEND);
									m_NextState = E_STATE.MATCHING_WAIT;
								}else{
									SetMove(E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_00);
								}
								// The press is cleared so the dialog or network state that follows
								// does not inherit it and report a stale tap when control returns
								// to a main state.
								m_TouchButtonNo = -1;
								m_bTouchStart = false;
							}
							else if (ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.RANKING_BUTTON_BASE])
							{
								// ランキング.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								// Ranking goes through the same checks as matching, but its marker
								// is BATTLE_SELECT_2_RANKING, which the send states turn into the
								// slide to the ranking version of the match screen.
								if (GameData.I.IsFlag( GameData.E_FLAG.FIRST_RANKING_DIALOG ) == false)
								{
									SetMove(E_STATE.BATTLE_SELECT_FIRST_RANKING_DIALOG);
								}
								else
								//ランキング勝敗通信リクエスト.
								if( GameData.I.GetVal(GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT) > 0
								 || GameData.I.GetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT)> 0
								 || GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT) > 0
								 || GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT)> 0
								){
									SetMove(E_STATE.MATCHING_BEFORE_WIN_LOSE_RSV_SEND);
									m_NextState = E_STATE.BATTLE_SELECT_2_RANKING;
								}else
								//パーティ送信チェック.
								if ((GameData.I.IsFlag(GameData.E_FLAG.MATCHING_PARTY_SEND)) ||
									(GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_PARTY_SEND)))
								{
									SetMove(E_STATE.MATCHING_BEFORE_PARTY_SEND);
									m_NextState = E_STATE.BATTLE_SELECT_2_RANKING;
								}
								else
								{
									SetMove(E_STATE.BATTLE_SELECT_2_RANKING_MAIN_00);
								}
							}
							else if( ButtonSpr[m_TouchButtonNo] == MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) )
							{
								// 戻る.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.CANCEL ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								// Leaving during the floor-open tutorial moves the tutorial step
								// to 4 and saves before the fade-out, then hides the tutorial
								// arrow.
								if( m_State == E_STATE.TUTORIAL_FLOOR_OPEN_00_BATTLE_SELECT_MAIN ){
									// メニューに戻る.
									GameData.I.SetVal(GameData.E_VAL.TUTORIAL_STEP, 4);
									GameManager.I.SaveGame();
									// メニューアロー.
									MenuBehaviour.I.SetTutorialArrowActive( false, UnityEngine.Vector3.zero, false );
								}
								SetMove(E_STATE.BATTLE_SELECT_2_TOP);
							}
						}
					}
					break;

				case E_STATE.BATTLE_SELECT_2_TOP:
					{
						// Going back to the top menu does not slide. SetMove started alpha fades
						// of MENU_ALL_ALPHA_TIME frames, and this case only counts frames until
						// they end, then flags the end and deactivates the root.
						++m_MoveCount;

						if (m_MoveCount >= MenuBehaviour.MENU_ALL_ALPHA_TIME)
						{
							// 終了.
							m_bModeEnd = true;
							m_GameObject.SetActive(false);
						}
					}
					break;

				//////////////
				// ｱｳﾄ処理  //
				case E_STATE.BATTLE_SELECT_2_CONFIRMATION:		//確認へ移行.
				// Slide-out states. The root moves from 0 to −MENU_ALL_MOVE_X; when the count
				// completes, the state either hands off to the owner or calls SetMove on the
				// matching slide-in state.
				case E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_00:	//ノーマルバトルへ.
				case E_STATE.NORMAL_BATTLE_2_CONFIRMATION:		//確認へ移行.
				case E_STATE.NORMAL_BATTLE_2_BATTLE_SELECT:		// ノーマルバトル→セレクト.
				case E_STATE.BATTLE_SELECT_2_RANKING:			//ランキングへ.
				case E_STATE.NORMAL_BATTLE_2_GACYA:				// ノーマルバトル→ガチャ.
				case E_STATE.NORMAL_BATTLE_2_NORMAL_BATTLE:		// ノーマルバトル→ノーマルバトル.
				case E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_00:	// セレクト→マッチングメイン.
				case E_STATE.MATCHING_MAIN_2_BATTLE_SELECT:		// マッチングメイン→バトルセレクト.
				case E_STATE.MATCHING_MAIN_2_CONFIRMATION:		// マッチングバトルメイン→確認へ.
				case E_STATE.BATTLE_SELECT_2_RANKING_MAIN_00:	// セレクト→ランキングメイン.
				case E_STATE.RANKING_MAIN_2_RANKING:			// ランキングメイン→ランキング.
				case E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_00:		//チュートリアル:ノーマルバトルへ.
					{
						++m_MoveCount;

						// x defaults to the right-hand start position, so on the completion frame
						// the root jumps to where every slide-in begins.
						float x = MenuBehaviour.MENU_ALL_MOVE_X;

						if (m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME)
						{
							// 左側へ消えていく.
							x = libMath.SlowdownFloat(0, -MenuBehaviour.MENU_ALL_MOVE_X, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME);
						}
						else
						{
							// These three end the screen for the battle confirmation. The owner
							// sees IsConfirmationStart, and the inactive root stops Update here.
							if (m_State == E_STATE.BATTLE_SELECT_2_CONFIRMATION ||
								m_State == E_STATE.NORMAL_BATTLE_2_CONFIRMATION ||
								m_State == E_STATE.MATCHING_MAIN_2_CONFIRMATION)
							{
								// バトル確認へ.
								m_bConfirmationStart = true;
								m_GameObject.SetActive(false);
							}
							else if (m_State == E_STATE.NORMAL_BATTLE_2_BATTLE_SELECT)
							{
								// Leaving the stage list or the match screen comes back in through
								// CONFIRMATION_2_BATTLE_SELECT, which rebuilds the selection
								// buttons and slides them in.
								SetMove(E_STATE.CONFIRMATION_2_BATTLE_SELECT);
							}
							else if( m_State == E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_00){
								SetMove( E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_01 );
							}
							else
							if (m_State == E_STATE.BATTLE_SELECT_2_RANKING || m_State == E_STATE.RANKING_MAIN_2_RANKING) {
								m_bRankingStart = true;
								m_GameObject.SetActive(false);
							}else
							if( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_00 ){
								SetMove( E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_01 );
							}
							else if (m_State == E_STATE.NORMAL_BATTLE_2_GACYA)
							{
								m_bGacyaStart = true;
								m_GameObject.SetActive(false);
							}
							else if (m_State == E_STATE.NORMAL_BATTLE_2_NORMAL_BATTLE)
							{
								//ノーマル→テクニカル,テクニカル→ノーマルに移行.
								if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.NORMAL_1)
								{
									m_NormalBattleCtg = E_NORMAL_BATTLE_CTG.TECHNICAL_1;
								}
								else if(m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
								{
									m_NormalBattleCtg = E_NORMAL_BATTLE_CTG.NORMAL_1;
								}
								
								SetMove(E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_01);
							}
							else if( m_State == E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_00 )
							{
								SetMove(E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_01);
							}
							else if( m_State == E_STATE.BATTLE_SELECT_2_RANKING_MAIN_00 )
							{
								SetMove(E_STATE.BATTLE_SELECT_2_RANKING_MAIN_01);
							}
							else if( m_State == E_STATE.MATCHING_MAIN_2_BATTLE_SELECT )
							{
								SetMove(E_STATE.CONFIRMATION_2_BATTLE_SELECT);
							}
						}

						m_GameObject.transform.localPosition = new UnityEngine.Vector3(x, 0, 0);
					}
					break;

				case E_STATE.MATCHING_WAIT:
					{
						// Waits for the matching request sent by SetMove(MATCHING_WAIT). Every
						// outcome hides the loading indicator first.
						if (WWWWrapper.I.IsConnecting == false)
						{
							NowLoadingBehaviour.I.Off();
							if (WWWWrapper.I.IsWWWSuccess)
							{
								// A non-empty reply is parsed into GameData.m_MatchingJson and
								// then checked twice: the party against a cost limit (the
								// cost-match limit when cost matching is flagged), then its unit
								// versions. Only a reply that passes both goes on to confirmation.
								if ( WWWWrapper.I.GetWWWText()!= null && WWWWrapper.I.GetWWWText().Length  > 0 )
								{
									// MatchingBattleDataが意味ある感じなら
									GameData.I.SetupMatchingJson (WWWWrapper.I.GetWWWText());

									//パーティユニット数オーバーチェック.
									int PartyCost = GameData.PARTY_COST_MAX;

									if( GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_BATTLE ) ){
										PartyCost = GameData.COST_MATCH_PARTY_COST_MAX;
									}

									if (GameManager.I.IsIllegalityJson(GameData.I.m_MatchingJson, PartyCost) == true)
									{
										DialogBehaviour.I.StartDialogSimple (206, 207, DialogBehaviour.E_IN_TYPE.ALPHA_IN);
										// Each failure path sets the state directly, because the
										// dialog is already open, and clears both matching flags.
										// MATCHING_WAIT_ERROR_DIALOG returns to MATCHING_MAIN once
										// the dialog closes.
										m_State = E_STATE.MATCHING_WAIT_ERROR_DIALOG;
										GameData.I.SetFlag(GameData.E_FLAG.MATCHING_BATTLE, false);
										GameData.I.SetFlag(GameData.E_FLAG.COST_MATCHING_BATTLE, false);
									}
									//パーティ内部ユニットバージョンチェック.
									else
									if(GameManager.I.IsPartyInnerAfterVerUnit(GameData.I.m_MatchingJson) == false)
									{
										SetMove(E_STATE.MATCHING_MAIN_2_CONFIRMATION);
									}
									else
									{
										DialogBehaviour.I.StartDialogSimple (204, 205, DialogBehaviour.E_IN_TYPE.ALPHA_IN);
										m_State = E_STATE.MATCHING_WAIT_ERROR_DIALOG;
										GameData.I.SetFlag(GameData.E_FLAG.MATCHING_BATTLE, false);
										GameData.I.SetFlag(GameData.E_FLAG.COST_MATCHING_BATTLE, false);
									}
								}
								else
								{
									LibDebugLog.Log ("MatchingBattleData  null");

									DialogBehaviour.I.WWWErrorDialog ();
									m_State = E_STATE.MATCHING_WAIT_ERROR_DIALOG;
									GameData.I.SetFlag(GameData.E_FLAG.MATCHING_BATTLE, false);
									GameData.I.SetFlag(GameData.E_FLAG.COST_MATCHING_BATTLE, false);
								}
							}
							else
							{
								DialogBehaviour.I.WWWErrorDialog();
								m_State = E_STATE.MATCHING_WAIT_ERROR_DIALOG;
								GameData.I.SetFlag(GameData.E_FLAG.MATCHING_BATTLE, false);
								GameData.I.SetFlag(GameData.E_FLAG.COST_MATCHING_BATTLE, false);
							}
						}
					}
					break;

				case E_STATE.MATCHING_BEFORE_WIN_LOSE_RSV_SEND:
					switch (m_MatchingResultState)
					{
						case E_MATCHING_RESULT_STATE.HTTP_START:
							// Fixed priority: matching win, matching loss, cost-match win,
							// cost-match loss. One request is sent per cycle; with every counter
							// at zero, the loop goes to END.
							if( GameData.I.GetVal(GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT) > 0 ){
								// マッチング勝ち.
								GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.WIN, null, 0 );
								m_MatchingResultState = E_MATCHING_RESULT_STATE.WAIT;
							}
							else if( GameData.I.GetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT) > 0 ){
								// マッチング負け.
								GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.LOSE, null, 0 );
								m_MatchingResultState = E_MATCHING_RESULT_STATE.WAIT;
							}
							else if( GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT) > 0 ){
								// コストマッチング 勝ち.
								GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.COST_MATCH_WIN, null, 0 );
								m_MatchingResultState = E_MATCHING_RESULT_STATE.WAIT;
							}
							else if( GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT) > 0 ){
								// コストマッチング 負け.
								GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.COST_MATCH_LOSE, null, 0 );
								m_MatchingResultState = E_MATCHING_RESULT_STATE.WAIT;
							}else{
								m_MatchingResultState = E_MATCHING_RESULT_STATE.END;
							}
							break;

						case E_MATCHING_RESULT_STATE.WAIT:
							if (WWWWrapper.I.IsConnecting == false)
							{
								if (WWWWrapper.I.IsWWWSuccess)
								{
									// On success, the first non-zero counter in the same priority
									// order is decremented, which is the one the last request was
									// chosen from. The game is saved, and the loop starts over.
									// Example: win = 2 and lose = 1 sends WIN, WIN, LOSE, then
									// reaches END.
									if( GameData.I.GetVal(GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT) > 0 ){
										// マッチング勝ち.
										int Count = GameData.I.GetVal(GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT);
										GameData.I.SetVal(GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT, Count-1);
									}
									else if( GameData.I.GetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT) > 0 ){
										// マッチング負け.
										int Count = GameData.I.GetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT);
										GameData.I.SetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT, Count-1);
									}
									else if( GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT) > 0 ){
										// コストマッチング 勝ち.
										int Count = GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT);
										GameData.I.SetVal(GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT, Count-1);
									}
									else if( GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT) > 0 ){
										// コストマッチング 負け.
										int Count = GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT);
										GameData.I.SetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT, Count-1);
									}
									GameManager.I.SaveGame();
									m_MatchingResultState = E_MATCHING_RESULT_STATE.HTTP_START;
								}
								else
								{
									// On failure the counters are left as they were, so the same
									// report is sent again next time. The error dialog returns to
									// BATTLE_SELECT_MAIN.
									NowLoadingBehaviour.I.Off();
									DialogBehaviour.I.WWWErrorDialog();
									m_State = E_STATE.BATTLE_SELECT_CONNECT_ERROR_DIALOG;
								}
							}
							break;
						case E_MATCHING_RESULT_STATE.END:
							// Unsent party data is uploaded next while m_NextState is kept;
							// otherwise the marker in m_NextState picks the matching or ranking
							// slide-out and the loading indicator is hidden.
							if (GameData.I.IsFlag(GameData.E_FLAG.MATCHING_PARTY_SEND) || 
							    GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_PARTY_SEND)  )
							{
								SetMove(E_STATE.MATCHING_BEFORE_PARTY_SEND);
							}
							else
							{
								// m_State briefly holds the marker only so it can be compared;
								// SetMove replaces it with the real slide-out state straight away.
								m_State = m_NextState;

								if (m_State == E_STATE.MATCHING_WAIT)
								{
									SetMove(E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_00);
									NowLoadingBehaviour.I.Off();
								}
								else if(m_State == E_STATE.BATTLE_SELECT_2_RANKING)
								{
									SetMove(E_STATE.BATTLE_SELECT_2_RANKING_MAIN_00);
									NowLoadingBehaviour.I.Off();
								}
							}
							break;
					}
					break;

				case E_STATE.MATCHING_BEFORE_PARTY_SEND:
					// Polls the upload that SetMove(MATCHING_BEFORE_PARTY_SEND) or the branch
					// below started.
					if (WWWWrapper.I.IsConnecting == false)
					{
						if (WWWWrapper.I.IsWWWSuccess)
						{
							// If both party flags are set, the normal party was uploaded first. On
							// its success that flag is cleared and the cost party upload starts,
							// and bAllSent = false keeps this state alive. On the next success the
							// normal flag is already clear, so the else branch clears the cost
							// flag and routing goes ahead.
							bool bAllSent = true;
							//パーティ送信.
							if (GameData.I.IsFlag (GameData.E_FLAG.MATCHING_PARTY_SEND)) {
								GameData.I.SetFlag (GameData.E_FLAG.MATCHING_PARTY_SEND, false);
								GameManager.I.SaveGame ();
								
								//同時にローコスト部隊も送る.
								if( GameData.I.IsFlag( GameData.E_FLAG. COST_MATCHING_PARTY_SEND)){
									bAllSent = false;
									int PartyNo =  GameData.COST_MATCHING_PARTY_NO;
									Dictionary<string, object> json2;
									json2 = GameData.I.CreatePartyJsonData (PartyNo);
									
									GameHttp.I.HttpAPI (GameHttp.E_HTTP_API.COST_MATCH_DATA_SETUP, Json.Serialize (json2), 0);
								}
							} else {
								GameData.I.SetFlag (GameData.E_FLAG.COST_MATCHING_PARTY_SEND, false);
								GameManager.I.SaveGame ();
							}
							
							// Routing matches the END branch above: the marker in m_NextState
							// chooses the matching or ranking slide-out.
							if( bAllSent ){
								m_State = m_NextState;
								
								if (m_State == E_STATE.MATCHING_WAIT) {
									SetMove (E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_00);
									NowLoadingBehaviour.I.Off();
								} else if (m_State == E_STATE.BATTLE_SELECT_2_RANKING) {
									SetMove (E_STATE.BATTLE_SELECT_2_RANKING_MAIN_00);
									NowLoadingBehaviour.I.Off();
								}
							}
						}
						else
						{
							// On failure the flags stay set, so the same upload is attempted on
							// the next try. The error dialog returns to BATTLE_SELECT_MAIN.
							NowLoadingBehaviour.I.Off();
							DialogBehaviour.I.WWWErrorDialog();
							m_State = E_STATE.BATTLE_SELECT_CONNECT_ERROR_DIALOG;
						}
					}
					break;

				case E_STATE.MATCHING_WAIT_ERROR_DIALOG:
				case E_STATE.BATTLE_SELECT_CONNECT_ERROR_DIALOG:
					{
						// Waits for the error dialog to close, then returns to the screen the
						// request was made from. The press is reset so the closing touch does not
						// count as a tap.
						if (!DialogBehaviour.I.IsDialog)
						{
							if (m_State == E_STATE.MATCHING_WAIT_ERROR_DIALOG)
							{
								// マッチングメインに戻る.
								m_State = E_STATE.MATCHING_MAIN;
							}
							else if (m_State == E_STATE.BATTLE_SELECT_CONNECT_ERROR_DIALOG)
							{
								// セレクトメインに戻る.
								m_State = E_STATE.BATTLE_SELECT_MAIN;
							}
							m_TouchButtonNo = -1;
							m_bTouchStart = false;
						}
					}
					break;

				case E_STATE.NORMAL_BATTLE_FIRST_FLOOR_DOWN_DIALOG:
				case E_STATE.BATTLE_SELECT_FIRST_MATCHING_DIALOG:
				case E_STATE.BATTLE_SELECT_FIRST_RANKING_DIALOG:
				case E_STATE.NORMAL_BATTLE_CLEAR_BONUS_DIALOG:
				case E_STATE.TUTORIAL_FLOOR_OPEN_00_NORMAL_BATTLE_DIALOG:	// チュートリアル:1層クリアダイアログ.
				case E_STATE.COST_MATCHING_FIRST_DIALOG:	// コストマッチング初回プレイダイアログ.
					{
						// Every notice dialog waits for DialogBehaviour to close before its
						// effects apply, so a flag such as "notice seen" is only recorded once the
						// player has dismissed it.
						if (!DialogBehaviour.I.IsDialog)
						{
							if (m_State == E_STATE.NORMAL_BATTLE_FIRST_FLOOR_DOWN_DIALOG)
							{
								//ノーマルバトルメインに戻る.
								m_State = E_STATE.NORMAL_BATTLE_MAIN;
								//確率落下情報解除.
								GameData.I.SetFlag(GameData.E_FLAG.NOW_N_BTL_DOWN_INFO, false );
								GameManager.I.SaveGame();
							}
							else if (m_State == E_STATE.BATTLE_SELECT_FIRST_MATCHING_DIALOG)
							{
								//セレクトメインに戻る.
								m_State = E_STATE.BATTLE_SELECT_MAIN;
								// The first-time notice only records that it was seen and returns
								// to the selection screen; the player has to tap the button again
								// to continue.
								GameData.I.SetFlag(GameData.E_FLAG.FIRST_MATCHING_DIALOG, true);
								GameManager.I.SaveGame();
							}
							else if (m_State == E_STATE.BATTLE_SELECT_FIRST_RANKING_DIALOG)
							{
								// セレクトメインに戻る.
								m_State = E_STATE.BATTLE_SELECT_MAIN;
								GameData.I.SetFlag(GameData.E_FLAG.FIRST_RANKING_DIALOG, true);
								GameManager.I.SaveGame();
							}
							else if (m_State == E_STATE.NORMAL_BATTLE_CLEAR_BONUS_DIALOG)
							{
								// Pays only the first unclaimed bonus, in the same order SetMove
								// used to pick the dialog text, so the reward matches what was
								// shown. The flag is set before the money is added. Area 2 also
								// opens party 4, and area 4 opens party 5.
								m_State = E_STATE.NORMAL_BATTLE_MAIN;
								//クリアご褒美.
								if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_1_CLEAR_BONUS ) == false )
								{
									GameData.I.SetFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_1_CLEAR_BONUS,	true );
									GameData.I.AddMoney(AREA_CLEAR_BONUS[0], true);
								}
								else
								if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_2_CLEAR_BONUS ) == false )
								{
									GameData.I.SetFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_2_CLEAR_BONUS,	true );
									GameData.I.AddMoney(AREA_CLEAR_BONUS[1], true);
									// 部隊4を開放.
									GameData.I.SetFlag(GameData.E_FLAG.PARTY_04_OPEN, true);
								}
								else
								if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_3_CLEAR_BONUS ) == false )
								{
									GameData.I.SetFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_3_CLEAR_BONUS,	true );
									GameData.I.AddMoney(AREA_CLEAR_BONUS[2], true);
								}
								else
								if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_4_CLEAR_BONUS ) == false )
								{
									GameData.I.SetFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_4_CLEAR_BONUS,	true );
									GameData.I.AddMoney(AREA_CLEAR_BONUS[3], true);
									// 部隊5を開放.
									GameData.I.SetFlag(GameData.E_FLAG.PARTY_05_OPEN, true);
								}
								else
								if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_5_CLEAR_BONUS ) == false )
								{
									GameData.I.SetFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_5_CLEAR_BONUS,	true );
									GameData.I.AddMoney(AREA_CLEAR_BONUS[4], true);
								}
								else
								if( GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_1_CLEAR_BONUS ) == false )
								{
									GameData.I.SetFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_1_CLEAR_BONUS,	true );
									GameData.I.AddMoney(TECHNICAL_CLEAR_BONUS[0], true);
								}
								else
								if( GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_2_CLEAR_BONUS ) == false )
								{
									GameData.I.SetFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_2_CLEAR_BONUS,	true );
									GameData.I.AddMoney(TECHNICAL_CLEAR_BONUS[1], true);
								}
								else
								if( GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_3_CLEAR_BONUS ) == false )
								{
									GameData.I.SetFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_3_CLEAR_BONUS,	true );
									GameData.I.AddMoney(TECHNICAL_CLEAR_BONUS[2], true);
								}

								// After any payout the game is saved, the money display is
								// refreshed, and the return button is shown again; SetMove hid it
								// when the bonus dialog opened.
								GameManager.I.SaveGame();
								MenuBehaviour.I.MoneyDraw();
								MenuBehaviour.I.SetReturnButtonActive( true );
							}
							else if( m_State == E_STATE.TUTORIAL_FLOOR_OPEN_00_NORMAL_BATTLE_DIALOG ){
								m_State = E_STATE.TUTORIAL_FLOOR_OPEN_00_NORMAL_BATTLE_MAIN;
								// 矢印出現.
								MenuBehaviour.I.SetTutorialArrowActive( true, MenuBehaviour.I.GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.MENU_ALL_RETURN ), true );
							}
							else if( m_State == E_STATE.COST_MATCHING_FIRST_DIALOG ){
								// m_NextState tells which first-time cost-match notice was shown;
								// its flag is saved, and the screen that opened it resumes without
								// starting a match.
								if( m_NextState == E_STATE.MATCHING_MAIN ){
									GameData.I.SetFlag(GameData.E_FLAG.FIRST_COST_MATCHING_DIALOG, true);
								}else
								if( m_NextState == E_STATE.RANKING_MAIN ){
									GameData.I.SetFlag(GameData.E_FLAG.FIRST_COST_MATCHING_RANKING_DIALOG, true);
								}
								GameManager.I.SaveGame();
								m_State = m_NextState;
							}
						}
					}
					break;

				// ﾉｰﾏﾙﾊﾞﾄﾙ.
				case E_STATE.NORMAL_BATTLE_MAIN:
				case E_STATE.TUTORIAL_FIRST_BATTLE_00_NORMAL_BATTLE_MAIN:
				case E_STATE.TUTORIAL_FLOOR_OPEN_00_NORMAL_BATTLE_MAIN:
					{
						// Index meaning for this screen: 0 return, 1–2 page arrows, 3–12 area
						// icons for slots 0–9, 13 gacha, 14 the other-battle button.
						// TuSprTouchEnable below follows the same order.
						UnityLib.LibSprite[] ButtonSpr = new UnityLib.LibSprite[]{
							MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ),
							m_UI[(int)E_UI.LIST_PAGE_L],
							m_UI[(int)E_UI.LIST_PAGE_R],

							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01],
							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_02],
							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_03],
							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_04],
							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_05],
							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_06],
							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_07],
							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_08],
							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_09],
							m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_10],
							m_UI[(int)E_UI.GO_GACYA_BUTTON],
							m_UI[(int)E_UI.GO_ANOTHER_BATTLE_BUTTON],
						};
						bool[] TuSprTouchEnable = new bool[]{
							true,
							true,
							true,

							true,
							true,
							true,
							true,
							true,
							true,
							true,
							true,
							true,
							true,
							true,
							true,
						};
						if( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_NORMAL_BATTLE_MAIN ){
							for( int i = 0; i < ButtonSpr.Length; i++ ){
								if( ButtonSpr[i] != m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01] ){
									TuSprTouchEnable[i] = false;
								}
							}
						}else
						if(	m_State == E_STATE.TUTORIAL_FLOOR_OPEN_00_NORMAL_BATTLE_MAIN ){
							for( int i = 0; i < ButtonSpr.Length; i++ ){
								if( ButtonSpr[i] != MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) ){
									TuSprTouchEnable[i] = false;
								}
							}
						}
						// マルチタッチからタッチ制限.
						bool bOldTouch = m_bTouchStart;
						// The check writes into a local copy, and m_TouchButtonNo is only updated
						// on the press frame. A release is therefore judged against the button
						// first pressed, not whatever lies under the finger at release.
						int touchNo = m_TouchButtonNo;

						bool bHit = GameManager.SpriteCollider2dCheck (GameManager.I.CameraObject, ButtonSpr, ref m_bTouchStart, ref touchNo, true );

						// On the press frame the pending stage is reset to −1 and, if an area icon
						// was hit, set to that slot's stage. The empty branches keep other buttons
						// from being treated as stages.
						if (bOldTouch == false && m_bTouchStart == true)
						{
							m_SelectBattleStage = -1;
							m_TouchButtonNo = touchNo;
							m_LongTouchCount = 0;

							if( bHit ){
								if( ButtonSpr[m_TouchButtonNo] == MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) ){
								}
								else if( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_L] ){
								}
								else if( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_R] ){
								}
								else if( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.GO_GACYA_BUTTON] ){
								}
								else{
									// First stage number on the shown page. For example, page 1
									// gives 1 * 10 + 1 = 11, so slot 3 is stage 14.
									int startStageNo = m_CurrentBattleWorld * NORMAL_BATTLE_WORLD_STAGE_MAX + 1;
									for( int i = 0; i < NORMAL_BATTLE_WORLD_STAGE_MAX; i++ ){
										if( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01+i] ){
											m_SelectBattleStage = startStageNo + i;
										}
									}
								}
							}
						}else
						if (bOldTouch && m_bTouchStart == false && bHit)
						{
							// ﾀｯﾁ.
							if( TuSprTouchEnable[m_TouchButtonNo] == false ){
								break;
							}
							if( ButtonSpr[m_TouchButtonNo] == MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) )
							{
								// 戻る.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.CANCEL ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								SetMove(E_STATE.NORMAL_BATTLE_2_BATTLE_SELECT);
							}
							else if( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_L] )
							{
								// ﾍﾟｰｼﾞ戻る.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								// The arrows only move one page. NormalBattleStageIconDraw shows
								// the left arrow only when the page is above 0 and hides the right
								// one on the last page. Redrawing with true swaps the icons at
								// once, with no fade.
								m_CurrentBattleWorld--;
								NormalBattleStageIconDraw(true);
							}
							else if( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_R] )
							{
								// ﾍﾟｰｼﾞ進む.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								m_CurrentBattleWorld++;
								NormalBattleStageIconDraw(true);
							}
							else if( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.GO_GACYA_BUTTON] )
							{
								// ガチャへ移行.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								SetMove(E_STATE.NORMAL_BATTLE_2_GACYA);
							}
							else if( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.GO_ANOTHER_BATTLE_BUTTON] )
							{
								// 別バトルへ.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								SetMove(E_STATE.NORMAL_BATTLE_2_NORMAL_BATTLE);
							}
							else
							{
								int startStageNo = m_CurrentBattleWorld * NORMAL_BATTLE_WORLD_STAGE_MAX + 1;
								for( int i = 0; i < NORMAL_BATTLE_WORLD_STAGE_MAX; i++ ){
									if( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01+i] )
									{
										// Taps on LOCK_00 or LOCK_01 slots are ignored, with no
										// sound.
										if( ( m_StageIconCtg[i] == E_STAGE_ICON_CTG.OPEN || m_StageIconCtg[i] == E_STAGE_ICON_CTG.OPEN_CURRENT ) )
										{
											// 開通済みステージ選択.
											libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
											m_SelectBattleStage = startStageNo + i;


											// The chosen stage is stored in the field for the
											// current category, and the matching flag is set.
											// InMenuTop checks these flags after the confirmation
											// screen to bring the player back to this list.
											if( m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.NORMAL_1 ){
												GameManager.I.m_StageNo = m_SelectBattleStage;
												GameData.I.SetFlag( GameData.E_FLAG.NORMAL_BATTLE, true );
											}else
											if( m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1 ){
												GameManager.I.m_TechnicalStageNo = m_SelectBattleStage;
												GameData.I.SetFlag( GameData.E_FLAG.TECHNICAL_BATTLE, true );
											}

											SetMove( E_STATE.NORMAL_BATTLE_2_CONFIRMATION );
											// 矢印消す.
											MenuBehaviour.I.SetTutorialArrowActive( false, UnityEngine.Vector3.zero, false );
										}
									}
								}
							}
						}
					}
					break;

				case E_STATE.BATTLE_RETURN_NORMAL_BATTLE:
				case E_STATE.BATTLE_RETURN_TECHNICAL_BATTLE:
				case E_STATE.BATTLE_RETURN_BATTLE_SELECT:
					// Entered when coming back to the menu after a battle. SetMove started a fade
					// from black, and nothing happens until it ends, after which the fade object
					// is switched off.
					if( FadeBehaviour.I.IsFadeEnd() ){
						// Both return states settle in NORMAL_BATTLE_MAIN; SetMove has already set
						// the category. The drop-dialog and clear-bonus checks follow the same
						// order as the list slide-in, with an extra tutorial-step-3 dialog when no
						// bonus is pending.
						if (m_State == E_STATE.BATTLE_RETURN_NORMAL_BATTLE || m_State == E_STATE.BATTLE_RETURN_TECHNICAL_BATTLE)
						{
							//ノーマルバトル1層確率落下判定.
							if( GameData.I.IsFlag( GameData.E_FLAG.NOW_N_BTL_DOWN_INFO ) )
							{
								SetMove(E_STATE.NORMAL_BATTLE_FIRST_FLOOR_DOWN_DIALOG);
							}
							else
							{
								// クリア報酬チェック
								bool ok = false;

								if( GameData.I.m_CurrentNormalBattleStage == 11 && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_1_CLEAR_BONUS ) ){
									ok = true;
								}
								if( GameData.I.m_CurrentNormalBattleStage == 21 && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_2_CLEAR_BONUS ) ){
									ok = true;
								}
								if( GameData.I.m_CurrentNormalBattleStage == 31 && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_3_CLEAR_BONUS ) ){
									ok = true;
								}
								if( GameData.I.m_CurrentNormalBattleStage == 41 && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_4_CLEAR_BONUS ) ){
									ok = true;
								}
								if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR ) && !GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_5_CLEAR_BONUS ) ){
									ok = true;
								}
								if( GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR) == 11 && !GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_1_CLEAR_BONUS ) ){
									ok = true;
								}
								if( GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR) == 21 && !GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_2_CLEAR_BONUS ) ){
									ok = true;
								}
								if( GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR) == 31 && !GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_3_CLEAR_BONUS ) ){
									ok = true;
								}

								if( ok ){
									
									SetMove (E_STATE.NORMAL_BATTLE_CLEAR_BONUS_DIALOG);
								}else
								if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 3 ){
									SetMove( E_STATE.TUTORIAL_FLOOR_OPEN_00_NORMAL_BATTLE_DIALOG );
								}else{
									m_State = E_STATE.NORMAL_BATTLE_MAIN;
								}
							}
						}
						else if (m_State == E_STATE.BATTLE_RETURN_BATTLE_SELECT)
						{
							m_State = E_STATE.BATTLE_SELECT_MAIN;
						}

						FadeBehaviour.I.SetActive(false);
					}
						break;

				case E_STATE.MATCHING_MAIN:
				case E_STATE.RANKING_MAIN:
					{
						// タッチ
						UnityLib.LibSprite[] ButtonSpr = new UnityLib.LibSprite[]{
							m_UI[(int)E_UI.NORMAL_MATCHING_BATTLE_BUTTON],
							m_UI[(int)E_UI.LOW_COST_MATCHING_BATTLE_BUTTON],
							MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ),
						};
						bool bOldTouch = m_bTouchStart;
						bool bHit = GameManager.SpriteCollider2dCheck (GameManager.I.CameraObject, ButtonSpr, ref m_bTouchStart, ref m_TouchButtonNo, false );
						if (bOldTouch && m_bTouchStart == false && bHit)
						{
							if ( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.NORMAL_MATCHING_BATTLE_BUTTON] )
							{
								// 通常マッチング入口ボタン.
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								// Exactly one of the two battle flags is set.
								// SetMove(MATCHING_WAIT) reads them to choose between the normal
								// and the cost-match request.
								GameData.I.SetFlag(GameData.E_FLAG.MATCHING_BATTLE, true);
								GameData.I.SetFlag(GameData.E_FLAG.COST_MATCHING_BATTLE, false);
								if (m_State == E_STATE.MATCHING_MAIN) {
									SetMove (E_STATE.MATCHING_WAIT);
								} else if (m_State == E_STATE.RANKING_MAIN) {
									SetMove (E_STATE.RANKING_MAIN_2_RANKING);
								}
							}
							else if ( ButtonSpr[m_TouchButtonNo] == m_UI[(int)E_UI.LOW_COST_MATCHING_BATTLE_BUTTON] )
							{
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								// 低コストマッチング入口ボタン.
								if (m_State == E_STATE.MATCHING_MAIN && GameData.I.IsFlag (GameData.E_FLAG.FIRST_COST_MATCHING_DIALOG) == false) {
									// ローコストマッチング　初回ダイアログ.
									m_NextState = E_STATE.MATCHING_MAIN;
									SetMove (E_STATE.COST_MATCHING_FIRST_DIALOG);
								}
								else if (m_State == E_STATE.RANKING_MAIN && GameData.I.IsFlag (GameData.E_FLAG.FIRST_COST_MATCHING_RANKING_DIALOG) == false)
								{
									// コストマルチランキング 初回ダイアログ.
									m_NextState = E_STATE.RANKING_MAIN;
									SetMove (E_STATE.COST_MATCHING_FIRST_DIALOG);
								}
								else
								{
									GameData.I.SetFlag(GameData.E_FLAG.MATCHING_BATTLE, false);
									GameData.I.SetFlag(GameData.E_FLAG.COST_MATCHING_BATTLE, true);
									if (m_State == E_STATE.MATCHING_MAIN) {
										SetMove (E_STATE.MATCHING_WAIT);
									} else if (m_State == E_STATE.RANKING_MAIN) {
										SetMove (E_STATE.RANKING_MAIN_2_RANKING);
									}
								}
							}
							else if (ButtonSpr[m_TouchButtonNo] == MenuBehaviour.I.GetSprite(MenuBehaviour.E_UI.RETURN_BUTTON) )
							{
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
								SetMove(E_STATE.MATCHING_MAIN_2_BATTLE_SELECT);
							}
						}
						break;
					}
			}

			// 終わったらアップデート.
			for (int i = 0; i < m_UI.Length; i++)
			{
				m_UI[i].Update();
			}

			// 終わったらアップデート.
			for (int i = 0; i < m_Font.Length; i++)
			{
				m_Font[i].Update();
			}

			// 終わったらアップデート.
			for (int i = 0; i < m_NumFont.Length; i++)
			{
				m_NumFont[i].Update();
			}
		}
	}

	// メニュートップからの遷移.
	public void InMenuTop( bool bStart, bool bInTop )
	{
		// 起動.
		if( bStart ){
			// With bStart true the root is activated and the entry state chosen. bInTop means
			// entry from the top menu, where the pending m_MenuReturnPos decides the landing
			// screen and is then set back to MENU so it is used only once.
			m_GameObject.SetActive( true );
			if( bInTop ){
				// Return positions are checked before the tutorial steps. Step 3 reuses the
				// normal-battle return, which opens the floor-open tutorial dialog once its fade
				// ends.
				if( GameManager.I.m_MenuReturnPos == GameManager.E_MENU_RETURN_POS.NORMAL_BATTLE ){
					SetMove(BattleSelect.E_STATE.BATTLE_RETURN_NORMAL_BATTLE);
				}else
				if( GameManager.I.m_MenuReturnPos == GameManager.E_MENU_RETURN_POS.BATTLE_SELECT ){
					SetMove(BattleSelect.E_STATE.BATTLE_RETURN_BATTLE_SELECT);
				}else
				if( GameManager.I.m_MenuReturnPos == GameManager.E_MENU_RETURN_POS.TECHNICAL_BATTLE ){
					SetMove(BattleSelect.E_STATE.BATTLE_RETURN_TECHNICAL_BATTLE);
				}else
				if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 2 ){
					SetMove( E_STATE.TUTORIAL_FIRST_BATTLE_00_TOP_2_BATTLE_SELECT );
				}else
				if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 3 ){
					SetMove( E_STATE.BATTLE_RETURN_NORMAL_BATTLE );
				}else{
					SetMove(E_STATE.TOP_2_BATTLE_SELECT);
				}
				GameManager.I.m_MenuReturnPos = GameManager.E_MENU_RETURN_POS.MENU;
			}
			else if (GameData.I.IsFlag(GameData.E_FLAG.NORMAL_BATTLE) || m_bGacyaStart)
			{
				SetMove(E_STATE.CONFIRMATION_2_NORMAL_BATTLE);
			}
			else if (GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE) || m_bGacyaStart)
			{
				SetMove(E_STATE.CONFIRMATION_2_NORMAL_BATTLE);
			}
			else
			{
				SetMove(E_STATE.CONFIRMATION_2_BATTLE_SELECT);
			}
		}else{
			// With bStart false, the screen goes straight to the ranking version of the match
			// buttons. That SetMove case activates the root and resets the hand-off flags itself.
			SetMove( E_STATE.BATTLE_SELECT_2_RANKING_MAIN_01 );
		}
	}

	// 移動状態にする.
	private void SetMove(E_STATE state)
	{
		// The state is stored before the switch, so every case can branch on m_State. States with
		// no case here need no entry work.
		m_State = state;

		switch (state)
		{
			case E_STATE.TOP_2_BATTLE_SELECT:
			case E_STATE.CONFIRMATION_2_BATTLE_SELECT:
			case E_STATE.BATTLE_RETURN_BATTLE_SELECT:
			case E_STATE.TUTORIAL_FIRST_BATTLE_00_TOP_2_BATTLE_SELECT:
				{
					// Entering the selection buttons: everything is hidden, the title is set, the
					// battle flags are cleared, and the four button groups are placed and faded
					// in.
					BattleSelectAllDisable();

					MenuBehaviour.I.SetTitleName( MenuBehaviour.E_SPRITE.TITLE_BATTLE );
					if (m_State == E_STATE.TOP_2_BATTLE_SELECT)
					{
						MenuBehaviour.I.SetTitleAlpha(true);
						MenuBehaviour.I.SetReturnButtonAlpha(true);
					}else
					if( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_TOP_2_BATTLE_SELECT )
					{
						MenuBehaviour.I.SetTitleAlpha(true);
					}

					// Clearing the four battle flags means a later InMenuTop return lands on this
					// screen unless a stage is chosen again from the list.
					GameData.I.SetFlag(GameData.E_FLAG.MATCHING_BATTLE, false);
					GameData.I.SetFlag(GameData.E_FLAG.NORMAL_BATTLE, false);
					GameData.I.SetFlag(GameData.E_FLAG.TECHNICAL_BATTLE, false);
					GameData.I.SetFlag(GameData.E_FLAG.COST_MATCHING_BATTLE, false);

					m_GameObject.SetActive(true);

					// Normal entries place the root at the right for the Update slide-in.
					// Returning from a battle instead fades in from black, with the buttons shown
					// at full alpha and no slide.
					if (m_State != E_STATE.BATTLE_RETURN_BATTLE_SELECT)
					{
						m_GameObject.transform.localPosition = new UnityEngine.Vector3(MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, 0.0f);
					}
					else
					{
						FadeBehaviour.I.SetActive(true);
						FadeBehaviour.I.SetFade(
							new UnityEngine.Color(0.0f, 0.0f, 0.0f, 1.0f),
							new UnityEngine.Color(0.0f, 0.0f, 0.0f, 0.0f),
							MenuBehaviour.MENU_FADE_IN_TIME);
					}

					m_MoveCount = 0;
					m_bModeEnd = false;
					m_bConfirmationStart = false;
					m_bRankingStart = false;
					m_bGacyaStart = false;

					UnityEngine.Color from_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);
					UnityEngine.Color to_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);

					E_UI[] ui_Table = new E_UI[]
					{
						E_UI.NORMAL_BATTLE_BUTTON_BASE,
						E_UI.TECHNICAL_BATTLE_BUTTON_BASE,
						E_UI.MATCHING_BATTLE_BUTTON_BASE,
						E_UI.RANKING_BUTTON_BASE,
						E_UI.NORMAL_BATTLE_BUTTON,
						E_UI.TECHNICAL_BATTLE_BUTTON,
						E_UI.MATCHING_BATTLE_BUTTON,
						E_UI.RANKING_BUTTON,
						E_UI.NORMAL_BATTLE_BUTTON_ICON,
						E_UI.TECHNICAL_BATTLE_BUTTON_ICON,
						E_UI.MATCHING_BATTLE_BUTTON_ICON,
						E_UI.RANKING_BUTTON_ICON,
					};

					// Parallel to ui_Table. The four base bars sit at y 1.42, 0.22, −0.98 and
					// −2.18, 1.2 apart. The label and icon offsets apply inside their base bars
					// because each is reparented before SetPos.
					UnityEngine.Vector3[] sc_Table = new UnityEngine.Vector3[]
					{
						new UnityEngine.Vector3( 0.39f,  1.42f, 0.0f ),
						new UnityEngine.Vector3( 0.39f,  0.22f, 0.0f ),
						new UnityEngine.Vector3( 0.39f, -0.98f, 0.0f ),
						new UnityEngine.Vector3( 0.39f, -2.18f, 0.0f ),
						new UnityEngine.Vector3( 0.13f, 0.05f, 0.0f ),
						new UnityEngine.Vector3( 0.13f, 0.05f, 0.0f ),
						new UnityEngine.Vector3( 0.13f, 0.05f, 0.0f ),
						new UnityEngine.Vector3( 0.13f, 0.05f, 0.0f ),
						new UnityEngine.Vector3( -2.47f,  0.08f, 0.0f ),
						new UnityEngine.Vector3( -2.47f,  0.08f, 0.0f ),
						new UnityEngine.Vector3( -2.47f,  0.08f, 0.0f ),
						new UnityEngine.Vector3( -2.47f,  0.08f, 0.0f ),
					};


					bool bAlreadyAnim;

					if( m_State == E_STATE.BATTLE_RETURN_BATTLE_SELECT ){
						bAlreadyAnim = true;
					}else{
						bAlreadyAnim = false;
					}

					// 全部消してから表示.
					for( int i = 0; i < ui_Table.Length; i++ )
					{
						// Before the normal list is fully cleared, the technical group is hidden
						// and the other three bars are spaced 1.4 apart instead (1.12, −0.28,
						// −1.68), filling the gap.
						if (GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR) == false )
						{
							if( ui_Table[i] == E_UI.NORMAL_BATTLE_BUTTON_BASE ){
								sc_Table[i].y = 1.12f;
							}else
							if( ui_Table[i] == E_UI.MATCHING_BATTLE_BUTTON_BASE ){
								sc_Table[i].y = -0.28f;
							}else
							if( ui_Table[i] == E_UI.RANKING_BUTTON_BASE ){
								sc_Table[i].y = -1.68f;
							}else
							if( ui_Table[i] == E_UI.TECHNICAL_BATTLE_BUTTON_BASE ||
								ui_Table[i] == E_UI.TECHNICAL_BATTLE_BUTTON ||
								ui_Table[i] == E_UI.TECHNICAL_BATTLE_BUTTON_ICON )
							{
								m_UI[(int)ui_Table[i]].m_GameObject.SetActive(false);
								continue;
							}
						}

						// The bases come first in ui_Table, so each one is already placed when its
						// label and icon are parented to it and given local offsets.
						if( ui_Table[i] == E_UI.NORMAL_BATTLE_BUTTON ||
							ui_Table[i] == E_UI.NORMAL_BATTLE_BUTTON_ICON )
						{
							// ノーマルバトルはノーマルバトルの縦バー.
							m_UI[(int)ui_Table[i]].SetParent( m_UI[(int)E_UI.NORMAL_BATTLE_BUTTON_BASE].m_GameObject );
						}else
						if( ui_Table[i] == E_UI.MATCHING_BATTLE_BUTTON ||
							ui_Table[i] == E_UI.MATCHING_BATTLE_BUTTON_ICON )
						{
							// マッチングはマッチングボタンの縦バー.
							m_UI[(int)ui_Table[i]].SetParent( m_UI[(int)E_UI.MATCHING_BATTLE_BUTTON_BASE].m_GameObject );
						}
						else if (ui_Table[i] == E_UI.RANKING_BUTTON ||
							ui_Table[i] == E_UI.RANKING_BUTTON_ICON)
						{
							// ランキングはランキングの縦バー.
							m_UI[(int)ui_Table[i]].SetParent( m_UI[(int)E_UI.RANKING_BUTTON_BASE].m_GameObject );
						} else if (ui_Table[i] == E_UI.TECHNICAL_BATTLE_BUTTON ||
							ui_Table[i] == E_UI.TECHNICAL_BATTLE_BUTTON_ICON)
						{
							// テクニカルはテクニカルの縦バー.
							m_UI[(int)ui_Table[i]].SetParent( m_UI[(int)E_UI.TECHNICAL_BATTLE_BUTTON_BASE].m_GameObject );
						}

						m_UI[(int)ui_Table[i]].m_GameObject.SetActive(true);
						m_UI[(int)ui_Table[i]].SetPos( sc_Table[i]);

						// 最初からアニメする必要がなければ省く.
						if( bAlreadyAnim ){
							m_UI[(int)ui_Table[i]].m_ColorAnim.StopAnim = true;
							m_UI[(int)ui_Table[i]].SetAlpha(1.0f);
						}else{
							m_UI[(int)ui_Table[i]].SetAlpha(0.0f);
							m_UI[(int)ui_Table[i]].m_ColorAnim.PlayAnim(
								from_col,
								from_col,
								to_col,
								MenuBehaviour.MENU_ALL_MOVE_TIME, false);
						}
					}
				}
				break;

			case E_STATE.BATTLE_SELECT_2_TOP:
			case E_STATE.BATTLE_SELECT_2_CONFIRMATION:
			case E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_00:
			case E_STATE.BATTLE_SELECT_2_RANKING:
			case E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_00:
			case E_STATE.BATTLE_SELECT_2_RANKING_MAIN_00:
			case E_STATE.RANKING_MAIN_2_RANKING:
			case E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_00:
				{
					// Going back to the top menu fades over MENU_ALL_ALPHA_TIME along with the
					// shared title and return button; all other exits fade over
					// MENU_ALL_MOVE_TIME, the same length as the slide.
					int Time = MenuBehaviour.MENU_ALL_ALPHA_TIME;

					if (m_State == E_STATE.BATTLE_SELECT_2_TOP)
					{
						MenuBehaviour.I.SetTitleAlpha(false);
						MenuBehaviour.I.SetReturnButtonAlpha(false);
						Time = MenuBehaviour.MENU_ALL_ALPHA_TIME;
					}
					else
					{
						Time = MenuBehaviour.MENU_ALL_MOVE_TIME;
					}

					m_MoveCount = 0;
					m_bModeEnd = false;

					UnityEngine.Color from_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
					UnityEngine.Color to_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);

					E_UI[] ui_Table = new E_UI[]{
						E_UI.NORMAL_BATTLE_BUTTON,
						E_UI.MATCHING_BATTLE_BUTTON,
						E_UI.NORMAL_BATTLE_BUTTON_BASE,
						E_UI.MATCHING_BATTLE_BUTTON_BASE,
						E_UI.NORMAL_BATTLE_BUTTON_ICON,
						E_UI.MATCHING_BATTLE_BUTTON_ICON,
						E_UI.RANKING_BUTTON,
						E_UI.RANKING_BUTTON_BASE,
						E_UI.RANKING_BUTTON_ICON,
						E_UI.TECHNICAL_BATTLE_BUTTON,
						E_UI.TECHNICAL_BATTLE_BUTTON_BASE,
						E_UI.TECHNICAL_BATTLE_BUTTON_ICON,
					};

					// ﾌｪｰﾄﾞｱｳﾄ.
					for( int i = 0; i < ui_Table.Length; i++ ){
						m_UI[(int)ui_Table[i]].m_ColorAnim.PlayAnim(from_col, from_col, to_col, Time, false);
					}
				}
				break;

			// The stage list needs no entry work, because the slide-in or return path that leads
			// here has already drawn it.
			case E_STATE.NORMAL_BATTLE_MAIN:
				break;

			case E_STATE.BATTLE_SELECT_2_NORMAL_BATTLE_01:
			case E_STATE.CONFIRMATION_2_NORMAL_BATTLE:
			case E_STATE.BATTLE_RETURN_NORMAL_BATTLE:
			case E_STATE.BATTLE_RETURN_TECHNICAL_BATTLE:
			case E_STATE.TUTORIAL_FIRST_BATTLE_00_BATTLE_SELECT_2_NORMAL_BATTLE_01:
				{
					// Builds the stage list. BATTLE_RETURN_NORMAL_BATTLE and
					// BATTLE_RETURN_TECHNICAL_BATTLE force the category; the other entry states
					// keep the one already chosen.
					BattleSelectAllDisable();

					// 戻る座標で戻ったかどうか
					if( m_State == E_STATE.BATTLE_RETURN_NORMAL_BATTLE )
					{
						m_NormalBattleCtg = E_NORMAL_BATTLE_CTG.NORMAL_1;
					}
					// 戻る座標で戻ったかどうか
					else if (m_State == E_STATE.BATTLE_RETURN_TECHNICAL_BATTLE)
					{
						m_NormalBattleCtg = E_NORMAL_BATTLE_CTG.TECHNICAL_1;
					}

					// After a gacha visit the page is kept. Otherwise it comes from the last
					// stage: (stage − 1) / 10, so stage 20 gives page 1 and stage 21 gives page 2.
					// Technical pages are clamped to the last one; for example, stage 31 gives 3,
					// clamped to 2.
					if (m_bGacyaStart == false)
					{
						if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.NORMAL_1)
						{

							m_CurrentBattleWorld = ((GameManager.I.m_StageNo - 1) / NORMAL_BATTLE_WORLD_STAGE_MAX);
						}
						else if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
						{
							m_CurrentBattleWorld = ((GameManager.I.m_TechnicalStageNo - 1) / NORMAL_BATTLE_WORLD_STAGE_MAX);
							if (m_CurrentBattleWorld >= NORMAL_BATTLE_WORLD_NUM[(int)E_NORMAL_BATTLE_CTG.TECHNICAL_1])
								m_CurrentBattleWorld = NORMAL_BATTLE_WORLD_NUM[(int)E_NORMAL_BATTLE_CTG.TECHNICAL_1] - 1;
						}
					}
					MenuBehaviour.I.SetTitleName( MenuBehaviour.E_SPRITE.TITLE_BATTLE );
					//確認へ行くまたは、ﾙｰﾚｯﾄへ行くタイミング.
					if( m_State == E_STATE.CONFIRMATION_2_NORMAL_BATTLE ){
						GameData.I.SetFlag(GameData.E_FLAG.MATCHING_BATTLE, false);
						GameData.I.SetFlag(GameData.E_FLAG.NORMAL_BATTLE, false);
						GameData.I.SetFlag(GameData.E_FLAG.TECHNICAL_BATTLE, false);
						GameData.I.SetFlag(GameData.E_FLAG.COST_MATCHING_BATTLE, false);
					}
					
					m_GameObject.SetActive(true);
					// The two battle-return states fade in from black with everything at full
					// alpha; the rest start the root on the right for the Update slide.
					if( m_State != E_STATE.BATTLE_RETURN_NORMAL_BATTLE && m_State != E_STATE.BATTLE_RETURN_TECHNICAL_BATTLE ){
						m_GameObject.transform.localPosition = new UnityEngine.Vector3(MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, 0.0f);
					}else{
						FadeBehaviour.I.SetActive( true );
						FadeBehaviour.I.SetFade(
							new UnityEngine.Color( 0.0f, 0.0f, 0.0f, 1.0f ),
							new UnityEngine.Color( 0.0f, 0.0f, 0.0f, 0.0f ),
							MenuBehaviour.MENU_FADE_IN_TIME );
					}

					m_MoveCount = 0;
					m_bModeEnd = false;
					m_bConfirmationStart = false;
					m_bRankingStart = false;
					m_bGacyaStart = false;

					UnityEngine.Color from_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);
					UnityEngine.Color to_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);

					E_UI[] ui_Table = new E_UI[]
					{
						E_UI.NORMAL_BATTLE_WINDOW,
						E_UI.NORMAL_BATTLE_TITLE_BG,
						E_UI.GO_GACYA_BUTTON,
						E_UI.GO_ANOTHER_BATTLE_BUTTON,
					};

					// Parallel to ui_Table. The title bar and the other-battle button are parented
					// to the window below, so their positions are relative to it; the window and
					// the gacha button are placed under the root.
					UnityEngine.Vector3[] sc_Table = new UnityEngine.Vector3[]
					{
						new UnityEngine.Vector3( 0.51f, -0.20f, 0.0f ),
						new UnityEngine.Vector3( 0.00f, 1.94f, 0.0f ),
						new UnityEngine.Vector3( 4.40f, -2.61f, 0.0f ),
						new UnityEngine.Vector3( 3.83f, 2.05f, 0.0f ),
					};

					bool bAlreadyAnim;
					if( m_State == E_STATE.BATTLE_RETURN_NORMAL_BATTLE || m_State == E_STATE.BATTLE_RETURN_TECHNICAL_BATTLE ){
						bAlreadyAnim = true;
					}else{
						bAlreadyAnim = false;
					}

					// 全部消してから表示.
					for( int i = 0; i < ui_Table.Length; i++ )
					{
						// The other-battle button is shown only after the normal list is fully
						// cleared. Its sprite points to the category not currently shown.
						if( ui_Table[i] == E_UI.GO_ANOTHER_BATTLE_BUTTON )
						{
							//クリアしてなければ表示しない
							if ( GameData.I.IsFlag(GameData.E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR) == false ){
								m_UI[(int)ui_Table[i]].m_GameObject.SetActive(false);
								continue;
							}
							//テクニカルへ誘導。
							if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.NORMAL_1)
							{
								m_UI[(int)ui_Table[i]].SetSprite(
									MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.GO_TECHNICAL_BATTLE_BUTTON ) );
							}
							//ノーマルへ誘導。
							else if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
							{
								m_UI[(int)ui_Table[i]].SetSprite(
									MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.GO_NORMAL_BATTLE_BUTTON ) );
							}
						}

						m_UI[(int)ui_Table[i]].m_GameObject.SetActive(true);
						if( ui_Table[i] != E_UI.NORMAL_BATTLE_WINDOW && ui_Table[i] != E_UI.GO_GACYA_BUTTON ){
							m_UI[(int)ui_Table[i]].m_GameObject.transform.parent = m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject.transform;
						}
						m_UI[(int)ui_Table[i]].SetPos( sc_Table[i] );

						// 最初からアニメする必要がなければ省く.
						if( bAlreadyAnim ){
							
							m_UI[(int)ui_Table[i]].m_ColorAnim.StopAnim = true;
							// The title bar takes the page colour. On the animated path only the
							// alpha ramps, so the tint stays the same during the fade.
							if( ui_Table[i] == E_UI.NORMAL_BATTLE_TITLE_BG ){
								if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.NORMAL_1)
								{
									m_UI[(int)ui_Table[i]].SetColor(BATTLE_TITLE_BG_COL[m_CurrentBattleWorld]);
								} else if(m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
								{
									m_UI[(int)ui_Table[i]].SetColor(TECHNICAL_BATTLE_COL[m_CurrentBattleWorld]);
								}
							}
							m_UI[(int)ui_Table[i]].SetAlpha(1.0f);
						}else{
							
							m_UI[(int)ui_Table[i]].SetAlpha(0.0f);
							
							if( ui_Table[i] == E_UI.NORMAL_BATTLE_TITLE_BG ){
								if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.NORMAL_1)
								{
									UnityEngine.Color fc = BATTLE_TITLE_BG_COL[m_CurrentBattleWorld];
									fc.a = from_col.a;
									UnityEngine.Color tc = BATTLE_TITLE_BG_COL[m_CurrentBattleWorld];
									tc.a = to_col.a;
									m_UI[(int)ui_Table[i]].m_ColorAnim.PlayAnim(
										fc,
										fc,
										tc,
										MenuBehaviour.MENU_ALL_MOVE_TIME, false);
								} else if(m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
								{
									UnityEngine.Color fc = TECHNICAL_BATTLE_COL[m_CurrentBattleWorld];
									fc.a = from_col.a;
									UnityEngine.Color tc = TECHNICAL_BATTLE_COL[m_CurrentBattleWorld];
									tc.a = to_col.a;
									m_UI[(int)ui_Table[i]].m_ColorAnim.PlayAnim(
										fc,
										fc,
										tc,
										MenuBehaviour.MENU_ALL_MOVE_TIME, false);
								}
							}else{
								m_UI[(int)ui_Table[i]].m_ColorAnim.PlayAnim(
									from_col,
									from_col,
									to_col,
									MenuBehaviour.MENU_ALL_MOVE_TIME, false);
							}
						}
					}
				// Draws the page with the same fast/animated choice, so icons and labels match how
				// the window appears.
				NormalBattleStageIconDraw(bAlreadyAnim);
				}
				break;

			case E_STATE.NORMAL_BATTLE_2_CONFIRMATION:
			case E_STATE.NORMAL_BATTLE_2_BATTLE_SELECT:
			case E_STATE.NORMAL_BATTLE_2_GACYA:
			case E_STATE.NORMAL_BATTLE_2_NORMAL_BATTLE:
				{
					// Leaving the stage list fades out every sprite that is currently active;
					// slots hidden on this page are left alone.
					m_MoveCount = 0;
					m_bModeEnd = false;

					UnityEngine.Color from_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
					UnityEngine.Color to_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);

					E_UI[] ui_Table = new E_UI[]
					{
						E_UI.NORMAL_BATTLE_WINDOW,
						E_UI.NORMAL_BATTLE_TITLE_BG,
						E_UI.LIST_PAGE_L,
						E_UI.LIST_PAGE_R,

						E_UI.NORMAL_BATTLE_AREA_ICON_01,
						E_UI.NORMAL_BATTLE_AREA_ICON_02,
						E_UI.NORMAL_BATTLE_AREA_ICON_03,
						E_UI.NORMAL_BATTLE_AREA_ICON_04,
						E_UI.NORMAL_BATTLE_AREA_ICON_05,
						E_UI.NORMAL_BATTLE_AREA_ICON_06,
						E_UI.NORMAL_BATTLE_AREA_ICON_07,
						E_UI.NORMAL_BATTLE_AREA_ICON_08,
						E_UI.NORMAL_BATTLE_AREA_ICON_09,
						E_UI.NORMAL_BATTLE_AREA_ICON_10,
						E_UI.NORMAL_BATTLE_KEY_ICON_01,
						E_UI.NORMAL_BATTLE_KEY_ICON_02,
						E_UI.NORMAL_BATTLE_KEY_ICON_03,
						E_UI.NORMAL_BATTLE_KEY_ICON_04,
						E_UI.NORMAL_BATTLE_KEY_ICON_05,
						E_UI.NORMAL_BATTLE_KEY_ICON_06,
						E_UI.NORMAL_BATTLE_KEY_ICON_07,
						E_UI.NORMAL_BATTLE_KEY_ICON_08,
						E_UI.NORMAL_BATTLE_KEY_ICON_09,
						E_UI.NORMAL_BATTLE_KEY_ICON_10,
						E_UI.GO_GACYA_BUTTON,
						E_UI.GO_ANOTHER_BATTLE_BUTTON,

						E_UI.TECHNICAL_BATTLE_AREA_ICON_01_01,
						E_UI.TECHNICAL_BATTLE_AREA_ICON_01_02,
						E_UI.TECHNICAL_BATTLE_AREA_ICON_01_03,
						E_UI.TECHNICAL_BATTLE_AREA_ICON_01_04,
						E_UI.TECHNICAL_BATTLE_AREA_ICON_01_05,
						E_UI.TECHNICAL_BATTLE_AREA_ICON_01_06,
						E_UI.TECHNICAL_BATTLE_AREA_ICON_01_07,
						E_UI.TECHNICAL_BATTLE_AREA_ICON_01_08,
						E_UI.TECHNICAL_BATTLE_AREA_ICON_01_09,


					};

					// フェード
					for( int i = 0; i < ui_Table.Length; i++ )
					{
						// The title bar and, on technical pages, area icons 01–09 keep the page
						// tint while their alpha drops. The boss slot and all other sprites fade
						// from white, matching how NormalBattleStageIconDraw coloured them.
						if( m_UI[(int)ui_Table[i]].m_GameObject.activeInHierarchy )
						{
							if( ui_Table[i] == E_UI.NORMAL_BATTLE_TITLE_BG ){
								if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.NORMAL_1)
								{
									UnityEngine.Color fc = BATTLE_TITLE_BG_COL[m_CurrentBattleWorld];
									fc.a = from_col.a;
									UnityEngine.Color tc = BATTLE_TITLE_BG_COL[m_CurrentBattleWorld];
									tc.a = to_col.a;

									m_UI[(int)ui_Table[i]].m_ColorAnim.PlayAnim(
										fc,
										fc,
										tc,
										MenuBehaviour.MENU_ALL_MOVE_TIME, false);
								}
								else if(m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
								{
									UnityEngine.Color fc = TECHNICAL_BATTLE_COL[m_CurrentBattleWorld];
									fc.a = from_col.a;
									UnityEngine.Color tc = TECHNICAL_BATTLE_COL[m_CurrentBattleWorld];
									tc.a = to_col.a;

									m_UI[(int)ui_Table[i]].m_ColorAnim.PlayAnim(
										fc,
										fc,
										tc,
										MenuBehaviour.MENU_ALL_MOVE_TIME, false);
								}
							}else if(m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1
							         &&(ui_Table[i] >= E_UI.NORMAL_BATTLE_AREA_ICON_01)
							         &&(ui_Table[i] <= E_UI.NORMAL_BATTLE_AREA_ICON_09))
							{
								UnityEngine.Color fc = TECHNICAL_BATTLE_COL[m_CurrentBattleWorld];
								fc.a = from_col.a;
								UnityEngine.Color tc = TECHNICAL_BATTLE_COL[m_CurrentBattleWorld];
								tc.a = to_col.a;

								m_UI[(int)ui_Table[i]].m_ColorAnim.PlayAnim(
									fc,
									fc,
									tc,
									MenuBehaviour.MENU_ALL_MOVE_TIME, false);
							}else{
								m_UI[(int)ui_Table[i]].m_ColorAnim.PlayAnim(
									from_col,
									from_col,
									to_col,
									MenuBehaviour.MENU_ALL_MOVE_TIME, false);
							}
						}
					}
					// The pulsing current marker is hidden at once instead of fading, and the ten
					// stage numbers and the page name fade with the sprites.
					m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_GameObject.SetActive(false);
					for( int i = 0; i < NORMAL_BATTLE_WORLD_STAGE_MAX; i++ )
					{
						m_NumFont[(int)E_NUM_FONT.STAGE_01+i].PlayColorAnim(
							from_col,
							from_col,
							to_col,
							MenuBehaviour.MENU_ALL_MOVE_TIME, false);
					}
					m_Font[(int)E_FONT.WORLD_NAME].PlayColorAnim(
						from_col,
						from_col,
						to_col,
						MenuBehaviour.MENU_ALL_MOVE_TIME, false);
				}
				break;

			case E_STATE.NORMAL_BATTLE_FIRST_FLOOR_DOWN_DIALOG:
				// ﾛﾝﾄﾞ初ｸﾘｱダイアログ.
				DialogBehaviour.I.StartDialogSimple( 29, 30, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
				break;

			case E_STATE.BATTLE_SELECT_FIRST_MATCHING_DIALOG:
				// ﾏｯﾁﾝｸﾞ初開始ダイアログ.
				DialogBehaviour.I.StartDialogSimple( 31, 32, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
				break;

			case E_STATE.COST_MATCHING_FIRST_DIALOG:

				// The notice depends on m_NextState: three pages for matching, one simple dialog
				// for ranking. The caller must set m_NextState before this SetMove.
				if( m_NextState == E_STATE.MATCHING_MAIN ){
					DialogBehaviour.ContinueDialogParam[] pa = new DialogBehaviour.ContinueDialogParam[3];
					pa[0] = new DialogBehaviour.ContinueDialogParam();
					pa[0].titleId = 250;
					pa[0].infoId = 251;
					
					pa[1] = new DialogBehaviour.ContinueDialogParam();
					pa[1].titleId = 250;
					pa[1].infoId = 252;
					
					pa[2] = new DialogBehaviour.ContinueDialogParam();
					pa[2].titleId = 250;
					pa[2].infoId = 253;
					
					DialogBehaviour.I.StartContinueDialog ( pa, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
				}else
				if( m_NextState == E_STATE.RANKING_MAIN ){
					// ﾛｰｺｽﾄﾏｯﾁﾝｸﾞ稼働ダイアログ.
					DialogBehaviour.I.StartDialogSimple( 254, 255, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
				}
				break;

			case E_STATE.BATTLE_SELECT_FIRST_RANKING_DIALOG:
				// ﾗﾝｷﾝｸﾞ初開始ダイアログ.
				DialogBehaviour.I.StartDialogSimple( 159, 160, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
				break;

			case E_STATE.NORMAL_BATTLE_CLEAR_BONUS_DIALOG:
				{
					// Text choice follows the same order as the payout in Update: the first
					// unclaimed bonus picks the text. Areas 1–4 use a simple two-text dialog (ok
					// stays true); area 5 and the technical areas open multi-page dialogs instead
					// and set ok to false.
					bool ok = true;

					int text01 = 33;
					int text02 = 34;

					// エリア1 初回はここから.
					if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_1_CLEAR_BONUS ) == false ){
						text01 = 33;
						text02 = 34;
					}
					else
					// エリア2.
					if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_2_CLEAR_BONUS ) == false ){
						text01 = 35;
						text02 = 36;
					}
					else
					// エリア3.
					if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_3_CLEAR_BONUS ) == false ){
						text01 = 37;
						text02 = 38;
					}
					else
					// エリア4.
					if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_4_CLEAR_BONUS ) == false ){
						text01 = 39;
						text02 = 40;
					}
					else
					// 全制覇.
					if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE_01_AREA_5_CLEAR_BONUS ) == false ){
						ok = false;
						DialogBehaviour.ContinueDialogParam[] pa = new DialogBehaviour.ContinueDialogParam[2];
						pa[0] = new DialogBehaviour.ContinueDialogParam();
						pa[0].titleId = 41;
						pa[0].infoId = 42;
						
						pa[1] = new DialogBehaviour.ContinueDialogParam();
						pa[1].titleId = 41;
						pa[1].infoId = 187;

						DialogBehaviour.I.StartContinueDialog ( pa, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
					}
					else
					// テクニカル1層目.
					if( GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_1_CLEAR_BONUS ) == false ){
						ok = false;
						DialogBehaviour.ContinueDialogParam[] pa = new DialogBehaviour.ContinueDialogParam[1];
						pa[0] = new DialogBehaviour.ContinueDialogParam();
						pa[0].titleId = 188;
						pa[0].infoId = 189;

						DialogBehaviour.I.StartContinueDialog ( pa, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
					}
					else
					// テクニカル2層目.
					if( GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_2_CLEAR_BONUS ) == false ){
						ok = false;
						DialogBehaviour.ContinueDialogParam[] pa = new DialogBehaviour.ContinueDialogParam[1];
						pa[0] = new DialogBehaviour.ContinueDialogParam();
						pa[0].titleId = 228;
						pa[0].infoId = 229;

						DialogBehaviour.I.StartContinueDialog ( pa, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
					}
					else
					// テクニカル3層目.
					if( GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE_AREA_3_CLEAR_BONUS ) == false ){
						ok = false;
						DialogBehaviour.ContinueDialogParam[] pa = new DialogBehaviour.ContinueDialogParam[1];
						pa[0] = new DialogBehaviour.ContinueDialogParam();
						pa[0].titleId = 248;
						pa[0].infoId = 249;

						DialogBehaviour.I.StartContinueDialog ( pa, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
					}

					if (ok)
					{
						DialogBehaviour.I.StartDialogSimple (text01, text02, DialogBehaviour.E_IN_TYPE.ALPHA_IN);
					}

					// The return button is hidden while the bonus dialog is open; the payout code
					// in Update shows it again.
					MenuBehaviour.I.SetReturnButtonActive(false);
				}
				break;

			case E_STATE.MATCHING_BEFORE_WIN_LOSE_RSV_SEND:
				// Restarts the report loop and shows the connecting indicator; Update sends the
				// first request on the next frame.
				m_MatchingResultState = E_MATCHING_RESULT_STATE.HTTP_START;
				NowLoadingBehaviour.I.SetMode( NowLoadingBehaviour.E_MODE.CONNECTIONG );

				break;
			case E_STATE.MATCHING_BEFORE_PARTY_SEND:
				//パーティ送信.
				if (GameData.I.IsFlag (GameData.E_FLAG.MATCHING_PARTY_SEND)) {
					int PartyNo =  GameData.I.GetVal (GameData.E_VAL.MATCHING_USE_PARTY_NO);
					Dictionary<string, object> json;
					json = GameData.I.CreatePartyJsonData (PartyNo);
					
					GameHttp.I.HttpAPI (GameHttp.E_HTTP_API.DATA_SETUP, Json.Serialize (json), 0);
				}else
				if( GameData.I.IsFlag (GameData.E_FLAG.COST_MATCHING_PARTY_SEND)  ){
					int PartyNo =  GameData.COST_MATCHING_PARTY_NO;
					Dictionary<string, object> json;
					json = GameData.I.CreatePartyJsonData (PartyNo);
					
					GameHttp.I.HttpAPI (GameHttp.E_HTTP_API.COST_MATCH_DATA_SETUP, Json.Serialize (json), 0);
				}
				
				// The indicator may already be on from the win/lose report loop, so it is only
				// switched on if it is not active yet.
				if( NowLoadingBehaviour.I.IsActive() == false ){
					NowLoadingBehaviour.I.SetMode( NowLoadingBehaviour.E_MODE.CONNECTIONG );
				}
				break;

			case E_STATE.TUTORIAL_FLOOR_OPEN_00_NORMAL_BATTLE_DIALOG:
				DialogBehaviour.ContinueDialogParam[] ma = new DialogBehaviour.ContinueDialogParam[3];
				ma[0] = new DialogBehaviour.ContinueDialogParam();
				ma[0].titleId = 76;
				ma[0].infoId = 77;

				ma[1] = new DialogBehaviour.ContinueDialogParam();
				ma[1].titleId = 78;
				ma[1].infoId = 79;

				ma[2] = new DialogBehaviour.ContinueDialogParam();
				ma[2].titleId = 80;
				ma[2].infoId = 81;

				DialogBehaviour.I.StartContinueDialog ( ma, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
				break;

			case E_STATE.MATCHING_WAIT:
				// MATCHING_MAIN set exactly one of these flags just before, which decides which
				// matchmaking request goes out.
				if( GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) ){
					GameHttp.I.HttpAPI(GameHttp.E_HTTP_API.MATCHING, null, 0);
				}else
				if( GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE) ){
					GameHttp.I.HttpAPI(GameHttp.E_HTTP_API.COST_MATCH_MATCHING, null, 0);
				}
				
				if( NowLoadingBehaviour.I.IsActive() == false ){
					NowLoadingBehaviour.I.SetMode( NowLoadingBehaviour.E_MODE.CONNECTIONG );
				}
				break;

			case E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_01:
			case E_STATE.BATTLE_SELECT_2_RANKING_MAIN_01:
				// Builds the match-button screen. The ranking entry also activates the root and
				// clears the hand-off flags, because InMenuTop(false) enters here directly; the
				// matching entry comes from the selection screen with the root already active.
				BattleSelectAllDisable();
				if (m_State == E_STATE.BATTLE_SELECT_2_RANKING_MAIN_01) {
					MenuBehaviour.I.SetTitleName (MenuBehaviour.E_SPRITE.TITLE_BATTLE);
					m_GameObject.SetActive(true);
					m_bModeEnd = false;
					m_bConfirmationStart = false;
					m_bRankingStart = false;
					m_bGacyaStart = false;
				}
				m_GameObject.transform.localPosition = new UnityEngine.Vector3(MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, 0.0f);
				m_MoveCount = 0;

				UnityEngine.Color from_color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);
				UnityEngine.Color to_color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);

				E_UI[] ui_tableT = new E_UI[]{
					E_UI.NORMAL_MATCHING_BATTLE_BUTTON,
					E_UI.LOW_COST_MATCHING_BATTLE_BUTTON
				};

				// Parallel to ui_tableT: the normal button at y 0.80 and the low-cost one at
				// −1.47, both at the x used by the selection bars.
				UnityEngine.Vector3[] sc_tableT = new UnityEngine.Vector3[]
					{
						new UnityEngine.Vector3( 0.39f,  0.80f, 0.0f ),
						new UnityEngine.Vector3( 0.39f, -1.47f, 0.0f ),
					};

				for( int i = 0; i < ui_tableT.Length; i++ ){
					m_UI[(int)ui_tableT[i]].m_GameObject.SetActive(true);
					m_UI[(int)ui_tableT[i]].SetPos( sc_tableT[i]);

					m_UI[(int)ui_tableT[i]].SetAlpha(0.0f);
					m_UI[(int)ui_tableT[i]].m_ColorAnim.PlayAnim(
						from_color,
						from_color,
						to_color,
						MenuBehaviour.MENU_ALL_MOVE_TIME, false);
				}

				//マッチングとランキングのボタン表示切り替え.
				int idx = 256;
				int idx2 = 257;
				// One pair of message ids labels the buttons for matching and another for ranking,
				// so the shared buttons tell the player which mode they are in.
				if( m_State == E_STATE.BATTLE_SELECT_2_MATCHING_MAIN_01 ){
					idx = 256;
					idx2 = 257;
				}else
				{
					idx = 258;
					idx2 = 259;
				}

				m_Font[(int)E_FONT.NORMAL_MATCHING_BATTLE_BUTTON].SetText( CmnMsgManager.I.GetMsg( idx ), new UnityEngine.Vector2(0.0f, 0.03f) );
				m_Font[(int)E_FONT.NORMAL_MATCHING_BATTLE_BUTTON].PlayColorAnim(
					from_color,
					from_color,
					to_color,
					MenuBehaviour.MENU_ALL_MOVE_TIME, false);

				m_Font[(int)E_FONT.LOW_COST_MATCHING_BATTLE_BUTTON].SetText( CmnMsgManager.I.GetMsg( idx2 ), new UnityEngine.Vector2(0.0f, 0.03f) );
				m_Font[(int)E_FONT.LOW_COST_MATCHING_BATTLE_BUTTON].PlayColorAnim(
					from_color,
					from_color,
					to_color,
					MenuBehaviour.MENU_ALL_MOVE_TIME, false);
				break;

			case E_STATE.MATCHING_MAIN_2_BATTLE_SELECT:
			case E_STATE.MATCHING_MAIN_2_CONFIRMATION:
				{
					// Leaving the match-button screen fades both buttons and their labels over the
					// slide length, while Update slides the root out.
					int Time = MenuBehaviour.MENU_ALL_MOVE_TIME;

					m_MoveCount = 0;
					m_bModeEnd = false;

					UnityEngine.Color from_col_ = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);
					UnityEngine.Color to_col_ = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);

					E_UI[] ui_table = new E_UI[]{
						E_UI.NORMAL_MATCHING_BATTLE_BUTTON,
						E_UI.LOW_COST_MATCHING_BATTLE_BUTTON
					};

					// ﾌｪｰﾄﾞｱｳﾄ.
					for( int i = 0; i < ui_table.Length; i++ ){
						m_UI[(int)ui_table[i]].m_ColorAnim.PlayAnim(from_col_, from_col_, to_col_, Time, false);
					}

					m_Font[(int)E_FONT.NORMAL_MATCHING_BATTLE_BUTTON].PlayColorAnim(from_col_, from_col_, to_col_, Time, false);
					m_Font[(int)E_FONT.LOW_COST_MATCHING_BATTLE_BUTTON].PlayColorAnim(from_col_, from_col_, to_col_, Time, false);
				}
				break;
		}
	}

	// すべてを非ｱｸﾃｨﾌﾞにする.
	private void BattleSelectAllDisable()
	{
		for( int i = 0; i < m_UI.Length; i++ )
		{
			// Stops each animation before hiding it, so an unfinished fade cannot change alpha
			// when the sprite is shown again. Texts are cleared so each entry state starts blank.
			m_UI[i].m_ColorAnim.StopAnim = true;
			m_UI[i].m_GameObject.SetActive(false);
		}
		for( int i = 0; i < m_NumFont.Length; i++ )
		{
			m_NumFont[i].ReleaseText();
		}
		for( int i = 0; i < m_Font.Length; i++ )
		{
			m_Font[i].ReleaseText();
		}
	}
	
	// ノーマルバトルのStageアイコンのカテゴリを決める.
	private void CalcNormalBattleIconCtg()
	{
		// For each slot: an open stage equal to the current stage is OPEN_CURRENT, one below it is
		// OPEN, one above it is LOCK_01, and a stage that is not open is LOCK_00. Example: current
		// 14 on page 1 makes 11–13 OPEN and 14 OPEN_CURRENT, while 15–20 are LOCK_01 or LOCK_00
		// depending on their open flag.
		int stage_start_no = m_CurrentBattleWorld * NORMAL_BATTLE_WORLD_STAGE_MAX + 1;

		for (int i = 0; i < m_StageIconCtg.Length; i++)
		{
			// ステージ情報を取得する.
			int stage_no = stage_start_no + i;

			bool bNormalStage = true;
			// The current stage comes from the field for the shown category, and bNormalStage
			// tells IsStageOpenFlag which set of stages to check.
			int CurrentStage = GameData.I.m_CurrentNormalBattleStage;
			if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
			{
				bNormalStage = false;
				CurrentStage = GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR);
			}

			// もし開いていれば.
			if (GameData.I.IsStageOpenFlag(stage_no, bNormalStage))
			{
				// 現在のステージなら.
				if ( CurrentStage == stage_no )
				{
					m_StageIconCtg[i] = E_STAGE_ICON_CTG.OPEN_CURRENT;
				}
				// もし現在のステージよりも開いていれば.
				else if( CurrentStage >= stage_no )
				{
					m_StageIconCtg[i] = E_STAGE_ICON_CTG.OPEN;
				}
				// 開いていないなら.
				else
				{
					m_StageIconCtg[i] = E_STAGE_ICON_CTG.LOCK_01;
				}
			}
			// 開いていないなら.
			else
			{
				m_StageIconCtg[i] = E_STAGE_ICON_CTG.LOCK_00;
			}
		}
	}

	// ノーマルバトルのStageアイコンの表示.
	private void NormalBattleStageIconDraw(bool bFast)
	{
		// bFast gives an animation time of 0, which sets everything to full alpha at once (used
		// for page flips and battle returns); otherwise everything fades in over
		// MENU_ALL_MOVE_TIME.
		int ani_time = bFast ? 0 : MenuBehaviour.MENU_ALL_MOVE_TIME;

		UnityEngine.Color from_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f);
		UnityEngine.Color to_col = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);

		// Categories are recomputed first, because the icons, keys and current marker below all
		// depend on them.
		CalcNormalBattleIconCtg();

		m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_GameObject.SetActive(false);
		m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_ColorAnim.StopAnim = true;

		// The area sprite is picked by offsetting the sprite enum by the page index. The boss slot
		// uses the final boss sprite only on the category's last page; the technical list then
		// overrides both with one area sprite and the final boss.
		UnityEngine.Sprite AreaIconSpr = MenuBehaviour.I.GetSprite(MenuBehaviour.E_SPRITE.NORMAL_BATTLE_AREA_1_ICON + m_CurrentBattleWorld);
		UnityEngine.Sprite BossIconSpr = (m_CurrentBattleWorld == NORMAL_BATTLE_WORLD_NUM[(int)m_NormalBattleCtg]-1) ? MenuBehaviour.I.GetSprite(MenuBehaviour.E_SPRITE.NORMAL_BATTLE_BOSS_2_ICON)
			: MenuBehaviour.I.GetSprite(MenuBehaviour.E_SPRITE.NORMAL_BATTLE_BOSS_1_ICON);
		UnityEngine.Sprite LockIconSpr = MenuBehaviour.I.GetSprite(MenuBehaviour.E_SPRITE.NORMAL_BATTLE_BLACK_ICON);
		UnityEngine.Sprite KeyIconSpr = MenuBehaviour.I.GetSprite(MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_1_ICON);
		UnityEngine.Sprite KeyIconSpr2 = MenuBehaviour.I.GetSprite(MenuBehaviour.E_SPRITE.NORMAL_BATTLE_KEY_2_ICON);

		// Layout is two rows of five, starting at (−2.80, 0.88) with a 1.4 step in x. For example,
		// slot 7 is in row 2 at x = −2.80 + 2 * 1.4 = 0.0 and y = 0.88 − 1.6 = −0.72.
		UnityEngine.Vector3 UIPos = new UnityEngine.Vector3(-2.80f, 0.88f, 0.0f);
		UnityEngine.Vector3 FontPos = UIPos;
		UnityEngine.Vector2 UIMove = new UnityEngine.Vector2(1.4f, -1.6f);


		//テクニカルパターン.
		if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
		{
			//リストバトルの表示アイコン.
			AreaIconSpr = MenuBehaviour.I.GetSprite(MenuBehaviour.E_SPRITE.TECHNICAL_BATTLE_AREA_ICON_01);
			
			// 敵もボス２に固定.
			BossIconSpr = MenuBehaviour.I.GetSprite(MenuBehaviour.E_SPRITE.NORMAL_BATTLE_BOSS_2_ICON);
		}

		//クエスト名などの表示.
		m_Font[(int)E_FONT.WORLD_NAME].SetParent(m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject);
		if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.NORMAL_1)
		{
			//ノーマル.
			m_Font[(int)E_FONT.WORLD_NAME].SetText(
				CmnMsgManager.I.GetMsg(24 + m_CurrentBattleWorld),//ノーマルバトルから始まっているため.
				new UnityEngine.Vector2(0, 1.97f));
		}
		else if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
		{
			//テクニカル.
			int baseT = 165;

			m_Font[(int)E_FONT.WORLD_NAME].SetText(
				CmnMsgManager.I.GetMsg(baseT),//テクニカルバトルから始まっているため.
				new UnityEngine.Vector2(0, 1.97f));
		}

		//フェード.
		if (ani_time <= 0)
		{
			m_Font[(int)E_FONT.WORLD_NAME].SetAlpha(1.0f);
		}
		else
		{
			m_Font[(int)E_FONT.WORLD_NAME].SetAlpha(0.0f);
			m_Font[(int)E_FONT.WORLD_NAME].PlayColorAnim(
				from_col,
				from_col,
				to_col,
				MenuBehaviour.MENU_ALL_MOVE_TIME, false);
		}
		int stage_start_no = m_CurrentBattleWorld * NORMAL_BATTLE_WORLD_STAGE_MAX + 1;

		for (int i = 0; i < NORMAL_BATTLE_WORLD_STAGE_MAX; i++)
		{
			// ステージ情報を取得する.
			int stage_no = stage_start_no + i;

			// At slot 5 the x position resets to the row start and y moves down one row.
			if (i == NORMAL_BATTLE_WORLD_STAGE_MAX / 2)
			{
				UIPos.x = FontPos.x;
				UIPos.y += UIMove.y;
			}

			bool bKeyActive = false;


			// Icons, bars, keys and numbers are all reparented under the window, so they move and
			// fade with it. Each icon's animation is stopped before it is set up again.
			m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].m_GameObject.transform.parent = m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject.transform;
			m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].m_GameObject.SetActive(true);
			m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].m_ColorAnim.StopAnim = true;
			m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].SetPos(UIPos);

			//テクニカルはボス以外に下のバーを表示.
			if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1
				&& i < NORMAL_BATTLE_WORLD_STAGE_MAX - 1)
			{
				m_UI[(int)E_UI.TECHNICAL_BATTLE_AREA_ICON_01_01 + i].m_GameObject.transform.parent = m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject.transform;
				m_UI[(int)E_UI.TECHNICAL_BATTLE_AREA_ICON_01_01 + i].m_GameObject.SetActive(true);
				m_UI[(int)E_UI.TECHNICAL_BATTLE_AREA_ICON_01_01 + i].m_ColorAnim.StopAnim = true;
				m_UI[(int)E_UI.TECHNICAL_BATTLE_AREA_ICON_01_01 + i].SetPos(UIPos);
			}

			//カギ.
			m_UI[(int)E_UI.NORMAL_BATTLE_KEY_ICON_01 + i].m_GameObject.transform.parent = m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject.transform;
			m_UI[(int)E_UI.NORMAL_BATTLE_KEY_ICON_01 + i].m_GameObject.SetActive(false);
			m_UI[(int)E_UI.NORMAL_BATTLE_KEY_ICON_01 + i].m_ColorAnim.StopAnim = true;
			m_UI[(int)E_UI.NORMAL_BATTLE_KEY_ICON_01 + i].SetPos(UIPos);


			//ステージナンバー
			m_NumFont[(int)E_NUM_FONT.STAGE_01 + i].SetParent(m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject);
			// The stage number is formatted as two digits and placed 0.7 below its icon, nudged
			// 0.02 to the left.
			m_NumFont[(int) E_NUM_FONT.STAGE_01+i].SetText(Number.ConvString(stage_no, false, 2,false, new UnityEngine.Color(255, 255, 255, 128)),
				new UnityEngine.Vector2(UIPos.x - 0.02f, UIPos.y - 0.7f));	// 色の補正.
			if(ani_time <= 0)
			{
				m_NumFont[(int)E_NUM_FONT.STAGE_01 + i].SetAlpha(1.0f);
			}
			else
			{
				m_NumFont[(int)E_NUM_FONT.STAGE_01 + i].SetAlpha(0.0f);
				m_NumFont[(int)E_NUM_FONT.STAGE_01 + i].PlayColorAnim(
					from_col,
					from_col,
					to_col,
					ani_time, false);
			}



			// Slot 9 is the boss. It always keeps the boss sprite, shows the second key sprite
			// when LOCK_00, and never takes the black icon. Other slots show the black icon for
			// LOCK_01; otherwise they show the area sprite plus a key when LOCK_00.
			if( i == NORMAL_BATTLE_WORLD_STAGE_MAX - 1 ){

				// ボス戦.
				m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].SetSprite( BossIconSpr );
				if( m_StageIconCtg[i] == E_STAGE_ICON_CTG.LOCK_00 )
				{
					m_UI[(int)E_UI.NORMAL_BATTLE_KEY_ICON_01 + i].SetSprite( KeyIconSpr2 );
					bKeyActive = true;
				}
				else
				if (m_StageIconCtg[i] == E_STAGE_ICON_CTG.OPEN_CURRENT)
				{
					m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_GameObject.transform.parent = m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject.transform;
					m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_GameObject.SetActive(true);
					m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].SetPos(UIPos);
					// The marker stays at alpha 0 here. Its pulse is started either at the end of
					// this method (fast path) or by Update after the slide-in.
					m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].SetAlpha(0.0f);
				}
			}else
			// 現在のクリア階なので.
			if( m_StageIconCtg[i] == E_STAGE_ICON_CTG.LOCK_01 )
			{
				m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].SetSprite( LockIconSpr );
			}
			else{

				m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].SetSprite( AreaIconSpr );

				if( m_StageIconCtg[i] == E_STAGE_ICON_CTG.LOCK_00 )
				{
					m_UI[(int)E_UI.NORMAL_BATTLE_KEY_ICON_01 + i].SetSprite( KeyIconSpr );
					bKeyActive = true;
				}
				else
				if (m_StageIconCtg[i] == E_STAGE_ICON_CTG.OPEN_CURRENT)
				{
					m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_GameObject.transform.parent = m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject.transform;
					m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_GameObject.SetActive(true);
					m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].SetPos(UIPos);
					m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].SetAlpha(0.0f);
				}
			}


			// Keys start hidden each redraw and are shown only for LOCK_00 slots, fading with the
			// icons.
			if (bKeyActive)
			{
				m_UI[(int)E_UI.NORMAL_BATTLE_KEY_ICON_01 + i].m_GameObject.SetActive(true);

				if (ani_time <= 0)
				{
					m_UI[(int)E_UI.NORMAL_BATTLE_KEY_ICON_01 + i].SetAlpha(1.0f);
				}
				else
				{
					m_UI[(int)E_UI.NORMAL_BATTLE_KEY_ICON_01 + i].m_ColorAnim.PlayAnim(from_col, from_col, to_col, ani_time, false);
				}
			}

			if( ani_time <= 0 )
			{
				m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].SetAlpha(1.0f);
				//テクニカルはボス以外に下のバーを表示.
				
				if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1
					&& i < NORMAL_BATTLE_WORLD_STAGE_MAX - 1)
				{
					m_UI[(int)E_UI.TECHNICAL_BATTLE_AREA_ICON_01_01 + i].SetAlpha(1.0f);
					// On technical pages, slots 0–8 are tinted with the page colour. The animated
					// path below ramps alpha from 0 to 1 in that same tint instead of from white.
					m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].SetColor( TECHNICAL_BATTLE_COL[ m_CurrentBattleWorld ] );
				}
			}
			else
			{
				if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1
					&& i < NORMAL_BATTLE_WORLD_STAGE_MAX - 1)
				{
					m_UI[(int)E_UI.TECHNICAL_BATTLE_AREA_ICON_01_01 + i].m_ColorAnim.PlayAnim(from_col, from_col, to_col, ani_time, false);
					UnityEngine.Color fc = TECHNICAL_BATTLE_COL[m_CurrentBattleWorld];
					fc.a = from_col.a;
					UnityEngine.Color tc = TECHNICAL_BATTLE_COL[m_CurrentBattleWorld];
					tc.a = to_col.a;

					m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].m_ColorAnim.PlayAnim(
						fc,
						fc,
						tc,
						ani_time, false);
				}else{
					m_UI[(int)E_UI.NORMAL_BATTLE_AREA_ICON_01 + i].m_ColorAnim.PlayAnim(
						from_col,
						from_col,
						to_col,
						ani_time, false);
				}
			}

			UIPos.x += UIMove.x;
		}

		//リストページ.
		m_UI[(int)E_UI.LIST_PAGE_L].m_GameObject.transform.parent = m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject.transform;
		// Page arrows sit at ±4.06 inside the window. The left one appears only past page 0 and
		// the right one is hidden on the last page; for the technical list that is page 2.
		m_UI[(int)E_UI.LIST_PAGE_L].SetPos(new UnityEngine.Vector3(-4.06f, 0.0f, 0.0f));

		m_UI[(int)E_UI.LIST_PAGE_R].m_GameObject.transform.parent = m_UI[(int)E_UI.NORMAL_BATTLE_WINDOW].m_GameObject.transform;
		m_UI[(int)E_UI.LIST_PAGE_R].SetPos(new UnityEngine.Vector3(4.06f, 0.0f, 0.0f));
		if( m_CurrentBattleWorld > 0 ){
			m_UI[(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive(true);

			if( ani_time <= 0 )
			{
				m_UI[(int)E_UI.LIST_PAGE_L].SetAlpha(1.0f);
			}
			else
			{
				m_UI[(int)E_UI.LIST_PAGE_L].m_ColorAnim.PlayAnim(
					from_col,
					from_col,
					to_col,
					ani_time, false);
			}
		}else
		{
			m_UI[(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive(false);
		}

		if( m_CurrentBattleWorld == NORMAL_BATTLE_WORLD_NUM[(int)m_NormalBattleCtg]-1 )
		{
			m_UI[(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive(false);
		}else
		{
			m_UI[(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive(true);

			if( ani_time <= 0 )
			{
				m_UI[(int)E_UI.LIST_PAGE_R].SetAlpha(1.0f);
			}
			else
			{
				m_UI[(int)E_UI.LIST_PAGE_R].m_ColorAnim.PlayAnim(
					from_col,
					from_col,
					to_col,
					ani_time, false);
			}
		}

		//アニメ更新ではないなら
		//(現在階の横バーと,現在階のタイトルの色を）
		//更新する.
		if (ani_time <= 0)
		{
			// The fast path has no slide-in or SetMove fade to finish the job, so it starts the
			// marker pulse here and sets the title-bar tint for the newly shown page.
			if (m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_GameObject.activeInHierarchy)
			{
				m_UI[(int)E_UI.NORMAL_BATTLE_CURRENT_ICON].m_ColorAnim.PlayAnim(
					new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f),
					new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.0f),
					new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.6f),
					30,
					true);
			}

			m_UI[(int)E_UI.NORMAL_BATTLE_TITLE_BG].m_ColorAnim.StopAnim = true;
			if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.NORMAL_1)
			{
				m_UI[(int)E_UI.NORMAL_BATTLE_TITLE_BG].SetColor(BATTLE_TITLE_BG_COL[m_CurrentBattleWorld]);
			}
			else if (m_NormalBattleCtg == E_NORMAL_BATTLE_CTG.TECHNICAL_1)
			{
				m_UI[(int)E_UI.NORMAL_BATTLE_TITLE_BG].SetColor(TECHNICAL_BATTLE_COL[m_CurrentBattleWorld]);
			}
		}
	}
}
