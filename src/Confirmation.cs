/*
 * Runs the pre-battle confirmation screen, which shows the player's party (list index 0) against
 * the opponent's (index 1) and lets the player page through saved parties, rearrange them, inspect
 * units and start the battle. The constructor builds every sprite and font once. InMenuTop then
 * calls SetMove, which does the entry work for a state, and Update advances that state each frame
 * from m_MoveCount and touch edges. The owner polls IsBattleStart, IsEnd and
 * IsVisualDictionaryStart to learn how the screen was left. The unit lists and the exist/blank
 * slot lists are shared state: MenuCommon.SetFormationDraw rebuilds them, and the touch code, the
 * cost code and the rule checks read them. For technical battles, SetLimitedBattleParam reads
 * limits from the opponent's JSON, and MyPartyCostCheck followed by LimitedBattleParamCheck decide
 * m_bLimitedOk, which gates the VS button.
 */
using UnityLib;

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds its own sprites, fonts and touch state, and reads and writes party data through GameData.
/// It has no MonoBehaviour of its own, so its owner must call Update once per frame.
/// </summary>
public class Confirmation {
	/// <summary>
	/// Each list is filled by MenuCommon.SetFormationDraw in card order. For the player side, entry
	/// i is the unit id shown on card i, so the touch, cost and rule code can all index it by card
	/// number.
	/// </summary>
	public List<int>[] m_UnitList = new List<int>[2]; // 0番目は自分、1番目は相手
	/// <summary>
	/// Runs parallel to m_UnitList: the same side and index give the skill level of that unit. It
	/// is read only when a unit's info screen is opened.
	/// </summary>
	private List<int>[] m_UnitSkillLvList = new List<int>[2]; // 0番目は自分、1番目は相手
	/// <summary>
	/// Read by Update to pick the per-frame step. SetMove assigns it before doing the entry work
	/// for that state, while short waits and ends of animations set it directly.
	/// </summary>
	private E_STATE m_State;

	private LibSprite[] m_UI;

	private libFontDraw[] m_Font;
	private libFontDraw[] m_NumFont;

	private GameObject m_GameObject;

	private GameObject m_PartyObject;

	/// <summary>
	/// Set only by BattleStartExec and reset on each entry in SetMove. The owner polls it through
	/// IsBattleStart.
	/// </summary>
	private bool m_bBattleStart;

	/// <summary>
	/// Frame counter for whichever animation is running. It is reset by SetMove and on drag
	/// release, then compared with MENU_ALL_MOVE_TIME, PARTY_ALL_MOVE_TIME or 5 depending on the
	/// state.
	/// </summary>
	private int m_MoveCount;
	/// <summary>
	/// Becomes true only when the slide-out toward battle select finishes, and is polled through
	/// IsEnd.
	/// </summary>
	private bool m_bModeEnd;

	/// <summary>
	/// Party slot number of the player card that was tapped, either an occupied slot or a blank
	/// one. It is set just before the switch to the visual dictionary.
	/// </summary>
	public int m_PlayerFormationChangeCurrentNo;

	private bool m_bVisualDictionaryStart;
	/// <summary>
	/// Reset to 0 on each entry through SetMove and not otherwise changed here.
	/// </summary>
	public int m_ZukanPageNo;
	/// <summary>
	/// True only when the tapped card holds a unit and the party has more than one unit, so the
	/// last unit can't be taken out from the dictionary.
	/// </summary>
	public bool m_bZukanHazusuButton;
	/// <summary>
	/// Cost still free for the player's party, recomputed by CalcRemainCost. Tapping an occupied
	/// card raises it by that unit's rarity, so the next screen sees the cost as already freed.
	/// </summary>
	public int m_NowPartyRemainCost;

	private bool m_bTouchStart;
	/// <summary>
	/// Index into the spriteList built in Update, captured on the frame the press starts. -1 means
	/// no press has been recorded yet.
	/// </summary>
	private int m_TouchButtonNo = -1;
	/// <summary>
	/// Number of frames a unit card has been held. Reaching MenuBehaviour.UNIT_LONG_TOUCH_TIME
	/// opens unit info.
	/// </summary>
	private int m_UnitLongTouchCount;
	/// <summary>
	/// Unit id under the current press, or -1. The hold branch runs only when this is not -1, so
	/// blank cards can't be long-pressed or dragged.
	/// </summary>
	private int m_TouchUnitId = -1;
	private int m_TouchUnitSkillLv = 1;
	/// <summary>
	/// True when the press began on a player card and editing is allowed in this mode. This selects
	/// the drag and dictionary paths over the plain long-press path.
	/// </summary>
	private bool m_bTouchPlayerParty;
	private bool m_bFormationDragMode;

	/// <summary>
	/// Home position of the dragged card. After a swap or move it is replaced by the target card's
	/// old position, so the return animation lands the card on its new spot.
	/// </summary>
	private Vector3 m_FormationUnitPos = Vector3.zero;
	/// <summary>
	/// Position of the dragged card at the moment of release, used as the start point of the
	/// CONFIRMATION_DRAG_RETURN animation.
	/// </summary>
	private Vector3 m_FormationDragEndPos = Vector3.zero;
	/// <summary>
	/// Card index of the dragged player card, within 0 to Unit.ROW_MAX*2-1, or -1 when nothing is
	/// being dragged.
	/// </summary>
	private int m_FormationUnitIndex = -1;
	/// <summary>
	/// Party slot numbers of the occupied player cards, in card order. Blank cards come after them,
	/// so card i maps to exist[i] when i &lt; exist.Count and otherwise to blank[i - exist.Count].
	/// </summary>
	private List<int> m_PlayerFormationExistList = new List<int>();
	private List<int> m_PlayerFormationBlankList = new List<int>();
	/// <summary>
	/// Card currently under the dragged card: -1 for none, SetFormation.UNIT_DUST_BOX_INDEX for the
	/// removal icon, and otherwise a player card index.
	/// </summary>
	private int m_FormationMoveCardIndex = -1;

	/// <summary>
	/// Copy of the saved parties taken when the screen is entered from battle select.
	/// IsSavePartyChange compares against it to decide whether to write the current party number
	/// and save.
	/// </summary>
	private GameData.SaveParty[] m_BeforeSaveParty;
	private int m_MatchingSavePartyNo;

	/// <summary>
	/// Battle limits read from the opponent's JSON. -1 or NONE in a field means the matching check
	/// is skipped.
	/// </summary>
	private class LimitedBattleParam {
		public LimitedBattleParam() {
			PartyNum = -1;
			Attr = E_LIMITED_ATTR.NONE;
			Rare = -1;
			// RareSign and CostSign default to EQUAL, but a check runs only once its value is set.
			RareSign = E_LIMITED_SIGN.EQUAL;
			Cost = -1;
			CostSign = E_LIMITED_SIGN.EQUAL;
			Type = E_LIMITED_UNIT_TYPE.NONE;
			Form = E_LIMITED_FORM.NONE;
            SkillForbidden = false;
            Turn = -1;
            // 0 is kept when the JSON has no TitleId or InfoId, and those values go straight to
            // the rule dialogs.
            RuleTitleId = RuleInfoId = 0;
		}

		public int PartyNum { get; set; }
		public E_LIMITED_ATTR Attr { get; set; }
		public int Rare { get; set; }
		public E_LIMITED_SIGN RareSign { get; set; }
		public int Cost { get; set; }
		public E_LIMITED_SIGN CostSign { get; set; }
		public E_LIMITED_UNIT_TYPE Type { get; set; }
		public E_LIMITED_FORM Form { get; set; }
        public bool SkillForbidden { get; set; }
        public int Turn { get; set; }
        public int RuleTitleId { get; set; }
        public int RuleInfoId { get; set; }
    }
	/// <summary>
	/// Replaced with a fresh instance on each SetLimitedBattleParam call, so limits from a previous
	/// opponent don't carry over.
	/// </summary>
	private LimitedBattleParam m_LimitedBattleParam;
	/// <summary>
	/// Result of MyPartyCostCheck and, in technical battles, of LimitedBattleParamCheck. The VS
	/// button starts a battle only while this is true, in every battle mode.
	/// </summary>
	private bool m_bLimitedOk;

	private enum E_FONT
	{
		ENEMY_NAME = 0,	// 敵名

		MAX
	};

	/// <summary>
	/// Order must match the eSprite, sortingLayerNames and sortingOrders arrays in the constructor,
	/// because that loop indexes all three by the enum value up to MAX.
	/// </summary>
	public enum E_UI
	{
		NONE = -1,

		ATTR_LIST = 0,	// 属性

		LIST_PAGE_L,	// 左のページマーク
		LIST_PAGE_R,	// 右のページマーク
		
		PARTY_NUM_BASE,		// 編成No
		PARTY_STRING,

		VS_BUTTON_00,	// 通常
		VS_BUTTON_01,	// 戦績特別

		VS_PLAYER,	// VS自分
		VS_ENEMY,	// VS先方

		PARTY_HAZUSU_ICON,	// 「はずす」マーク
		FORMATION_CHANGE_UNIT_ICON,	// 編成変更時専用ユニットアイコン
		PARTY_COST_BASE,	// コスト表記ベース
		LIMITED_BUTTON,	// リミテッドボタン

		MAX
	};

	/// <summary>
	/// Order matches the number-font arrays in the constructor. PARTY_NO shows the party number,
	/// COST_BUNBO shows PARTY_COST_MAX and COST_BUNSHI shows the cost in use.
	/// </summary>
	private enum E_NUM_FONT
	{
		PARTY_NO = 0,
		COST_BUNBO,
		COST_BUNSHI,

		MAX
	};
	/// <summary>
	/// Filled from the JSON "Attr" string. Each _ONLY value allows just the listed attributes,
	/// while ALL_ATTR requires at least one unit of each of the three.
	/// </summary>
	private enum E_LIMITED_ATTR
	{
		NONE = -1,

		RED_ONLY = 0,
		GREEN_ONLY,
		BLUE_ONLY,
		RED_GREEN_ONLY,
		GREEN_BLUE_ONLY,
		BLUE_RED_ONLY,

		ALL_ATTR,
	};
	/// <summary>
	/// For rarity, EQUAL needs an exact match, UP needs at least the limit and DOWN needs at most
	/// the limit.
	/// </summary>
	private enum E_LIMITED_SIGN
	{
		EQUAL = 0,
		UP,
		DOWN,
	}
	/// <summary>
	/// Filled from the JSON "Type" string and checked against Param.Ctg in the same way as the
	/// attribute limit.
	/// </summary>
	private enum E_LIMITED_UNIT_TYPE
	{
		NONE = -1,

		SHORT_ONLY = 0,
		MIDDLE_ONLY,
		LONG_ONLY,
		S_M_ONLY,
		M_L_ONLY,
		S_L_ONLY,

		ALL
	};
	/// <summary>
	/// ALL_FRONT accepts only even party slot numbers and ALL_BACK only odd ones (see
	/// LimitedBattleParamCheck).
	/// </summary>
	private enum E_LIMITED_FORM
	{
		NONE = -1,

		ALL_FRONT = 0,
		ALL_BACK,
	};
	/// <summary>
	/// Party paging is done in two steps: an _00 state slides the old party out, then an _01 state
	/// reloads the party and slides it in from the other side.
	/// </summary>
	private enum E_STATE
	{
		NONE = 0,
		
		BATTLE_SELECT_2_CONFIRMATION,
		CONFIRMATION_MAIN,
		CONFIRMATION_2_BATTLE_SELECT,
		CONFIRMATION_CHANGE_PARTY_L_00,
		CONFIRMATION_CHANGE_PARTY_L_01,
		CONFIRMATION_CHANGE_PARTY_R_00,
		CONFIRMATION_CHANGE_PARTY_R_01,
		CONFIRMATION_UNIT_INFO,
		CONFIRMATION_2_VISUAL_DICTIONARY,
		VISUAL_DICTIONARY_2_CONFIRMATION,
		CONFIRMATION_DRAG_RETURN,
		TECHNICAL_RULE_DIALOG,
        TECHNICAL_START_RULE_DIALOG,
        TUTORIAL_FIRST_BATTLE_00_CONFIRMATION_DIALOG,
        TUTORIAL_FIRST_BATTLE_00_CONFIRMATION_MAIN,
    }
	
	/// <summary>
	/// Needs MenuBehaviour to exist already, because it parents objects under it and takes sprites
	/// and fonts from it. Everything is created hidden until InMenuTop runs.
	/// </summary>
	public Confirmation()
	{
		// ゲームオブジェクト
		m_GameObject = new GameObject( "Confirmation" );
		// Parented under the menu so the whole screen can slide by moving this transform. It stays
		// inactive, which also stops Update, until SetMove activates it.
		m_GameObject.transform.parent = MenuBehaviour.I.gameObject.transform;
		m_GameObject.SetActive( false );

		// Player cards are later parented here so that paging through parties moves only the
		// player's side.
		m_PartyObject = new GameObject( "Party" );
		m_PartyObject.transform.parent = m_GameObject.transform;
		m_PartyObject.SetActive( true );

		// 表示物
		MenuBehaviour.E_SPRITE[] eSprite = new MenuBehaviour.E_SPRITE[]{
			MenuBehaviour.E_SPRITE.ATTR_LIST,	// 属性

			MenuBehaviour.E_SPRITE.LIST_PAGE_L,	// 左のページマーク
			MenuBehaviour.E_SPRITE.LIST_PAGE_R,	// 右のページマーク

			MenuBehaviour.E_SPRITE.PARTY_NUM_BASE,	// 編成No
			MenuBehaviour.E_SPRITE.PARTY_STRING,	// "編成" 文字

			MenuBehaviour.E_SPRITE.VS_BUTTON_00,	// 通常
			MenuBehaviour.E_SPRITE.VS_BUTTON_01,	// 戦績特別

			MenuBehaviour.E_SPRITE.VS_PLAYER,	// VS自分
			MenuBehaviour.E_SPRITE.VS_ENEMY,	// VS先方
			
			MenuBehaviour.E_SPRITE.FORMATION_HAZUSU_ICON,	// 「はずす」アイコン
			MenuBehaviour.E_SPRITE.FORMATION_CHANGE_ICON,	// 「差し替え中」アイコン
			
			MenuBehaviour.E_SPRITE.PARTY_COST_BASE,	// 編成コスト表記ベース

			MenuBehaviour.E_SPRITE.LIMITED_BUTTON,	// リミテッドボタン
		};
		// Parallel to eSprite, one entry per E_UI value in enum order.
		string[] sortingLayerNames = new string[]{
			"UiFore",	// 属性

			"UiFore",	// 左のページマーク
			"UiFore",	// 右のページマーク

			"UiBack",	// 編成No
			"UiBack",	// "編成" 文字

			"UiFore",	// 通常
			"UiFore",	// 戦績特別

			"UiFore",	// VS自分
			"UiFore",	// VS先方

			"UiFore",	// 「はずす」アイコン
			"UiFore",	// 「差し替え中」アイコン
			
			"UiFore",	// 編成コスト表記ベース

			"UiFore",	// リミテッドボタン
		};
		// Parallel to eSprite as well. Within a layer, higher values draw on top, so VS_BUTTON_01
		// (110) covers VS_BUTTON_00 (100) at the same position.
		int[] sortingOrders = new int[]{
			100,	// 属性

			100,	// 左のページマーク
			100,	// 右のページマーク

			10,	// 編成No
			20,	// "編成" 文字

			100,	// 通常
			110,	// 戦績特別

			100,	// VS自分
			100,	// VS先方

			100,	// 「はずす」アイコン
			100,	// 「差し替え中」アイコン

			100,	// 編成コスト表記ベース

			100,	// リミテッドボタン
		};
		int uiNum = (int)E_UI.MAX;
		m_UI = new LibSprite[uiNum];
		// Builds one sprite per E_UI value, reading all three arrays at the same index.
		for(int i=0;i<uiNum;i++)
		{
			// プレイヤー側のマークは親を変える (SortingOrder:31以下だと野球盤におされるから)
			if( i == (int)E_UI.VS_PLAYER ||
			    i == (int)E_UI.VS_ENEMY )
			{
				// Because these marks sit outside m_GameObject, they don't slide with the screen
				// and aren't hidden with it, which is why the exit path and CallbackUnitInfo
				// toggle them by hand.
				m_UI[i] = new LibSprite( MenuBehaviour.I.GetSprite(eSprite[i]), MenuBehaviour.I.gameObject, "ui" + i );
			}
			else
			{
				m_UI[i] = new LibSprite( MenuBehaviour.I.GetSprite(eSprite[i]), m_GameObject, "ui" + i );
			}
			// Every sprite starts hidden. SetMove and the drag code turn on only the ones each
			// state needs.
			m_UI[i].m_GameObject.SetActive(false);
			m_UI[i].SetSortingLayerName( sortingLayerNames[i] );
			m_UI[i].SetSortingOrder( sortingOrders[i] );
		}

		// 表示物
		string[] fontSortingLayerNames = new string[]{
			"UiFore",	// 敵名
		};
		int[] fontSortingOrders = new int[]{
			0,	// 敵名
		};
		int[] fontTextMax = new int[]{
			12,	// 敵名
		};
		libFontDraw.E_ALIGN[] fontAlign = new libFontDraw.E_ALIGN[]
		{
			libFontDraw.E_ALIGN.CENTER,	// 敵名
		};
		libFontDraw.E_VALIGN[] fontVAlign = new libFontDraw.E_VALIGN[]
		{
			libFontDraw.E_VALIGN.MIDDLE,	// 敵名
		};
		int fontNum = (int)E_FONT.MAX;
		m_Font = new libFontDraw[fontNum];
		for( int i=0;i<fontNum;i++ )
		{
			// The enemy name font is also parented to the menu object rather than this screen's
			// root, so the exit path releases its text and CallbackUnitInfo hides it explicitly.
			m_Font[i] = new libFontDraw( "font" + i, fontTextMax[i], LibFontDic.GetFontDic(LibFontDic.E_FONT_DIC_CTG.FONT_32_0), MenuBehaviour.I.gameObject, true );
			m_Font[i].SetSortingLayerName( fontSortingLayerNames[i] );
			m_Font[i].SetSortingOrder( fontSortingOrders[i] );
			m_Font[i].ALIGN = fontAlign[i];
			m_Font[i].VALIGN = fontVAlign[i];
			// Takes the margin from index 0 of DEF_MERGIN, while the number fonts below index it
			// by their font category.
			m_Font[i].SetMergin( LibFontDic.DEF_MERGIN[0] );	// 32用
			m_Font[i].AddColorAnim();
		}

		// 表示物(数字)
		LibFontDic.E_FONT_DIC_CTG[] numFontCtg = new LibFontDic.E_FONT_DIC_CTG[] {
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,
		};
		int[] numFontTextMax = new int[] {
			3,
			3,
			3,
		};
		string[] numFontSortingLayerNames = new string[]{
			"UiBack",
			"UiFore",
			"UiFore",
		};
		int[] numFontSortingOrders = new int[]{
			20,
			110,
			110,
		};
		int numFontNum = (int)E_NUM_FONT.MAX;
		m_NumFont = new libFontDraw[numFontNum];
		for(int i=0;i<numFontNum;i++)
		{
			// Number fonts live under the root object, so they slide and hide with the screen.
			m_NumFont[i] = new libFontDraw( "num_" + i, numFontTextMax[i], LibFontDic.GetFontDic(numFontCtg[i]), m_GameObject, false );
			m_NumFont[i].SetSortingLayerName( numFontSortingLayerNames[i] );
			m_NumFont[i].SetSortingOrder( numFontSortingOrders[i] );
			m_NumFont[i].SetMergin( LibFontDic.DEF_MERGIN[(int)numFontCtg[i]] );	// フォントに応じた値を入れる
			m_NumFont[i].AddColorAnim();
		}
		// The cost in use is right-aligned at x 4.62 and the maximum left-aligned at x 4.96, so
		// the two numbers meet from both sides of the cost base.
		m_NumFont[(int)E_NUM_FONT.PARTY_NO].ALIGN = libFontDraw.E_ALIGN.LEFT;
		m_NumFont[(int)E_NUM_FONT.PARTY_NO].VALIGN = libFontDraw.E_VALIGN.MIDDLE;
		m_NumFont[(int)E_NUM_FONT.COST_BUNBO].ALIGN = libFontDraw.E_ALIGN.LEFT;
		m_NumFont[(int)E_NUM_FONT.COST_BUNBO].VALIGN = libFontDraw.E_VALIGN.MIDDLE;
		m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].ALIGN = libFontDraw.E_ALIGN.RIGHT;
		m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].VALIGN = libFontDraw.E_VALIGN.MIDDLE;

		// ユニット
		for (int i = 0; i < m_UnitList.Length; i++)
		{
			// One list per side, index 0 for the player and 1 for the opponent, matching
			// m_UnitSkillLvList.
			m_UnitList[i] = new List<int>();
			m_UnitList[i].Clear();
		}
		for (int i = 0; i < m_UnitSkillLvList.Length; i++)
		{
			m_UnitSkillLvList[i] = new List<int>();
			m_UnitSkillLvList[i].Clear();
		}
		m_PlayerFormationExistList.Clear();
		m_PlayerFormationBlankList.Clear();

		// その他
		m_State = E_STATE.NONE;
		m_MoveCount = 0;
		m_bModeEnd = false;
		m_bBattleStart = false;

		// Preallocated to PARTY_SAVE_MAX entries so GameData.GetSaveParty can fill it by reference
		// on entry.
		m_BeforeSaveParty = new GameData.SaveParty[GameData.PARTY_SAVE_MAX];
		for (int i = 0; i < m_BeforeSaveParty.Length; i++)
		{
			m_BeforeSaveParty[i] = new GameData.SaveParty();
		}
		m_MatchingSavePartyNo = 0;

		m_bTouchStart = false;
		m_TouchButtonNo = -1;

		m_UnitLongTouchCount = 0;
		m_TouchUnitId = -1;
		m_TouchUnitSkillLv = 1;

		m_bTouchPlayerParty = false;
		m_FormationUnitPos = Vector3.zero;
		m_FormationDragEndPos = Vector3.zero;
		m_bFormationDragMode = false;

		m_FormationMoveCardIndex = -1;
		m_FormationUnitIndex = -1;
		m_bFormationDragMode = false;

		// Leaves m_bLimitedOk false until the first party check runs.
		LimitedBattleParamInit();
	}

	// ----------------------------------------------------------
	// func
	// ----------------------------------------------------------
	~Confirmation()
	{
		m_BeforeSaveParty = null;
		m_NumFont = null;
		m_Font = null;
		m_UI = null;
		m_UnitList = null;
		m_UnitSkillLvList = null;
		m_PartyObject = null;
		m_GameObject = null;
	}

	/// <summary>
	/// Does nothing while the root object is inactive. That is how leaving the screen
	/// (m_GameObject.SetActive(false)) stops all input and animation handling.
	/// </summary>
	public void Update()
	{
		if( m_GameObject.activeInHierarchy )
		{
			switch( m_State )
			{
				// Slides the screen in from MENU_ALL_MOVE_X to 0. The counter is incremented
				// first, so frames 1 to MENU_ALL_MOVE_TIME-1 ease in, and the frame where it
				// reaches the limit leaves _x at 0 and lands exactly.
				case E_STATE.BATTLE_SELECT_2_CONFIRMATION:
                case E_STATE.VISUAL_DICTIONARY_2_CONFIRMATION:
                    {
                        m_MoveCount++;

                        float _x = 0f;
                        if (m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME)
                        {
                            _x = libMath.SlowdownFloat(MenuBehaviour.MENU_ALL_MOVE_X, 0f, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME);
                        }
                        else
                        {
                            // At tutorial step 2 the screen first shows the tutorial dialog
                            // instead of going straight to the main state.
                            if( GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL) && GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP) == 2 ) {
                                this.SetMove(E_STATE.TUTORIAL_FIRST_BATTLE_00_CONFIRMATION_DIALOG);
                            }
                            else {
                                m_State = E_STATE.CONFIRMATION_MAIN;
                            }

                            // VS_BUTTON_01 is switched on only here, after the slide, placed over
                            // VS_BUTTON_00 with alpha 0. While the party passes the checks it
                            // pulses in a loop every 15 frames; otherwise it stays invisible.
                            m_UI[(int)E_UI.VS_BUTTON_01].m_ColorAnim.StopAnim = true;
                            m_UI[(int)E_UI.VS_BUTTON_01].SetAlpha( 0f );
                            m_UI[(int)E_UI.VS_BUTTON_01].m_GameObject.SetActive( true );
                            m_UI[(int)E_UI.VS_BUTTON_01].SetPos( new Vector3( 0.03f, -0.31f, 0f ) );
                            if( m_bLimitedOk ) {
                                m_UI[(int)E_UI.VS_BUTTON_01].m_ColorAnim.PlayAnim( new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), 15, true );
                            }
                        }
                        
                        m_GameObject.transform.localPosition = new Vector3(_x, 0f, 0f);
                    }

					break;

				// Handles all touch input. Presses record what is under the finger, releases act
				// on buttons or finish drags, and holds either drag a player card or count toward
				// a long press.
				case E_STATE.CONFIRMATION_MAIN:
                case E_STATE.TUTORIAL_FIRST_BATTLE_00_CONFIRMATION_MAIN:
                    {
                        // Index layout: 0 VS, 1 return, 2 page left, 3 page right, 4 limited
                        // rules, then 5 to 24 for card sprites 0 to 19. Player cards come first
                        // and opponent cards after them.
                        LibSprite[] spriteList = new LibSprite[]
                        {
                            m_UI[(int)E_UI.VS_BUTTON_00],
                            MenuBehaviour.I.GetSprite(MenuBehaviour.E_UI.RETURN_BUTTON),
                            m_UI[(int)E_UI.LIST_PAGE_L],
                            m_UI[(int)E_UI.LIST_PAGE_R],
                            m_UI[(int)E_UI.LIMITED_BUTTON],
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,0),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,1),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,2),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,3),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,4),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,5),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,6),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,7),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,8),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,9),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,10),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,11),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,12),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,13),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,14),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,15),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,16),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,17),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,18),
                            MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,19),
                        };
                        // Parallel to spriteList. It is consulted only when a tap is released, not
                        // when a press or a hold is recorded.
                        bool[] touchEnableList = new bool[]
                        {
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

                        // In the tutorial only the VS button reacts to a tap. The press and
                        // long-press paths ignore this list, so unit info can still be opened, and
                        // CONFIRMATION_UNIT_INFO then returns to this tutorial state.
                        if( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_CONFIRMATION_MAIN ) {
                            for( int i=0;i<spriteList.Length;i++ ) {
                                if( spriteList[i] != m_UI[(int)E_UI.VS_BUTTON_00] ) {
                                    touchEnableList[i] = false;
                                }
                            }
                        }

                        // The touch state from before the call is kept to detect press and release
                        // edges. _OldTouchButtonNo goes in by ref and comes back as this frame's
                        // hit index, while m_TouchButtonNo keeps the index from the press frame.
                        bool _bOldTouchStart = m_bTouchStart;
                        int _OldTouchButtonNo = m_TouchButtonNo;
                        bool bHit = GameManager.SpriteCollider2dCheck(GameManager.I.CameraObject, spriteList, ref m_bTouchStart, ref _OldTouchButtonNo, true);

                        // 今このフレームでボタンにタッチしたとき
                        if (!_bOldTouchStart && m_bTouchStart)
                        {
                            // A new press clears all state left by the previous touch, including
                            // any drag target and the long-press counter.
                            m_UnitLongTouchCount = 0;
                            m_TouchUnitId = -1;
                            m_TouchUnitSkillLv = 1;
                            m_bTouchPlayerParty = false;
                            m_FormationUnitPos = Vector3.zero;
                            m_FormationDragEndPos = Vector3.zero;

                            m_FormationMoveCardIndex = -1;
                            m_bFormationDragMode = false;
                            m_FormationUnitIndex = -1;

                            m_TouchButtonNo = _OldTouchButtonNo;


                            m_UI[(int)E_UI.FORMATION_CHANGE_UNIT_ICON].m_GameObject.SetActive(false);


                            // 押したボタンを調べる
                            if (bHit)
                            {
                                // The plain buttons do nothing on press. They act on release in
                                // the branch below.
                                if (spriteList[m_TouchButtonNo] == m_UI[(int)E_UI.VS_BUTTON_00]) {
                                    // スッとぬける
                                }
                                else  if (spriteList[m_TouchButtonNo] == MenuBehaviour.I.GetSprite(MenuBehaviour.E_UI.RETURN_BUTTON)) {
                                    // スッとぬける
                                }
                                else if (spriteList[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_L])
                                {
                                    // スッとぬける
                                }
                                else if (spriteList[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_R])
                                {
                                    // スッとぬける
                                }
                                else if (spriteList[m_TouchButtonNo] == m_UI[(int)E_UI.LIMITED_BUTTON])
                                {
                                    // スッとぬける
                                }
                                else
                                {
                                    // Walks every card index. Indices below Unit.ROW_MAX*2 are
                                    // player cards (card_no = i), and the rest belong to the
                                    // opponent, with card_no = i - Unit.ROW_MAX*2; for example, i
                                    // = Unit.ROW_MAX*2+2 is opponent card 2.
                                    for (int i = 0; i < (Unit.ROW_MAX * 2 * 2); i++)
                                    {
                                        int card_target = (i < (Unit.ROW_MAX * 2)) ? 0 : 1;
                                        int card_no = i;
                                        if (card_target != 0)
                                        {
                                            card_no -= (Unit.ROW_MAX * 2);
                                            // Opponent cards past the end of its unit list hold no
                                            // unit and are skipped. Player cards aren't skipped
                                            // here because blank player cards can still be tapped.
                                            if (m_UnitList[card_target].Count <= card_no)
                                            {
                                                // スッとぬける
                                                continue;
                                            }
                                        }

                                        // 押したボタン
                                        if (spriteList[m_TouchButtonNo] == MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, i))
                                        {
                                            bool bUnitButtonActive = false;
                                            if (card_target == 0)
                                            {
                                                m_bTouchPlayerParty = true;

                                                // Only player cards below the exist count hold a
                                                // unit. Blank cards still store their position and
                                                // index, but m_TouchUnitId stays -1 for them.
                                                if (i < m_PlayerFormationExistList.Count)
                                                {
                                                    bUnitButtonActive = true;
                                                }

                                                LibSprite formationUnitSprite = MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, i);
                                                m_FormationUnitPos = formationUnitSprite.GetPos();
                                                m_FormationUnitIndex = i;
                                            }
                                            else
                                            {
                                                m_bTouchPlayerParty = false;
                                                bUnitButtonActive = true;
                                            }
                                            if (bUnitButtonActive)
                                            {
                                                // For the player side card_no equals i, so this
                                                // reads the unit and skill level shown on the
                                                // pressed card.
                                                m_TouchUnitId = m_UnitList[card_target][card_no];
                                                m_TouchUnitSkillLv = m_UnitSkillLvList[card_target][card_no];
                                            }

                                            // マッチング対戦、フレンド対戦はプレイヤー側の編成を変えられない
                                            if (GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) ||
                                                m_State != E_STATE.CONFIRMATION_MAIN ||
                                                GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE)) {
                                                m_bTouchPlayerParty = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // 今このフレームでボタンをはなしたとき
                        else if (_bOldTouchStart && !m_bTouchStart)
                        {
                            // ドラッグマーク消しておく
                            m_UI[(int)E_UI.FORMATION_CHANGE_UNIT_ICON].m_GameObject.SetActive(false);

                            if (bHit)
                            {
                                // bHit only reports that the finger was over some sprite. The drop
                                // target itself is the m_FormationMoveCardIndex value computed on
                                // the last drag frame.
                                if (m_bFormationDragMode)
                                {
                                    // ドラッグモード終了

                                    m_bFormationDragMode = false;
                                    m_MoveCount = 0;

                                    LibSprite formationUnitSprite = MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, m_FormationUnitIndex);
                                    // Translates the dragged card index into its party slot number
                                    // and unit id before GameData is changed.
                                    int nowPartyUnitNo1 = m_PlayerFormationExistList[m_FormationUnitIndex];
                                    int unitId1 = m_UnitList[0][m_FormationUnitIndex];
                                    // Dropping on the removal icon clears the slot to -1 and
                                    // redraws at once, with no return animation.
                                    if (m_FormationMoveCardIndex == SetFormation.UNIT_DUST_BOX_INDEX)
                                    {
                                        // ただ外に出す(スッとぬける)
                                        GameData.I.SetPartyUnitId(MenuBehaviour.I.m_NowPartyNo, nowPartyUnitNo1, -1);
                                        SetFormationUnitDragAfterExec();
                                    }
                                    else if (m_FormationMoveCardIndex != -1)
                                    {
                                        // The target card jumps at once to the dragged card's
                                        // home. m_FormationUnitPos becomes the target's old
                                        // position, so CONFIRMATION_DRAG_RETURN glides the dragged
                                        // card from where it was released onto the target's spot.
                                        m_State = E_STATE.CONFIRMATION_DRAG_RETURN;

                                        LibSprite formationUnitSprite2 = MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, m_FormationMoveCardIndex);
                                        m_FormationDragEndPos = formationUnitSprite.GetPos();
                                        Vector3 tmpPos = formationUnitSprite2.GetPos();
                                        formationUnitSprite2.SetPos(m_FormationUnitPos);
                                        m_FormationUnitPos = tmpPos;

                                        // An occupied target swaps the two unit ids between the
                                        // two slots. A blank target moves the unit: the old slot
                                        // is cleared and the unit is written into the blank slot.
                                        if (m_FormationMoveCardIndex < m_PlayerFormationExistList.Count)
                                        {
                                            // 交換
                                            int nowPartyUnitNo2 = m_PlayerFormationExistList[m_FormationMoveCardIndex];
                                            int unitId2 = m_UnitList[0][m_FormationMoveCardIndex];
                                            GameData.I.SetPartyUnitId(MenuBehaviour.I.m_NowPartyNo, nowPartyUnitNo2, unitId1);
                                            GameData.I.SetPartyUnitId(MenuBehaviour.I.m_NowPartyNo, nowPartyUnitNo1, unitId2);
                                        }
                                        else
                                        {
                                            // Example: with 3 occupied cards, dropping on card 5
                                            // uses the third blank slot, blank[2].
                                            int nowPartyUnitNo2 = m_PlayerFormationBlankList[m_FormationMoveCardIndex - m_PlayerFormationExistList.Count];

                                            // 移動
                                            GameData.I.SetPartyUnitId(MenuBehaviour.I.m_NowPartyNo, nowPartyUnitNo1, -1);
                                            GameData.I.SetPartyUnitId(MenuBehaviour.I.m_NowPartyNo, nowPartyUnitNo2, unitId1);
                                        }
                                    }
                                    else
                                    {
                                        // 元に戻る
                                        m_State = E_STATE.CONFIRMATION_DRAG_RETURN;
                                        m_FormationDragEndPos = formationUnitSprite.GetPos();
                                    }
                                }
                                else
                                {
                                    // ドラッグモードへ

                                    // マーク消しておく
                                    m_FormationUnitPos = Vector3.zero;
                                    m_FormationDragEndPos = Vector3.zero;
                                    m_FormationUnitIndex = -1;
                                    m_FormationMoveCardIndex = -1;


                                    // 押したボタンを調べる
                                    if (!touchEnableList[m_TouchButtonNo])
                                    {
                                        // スッとぬける
                                    }
                                    else if (spriteList[m_TouchButtonNo] == m_UI[(int)E_UI.VS_BUTTON_00])
                                    {
                                        // The VS button starts a battle only while m_bLimitedOk is
                                        // true. When it is false, nothing happens in any mode,
                                        // including technical battles.
                                        if (GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE) && !m_bLimitedOk) {
                                        }
                                        // リミテッド規定があっていれば対戦スタート
                                        else if (m_bLimitedOk) {
                                            libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

                                            // A technical battle with a skill ban or turn limit
                                            // asks for confirmation first. Otherwise the battle
                                            // starts at once.
                                            if (GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE) && IsBattleStartRuleDialogNecessary()) {
                                                // バトル開始ルール説明ダイアログ
                                                this.SetMove(E_STATE.TECHNICAL_START_RULE_DIALOG);
                                            }
                                            else {
                                                BattleStartExec();
                                            }
                                        }
                                    }
                                    else if (spriteList[m_TouchButtonNo] == MenuBehaviour.I.GetSprite(MenuBehaviour.E_UI.RETURN_BUTTON))
                                    {
                                        // マッチング対戦は戻れない
                                        if (!GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) && !GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE))
                                        {
                                            libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.CANCEL), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
                                            // The exit slide starts first. Then the party is saved
                                            // if the saved parties changed since entry, if another
                                            // party is now selected, or if MATCHING_PARTY_SEND is
                                            // set.
                                            SetMove(E_STATE.CONFIRMATION_2_BATTLE_SELECT);

                                            // 編成を保存したか？
                                            if (GameData.I.IsSavePartyChange(ref m_BeforeSaveParty, m_MatchingSavePartyNo) || MenuBehaviour.I.m_NowPartyNo != GameData.I.m_CurrentPartyNo || GameData.I.IsFlag(GameData.E_FLAG.MATCHING_PARTY_SEND))
                                            {
                                                GameData.I.m_CurrentPartyNo = MenuBehaviour.I.m_NowPartyNo;
                                                GameManager.I.SaveGame();
                                            }
                                        }
                                    }
                                    else if (spriteList[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_L])
                                    {
                                        // Party pages change only when AddNowPartyNo returns true.
                                        // Going to the previous party uses the R states: the old
                                        // party leaves to the right and the new one enters from
                                        // the left.
                                        if (MenuBehaviour.I.AddNowPartyNo(-1))
                                        {
                                            libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
                                            SetMove(E_STATE.CONFIRMATION_CHANGE_PARTY_R_00);
                                        }
                                    }
                                    else if (spriteList[m_TouchButtonNo] == m_UI[(int)E_UI.LIST_PAGE_R])
                                    {
                                        if (MenuBehaviour.I.AddNowPartyNo(1))
                                        {
                                            libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
                                            // Going to the next party uses the L states: the old
                                            // party leaves to the left and the new one enters from
                                            // the right.
                                            SetMove(E_STATE.CONFIRMATION_CHANGE_PARTY_L_00);
                                        }
                                    }
                                    else if (spriteList[m_TouchButtonNo] == m_UI[(int)E_UI.LIMITED_BUTTON]) {
                                        libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
                                        this.SetMove(E_STATE.TECHNICAL_RULE_DIALOG);
                                    }
                                    // ユニット
                                    else if (m_bTouchPlayerParty)
                                    {
                                        int spriteListNum = Unit.ROW_MAX * 2;
                                        for (int _i = 0; _i < spriteListNum; _i++)
                                        {
                                            if (_i >= m_PlayerFormationExistList.Count)
                                            {
                                                // Blank cards are ignored when the party already has
                                                // PARTY_UNIT_MAX units or no cost is left, so
                                                // tapping them does nothing.
                                                if (m_PlayerFormationExistList.Count >= Party.PARTY_UNIT_MAX || m_NowPartyRemainCost <= 0)
                                                {
                                                    // スッとぬける
                                                    continue;
                                                }
                                            }
                                            
                                            if (spriteList[m_TouchButtonNo] == MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE,_i))
                                            {
                                                if (_i < m_PlayerFormationExistList.Count)
                                                {
                                                    // The unit's rarity is added back to the free cost,
                                                    // as if it were already removed. For example, 3 free
                                                    // plus a rarity-4 unit gives 7.
                                                    m_PlayerFormationChangeCurrentNo = m_PlayerFormationExistList[_i];

                                                    // remove時に返ってくるcost，残り人数を確定させておく
                                                    Param param = ParamManager.I.GetParam(m_UnitList[0][_i]);
                                                    if (param != null)
                                                    {
                                                        m_NowPartyRemainCost += param.Rarity;
                                                    }

                                                    m_bZukanHazusuButton = true;
                                                    // The last remaining unit can't be taken out, so the
                                                    // dictionary gets no remove option.
                                                    if (m_PlayerFormationExistList.Count <= 1)
                                                    {
                                                        // 外せない
                                                        m_bZukanHazusuButton = false;
                                                    }
                                                }
                                                else
                                                {
                                                    // For a blank card the target is the matching blank
                                                    // slot number, and there is nothing to remove.
                                                    m_PlayerFormationChangeCurrentNo = m_PlayerFormationBlankList[_i - m_PlayerFormationExistList.Count];

                                                    m_bZukanHazusuButton = false;
                                                }
                                                libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
                                                SetMove(E_STATE.CONFIRMATION_2_VISUAL_DICTIONARY);
                                                break;
                                            }
                                        }

                                        // プレイヤーの編成押した時はドラッグされた時のためのカード座標の保存をしたので、外の処理と分けておく
                                    }
                                }
                            }
                            else if (m_bFormationDragMode)
                            {
                                // ボタン外で離したら元に戻る
                                m_bFormationDragMode = false;
                                m_MoveCount = 0;

                                LibSprite formationUnitSprite = MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, m_FormationUnitIndex);
                                m_State = E_STATE.CONFIRMATION_DRAG_RETURN;
                                m_FormationDragEndPos = formationUnitSprite.GetPos();
                            }
                        }
                        else if (m_bTouchStart && m_TouchUnitId != -1)
                        {
                            // 押しっぱなし
                            bool bUnitInfoButton = false;

                            if (m_bTouchPlayerParty)
                            {
                                // ドラッグしたらドラッグモード
                                if (!m_bFormationDragMode)
                                {
                                    // Moving 30 or more from the press point turns the hold into a
                                    // drag. Under that it counts toward a long press, and once
                                    // dragging starts the long-press count stops.
                                    float distance = LibInput.I.CalcTouchStartMoveLengthCore();
                                    if (distance >= 30f)
                                    {
                                        m_bFormationDragMode = true;
                                        // The dragged card is drawn on CardFore so it shows above
                                        // the others. SetFormationUnitDragAfterExec puts it back
                                        // on UiFore.
                                        MenuBehaviour.I.SetCardSortingLayerName(m_FormationUnitIndex, "CardFore");
                                    }
                                    else
                                    {
                                        bUnitInfoButton = true;
                                    }
                                }
                                else
                                {
                                    Vector3 tmpPos = Vector3.zero;
                                    // Converts the screen touch point to world space so the card
                                    // follows the finger. The drop target is recomputed every
                                    // frame from that point.
                                    LibInput.GetTouchMovePoint(ref tmpPos.x, ref tmpPos.y);
                                    Vector2 worldPoint = (Vector2)GameManager.I.CameraObject.camera.ScreenToWorldPoint(tmpPos);
                                    LibSprite formationUnitSprite = MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, m_FormationUnitIndex);
                                    formationUnitSprite.SetPos( worldPoint );

                                    // ドラッグ中はずすの上にきた場合
                                    m_FormationMoveCardIndex = this.CalcTouchMoveUnderCardIndex(worldPoint);
                                    // With only one unit left, the removal icon isn't accepted as
                                    // a target, so releasing there sends the card back home.
                                    if (m_FormationMoveCardIndex == SetFormation.UNIT_DUST_BOX_INDEX
                                    && m_PlayerFormationExistList.Count <= 1)
                                    {
                                        // ゴミ箱の所のユニットは外せない
                                        m_FormationMoveCardIndex = -1;
                                        m_UI[(int)E_UI.FORMATION_CHANGE_UNIT_ICON].m_GameObject.SetActive(false);
                                    }
                                }
                            }
                            else if (m_TouchButtonNo == _OldTouchButtonNo)
                            {
                                // 普通に押しっぱなしならユニット情報
                                bUnitInfoButton = true;
                            }
                            else
                            {
                                // 押しっぱ中カードから離れたらなしにする
                                m_TouchUnitId = -1;
                            }


                            if (bUnitInfoButton)
                            {
                                m_UnitLongTouchCount++;

                                // Clearing m_bTouchStart means that when the screen comes back
                                // from unit info, the finger's release isn't seen as a release
                                // edge, so it doesn't also count as a tap.
                                if (m_UnitLongTouchCount >= MenuBehaviour.UNIT_LONG_TOUCH_TIME)
                                {
                                    // ユニット情報
                                    libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
                                    m_bTouchStart = false;
                                    m_UnitLongTouchCount = 0;
                                    m_State = E_STATE.CONFIRMATION_UNIT_INFO;
                                    // StartUnitInfo gets CallbackUnitInfo, which hides this screen
                                    // when the info opens and restores it when the info closes.
                                    MenuBehaviour.I.StartUnitInfo(new CallbackUnitInfo(CallbackUnitInfo), m_TouchUnitId, m_TouchUnitSkillLv);
                                    MenuBehaviour.I.SetTutorialArrowActive(false, Vector3.zero, false);
                                }
                            }
                        }
                    }
					break;

                // Waits for unit info to close, then returns to the tutorial state with its arrow,
                // or to the normal main state.
                case E_STATE.CONFIRMATION_UNIT_INFO:
                    if (MenuBehaviour.I.IsUnitInfoEnd()) {
                        if (GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL) && GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP) == 2) {
                            m_State = E_STATE.TUTORIAL_FIRST_BATTLE_00_CONFIRMATION_MAIN;
                            MenuBehaviour.I.SetTutorialArrowActive( true,
                                                                    MenuBehaviour.I.GetTutorialArrowPos(MenuBehaviour.TUTORIAL_ARROW_TYPE.CONFIRMATION_VS),
                                                                    false );
                        }
                        else {
                            m_State = E_STATE.CONFIRMATION_MAIN;
                        }
                    }
                    break;

				// Slides the screen out from 0 to -MENU_ALL_MOVE_X. On the last frame it raises
				// the flag the owner polls, clears the objects that live outside the root, and
				// deactivates the root, which stops Update.
				case E_STATE.CONFIRMATION_2_BATTLE_SELECT:
                case E_STATE.CONFIRMATION_2_VISUAL_DICTIONARY:
                    {
                        m_MoveCount++;

                        float _x = 0f;
                        if (m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME)
                        {
                            _x = libMath.SlowdownFloat(0f, -MenuBehaviour.MENU_ALL_MOVE_X, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME);
                        }
                        else
                        {
                            if (m_State == E_STATE.CONFIRMATION_2_BATTLE_SELECT) {
                                m_bModeEnd = true;
                            }
                            else if( m_State == E_STATE.CONFIRMATION_2_VISUAL_DICTIONARY ) {
                                m_bVisualDictionaryStart = true;
                            }

                            // 念のため
                            m_Font[(int)E_FONT.ENEMY_NAME].ReleaseText();
                            m_UI[(int)E_UI.VS_ENEMY].m_GameObject.SetActive( false );
                            m_UI[(int)E_UI.VS_PLAYER].m_GameObject.SetActive( false );
                            m_GameObject.SetActive(false);
                        }

                        m_GameObject.transform.localPosition = new Vector3(_x, 0f, 0f);
                    }
					break;

				// First half of a page turn: the Party object slides out over PARTY_ALL_MOVE_TIME
				// frames. At the end the party number text shows the new number, which
				// AddNowPartyNo already set.
				case E_STATE.CONFIRMATION_CHANGE_PARTY_L_00:
				case E_STATE.CONFIRMATION_CHANGE_PARTY_R_00:
					m_MoveCount++;

					// party_x is declared in the switch block's scope, so the _01 case below
					// reuses it after resetting it to 0.
					float party_x = 0f;
					if (m_MoveCount < MenuBehaviour.PARTY_ALL_MOVE_TIME)
					{
                        if (m_State == E_STATE.CONFIRMATION_CHANGE_PARTY_L_00)
                        {
                            party_x = libMath.SlowdownFloat(0f, -MenuBehaviour.PARTY_ALL_MOVE_X, m_MoveCount, MenuBehaviour.PARTY_ALL_MOVE_TIME);
                        }
                        else
                        {
                            party_x = libMath.SlowdownFloat(0f, MenuBehaviour.PARTY_ALL_MOVE_X, m_MoveCount, MenuBehaviour.PARTY_ALL_MOVE_TIME);
                        }
                        m_PartyObject.transform.localPosition = new Vector3(party_x, 0f, 0f);
					}
					else
					{
						// 編成Noの表示を変更
						m_NumFont[(int)E_NUM_FONT.PARTY_NO].SetText(Number.ConvString(MenuBehaviour.I.m_NowPartyNo + 1, false, 2, false, new Color(255f, 255f, 255f, 128f)), new Vector2(4.77f, -1.83f));

						if (m_State == E_STATE.CONFIRMATION_CHANGE_PARTY_L_00)
						{
							SetMove(E_STATE.CONFIRMATION_CHANGE_PARTY_L_01);
						}
						else
						{
							SetMove(E_STATE.CONFIRMATION_CHANGE_PARTY_R_01);
						}
					}
					break;

				// Second half of a page turn: the Party object eases from the off-screen side set
				// by SetMove back to 0.
				case E_STATE.CONFIRMATION_CHANGE_PARTY_L_01:
				case E_STATE.CONFIRMATION_CHANGE_PARTY_R_01:
					m_MoveCount++;

					party_x = 0f;
					if (m_MoveCount < MenuBehaviour.PARTY_ALL_MOVE_TIME)
					{
                        if (m_State == E_STATE.CONFIRMATION_CHANGE_PARTY_L_01)
                        {
                            party_x = libMath.SlowdownFloat(MenuBehaviour.PARTY_ALL_MOVE_X, 0f, m_MoveCount, MenuBehaviour.PARTY_ALL_MOVE_TIME);
                        }
                        else
                        {
                            party_x = libMath.SlowdownFloat(-MenuBehaviour.PARTY_ALL_MOVE_X, 0f, m_MoveCount, MenuBehaviour.PARTY_ALL_MOVE_TIME);
                        }
                        m_PartyObject.transform.localPosition = new Vector3(party_x, 0f, 0f);
					}
					else
					{
						// party_x stays 0 on the last frame, so the party lands exactly at its
						// home position.
						m_PartyObject.transform.localPosition = new Vector3(party_x, 0f, 0f);

						m_State = E_STATE.CONFIRMATION_MAIN;
					}
					break;

                // ドラッグ元に戻る部分は各タッチ処理に記載しておく
                case E_STATE.CONFIRMATION_DRAG_RETURN:
                    m_MoveCount++;

                    Vector3 movePos = m_FormationUnitPos;
                    if (m_MoveCount < 5)
                    {
                        movePos = libMath.VelocityVector3(m_FormationDragEndPos, m_FormationUnitPos, m_MoveCount, 5);
                    }
                    else
                    {
                        m_State = E_STATE.CONFIRMATION_MAIN;
                    }
                    LibSprite returnUnitSprite = MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, m_FormationUnitIndex);
                    returnUnitSprite.SetPos(movePos);

                    // The cards are redrawn from GameData only after the glide ends, because the
                    // swap or move was written to GameData while the cards still showed the old
                    // layout.
                    if (m_State == E_STATE.CONFIRMATION_MAIN)
                    {
                        SetFormationUnitDragAfterExec();
                    }
                    break;

                // After the tutorial dialog closes, only the VS button responds, and the tutorial
                // arrow points at it.
                case E_STATE.TUTORIAL_FIRST_BATTLE_00_CONFIRMATION_DIALOG:
                    if( !DialogBehaviour.I.IsDialog ) {
                        m_State = E_STATE.TUTORIAL_FIRST_BATTLE_00_CONFIRMATION_MAIN;
                        MenuBehaviour.I.SetTutorialArrowActive( true,
                                                                MenuBehaviour.I.GetTutorialArrowPos(MenuBehaviour.TUTORIAL_ARROW_TYPE.CONFIRMATION_VS),
                                                                false );
                    }
                    break;

                // Closing the rule dialog restores the return button that SetMove hid when the
                // dialog opened.
                case E_STATE.TECHNICAL_RULE_DIALOG:
                    if (!DialogBehaviour.I.IsDialog) {
                        m_State = E_STATE.CONFIRMATION_MAIN;
                        MenuBehaviour.I.SetReturnButtonActive(true);
                    }
                    break;

                // Button 0 of the two-button dialog starts the battle. Any other choice goes back
                // to the main screen.
                case E_STATE.TECHNICAL_START_RULE_DIALOG:
                    if (!DialogBehaviour.I.IsDialog) {
                        if( DialogBehaviour.I.TapButtonNo == 0 ) {
                            BattleStartExec();
                        }
                        else {
                            m_State = E_STATE.CONFIRMATION_MAIN;
                            MenuBehaviour.I.SetReturnButtonActive(true);
                        }
                    }
                    break;
            }

			// Updates every sprite and font each frame, whatever the state, so colour animations
			// started by SetMove and the touch code keep running.
			for(int i=0;i<m_UI.Length;i++)
			{
				m_UI[i].Update();
			}
			for( int i=0;i<m_Font.Length;i++ )
			{
				m_Font[i].Update();
			}
			for(int i=0;i<m_NumFont.Length;i++)
			{
				m_NumFont[i].Update();
			}
		}
	}

	/// <summary>
	/// true comes from battle select and false from returning from the visual dictionary. Both
	/// rebuild the whole screen, but only the first takes a fresh save snapshot.
	/// </summary>
	public void InMenuTop(bool bStart)
	{
		if (bStart)
		{
			SetMove(E_STATE.BATTLE_SELECT_2_CONFIRMATION);
		}
		else
		{
			SetMove(E_STATE.VISUAL_DICTIONARY_2_CONFIRMATION);
		}
	}
	
	// ----------------------------------------------------------
	// proc
	// ----------------------------------------------------------
    public bool IsBattleStart {
        // Polled by the owner. It goes true from BattleStartExec and is reset on each entry.
        get { return m_bBattleStart; }
    }

    public bool IsEnd {
        get {
            // Polled by the owner. It goes true when the slide-out toward battle select finishes.
            return m_bModeEnd;
        }
    }

	public bool IsVisualDictionaryStart
	{
		get
		{
			// Polled by the owner. It goes true when the slide-out toward the visual dictionary
			// finishes.
			return m_bVisualDictionaryStart;
		}
	}
	
	// ----------------------------------------------------------
	// 設定
	// ----------------------------------------------------------
	/** 各モードへ行くときの準備 */
	private void SetMove(E_STATE state)
	{
        m_State = state;
        switch(state) {
            case E_STATE.BATTLE_SELECT_2_CONFIRMATION:
            case E_STATE.VISUAL_DICTIONARY_2_CONFIRMATION:
                {
                    m_GameObject.SetActive(true);

                    if (m_State == E_STATE.BATTLE_SELECT_2_CONFIRMATION)
                    {
                        // モード切り替えによりここに来た
                        MenuBehaviour.I.SetMoneyAlpha(false);

                        //チームの保存
                        GameData.I.GetSaveParty(ref m_BeforeSaveParty, ref m_MatchingSavePartyNo);
                        // In matching modes the reserved count is raised and saved at once, before
                        // any battle, and the return button is faded out because these modes don't
                        // allow going back.
                        if (GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE))
                        {
                            int count = GameData.I.GetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT);
                            GameData.I.SetVal(GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT, count + 1);
                            GameManager.I.SaveGame();
                            MenuBehaviour.I.SetReturnButtonAlpha(false);
                        }
                        else if (GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE))
                        {
                            int count = GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT);
                            GameData.I.SetVal(GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT, count + 1);
                            GameManager.I.SaveGame();
                            MenuBehaviour.I.SetReturnButtonAlpha(false);
                        }
                    }

                    // （親をChangeParentすると sortingLayerを受け継げないみたいだから、後で処理に変更
                    MenuBehaviour.I.AllCardSetParent(m_GameObject);
                    MenuBehaviour.I.CardSetParent(m_PartyObject, 0, Unit.ROW_MAX * 2);

                    m_GameObject.SetActive(true);

                    // Starts off-screen at MENU_ALL_MOVE_X, the same value the slide-in in Update
                    // eases from.
                    m_GameObject.transform.localPosition = new Vector3(MenuBehaviour.MENU_ALL_MOVE_X, 0f, 0f);
                    m_MoveCount = 0;
                    m_bModeEnd = false;
                    m_bBattleStart = false;

                    m_bVisualDictionaryStart = false;
                    m_ZukanPageNo = 0;
                    m_bZukanHazusuButton = false;
                    m_NowPartyRemainCost = 0;

                    
                    Color colorStart = new Color(1f, 1f, 1f, 0f);
                    Color colorMax = new Color(1f, 1f, 1f, 1f);

                    // UI
                    E_UI[] ui =
                    {
                        E_UI.ATTR_LIST,
                        E_UI.LIST_PAGE_L,
                        E_UI.LIST_PAGE_R,
                        E_UI.PARTY_NUM_BASE,
                        E_UI.PARTY_STRING,
                        E_UI.VS_BUTTON_00,

                        E_UI.VS_PLAYER,
                        E_UI.VS_ENEMY,

                        E_UI.PARTY_HAZUSU_ICON, // はずすアイコン

                        E_UI.PARTY_COST_BASE,

                        E_UI.LIMITED_BUTTON,
                    };
                    Vector3[] uiPos =
                    {
                        new Vector3( 0f, 1.46f, 0f ),

                        new Vector3( 3.95f, -2.33f, 0f ),
                        new Vector3( 4.87f, -2.33f, 0f ),

                        new Vector3( 4.41f, -1.86f, 0f ),
                        new Vector3( 4.28f, -1.83f, 0f ),

                        new Vector3( 0.03f, -0.31f, 0f ),

                        new Vector3( 2.17f, 2.57f, 0f ),
                        new Vector3( -2.21f, 2.57f, 0f ),

                        new Vector3( 4.4f, -1.09f, 0f ),

                        new Vector3( 4.41f, -2.87f, 0f ),

                        new Vector3( 0f, -1.62f, 0f ),
                    };

                    for (int i = 0; i < ui.Length; i++)
                    {
                        // マッチング対戦は編成関連を表示しない
                        if (GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) || GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE))
                        {
                            if (ui[i] == E_UI.LIST_PAGE_L ||
                                ui[i] == E_UI.LIST_PAGE_R ||
                                ui[i] == E_UI.PARTY_NUM_BASE ||
                                ui[i] == E_UI.PARTY_STRING ||
                                ui[i] == E_UI.PARTY_HAZUSU_ICON ||
                                ui[i] == E_UI.PARTY_COST_BASE)
                            {
                                m_UI[(int)ui[i]].m_GameObject.SetActive(false);
                                continue;
                            }
                        }

                        // リミテッドボタン
                        if (!GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE) && ui[i] == E_UI.LIMITED_BUTTON) {
                            m_UI[(int)ui[i]].m_GameObject.SetActive(false);
                        }
                        else {
                            m_UI[(int)ui[i]].SetAlpha(0f);
                            m_UI[(int)ui[i]].m_GameObject.SetActive(true);
                            m_UI[(int)ui[i]].SetPos(uiPos[i]);
                            m_UI[(int)ui[i]].m_ColorAnim.PlayAnim(colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false);
                        }
                    }


                    // ユニット
                    int cardIndex = 0;	// チームA
                    // All cards are hidden first so that only slots redrawn below become visible.
                    MenuBehaviour.I.AllCardSetActive(false);
                    for (int i = 0; i < m_UnitList.Length; i++)
                    {
                        m_UnitList[i].Clear();

                        m_UnitSkillLvList[i].Clear();

                        // 自チーム
                        if (i == 0)
                        {
                            m_PlayerFormationExistList.Clear();
                            m_PlayerFormationBlankList.Clear();

                            bool bDrag = GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) || GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE) ? true : false;

                            // The party shown is the menu's current party number, the saved
                            // MATCHING_USE_PARTY_NO in matching battles, or the fixed
                            // COST_MATCHING_PARTY_NO in cost matching.
                            int nowPartyNo = MenuBehaviour.I.m_NowPartyNo;
                            if (GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE)) {
                                nowPartyNo = GameData.I.GetVal(GameData.E_VAL.MATCHING_USE_PARTY_NO);
                            }
                            else if (GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE)) {
                                nowPartyNo = GameData.COST_MATCHING_PARTY_NO;
                            }
                            // Fills the player's exist and blank lists and unit lists by reference
                            // and draws the cards at x 1.78, the right side, next to VS_PLAYER at
                            // x 2.17.
                            MenuCommon.SetFormationDraw(cardIndex, GameData.I.CreatePartyJsonData(nowPartyNo), new Vector3(1.7800001f, 1.74f, 0f), true, ref m_PlayerFormationExistList, ref m_PlayerFormationBlankList, ref m_UnitList[i], bDrag, ref m_UnitSkillLvList[i], GameData.PARTY_COST_MAX);

                            cardIndex += Unit.ROW_MAX * 2;
                        }
                        // 相手(CPU)チーム
                        else
                        {
                            // 編成データから編成を作成する
                            Dictionary<string, object> jsonData = GameManager.I.GetPartyJsonData(i == 0);
                            // The opponent's slot lists are filled only because the call needs
                            // them. They are dropped afterwards, and the opponent cards go at x
                            // -1.52.
                            List<int> existList = new List<int>();
                            existList.Clear();
                            List<int> blankList = new List<int>();
                            blankList.Clear();
                            MenuCommon.SetFormationDraw(cardIndex, jsonData, new Vector3(-1.52f, 1.74f, 0f), false, ref existList, ref blankList, ref m_UnitList[i], true, ref m_UnitSkillLvList[i], GameData.PARTY_COST_MAX);

                            cardIndex += Unit.ROW_MAX * 2;

                            // チーム名
							string teamName;
							// Matching opponents are labelled with "UserName" and other opponents
							// with "PartyName". The cast requires a string value under that key.
							if (GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) || GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE))
							{
								teamName = (string)jsonData["UserName"];
							}
							else
							{
								teamName = (string)jsonData["PartyName"];
							}
                            m_Font[(int)E_FONT.ENEMY_NAME].SetText(teamName, new Vector2(-2.2f, 2.87f));
                            m_Font[(int)E_FONT.ENEMY_NAME].PlayColorAnim(colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false);

                            // リミテッド
                            if (GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE)) {
                                // Resets m_bLimitedOk to false, then stores the opponent's limits.
                                // The checks below set the real value.
                                SetLimitedBattleParam(jsonData);
                            }
                        }
                    }
                    // Fades all cards on both sides in over the same time as the slide-in.
                    MenuBehaviour.I.CardAlphaAnime(true, Unit.ROW_MAX * 2 * 2, Unit.ROW_MAX * 2 * 2, colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false);

                    // コスト
                    CalcRemainCost();

                    // 自分側の編成に規定があるか
                    if (GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE)) {
                        MyPartyCostCheck();
                        if (m_bLimitedOk) {
                            // 規約チェック
                            LimitedBattleParamCheck();
                        }
                        SetVsButtonCol();

                        // A party that fails is faded in with the disabled colour, replacing the
                        // plain colour SetVsButtonCol just set.
                        if (!m_bLimitedOk) {
                            Color disableBegin = new Color(MatchingRanking.TAB_DISABLE_COL.r, MatchingRanking.TAB_DISABLE_COL.g, MatchingRanking.TAB_DISABLE_COL.b, 0f);
                            Color disableEnd = new Color(MatchingRanking.TAB_DISABLE_COL.r, MatchingRanking.TAB_DISABLE_COL.g, MatchingRanking.TAB_DISABLE_COL.b, 1f);
                            m_UI[(int)E_UI.VS_BUTTON_00].m_ColorAnim.PlayAnim(disableBegin, disableBegin, disableEnd, MenuBehaviour.MENU_ALL_MOVE_TIME, false);
                        }
                    }
                    // 通常対戦
                    else {
                        MyPartyCostCheck();
                        SetVsButtonCol();
                    }

					// The used cost is PARTY_COST_MAX minus the free cost. For example, a maximum
					// of 20 with 5 free shows 15. Because the free cost is clamped at 0, the shown
					// value never goes above the maximum.
					if (!GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) && !GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE)) {
						// 編成No, コスト
						m_NumFont[(int)E_NUM_FONT.PARTY_NO].SetText(Number.ConvString( MenuBehaviour.I.m_NowPartyNo+1, false, 2, false, new Color(255f, 255f, 255f, 128f)), new Vector2(4.77f, -1.83f));
						m_NumFont[(int)E_NUM_FONT.PARTY_NO].SetAlpha(0f);
						m_NumFont[(int)E_NUM_FONT.PARTY_NO].PlayColorAnim( colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false );

						m_NumFont[(int)E_NUM_FONT.COST_BUNBO].SetText(Number.ConvString( GameData.PARTY_COST_MAX, false, 4, false, new Color(255f, 255f, 255f, 128f)), new Vector2(4.96f, -2.82f));
						m_NumFont[(int)E_NUM_FONT.COST_BUNBO].SetAlpha(0f);
						m_NumFont[(int)E_NUM_FONT.COST_BUNBO].PlayColorAnim( colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false );

						m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].SetText(Number.ConvString( GameData.PARTY_COST_MAX - m_NowPartyRemainCost, false, 4, false, new Color(255f, 255f, 255f, 128f)), new Vector2(4.62f, -2.82f));
						m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].SetAlpha(0f);
						m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].PlayColorAnim( colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
					}
                }
                break;

            // Exit fade: every colour pair is reversed. The VS button fades out from its disabled
            // colour when the party failed, so it doesn't flash white first.
            case E_STATE.CONFIRMATION_2_BATTLE_SELECT:
            case E_STATE.CONFIRMATION_2_VISUAL_DICTIONARY:
                {
                    m_MoveCount = 0;
                    m_bModeEnd = false;

                    Color colorStart = new Color(1f, 1f, 1f, 1f);
                    Color colorMax = new Color(1f, 1f, 1f, 0f);

                    // UI
                    E_UI[] ui =
                    {
                        E_UI.ATTR_LIST,
                        E_UI.LIST_PAGE_L,
                        E_UI.LIST_PAGE_R,
                        E_UI.PARTY_NUM_BASE,
                        E_UI.PARTY_STRING,

                        E_UI.VS_BUTTON_00,

                        E_UI.VS_PLAYER,
                        E_UI.VS_ENEMY,

                        E_UI.PARTY_HAZUSU_ICON,

                        E_UI.PARTY_COST_BASE,
                        E_UI.LIMITED_BUTTON,
                    };
                    for( int i=0;i<ui.Length;i++ )
                    {
                        if( ui[i] == E_UI.VS_BUTTON_00
                         && !m_bLimitedOk ) {
                            Color disableBegin = new Color( MatchingRanking.TAB_DISABLE_COL.r, MatchingRanking.TAB_DISABLE_COL.g, MatchingRanking.TAB_DISABLE_COL.b, 1f );
                            Color disableEnd = new Color( MatchingRanking.TAB_DISABLE_COL.r, MatchingRanking.TAB_DISABLE_COL.g, MatchingRanking.TAB_DISABLE_COL.b, 0f );
                            m_UI[(int)ui[i]].m_ColorAnim.PlayAnim( disableBegin, disableBegin, disableEnd, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
                        }
                        else {
                            m_UI[(int)ui[i]].m_ColorAnim.PlayAnim( colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
                        }
                    }
                    // VS_BUTTON_01 is hidden at once instead of faded. Update turns it on again
                    // after the next slide-in.
                    m_UI[(int)E_UI.VS_BUTTON_01].m_GameObject.SetActive(false);

                    MenuBehaviour.I.CardAlphaAnime(false, Unit.ROW_MAX * 2 * 2, Unit.ROW_MAX * 2 * 2, colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false);

                    // チーム名
                    m_Font[(int)E_FONT.ENEMY_NAME].PlayColorAnim(colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false);

					// 編成No, コスト
					m_NumFont[(int)E_NUM_FONT.PARTY_NO].PlayColorAnim(colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false);

					m_NumFont[(int)E_NUM_FONT.COST_BUNBO].PlayColorAnim(colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false);

					m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].PlayColorAnim(colorStart, colorStart, colorMax, MenuBehaviour.MENU_ALL_MOVE_TIME, false);
                }
                break;

            // Start of a page turn: the player party is put back at 0 and its cards fade out while
            // Update slides the Party object away.
            case E_STATE.CONFIRMATION_CHANGE_PARTY_L_00:
            case E_STATE.CONFIRMATION_CHANGE_PARTY_R_00:
                m_PartyObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                m_MoveCount = 0;

                Color oldColorStart = new Color(1f, 1f, 1f, 1f);
                Color oldColorMax = new Color(1f, 1f, 1f, 0f);

                MenuBehaviour.I.CardAlphaAnime2(false, 0, Unit.ROW_MAX * 2, Unit.ROW_MAX * 2, oldColorStart, oldColorStart, oldColorMax, MenuBehaviour.PARTY_ALL_MOVE_TIME, false);
                break;

            // Puts the Party object on the side opposite to where the old party left, so Update
            // can ease it in to 0.
            case E_STATE.CONFIRMATION_CHANGE_PARTY_L_01:
            case E_STATE.CONFIRMATION_CHANGE_PARTY_R_01:
                if (m_State == E_STATE.CONFIRMATION_CHANGE_PARTY_L_01)
                {
                    m_PartyObject.transform.localPosition = new Vector3(MenuBehaviour.PARTY_ALL_MOVE_X, 0f, 0f);
                }
                else
                {
                    m_PartyObject.transform.localPosition = new Vector3(-MenuBehaviour.PARTY_ALL_MOVE_X, 0f, 0f);
                }
                m_MoveCount = 0;

                Color newColorStart = new Color(1f, 1f, 1f, 0f);
                Color newColorMax = new Color(1f, 1f, 1f, 1f);

                // Reloads the player side from GameData using the party number AddNowPartyNo
                // already changed, then refreshes cost, checks and the used-cost text.
                MenuBehaviour.I.CardSetActive(false, 0, Unit.ROW_MAX * 2);
                m_UnitList[0].Clear();
                m_UnitSkillLvList[0].Clear();

                m_PlayerFormationExistList.Clear();
                m_PlayerFormationBlankList.Clear();

                bool _bDrag = GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) || GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE) ? true : false;

                MenuCommon.SetFormationDraw(0, GameData.I.CreatePartyJsonData(MenuBehaviour.I.m_NowPartyNo), new Vector3(1.7800001f, 1.74f, 0f), true, ref m_PlayerFormationExistList, ref m_PlayerFormationBlankList, ref m_UnitList[0], _bDrag, ref m_UnitSkillLvList[0], GameData.PARTY_COST_MAX);

                MenuBehaviour.I.CardAlphaAnime2(true, 0, Unit.ROW_MAX * 2, Unit.ROW_MAX * 2, newColorStart, newColorStart, newColorMax, MenuBehaviour.PARTY_ALL_MOVE_TIME, false);

                CalcRemainCost();

                // 自分側の編成に規定があるか
                if (GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE)) {
                    this.MyPartyCostCheck();
                    if (m_bLimitedOk) {
                        this.LimitedBattleParamCheck();
                    }
                    SetVsButtonCol();
                }
                // 通常対戦
                else {
                    this.MyPartyCostCheck();
                    SetVsButtonCol();
                }

				if (!GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) && !GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE)) {
					m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].SetText(Number.ConvString(GameData.PARTY_COST_MAX - m_NowPartyRemainCost, false, 4, false, new Color(255f, 255f, 255f, 128f)), new Vector2(4.62f, -2.82f));
				}
                break;

            // Title and body message ids come from the opponent's JSON "TitleId" and "InfoId". The
            // return button stays hidden until Update sees the dialog close.
            case E_STATE.TECHNICAL_RULE_DIALOG: {
                int titleMsgId = m_LimitedBattleParam.RuleTitleId;
                int ruleMsgId = m_LimitedBattleParam.RuleInfoId;
                DialogBehaviour.I.StartDialogSimple( titleMsgId, ruleMsgId, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                MenuBehaviour.I.SetReturnButtonActive(false);
            }
            break;

            case E_STATE.TECHNICAL_START_RULE_DIALOG: {
                int titleMsgId = m_LimitedBattleParam.RuleTitleId;
                int ruleMsgId = m_LimitedBattleParam.RuleInfoId;
                // Opens a two-button dialog, and Update's TECHNICAL_START_RULE_DIALOG case treats
                // button 0 as the start choice.
                int[] buttonTextIds = new int[] { 192, 193 };
                DialogBehaviour.I.StartDialog( titleMsgId, ruleMsgId, 2, buttonTextIds, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                MenuBehaviour.I.SetReturnButtonActive(false);
            }
            break;

            case E_STATE.TUTORIAL_FIRST_BATTLE_00_CONFIRMATION_DIALOG:
                // Fixed message ids for the first tutorial battle. Update moves on when the dialog
                // closes.
                DialogBehaviour.I.StartDialogSimple( 65, 66, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                break;
        }

		

    }

	/** 総コスト再取得 */
	private void CalcRemainCost()
	{
		m_NowPartyRemainCost = GameData.PARTY_COST_MAX;
		for (int i = 0; i < m_UnitList[0].Count; i++)
		{
			Param param = ParamManager.I.GetParam(m_UnitList[0][i]);
			m_NowPartyRemainCost -= param.Rarity;
		}

		// コストは 0以下にならないように
		m_NowPartyRemainCost = libMath.Clamp<int>(m_NowPartyRemainCost, 0, GameData.PARTY_COST_MAX);
	}


	/// <summary>
	/// Returns the visible player card, other than the dragged one, whose rect contains the point,
	/// checking in card order so the first hit wins. Otherwise it returns the removal icon's index
	/// if the icon is shown and hit, or -1. It also moves or hides the FORMATION_CHANGE_UNIT_ICON
	/// marker to match.
	/// </summary>
	private int CalcTouchMoveUnderCardIndex(Vector2 worldPos)
	{
		int index = -1;

		if (m_FormationUnitIndex != -1)
		{
			int formationMax = Unit.ROW_MAX * 2;
			for (int i = 0; i < formationMax; i++)
			{
				if (i == m_FormationUnitIndex)
				{
					continue;
				}

				LibSprite sprite = MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, i);
				// Hidden cards are skipped, for example ones outside the current layout.
				if (!sprite.m_GameObject.activeInHierarchy)
				{
					continue;
				}

				if (sprite.IsRectCheck(worldPos))
				{
					index = i;

					m_UI[(int)E_UI.FORMATION_CHANGE_UNIT_ICON].m_GameObject.SetActive(true);
					m_UI[(int)E_UI.FORMATION_CHANGE_UNIT_ICON].SetPos(sprite.GetPos());

					break;
				}
			}
		}

		// ゴミ箱
		if (index == -1)
		{
			if (m_UI[(int)E_UI.PARTY_HAZUSU_ICON].m_GameObject.activeInHierarchy)
			{
				if (m_UI[(int)E_UI.PARTY_HAZUSU_ICON].IsRectCheck(worldPos))
				{
					index = SetFormation.UNIT_DUST_BOX_INDEX;

					m_UI[(int)E_UI.FORMATION_CHANGE_UNIT_ICON].m_GameObject.SetActive(true);
					m_UI[(int)E_UI.FORMATION_CHANGE_UNIT_ICON].SetPos(m_UI[(int)E_UI.PARTY_HAZUSU_ICON].GetPos());
				}
			}
		}

		// See Through
		if (index == -1)
		{
			m_UI[(int)E_UI.FORMATION_CHANGE_UNIT_ICON].m_GameObject.SetActive(false);
		}

		return index;
	}

	/** フォーメーション ユニット ドラッグ 後の処理 */
	private void SetFormationUnitDragAfterExec()
	{
		// Redraws the player side from GameData after a removal or after the drag glide. It must
		// run while m_FormationUnitIndex is still valid, because the card's sort layer is restored
		// before the drag fields are cleared at the end.
		bool bDrag = GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) || GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE) ? true : false;

		MenuBehaviour.I.SetCardSortingLayerName(m_FormationUnitIndex, "UiFore");

		MenuBehaviour.I.CardSetActive(false, 0, Unit.ROW_MAX * 2);
		m_UnitList[0].Clear();
		m_UnitSkillLvList[0].Clear();

		m_PlayerFormationExistList.Clear();
		m_PlayerFormationBlankList.Clear();

		MenuCommon.SetFormationDraw(0, GameData.I.CreatePartyJsonData(MenuBehaviour.I.m_NowPartyNo), new Vector3(1.7800001f, 1.74f, 0f), true, ref m_PlayerFormationExistList, ref m_PlayerFormationBlankList, ref m_UnitList[0], bDrag, ref m_UnitSkillLvList[0], GameData.PARTY_COST_MAX);

		// Duration 0 with full-alpha colours makes the redrawn cards appear at once, without a
		// fade.
		MenuBehaviour.I.CardAlphaAnime2(true, 0, Unit.ROW_MAX * 2, Unit.ROW_MAX * 2, new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 1f), new Color(1f, 1f, 1f, 1f), 0, false);

		CalcRemainCost();

		// 自分側の編成に規定があるか
		if (GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE)) {
			this.MyPartyCostCheck();
			if (m_bLimitedOk) {
				this.LimitedBattleParamCheck();
			}
			SetVsButtonCol();
		}
		// 通常対戦
		else {
			this.MyPartyCostCheck();
			SetVsButtonCol();
		}

		if (!GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) && !GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE)) {
			m_NumFont[(int)E_NUM_FONT.COST_BUNSHI].SetText(Number.ConvString(GameData.PARTY_COST_MAX - m_NowPartyRemainCost, false, 4, false, new Color(255f, 255f, 255f, 128f)), new Vector2(4.62f, -2.82f));
		}

		// ドラッグ終了
		m_FormationUnitPos = Vector3.zero;
		m_FormationDragEndPos = Vector3.zero;
		m_bFormationDragMode = false;
		m_FormationUnitIndex = -1;
		m_FormationMoveCardIndex = -1;
	}

	/** ユニット情報の呼び出し元用コールバック関数 */
	private void CallbackUnitInfo(bool bIn)
	{
		// bIn is true when unit info opens. The root and the objects parented outside it (enemy
		// name and VS marks) are hidden together, and shown again when bIn is false.
		if (bIn)
		{
			m_GameObject.SetActive(false);
			m_Font[(int)E_FONT.ENEMY_NAME].SetActive(false);
			m_UI[(int)E_UI.VS_PLAYER].m_GameObject.SetActive( false );
			m_UI[(int)E_UI.VS_ENEMY].m_GameObject.SetActive( false );
		}
		else
		{
			m_GameObject.SetActive(true);
			m_Font[(int)E_FONT.ENEMY_NAME].SetActive(true);
			m_UI[(int)E_UI.VS_PLAYER].m_GameObject.SetActive( true );
			m_UI[(int)E_UI.VS_ENEMY].m_GameObject.SetActive( true );

		}
		
		MenuBehaviour.I.CallbackUnitInfo(bIn);

        // At tutorial step 2 the return button stays off after unit info, so it can't be used
        // during the tutorial.
        if( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 2 ) {
            MenuBehaviour.I.SetReturnButtonActive(false);
        }
	}


    /// <summary>
    /// Discards the old limits and sets m_bLimitedOk to false until the next party check.
    /// </summary>
    private void LimitedBattleParamInit() {
        m_LimitedBattleParam = null;
        m_LimitedBattleParam = new LimitedBattleParam();
        m_bLimitedOk = false;
    }

    /** ランキングの相手パーティの jsonData から リミテッド値を取得する */
    private void SetLimitedBattleParam( Dictionary<string, object> jsonData ) {
        LimitedBattleParamInit();
        if( jsonData.ContainsKey("PartyNum") ) {
            m_LimitedBattleParam.PartyNum = int.Parse( jsonData["PartyNum"].ToString() );
            LibDebugLog.Log( "人数制限 : " + m_LimitedBattleParam.PartyNum );
        }
        if( jsonData.ContainsKey("Attr" ) ) {
            string attrStr = (string)jsonData["Attr"];
            if( attrStr.Equals("RED")) {
                m_LimitedBattleParam.Attr = E_LIMITED_ATTR.RED_ONLY;
            }
            else if( attrStr.Equals("GREEN") ) {
                m_LimitedBattleParam.Attr = E_LIMITED_ATTR.GREEN_ONLY;
            }
            else if( attrStr.Equals("BLUE") ) {
                m_LimitedBattleParam.Attr = E_LIMITED_ATTR.BLUE_ONLY;
            }
            else if( attrStr.Equals("RED_GREEN") ) {
                m_LimitedBattleParam.Attr = E_LIMITED_ATTR.RED_GREEN_ONLY;
            }
            else if( attrStr.Equals("GREEN_BLUE") ) {
                m_LimitedBattleParam.Attr = E_LIMITED_ATTR.GREEN_BLUE_ONLY;
            }
            else if( attrStr.Equals("BLUE_RED") ) {
                m_LimitedBattleParam.Attr = E_LIMITED_ATTR.BLUE_RED_ONLY;
            }
            else if( attrStr.Equals("ALL") ) {
                m_LimitedBattleParam.Attr = E_LIMITED_ATTR.ALL_ATTR;
            }
            LibDebugLog.Log( "属性制限 : " + m_LimitedBattleParam.Attr );
        }
        // A rarity limit is read only when both "Rare" and "RareSign" are present.
        if( jsonData.ContainsKey("Rare") && jsonData.ContainsKey("RareSign" ) ) {
            string rareSignStr = (string)jsonData["RareSign"];
            m_LimitedBattleParam.Rare = int.Parse(jsonData["Rare"].ToString());
            if( rareSignStr.Equals("EQUAL") ) {
                m_LimitedBattleParam.RareSign = E_LIMITED_SIGN.EQUAL;
            }
            else if( rareSignStr.Equals( "UP" ) ) {
                m_LimitedBattleParam.RareSign = E_LIMITED_SIGN.UP;
            }
            else if( rareSignStr.Equals( "DOWN" ) ) {
                m_LimitedBattleParam.RareSign = E_LIMITED_SIGN.DOWN;
            }
            LibDebugLog.Log( "レア度制限 : " + m_LimitedBattleParam.Rare + " " + m_LimitedBattleParam.RareSign );
        }
        // A cost limit likewise needs both "Cost" and "CostSign". The check below uses Cost as an
        // upper bound on total rarity.
        if( jsonData.ContainsKey("Cost") && jsonData.ContainsKey("CostSign") ) {
            string costSignStr = (string)jsonData["CostSign"];
            m_LimitedBattleParam.Cost = int.Parse( jsonData["Cost"].ToString() );
            if( costSignStr.Equals( "EQUAL" ) ) {
                m_LimitedBattleParam.CostSign = E_LIMITED_SIGN.EQUAL;
            }
            else if( costSignStr.Equals( "UP" ) ) {
                m_LimitedBattleParam.CostSign = E_LIMITED_SIGN.UP;
            }
            else if( costSignStr.Equals( "DOWN" ) ) {
                m_LimitedBattleParam.CostSign = E_LIMITED_SIGN.DOWN;
            }
            LibDebugLog.Log( "コスト制限 : " + m_LimitedBattleParam.Cost + " " + m_LimitedBattleParam.CostSign );
        }
        if( jsonData.ContainsKey("Type")) {
            string typeStr = (string)jsonData["Type"];
            if( typeStr.Equals("SHORT") ) {
                m_LimitedBattleParam.Type = E_LIMITED_UNIT_TYPE.SHORT_ONLY;
            }
            else if( typeStr.Equals("MIDDLE") ) {
                m_LimitedBattleParam.Type = E_LIMITED_UNIT_TYPE.MIDDLE_ONLY;
            }
            else if( typeStr.Equals("LONG") ) {
                m_LimitedBattleParam.Type = E_LIMITED_UNIT_TYPE.LONG_ONLY;
            }
            else if( typeStr.Equals("SHORT_MIDDLE") ) {
                m_LimitedBattleParam.Type = E_LIMITED_UNIT_TYPE.S_M_ONLY;
            }
            else if( typeStr.Equals("MIDDLE_LONG") ) {
                m_LimitedBattleParam.Type = E_LIMITED_UNIT_TYPE.M_L_ONLY;
            }
            else if( typeStr.Equals("SHORT_LONG") ) {
                m_LimitedBattleParam.Type = E_LIMITED_UNIT_TYPE.S_L_ONLY;
            }
            else if( typeStr.Equals( "ALL" ) ) {
                m_LimitedBattleParam.Type = E_LIMITED_UNIT_TYPE.ALL;
            }
            LibDebugLog.Log( "タイプ制限 : " + m_LimitedBattleParam.Type );
        }
        if( jsonData.ContainsKey("Form" ) ) {
            string formStr = (string)jsonData["Form"];
            if( formStr.Equals( "FRONT" ) ) {
                m_LimitedBattleParam.Form = E_LIMITED_FORM.ALL_FRONT;
            }
            else if( formStr.Equals( "BACK" ) ) {
                m_LimitedBattleParam.Form = E_LIMITED_FORM.ALL_BACK;
            }
            LibDebugLog.Log( "列制限 : " + m_LimitedBattleParam.Form );
        }
        if( jsonData.ContainsKey("SkillForbidden") ) {
            m_LimitedBattleParam.SkillForbidden = bool.Parse( jsonData["SkillForbidden"].ToString() );
            LibDebugLog.Log( "スキル使用不可能 : " + m_LimitedBattleParam.SkillForbidden );
        }
        if( jsonData.ContainsKey("Turn") ) {
            m_LimitedBattleParam.Turn = int.Parse( jsonData["Turn"].ToString() );
            LibDebugLog.Log( "ターン制限 : " + m_LimitedBattleParam.Turn );
        }

        if( jsonData.ContainsKey("TitleId") ) {
            m_LimitedBattleParam.RuleTitleId = int.Parse( jsonData["TitleId"].ToString() );
        }
        if( jsonData.ContainsKey("InfoId") ) {
            m_LimitedBattleParam.RuleInfoId = int.Parse( jsonData["InfoId"].ToString() );
        }
    }

    /** 現在の編成とリミテッド値を比較しておおむね OKだと m_bLimited が true になる */
    private void LimitedBattleParamCheck() {
        m_bLimitedOk = true;
        
        int uNum = m_UnitList[0].Count;
        Param[] uParam = new Param[uNum];
        for( int i=0;i<uParam.Length;i++ ) {
            uParam[i] = ParamManager.I.GetParam(m_UnitList[0][i]);
        }

        // 値が未設定(-1)だったり制限がない場合は比較しない

        // 編成人数最大値チェック
        if( m_LimitedBattleParam.PartyNum > 0 &&
            uNum > m_LimitedBattleParam.PartyNum
        ) {
            LibDebugLog.Log( "人数制限オーバー : " + m_UnitList[0].Count + " > " + m_LimitedBattleParam.PartyNum );
            m_bLimitedOk = false;
        }

        // 属性制限チェック
        if( m_LimitedBattleParam.Attr != E_LIMITED_ATTR.NONE ) {
            // Sets one flag per attribute, indexed by (int)Attr, and passes only when all three
            // are set. A party with fewer than three units can't pass.
            if( m_LimitedBattleParam.Attr == E_LIMITED_ATTR.ALL_ATTR ) {
                bool[] uAttrFlag = new bool[3];    // [Red, Green, Blue]
                for( int i=0;i<uParam.Length;i++ ) {
                    uAttrFlag[(int)uParam[i].Attr] = true;
                }
                if( uAttrFlag[0] && uAttrFlag[1] && uAttrFlag[2] ) {
                    // OK
                }
                else {
                    LibDebugLog.Log( "全属性制限違反" );
                    m_bLimitedOk = false;
                }
            }
            else {
                // Stops at the first unit whose attribute is outside the allowed set. RED maps to
                // ATTR_0, GREEN to ATTR_1 and BLUE to ATTR_2.
                for( int i=0;i<uParam.Length;i++ ) {
                    bool bNg = false;
                    if( m_LimitedBattleParam.Attr == E_LIMITED_ATTR.RED_ONLY ) {
                        if( uParam[i].Attr != Param.E_ATTR.ATTR_0 ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Attr == E_LIMITED_ATTR.GREEN_ONLY ) {
                        if( uParam[i].Attr != Param.E_ATTR.ATTR_1 ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Attr == E_LIMITED_ATTR.BLUE_ONLY ) {
                        if( uParam[i].Attr != Param.E_ATTR.ATTR_2 ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Attr == E_LIMITED_ATTR.RED_GREEN_ONLY ) {
                        if( uParam[i].Attr != Param.E_ATTR.ATTR_0 && uParam[i].Attr != Param.E_ATTR.ATTR_1 ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Attr == E_LIMITED_ATTR.GREEN_BLUE_ONLY ) {
                        if( uParam[i].Attr != Param.E_ATTR.ATTR_1 && uParam[i].Attr != Param.E_ATTR.ATTR_2 ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Attr == E_LIMITED_ATTR.BLUE_RED_ONLY ) {
                        if( uParam[i].Attr != Param.E_ATTR.ATTR_2 && uParam[i].Attr != Param.E_ATTR.ATTR_0 ) {
                            bNg = true;
                        }
                    }
                    if( bNg ) {
                        LibDebugLog.Log( "属性制限違反 : " + uParam[i].Id );
                        m_bLimitedOk = false;
                        break;
                    }
                }
            }
        }

        // レア度制限チェック
        if( m_LimitedBattleParam.Rare != -1 &&
            m_LimitedBattleParam.Rare >= 1 && m_LimitedBattleParam.Rare <= Param.UNIT_RARE_MAX
        ) {
            for( int i=0;i<uParam.Length;i++ ) {
                bool bNg = false;
                int rare = uParam[i].Rarity;
                if( m_LimitedBattleParam.RareSign == E_LIMITED_SIGN.EQUAL ) {
                    if( rare != m_LimitedBattleParam.Rare ) {
                        bNg = true;
                    }
                }
                else if( m_LimitedBattleParam.RareSign == E_LIMITED_SIGN.UP ) {
                    if( rare < m_LimitedBattleParam.Rare ) {
                        bNg = true;
                    }
                }
                else if( m_LimitedBattleParam.RareSign == E_LIMITED_SIGN.DOWN ) {
                    if( rare > m_LimitedBattleParam.Rare ) {
                        bNg = true;
                    }
                }
                if( bNg ) {
                    LibDebugLog.Log( "レア度制限違反 : " + uParam[i].Id );
                    m_bLimitedOk = false;
                    break;
                }
            }
        }

        // コスト制限チェック
        if( m_LimitedBattleParam.Cost > 0 ) {
            int uCost = 0;
            for( int i=0;i<uParam.Length;i++ ) {
                uCost += uParam[i].Rarity;
            }
            if( uCost > m_LimitedBattleParam.Cost ) {
                LibDebugLog.Log( "コスト制限オーバー : " + uCost );
                m_bLimitedOk = false;
            }
        }

        // タイプ制限チェック
        if( m_LimitedBattleParam.Type != E_LIMITED_UNIT_TYPE.NONE ) {
            if( m_LimitedBattleParam.Type == E_LIMITED_UNIT_TYPE.ALL ) {
                bool[] uTypeFlag = new bool[3];    // [Short, Middle, Long]
                for( int i=0;i<uParam.Length;i++ ) {
                    uTypeFlag[(int)uParam[i].Ctg] = true;
                }
                if( uTypeFlag[0] && uTypeFlag[1] && uTypeFlag[2] ) {
                    // OK
                }
                else {
                    LibDebugLog.Log( "全タイプ制限違反" );
                    m_bLimitedOk = false;
                }
            }
            else {
                for( int i=0;i<uParam.Length;i++ ) {
                    bool bNg = false;
                    if( m_LimitedBattleParam.Type == E_LIMITED_UNIT_TYPE.SHORT_ONLY ) {
                        if( uParam[i].Ctg != Unit.E_UNIT_CTG.SHORT ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Type == E_LIMITED_UNIT_TYPE.MIDDLE_ONLY ) {
                        if( uParam[i].Ctg != Unit.E_UNIT_CTG.MIDDLE ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Type == E_LIMITED_UNIT_TYPE.LONG_ONLY ) {
                        if( uParam[i].Ctg != Unit.E_UNIT_CTG.LONG ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Type == E_LIMITED_UNIT_TYPE.S_M_ONLY ) {
                        if( uParam[i].Ctg != Unit.E_UNIT_CTG.SHORT && uParam[i].Ctg != Unit.E_UNIT_CTG.MIDDLE ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Type == E_LIMITED_UNIT_TYPE.M_L_ONLY ) {
                        if( uParam[i].Ctg != Unit.E_UNIT_CTG.MIDDLE && uParam[i].Ctg != Unit.E_UNIT_CTG.LONG ) {
                            bNg = true;
                        }
                    }
                    else if( m_LimitedBattleParam.Type == E_LIMITED_UNIT_TYPE.S_L_ONLY ) {
                        if( uParam[i].Ctg != Unit.E_UNIT_CTG.SHORT && uParam[i].Ctg != Unit.E_UNIT_CTG.LONG ) {
                            bNg = true;
                        }
                    }
                    if( bNg ) {
                        LibDebugLog.Log( "タイプ制限違反 : " + uParam[i].Id );
                        m_bLimitedOk = false;
                        break;
                    }
                }
            }
        }

        // 列制限
        if( m_LimitedBattleParam.Form != E_LIMITED_FORM.NONE ) {
            if( m_LimitedBattleParam.Form == E_LIMITED_FORM.ALL_FRONT ) {
                for( int i=0;i<m_PlayerFormationExistList.Count;i++ ) {
                    if( m_PlayerFormationExistList[i] == 0
                    || m_PlayerFormationExistList[i] == 2
                    || m_PlayerFormationExistList[i] == 4
                    || m_PlayerFormationExistList[i] == 6
                    || m_PlayerFormationExistList[i] == 8
                    ) {
                        // OK
                    }
                    else {
                        LibDebugLog.Log( "列制限違反 : " + m_PlayerFormationExistList[i] );
                        m_bLimitedOk = false;
                        break;
                    }
                }
            }
            else if( m_LimitedBattleParam.Form == E_LIMITED_FORM.ALL_BACK ) {
                for( int i=0;i<m_PlayerFormationExistList.Count;i++ ) {
                    if( m_PlayerFormationExistList[i] == 1
                    || m_PlayerFormationExistList[i] == 3
                    || m_PlayerFormationExistList[i] == 5
                    || m_PlayerFormationExistList[i] == 7
                    || m_PlayerFormationExistList[i] == 9
                    ) {
                        // OK
                    }
                    else {
                        LibDebugLog.Log( "列制限違反 : " + m_PlayerFormationExistList[i] );
                        m_bLimitedOk = false;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets m_bLimitedOk to true, then fails the party if it has more than Party.PARTY_UNIT_MAX
    /// units or its total rarity is over PARTY_COST_MAX.
    /// </summary>
    private void MyPartyCostCheck() {
        m_bLimitedOk = true;
        
        int uNum = m_UnitList[0].Count;
        Param[] uParam = new Param[uNum];
        for( int i=0;i<uParam.Length;i++ ) {
            uParam[i] = ParamManager.I.GetParam(m_UnitList[0][i]);
        }

        // 値が未設定(-1)だったり制限がない場合は比較しない

        // 編成人数最大値チェック
        if( uNum > Party.PARTY_UNIT_MAX ) {
            LibDebugLog.Log( "人数オーバー : " + m_UnitList[0].Count );
            m_bLimitedOk = false;
        }

        int uCost = 0;
        for( int i=0;i<uParam.Length;i++ ) {
            uCost += uParam[i].Rarity;
        }
        if( uCost > GameData.PARTY_COST_MAX ) {
            LibDebugLog.Log( "コストオーバー : " + uCost );
            m_bLimitedOk = false;
        }

        // カブトマッチ
        if (GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE) &&
            uCost > GameData.COST_MATCH_PARTY_COST_MAX) {
            LibDebugLog.Log("コストオーバー : " + uCost);
            m_bLimitedOk = false;
        }
    }

    /// <summary>
    /// A passing party gets a white VS button and, once VS_BUTTON_01 is active, its pulse. A
    /// failing party gets the disabled colour and an invisible VS_BUTTON_01. Before the slide-in
    /// finishes, VS_BUTTON_01 is still inactive, so only VS_BUTTON_00 changes.
    /// </summary>
    private void SetVsButtonCol() {
        if( m_bLimitedOk ) {
            if( m_UI[(int)E_UI.VS_BUTTON_01].m_GameObject.activeInHierarchy ) {
                m_UI[(int)E_UI.VS_BUTTON_01].m_ColorAnim.PlayAnim( new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), 15, true );
            }
            m_UI[(int)E_UI.VS_BUTTON_00].m_ColorAnim.StopAnim = true;
            m_UI[(int)E_UI.VS_BUTTON_00].SetColor( LibSprite.CalcColByteToFloat( 255, 255, 255, 255 ) );
        }
        else {
            if( m_UI[(int)E_UI.VS_BUTTON_01].m_GameObject.activeInHierarchy ) {
                m_UI[(int)E_UI.VS_BUTTON_01].m_ColorAnim.StopAnim = true;
                m_UI[(int)E_UI.VS_BUTTON_01].SetAlpha( 0f );
            }
            m_UI[(int)E_UI.VS_BUTTON_00].m_ColorAnim.StopAnim = true;
            m_UI[(int)E_UI.VS_BUTTON_00].SetColor( MatchingRanking.TAB_DISABLE_COL );
        }
    }

    // リミテッドバトルのルールを展開する必要があるか
    private bool IsBattleStartRuleDialogNecessary() {
        if( m_LimitedBattleParam.SkillForbidden ) {
            return true;
        }
        if( m_LimitedBattleParam.Turn != -1 ) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Raises the flag the owner polls. For the active battle mode it sets the menu return position
    /// and increments that mode's play count, checking NORMAL_BATTLE, then TECHNICAL_BATTLE, then
    /// MATCHING_BATTLE, then COST_MATCHING_BATTLE, and using the first one set.
    /// </summary>
    private void BattleStartExec() {
        m_bBattleStart = true;

        // 戦闘ごとの回数カウントアップと リターン場所設定
        if (GameData.I.IsFlag(GameData.E_FLAG.NORMAL_BATTLE)) {
            GameManager.I.m_MenuReturnPos = GameManager.E_MENU_RETURN_POS.NORMAL_BATTLE;

            int count = GameData.I.GetVal(GameData.E_VAL.NORMAL_BATTLE_01_COUNT);
            GameData.I.SetVal(GameData.E_VAL.NORMAL_BATTLE_01_COUNT, count + 1);
            LibDebugLog.Log("NORMAL_BATTLE_01_COUNT : " + (count + 1));
        }
        else if (GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE)) {
            GameManager.I.m_MenuReturnPos = GameManager.E_MENU_RETURN_POS.TECHNICAL_BATTLE;

            int count = GameData.I.GetVal(GameData.E_VAL.TECHNICAL_BATTLE_COUNT);
            GameData.I.SetVal(GameData.E_VAL.TECHNICAL_BATTLE_COUNT, count + 1);
            LibDebugLog.Log("TECHNICAL_BATTLE_COUNT : " + (count + 1));

            // リミテッド ルール
            if (m_LimitedBattleParam.SkillForbidden) {
                GameManager.I.m_bPlayerSkillForbidden = true;
                LibDebugLog.Log("プレイヤー側スキル使用不可能");
            }
            if (m_LimitedBattleParam.Turn != -1) {
                GameManager.I.m_BattleTurnLimited = m_LimitedBattleParam.Turn;
                LibDebugLog.Log("ターン数制限 : " + GameManager.I.m_BattleTurnLimited);
            }
        }
        else if( GameData.I.IsFlag(GameData.E_FLAG.MATCHING_BATTLE) ) {
            GameManager.I.m_MenuReturnPos = GameManager.E_MENU_RETURN_POS.MATCHING_BATTLE;

            int count = GameData.I.GetVal( GameData.E_VAL.MATCHING_BATTLE_COUNT );
            GameData.I.SetVal( GameData.E_VAL.MATCHING_BATTLE_COUNT, count+1 );
            LibDebugLog.Log( "MATCHING_BATTLE_COUNT : " + (count+1) );
        }
        else if (GameData.I.IsFlag(GameData.E_FLAG.COST_MATCHING_BATTLE)) {
            GameManager.I.m_MenuReturnPos = GameManager.E_MENU_RETURN_POS.MATCHING_BATTLE;

            int count = GameData.I.GetVal(GameData.E_VAL.COST_MATCHING_BATTLE_COUNT);
            GameData.I.SetVal(GameData.E_VAL.COST_MATCHING_BATTLE_COUNT, count + 1);
            LibDebugLog.Log("COST_MATCHING_BATTLE_COUNT : " + (count + 1));
        }


        // チュートリアル中はSaveをしない
        if( GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 2 ) {
            // 何もしない
        }
        else {
            // 編成を保存したか？
            if (GameData.I.IsSavePartyChange(ref m_BeforeSaveParty, m_MatchingSavePartyNo) || MenuBehaviour.I.m_NowPartyNo != GameData.I.m_CurrentPartyNo || GameData.I.IsFlag(GameData.E_FLAG.MATCHING_PARTY_SEND)) {
                GameData.I.m_CurrentPartyNo = MenuBehaviour.I.m_NowPartyNo;                
            }

            // Save
            GameManager.I.SaveGame();
        }
    }
}
