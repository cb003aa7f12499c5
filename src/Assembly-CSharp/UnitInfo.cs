/*
 * Shows a detail screen for one unit, faded in and out behind a full-screen black overlay. The
 * constructor builds a hidden root GameObject holding sprites and two sets of text drawers; each
 * array is indexed by the E_UI, E_FONT and E_NUM_FONT enums. StartUnitInfo records the unit and
 * arms the state machine, and Update must then be called every frame. The sequence is: fade to
 * black, fill the screen from ParamManager data via UnitInfoDraw, fire the callback with true, and
 * fade back in. After a touch press and release it fades to black, hides everything via
 * UnitInfoDisable, fires the callback with false, fades in and returns to NONE, which IsEnd
 * reports.
 */
using UnityEngine;

using Random = System.Random;
using UnityLib;

/// <summary>
/// Invoked with true once the info is drawn behind full black, and with false once it has been
/// hidden behind full black.
/// </summary>
public delegate void CallbackUnitInfo(bool bNext);

public class UnitInfo {
	/// <summary>
	/// Duration passed to FadeBehaviour.SetFade for each of the four fades in a session.
	/// </summary>
	public static readonly int FADE_TIME = 10;

	/// <summary>
	/// -1 while no unit is shown; set by StartUnitInfo and reset when the closing fade completes.
	/// The displayed number is this value plus one.
	/// </summary>
	private int							m_unitId = -1;
	/// <summary>
	/// Clamped by StartUnitInfo to at least 1 and drawn as the current skill level.
	/// </summary>
	private int							m_skillLv;
	/// <summary>
	/// Set when a press is seen in the main state, so only a press followed by a release in a later
	/// frame closes the screen.
	/// </summary>
	private bool						m_bTouchStart;
	#region STATE
	/// <summary>
	/// Defaults to NONE, the first member, so Update does nothing until StartUnitInfo is called.
	/// </summary>
	private E_STATE						m_State;
	/// <summary>
	/// Each fade uses a pair of states: the first issues SetFade exactly once, and the matching
	/// WAIT state polls IsFadeEnd.
	/// </summary>
	private enum E_STATE : int {
		NONE,
		IN_FADE_OUT,
		IN_FADE_OUT_WAIT,
		IN_FADE_IN,
		IN_FADE_IN_WAIT,
		UNIT_INFO_MAIN,
		OUT_FADE_OUT,
		OUT_FADE_OUT_WAIT,
		OUT_FADE_IN,
		OUT_FADE_IN_WAIT,
	}
	#endregion

	#region UI
	private LibSprite[]					m_UI;
	/// <summary>
	/// The order here must match eSp, sortLayerUI and sortOrderUI in the constructor and eUI and
	/// uiPos in UnitInfoDraw. NONE is -1, so BG_LEFT is 0 and MAX is 22, the slot count.
	/// </summary>
	public enum E_UI : int {
		NONE = -1,
		BG_LEFT,
		BG_RIGHT,
		CLOSE_BUTTON,
		UNIT_NAME_BASE,
		UNIT_NO_BASE,
		UNIT_RARE,
		UNIT_LIFE_BASE,
		UNIT_ATK_BASE,
		UNIT_DEF_BASE,
		UNIT_COST_BASE,
		UNIT_ATTR_BASE,
		UNIT_LIFE_STR,
		UNIT_ATK_STR,
		UNIT_DEF_STR,
		UNIT_COST_STR,
		UNIT_ATTR_STR,
		UNIT_ATTR,
		UNIT_ATTACK_TYPE,
		UNIT_ATTACK_TYPE_BASE,
		SKILL_INFO_BASE,
		SKILL_LV_BASE,
		UNIT,
		MAX,
	}
	#endregion

	#region FONT
	/// <summary>
	/// Text drawers for the unit name and the skill name, help and target lines, indexed by E_FONT.
	/// </summary>
	private libFontDraw[]					m_Font;
	private enum E_FONT : int {
		UNIT_NAME = 0,
		SKILL_NAME,
		SKILL_HELP,
		SKILL_TGT,
		MAX,
	}

	/// <summary>
	/// Digit drawers indexed by E_NUM_FONT; UnitInfoDraw puts the maximum skill level in
	/// SKILL_LV_BUNBO and the current level in SKILL_LV_BUNSHI.
	/// </summary>
	private libFontDraw[]					m_NumFont;
	private enum E_NUM_FONT : int {
		UNIT_ID = 0,
		LIFE,
		ATK,
		DEF,
		COST,
		SKILL_LV_BUNBO,
		SKILL_LV_BUNSHI,
		MAX,
	}
	#endregion


	/// <summary>
	/// Parent of every sprite and text drawer; its active flag gates Update.
	/// </summary>
	private GameObject					m_GameObject;
	
	/// <summary>
	/// Cleared when a session ends, so a later session never calls an earlier caller's callback.
	/// </summary>
	private CallbackUnitInfo			m_UnitInfoCb;

	
	//==============================================================================
	// Global Method
	public UnitInfo() {
		// Created inactive under MenuBehaviour's object; StartUnitInfo activates it.
		m_GameObject = new GameObject("UnitInfo");
		m_GameObject.transform.parent = MenuBehaviour.I.gameObject.transform;
		m_GameObject.SetActive( false );

		m_UnitInfoCb = null;

		#region UI

		MenuBehaviour.E_SPRITE[] eSp;
		string[] sortLayerUI;
		int [] sortOrderUI;

		// Initial sprite per E_UI slot; the UNIT_RARE, UNIT_ATTR, UNIT_ATTACK_TYPE and UNIT slots
		// are given their real sprites in UnitInfoDraw.
		eSp = new MenuBehaviour.E_SPRITE[] {
			MenuBehaviour.E_SPRITE.UNIT_INFO_BG,
			MenuBehaviour.E_SPRITE.UNIT_INFO_BG,
			MenuBehaviour.E_SPRITE.CLOSE_BUTTON,
			
			MenuBehaviour.E_SPRITE.UNIT_INFO_NAME_BASE,
			MenuBehaviour.E_SPRITE.UNIT_INFO_NO_BASE,
			MenuBehaviour.E_SPRITE.UNIT_INFO_RARE_01,

			MenuBehaviour.E_SPRITE.UNIT_INFO_STATUS_BASE,
			MenuBehaviour.E_SPRITE.UNIT_INFO_STATUS_BASE,
			MenuBehaviour.E_SPRITE.UNIT_INFO_STATUS_BASE,
			MenuBehaviour.E_SPRITE.UNIT_INFO_STATUS_BASE,
			MenuBehaviour.E_SPRITE.UNIT_INFO_STATUS_BASE,

			MenuBehaviour.E_SPRITE.UNIT_INFO_LIFE,
			MenuBehaviour.E_SPRITE.UNIT_INFO_ATK,
			MenuBehaviour.E_SPRITE.UNIT_INFO_DEF,
			MenuBehaviour.E_SPRITE.UNIT_INFO_COST,
			MenuBehaviour.E_SPRITE.UNIT_INFO_ATTR,

			MenuBehaviour.E_SPRITE.UNIT_INFO_ATTR_0,
			MenuBehaviour.E_SPRITE.UNIT_INFO_ATTACK_TYPE_SHORT,
			MenuBehaviour.E_SPRITE.UNIT_INFO_ATTACK_TYPE_BASE,
			MenuBehaviour.E_SPRITE.UNIT_INFO_SKILL_INFO_BASE,
			MenuBehaviour.E_SPRITE.UNIT_INFO_SKILL_LV_BASE,

			MenuBehaviour.E_SPRITE.CLOSE_BUTTON,
		};

		sortLayerUI = new string[] {
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
		};

		// Backgrounds sit at 0 and the unit image at 5, so the portrait draws above the
		// backgrounds but below the bases at 10 and labels at 20.
		sortOrderUI = new int[] {
			0,
			0,
			10,
			10,
			20,

			20,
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
			10,
			10,

			20,
			5,
		};

		// UNIT_INFO UIの生成
		m_UI = new LibSprite[(int)E_UI.MAX];
		// Every parallel array above must have at least E_UI.MAX (22) entries, or this loop
		// throws.
		for( int i = 0 ; i < (int)E_UI.MAX; i++ ) {
			m_UI[i] = new LibSprite(MenuBehaviour.I.GetSprite(eSp[i]), m_GameObject, "ui" + i);
			m_UI[i].m_GameObject.SetActive( false );
			m_UI[i].SetSortingLayerName( sortLayerUI[i] );
			m_UI[i].SetSortingOrder( sortOrderUI[i] );

			if(i == (int)E_UI.BG_LEFT || i == (int)E_UI.BG_RIGHT) {
				// Backgrounds are enlarged by 1% beyond their native size.
				m_UI[i].SetScale( new Vector3(1.01f, 1.01f, 1.01f) );
			}
			else if(i == (int)E_UI.UNIT) {
				// The unit portrait is drawn at four times its sprite size.
				m_UI[i].SetScale( new Vector3(4f, 4f, 4f) );
			}
		}
		#endregion

		#region FONT
		// sorting layer
		string[] sortLayerFont;
		int [] sortOrderFont;
		Vector2[] fontPos;
		libFontDraw.E_ALIGN[] fontAlign;
		libFontDraw.E_VALIGN[] fontVAlign;
		
		sortLayerFont = new string[]{
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
		};

		sortOrderFont = new int[]{
			20,
			20,
			20,
			20,
		};

		// Only x is read below, truncated to int and passed as the drawer's second constructor
		// argument; y is never used.
		fontPos = new Vector2[]{
			new Vector2(10, 13),
			new Vector2(13, 13),
			new Vector2(70, 30),
			new Vector2(30, 13),
		};

		fontAlign = new libFontDraw.E_ALIGN[]{
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.LEFT,
			libFontDraw.E_ALIGN.LEFT,
		};
		
		fontVAlign = new libFontDraw.E_VALIGN[]{
			libFontDraw.E_VALIGN.MIDDLE,
			libFontDraw.E_VALIGN.MIDDLE,
			libFontDraw.E_VALIGN.TOP,
			libFontDraw.E_VALIGN.MIDDLE,
		};

		m_Font = new libFontDraw[(int)E_FONT.MAX];
		for( int i = 0; i < m_Font.Length; i++ ) {
			m_Font[i] = new libFontDraw("font" + i, (int)fontPos[i].x, LibFontDic.GetFontDic(LibFontDic.E_FONT_DIC_CTG.FONT_32_0), m_GameObject, true);
			m_Font[i].SetSortingLayerName( sortLayerFont[i] );
			m_Font[i].SetSortingOrder( sortOrderFont[i] );

			m_Font[i].ALIGN = fontAlign[i];
			m_Font[i].VALIGN = fontVAlign[i];

			
			// Every text drawer starts with margin entry 0; only SKILL_HELP then gets its y
			// component replaced with 4.
			m_Font[i].SetMergin( LibFontDic.DEF_MERGIN[0] );

			// 特例のやつ
			if(i == (int)E_FONT.SKILL_HELP) {
				Vector2 mar = LibFontDic.DEF_MERGIN[0];
				mar.y = 4f;
				
				m_Font[i].SetMergin( mar );
			}
		}


		// sorting layer
		LibFontDic.E_FONT_DIC_CTG[] numFontCtg;
		int[] visibleCharNum_num;
		string[] sortLayer_num;
		int[] sortOrder_num;
		libFontDraw.E_ALIGN[] align_num;

		// Each category also picks the margin entry at 335 through its integer value.
		numFontCtg = new LibFontDic.E_FONT_DIC_CTG[]{
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_06,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_06,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_06,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_06,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_04,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_04,
		};
		
		// Passed as each digit drawer's second constructor argument, e.g. 3 for both skill-level
		// drawers.
		visibleCharNum_num = new int[]{
			5,
			5,
			5,
			5,
			4,
			3,
			3,
		};

		sortLayer_num = new string[]{
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
			"UiBack",
		};

		// The unit number and skill levels use 30, one step above the SKILL_LV_BASE sprite at 20.
		sortOrder_num = new int[]{
			30,
			20,
			20,
			20,
			20,
			30,
			30,
		};

		// SKILL_LV_BUNBO is the only left-aligned digit drawer.
		align_num = new libFontDraw.E_ALIGN[] {
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.LEFT,
			libFontDraw.E_ALIGN.RIGHT,
		};

		m_NumFont = new libFontDraw[(int)E_NUM_FONT.MAX];
		for( int i = 0; i < (int)E_NUM_FONT.MAX; i++ ) {
			m_NumFont[i] = new libFontDraw("num_" + i, visibleCharNum_num[i], LibFontDic.GetFontDic(numFontCtg[i]), m_GameObject, false);
			m_NumFont[i].SetSortingLayerName( sortLayer_num[i] );
			m_NumFont[i].SetSortingOrder( sortOrder_num[i] );
			m_NumFont[i].ALIGN = align_num[i];

			m_NumFont[i].SetMergin( LibFontDic.DEF_MERGIN[(int)numFontCtg[i]] );
		}
		#endregion

		m_bTouchStart = false;

		m_unitId = -1;
		m_skillLv = 0;
	}
	
	/// <summary>
	/// Only drops the references; the Unity objects themselves are not destroyed here.
	/// </summary>
	~UnitInfo() {
		m_NumFont = null;
		m_Font = null;
		m_UI = null;
		m_GameObject = null;
	}

	/// <summary>
	/// Every sprite and drawer is updated each frame while a session runs, fades included; nothing
	/// runs while the root is inactive or the state is NONE.
	/// </summary>
	public void Update() {
		if( m_GameObject.activeInHierarchy == false ) return;
		if( m_State == E_STATE.NONE ) return;

		#region STATE
		switch( m_State ) {
		case E_STATE.IN_FADE_OUT:
			// Turns the overlay on and fades from transparent to opaque black.
			FadeBehaviour.I.SetActive( true );
			FadeBehaviour.I.SetFade( new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f), FADE_TIME);
			m_State = E_STATE.IN_FADE_OUT_WAIT;
			break;
		case E_STATE.IN_FADE_OUT_WAIT:
			// Content is drawn only after the screen is fully black, so the swap is never visible.
			if( FadeBehaviour.I.IsFadeEnd() == true ) {
				m_State = E_STATE.IN_FADE_IN;
				UnitInfoDraw();
				if(m_UnitInfoCb != null) m_UnitInfoCb( true );
			}
			break;
			
		case E_STATE.IN_FADE_IN:
			// Fades from opaque black back to transparent, revealing the drawn screen.
			FadeBehaviour.I.SetFade( new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f), FADE_TIME);
			m_State = E_STATE.IN_FADE_IN_WAIT;
			break;
		case E_STATE.IN_FADE_IN_WAIT:
			if( FadeBehaviour.I.IsFadeEnd() == true ) {
				// The overlay is switched off only after the reveal completes.
				FadeBehaviour.I.SetActive( false );
				m_State = E_STATE.UNIT_INFO_MAIN;
			}
			break;
		case E_STATE.UNIT_INFO_MAIN:
			// The else-if means a press and its release are handled on different frames.
			if( m_bTouchStart == false && LibInput.I.IsTouchStart ) {
				m_bTouchStart = true;
			}
			else if( m_bTouchStart == true && m_bTouchStart == true && LibInput.I.IstouchEnd ) {
				m_bTouchStart = false;
				// Plays the cancel sound effect at maximum rate, then starts the closing fade.
				libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.CANCEL), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
				m_State = E_STATE.OUT_FADE_OUT;
			}
			break;
			
		case E_STATE.OUT_FADE_OUT:
			FadeBehaviour.I.SetActive( true );
			FadeBehaviour.I.SetFade( new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f), FADE_TIME);
			m_State = E_STATE.OUT_FADE_OUT_WAIT;
			break;
		case E_STATE.OUT_FADE_OUT_WAIT:
			// Content is hidden while fully black, then the caller is told with false.
			if( FadeBehaviour.I.IsFadeEnd() == true ) {
				m_State = E_STATE.OUT_FADE_IN;
				UnitInfoDisable();
				if(m_UnitInfoCb != null) m_UnitInfoCb( false );
			}
			break;
			
		case E_STATE.OUT_FADE_IN:
			FadeBehaviour.I.SetFade( new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f), FADE_TIME);
			m_State = E_STATE.OUT_FADE_IN_WAIT;
			break;
		case E_STATE.OUT_FADE_IN_WAIT:
			// Final cleanup: overlay off, root hidden, unit id reset and callback cleared; IsEnd
			// then reports true.
			if( FadeBehaviour.I.IsFadeEnd() == true ) {
				FadeBehaviour.I.SetActive( false );
				m_State = E_STATE.NONE;
				m_GameObject.SetActive( false );
				m_unitId = -1;
				
				m_UnitInfoCb = null;
			}
			break;
		}
		#endregion

		// UI のアップデート
		for( int i = 0; i < m_UI.Length; i++ ) {
			m_UI[i].Update();
		}

		for( int i = 0; i < m_Font.Length; i++ ) {
			m_Font[i].Update();
		}

		for( int i = 0; i < m_NumFont.Length; i++ ) {
			m_NumFont[i].Update();
		}
	}

	public void StartUnitInfo(CallbackUnitInfo cb, int unitId, int skillLv) {
		// If the unit has no parameters, it returns without touching any state, so the callback is
		// never called. It does not check the current state, so a call mid-session restarts from
		// IN_FADE_OUT.
		Param param = ParamManager.I.GetParam( unitId );
		if( param == null ) return;
		
		m_unitId = unitId;
		
		m_skillLv = skillLv;
		// A level of 0 or below is shown as 1.
		if( m_skillLv < 1 ) m_skillLv = 1;
		
		m_GameObject.SetActive( true );
		m_UnitInfoCb = cb;
		
		m_State = E_STATE.IN_FADE_OUT;
	}
	
	/// <summary>
	/// Also true before the first session, since m_State starts at NONE.
	/// </summary>
	public bool IsEnd() {
		return m_State == E_STATE.NONE;
	}

	
	//==============================================================================
	// Local Method
	private void UnitInfoDraw() {
		Param param;
		Sprite sprite;
		E_UI[] eUI;
		E_UI eui;
		Vector3[] uiPos;

		// May be null here; each data-dependent step checks it, leaving positioned sprites with
		// their previous images.
		param = ParamManager.I.GetParam( m_unitId );

		#region ui
		eUI = new E_UI[] {
			E_UI.BG_LEFT,
			E_UI.BG_RIGHT,
			
			E_UI.CLOSE_BUTTON,
			
			E_UI.UNIT_NAME_BASE,
			E_UI.UNIT_NO_BASE,
			
			E_UI.UNIT_RARE,
			
			E_UI.UNIT_LIFE_BASE,
			E_UI.UNIT_ATK_BASE,
			E_UI.UNIT_DEF_BASE,
			E_UI.UNIT_COST_BASE,
			E_UI.UNIT_ATTR_BASE,
			
			E_UI.UNIT_LIFE_STR,
			E_UI.UNIT_ATK_STR,
			E_UI.UNIT_DEF_STR,
			E_UI.UNIT_COST_STR,
			E_UI.UNIT_ATTR_STR,
			
			E_UI.UNIT_ATTR,
			E_UI.UNIT_ATTACK_TYPE,
			E_UI.UNIT_ATTACK_TYPE_BASE,
			E_UI.SKILL_INFO_BASE,
			E_UI.SKILL_LV_BASE,

			E_UI.UNIT,
		};

		// Indexed by the loop counter i in parallel with eUI, not by the E_UI value.
		uiPos = new Vector3[] {
			new Vector3(0.01f, 1f, 0),
			new Vector3(0.0f, 1f, 0),

			new Vector3(4.87f, 2.55f, 0),

			new Vector3(0, 2.62f, 0),
			new Vector3(-2.64f, 2.88f, 0),

			new Vector3(2.69f, 2.68f, 0),

			new Vector3(3.86f, 1.35f, 0),
			new Vector3(3.86f, 0.71f, 0),
			new Vector3(3.86f, 0.07f, 0),
			new Vector3(-3.8f, 1.35f, 0),
			new Vector3(-3.8f, 0.71f, 0),

			new Vector3(3.13f, 1.36f, 0),
			new Vector3(3.13f, 0.72f, 0),
			new Vector3(3.13f, 0.08f, 0),
			new Vector3(-4.53f, 1.36f, 0),
			new Vector3(-4.53f, 0.72f, 0),

			new Vector3(-2.97f, 0.71f, 0),
			new Vector3(-3.81f, -0.29f, 0),
			new Vector3(-3.83f, -0.09f, 0),
			new Vector3(0, -2.13f, 0),
			new Vector3(2.36f, -1.4f, 0),

			new Vector3(0, 0.87f, 0),
		};

		for( int i = 0; i < eUI.Length; i++ ) {
			eui = eUI[i];

			m_UI[(int)eui].m_GameObject.SetActive( true );
			m_UI[(int)eui].SetPos( uiPos[i] );

			if(eui == E_UI.BG_RIGHT) {
				// Rotating 180 degrees about Y mirrors the left background to form the right half.
				m_UI[(int)eui].SetRot( new Vector3(0, 180, 0) );
			}
			else if(eui == E_UI.UNIT_RARE) {
				if( param != null ) {
					int rank;

					// Assumes the rarity sprites are consecutive in E_SPRITE: Rarity 3 gives rank
					// 2, selecting UNIT_INFO_RARE_01 + 2.
					rank = param.Rarity - 1;

					sprite = MenuBehaviour.I.GetSprite((MenuBehaviour.E_SPRITE)(((int)MenuBehaviour.E_SPRITE.UNIT_INFO_RARE_01) + rank));
					m_UI[(int)eui].SetSprite( sprite );
				}
			}
			else if(eui == E_UI.UNIT_ATTR) {
				if( param != null ) {
					int attr = (int)param.Attr;

					// Attribute sprites are likewise consecutive from UNIT_INFO_ATTR_0. The colour
					// table below has three entries, so Attr values 0 to 2 index it; for example,
					// Attr 1 tints the name base (110, 200, 50, 255) in byte terms.
					sprite = MenuBehaviour.I.GetSprite((MenuBehaviour.E_SPRITE)(((int)MenuBehaviour.E_SPRITE.UNIT_INFO_ATTR_0) + attr));
					m_UI[(int)eui].SetSprite( sprite );

					Color[] col;
					// The name base's colour animation is stopped before the fixed attribute
					// colour is set.
					m_UI[(int)E_UI.UNIT_NAME_BASE].m_ColorAnim.StopAnim = true;
					col = new Color[]{
						LibSprite.CalcColByteToFloat(230, 45, 45, 255),
						LibSprite.CalcColByteToFloat(110, 200, 50, 255),
						LibSprite.CalcColByteToFloat(35, 110, 255, 255),
					};
					m_UI[(int)E_UI.UNIT_NAME_BASE].SetColor( col[(int)param.Attr] );
				}
			}
			else if(eui == E_UI.UNIT_ATTACK_TYPE) {
				if( param != null ) {
					int ctg = (int)param.Ctg;
					
					// Categories 0 and 1 select consecutive sprites from the short attack type.
					// Any other category uses the long-type sprites offset by param.Target, e.g.
					// Target 2 gives UNIT_INFO_ATTACK_TYPE_LONG_1 + 2.
					if(ctg == 0 || ctg == 1) {
						sprite = MenuBehaviour.I.GetSprite((MenuBehaviour.E_SPRITE)(((int)MenuBehaviour.E_SPRITE.UNIT_INFO_ATTACK_TYPE_SHORT) + ctg));
					}
					else {
						sprite = MenuBehaviour.I.GetSprite((MenuBehaviour.E_SPRITE)(((int)MenuBehaviour.E_SPRITE.UNIT_INFO_ATTACK_TYPE_LONG_1) + param.Target));
					}
					m_UI[(int)eui].SetSprite( sprite );
				}
			}
			else if(eui == E_UI.UNIT) {
				if( param != null ) {
					// Loads the unit's own sprite by its Id with 2 as the second argument.
					sprite = MenuBehaviour.I.GetUnitSprite(param.Id, 2);
					m_UI[(int)eui].SetSprite( sprite );
				}
			}
		}
		#endregion

		#region FONT
		if( param !=  null ) {
			m_Font[(int)E_FONT.UNIT_NAME].SetText(param.Name, new Vector2(0, 2.66f));
			// The number shown is the zero-based id plus one, so unit 0 displays as 1; 3 is passed
			// as ConvString's third argument.
			m_NumFont[(int)E_NUM_FONT.UNIT_ID].SetText( Number.ConvString(m_unitId + 1, false, 3, false, new Color(255, 255, 255, 128)), new Vector2(-2.27f, 2.89f) ); 

			m_NumFont[(int)E_NUM_FONT.LIFE].SetText( Number.ConvString(param.MaxLife, false, 3, false, new Color(255, 255, 255, 128)), new Vector2(4.7f, 1.35f) ); 
			m_NumFont[(int)E_NUM_FONT.ATK].SetText( Number.ConvString(param.Atk, false, 3, false, new Color(255, 255, 255, 128)), new Vector2(4.7f, 0.71f) ); 
			m_NumFont[(int)E_NUM_FONT.DEF].SetText( Number.ConvString(param.Def, false, 3, false, new Color(255, 255, 255, 128)), new Vector2(4.7f, 0.07f) ); 
			// The drawer named COST is filled with param.Rarity.
			m_NumFont[(int)E_NUM_FONT.COST].SetText( Number.ConvString(param.Rarity, false, 3, false, new Color(255, 255, 255, 128)), new Vector2(-2.96f, 1.35f) ); 

			// SkillId -1 marks a unit without a skill. If the skill parameters lookup returns
			// null, no skill text is written and SKILL_LV_BASE stays visible.
			if(param.SkillId != -1) {
				SkillParam sparam = ParamManager.I.GetSkillParam( param.SkillId );
				if( sparam != null ) {
					m_Font[(int)E_FONT.SKILL_NAME].SetText(sparam.Name, new Vector2(-0.57f, -1.39f));
					m_Font[(int)E_FONT.SKILL_TGT].SetText(sparam.CalcSkillTgtString(), new Vector2(-3.99f, -1.89f));
					m_Font[(int)E_FONT.SKILL_HELP].SetText(sparam.Info, new Vector2(-3.99f, -2.39f));

					// Maximum level at x 2.81 and current level at x 2.4, both with 2 passed as
					// ConvString's third argument.
					m_NumFont[(int)E_NUM_FONT.SKILL_LV_BUNBO].SetText( Number.ConvString(sparam.MaxSkillLv, false, 2, false, new Color(255, 255, 255, 128)), new Vector2(2.81f, -1.4f) ); 
					m_NumFont[(int)E_NUM_FONT.SKILL_LV_BUNSHI].SetText( Number.ConvString(m_skillLv, false, 2, false, new Color(255, 255, 255, 128)), new Vector2(2.4f, -1.4f) ); 
				}
			}
			else {
				// Common message 0 replaces the skill name, centred at x 0. SKILL_LV_BASE was
				// activated in the sprite loop above, so it must be hidden after that loop.
				m_Font[(int)E_FONT.SKILL_NAME].SetText(CmnMsgManager.I.GetMsg(0), new Vector2(0, -1.39f));
				m_UI[(int)E_UI.SKILL_LV_BASE].m_GameObject.SetActive( false );
			}
		}
		#endregion
	}

	/// <summary>
	/// Clears the touch flag, hides every sprite and releases all text. The root stays active until
	/// the closing fade ends so Update keeps running.
	/// </summary>
	private void UnitInfoDisable() {
		m_bTouchStart = false;

		for( int i = 0; i < m_UI.Length; i++ ) {
			m_UI[i].m_GameObject.SetActive( false );
		}

		for( int i = 0; i < m_Font.Length; i++ ) {
			m_Font[i].ReleaseText();
		}

		for( int i = 0; i < m_NumFont.Length; i++ ) {
			m_NumFont[i].ReleaseText();
		}
	}
}
