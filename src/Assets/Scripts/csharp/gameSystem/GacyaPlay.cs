/*
 * Runs the menu's gacha screen as a frame-driven state machine: the owner calls InMenuTop once,
 * then Update every frame until IsEnd turns true. SetMove enters a state, resetting m_MoveCount
 * and starting that state's fades, sounds and tutorial arrows; Update counts frames, moves the
 * screen and advances states on timers or released taps. A chosen button opens the purchase
 * dialog, then Play draws units, charges money, opens or levels each unit and saves. The box and
 * card states then show the stored results one card at a time. All sprites and text hang under one
 * root GameObject, so deactivating it hides the screen and makes Update return at once.
 */
using UnityEngine;
using UnityLib;

/// <summary>
/// ガチャ画面
/// </summary>
public sealed class GacyaPlay
{
	//==========================================================================
	// ■ 定数
	//==========================================================================
	/// <summary> ノーマルガチャ 1回の値段 </summary>
	public static readonly int NORMAL_1_GACYA_MONEY	= 100;
	/// <summary> ＰｖＰガチャ 1回の値段 </summary>
	public static readonly int NORMAL_2_GACYA_MONEY	= 300;
	/// <summary> レアガチャ 1回の値段 </summary>
	public static readonly int RARE_GACYA_MONEY		= 1000;

	/// <summary> ボタンの数 </summary>
	private static readonly int GACYA_BUTTON_MAX = 3;

	/// <summary> ボタンごとのガチャの種類 </summary>
	private static readonly Gacya.E_GACYA_TYPE[] GACYA_TYPE = {
		Gacya.E_GACYA_TYPE.NORMAL_1,
		Gacya.E_GACYA_TYPE.NORMAL_2,
		Gacya.E_GACYA_TYPE.RARE_NORMAL,
	};

	/// <summary> ボックス発光のコマ送り時間 </summary>
	private static readonly int BOX_EFFECT_CHANGE_TIME = 4;
	/// <summary> ボックスが開くまでの時間 </summary>
	private static readonly int BOX_WAIT_TIME = 40;
	/// <summary> ボックスが開いてからカードが出るまでの時間 </summary>
	private static readonly int BOX_OPEN_TIME = 20;
	/// <summary> LvMaxの点滅時間 </summary>
	private static readonly int LV_MAX_CHANGE_TIME = 8;

	/// <summary> 結果カードの位置 </summary>
	private static readonly Vector3 CARD_POS = new Vector3(0.39f, 0.75f, 0f);


	//==========================================================================
	// ■ 列挙
	//==========================================================================
	/// <summary>
	/// UIスプライトのID
	/// </summary>
	private enum E_UI {
		/// <summary>
		/// The first nine values are three columns of button base, text and icon. The constructor's
		/// graphic, order and position tables follow this enum order entry for entry, and several
		/// loops run from NORMAL_1_BUTTON_BASE to RARE_BUTTON_ICON, so these must stay contiguous.
		/// </summary>
		NORMAL_1_BUTTON_BASE,
		NORMAL_2_BUTTON_BASE,
		RARE_BUTTON_BASE,
		NORMAL_1_BUTTON,
		NORMAL_2_BUTTON,
		RARE_BUTTON,
		NORMAL_1_BUTTON_ICON,
		NORMAL_2_BUTTON_ICON,
		RARE_BUTTON_ICON,

		/// <summary> ボックス発光 </summary>
		BOX_EFFECT,
		/// <summary> ボックス </summary>
		BOX,
		/// <summary> カード エフェクト </summary>
		CARD_EFFECT,
		/// <summary> カード下背景 </summary>
		CARD_BG,
		/// <summary> ガチャ結果 / カード合成 </summary>
		RESULT_TITLE,
		/// <summary>
		/// CARD_EFFECT through CLOSE_BUTTON is the range RESULT_2_GACYA_00 fades out, and
		/// everything from BOX_EFFECT on is what ResultDisable hides.
		/// </summary>
		CARD_NEW,
		LV_UP,
		LV_MAX,
		LV_R_ARROW,
		/// <summary>
		/// Only one of NEXT_BUTTON and CLOSE_BUTTON is shown per card, and both sit at the same
		/// position.
		/// </summary>
		NEXT_BUTTON,
		CLOSE_BUTTON,

		/// <summary> Enumの終端 </summary>
		MAX,
	}

	/// <summary>
	/// 文字スプライトID
	/// </summary>
	private enum E_FONT {
		/// <summary> ユニット名 </summary>
		UNIT_NAME,
		/// <summary> 合成前のLv </summary>
		OLD_LV,
		/// <summary> 合成後のLv </summary>
		NEW_LV,
		/// <summary> Enumの終端 </summary>
		MAX,
	}

	/// <summary> 内部ステート </summary>
	private enum E_STATE {
		/// <summary>
		/// NONE is only the state before InMenuTop, and Update has no case for it. The usual path
		/// is TOP_2_GACYA, GACYA_MAIN, GACYA_DIALOG, GACYA_2_BOX, BOX_IN, BOX_OPEN, then CARD_IN
		/// and CARD_MAIN once per card, RESULT_2_GACYA_00, optionally TUTORIAL_DIALOG,
		/// RESULT_2_GACYA_01 and back to GACYA_MAIN; the screen exits through GACYA_2_TOP or
		/// GACYA_2_BATTLE_SELECT.
		/// </summary>
		NONE,
		TOP_2_GACYA,
		RESULT_2_GACYA_01,
		GACYA_MAIN,
		GACYA_DIALOG,
		GACYA_2_BOX,
		BOX_IN,
		BOX_OPEN,
		CARD_IN,
		CARD_MAIN,
		RESULT_2_GACYA_00,
		TUTORIAL_DIALOG,
		GACYA_2_TOP,
		GACYA_2_BATTLE_SELECT,
	}

	/// <summary> 1枚ごとの結果 </summary>
	private enum E_RESULT {
		/// <summary>
		/// NEW leaves the level unchanged, LV_UP raised it by one, and LV_MAX found it already at
		/// the skill's maximum; ResultCardDraw picks the title and badges from this.
		/// </summary>
		NEW,
		LV_UP,
		LV_MAX,
	}

	//==========================================================================
	// ■ メンバ変数
	//==========================================================================
	private E_STATE m_State;
	/// <summary>
	/// Indexed by E_UI, with one sprite per value.
	/// </summary>
	private LibSprite[] m_UI;
	/// <summary>
	/// Indexed by E_FONT.
	/// </summary>
	private libFontDraw[] m_Font;
	private GameObject m_GameObject;
	/// <summary>
	/// Frames since the last SetMove; BOX_OPEN is the one state that starts it at BOX_WAIT_TIME
	/// instead of 0.
	/// </summary>
	private int m_MoveCount;
	private bool m_bModeEnd;
	/// <summary>
	/// Press flag and pressed index are handed by ref to GameManager.SpriteCollider2dCheck, which
	/// keeps the press state across frames; -1 means no button.
	/// </summary>
	private bool m_bTouchStart;
	private int m_TouchButtonNo = -1;

	/// <summary> 選んだガチャのボタン番号 </summary>
	private int m_GacyaNo;
	/// <summary> ダイアログで引ける回数 </summary>
	private int m_GacyaMax;

	/// <summary> 引いた結果 </summary>
	private int[] m_ResultId = new int[Gacya.GACYA_MAX];
	/// <summary>
	/// Play fills these per drawn unit, and only the first m_ResultNum entries are valid.
	/// </summary>
	private E_RESULT[] m_Result = new E_RESULT[Gacya.GACYA_MAX];
	private int[] m_ResultOldLv = new int[Gacya.GACYA_MAX];
	private int[] m_ResultLv = new int[Gacya.GACYA_MAX];
	private int m_ResultNum;
	/// <summary> 表示中の結果番号 </summary>
	private int m_ResultNo;


	//==========================================================================
	// ■ プロパティ
	//==========================================================================
	/// <summary>
	/// 終了チェック
	/// </summary>
	public bool IsEnd {
		// Becomes true on the frame the exit transition finishes; the next SetMove(TOP_2_GACYA)
		// clears it again.
		get { return m_bModeEnd; }
	}


	//==========================================================================
	// ■ メソッド
	//==========================================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public GacyaPlay() {
		// The root hangs under the menu object and starts inactive, so Update does nothing until
		// SetMove(TOP_2_GACYA) activates it.
		m_GameObject = new GameObject("GacyaPlay");
		m_GameObject.transform.parent = MenuBehaviour.I.gameObject.transform;
		m_GameObject.SetActive(false);

		// One graphic per E_UI value, in enum order; the three button bases share one sprite.
		MenuBehaviour.E_SPRITE[] cGraphTable = {
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.SELECT_BUTTON_BASE,
			MenuBehaviour.E_SPRITE.NORMAL_GACYA_BUTTON,
			MenuBehaviour.E_SPRITE.NORMAL_GACYA_2_BUTTON,
			MenuBehaviour.E_SPRITE.RARE_GACYA_BUTTON,
			MenuBehaviour.E_SPRITE.NORMAL_GACYA_BUTTON_ICON,
			MenuBehaviour.E_SPRITE.NORMAL_GACYA_BUTTON_ICON,
			MenuBehaviour.E_SPRITE.RARE_GACYA_BUTTON_ICON,
			MenuBehaviour.E_SPRITE.GACYA_BOX_EFFECT_00,
			MenuBehaviour.E_SPRITE.GACYA_NORMAL_BOX_00,
			MenuBehaviour.E_SPRITE.GACYA_CARD_EFFECT_00,
			MenuBehaviour.E_SPRITE.GACYA_CARD_BG,
			MenuBehaviour.E_SPRITE.GACYA_TITLE_GACYA_RESULT,
			MenuBehaviour.E_SPRITE.CARD_NEW,
			MenuBehaviour.E_SPRITE.GACYA_LV_UP,
			MenuBehaviour.E_SPRITE.GACYA_LV_MAX_00,
			MenuBehaviour.E_SPRITE.GACYA_LV_R_ARROW,
			MenuBehaviour.E_SPRITE.NEXT_BUTTON,
			MenuBehaviour.E_SPRITE.COMMON_CLOSE_BUTTON,
		};

		// Sorting order per E_UI value: button bases at 0 under their text and icons at 10, the
		// box and card glows at 10 behind the box and card background at 20, and all result UI at
		// 60, the same order the fonts use.
		int[] cSpLayerOrderTable = {
			0, 0, 0,
			10, 10, 10,
			10, 10, 10,
			10, 20,
			10, 20,
			60, 60, 60, 60, 60,
			60, 60,
		};

		// 位置（ボタンの文字とアイコンはボタンの子）
		Vector3[] cPosTable = {
			new Vector3(0.39f, 1.42f, 0f),
			new Vector3(0.39f, 0.22f, 0f),
			new Vector3(0.39f, -0.98f, 0f),
			new Vector3(0.13f, 0.05f, 0f),
			new Vector3(0.13f, 0.05f, 0f),
			new Vector3(0.13f, 0.05f, 0f),
			new Vector3(-2.47f, 0.08f, 0f),
			new Vector3(-2.47f, 0.08f, 0f),
			new Vector3(-2.47f, 0.08f, 0f),
			new Vector3(0.39f, 0.2f, 0f),
			new Vector3(0.39f, 0.2f, 0f),
			CARD_POS,
			CARD_POS,
			new Vector3(0.39f, 2.05f, 0f),
			new Vector3(CARD_POS.x + 0.42f, CARD_POS.y + 0.52f, 0f),
			new Vector3(0.39f, -1.05f, 0f),
			new Vector3(0.39f, -1.05f, 0f),
			new Vector3(0.39f, -1.6f, 0f),
			new Vector3(0.39f, -2.45f, 0f),
			new Vector3(0.39f, -2.45f, 0f),
		};

		m_UI = new LibSprite[(int)E_UI.MAX];
		for (int i = 0; i < m_UI.Length; i++) {
			m_UI[i] = new LibSprite(MenuBehaviour.I.GetSprite(cGraphTable[i]), m_GameObject, "ui" + i);
			m_UI[i].m_GameObject.SetActive(false);
			m_UI[i].SetSortingLayerName(GameDefine.UI_FORE);
			m_UI[i].SetSortingOrder(cSpLayerOrderTable[i]);
			// Indices 3 to 8 map to base (i - 3) % 3, so text and icon follow their own button.
			// For example, RARE_BUTTON_ICON (8) gives 5 % 3 = 2, the rare base.
			if (i >= (int)E_UI.NORMAL_1_BUTTON && i <= (int)E_UI.RARE_BUTTON_ICON) {
				// ボタンの文字とアイコンはボタンの子
				m_UI[i].SetParent(m_UI[(i - (int)E_UI.NORMAL_1_BUTTON) % GACYA_BUTTON_MAX].m_GameObject);
			}
			m_UI[i].SetPos(cPosTable[i]);
		}

		// The unit name uses the text font and is centered. The old and new levels use the number
		// font, right- and left-aligned, so they sit on either side of the level arrow.
		LibFontDic.E_FONT_DIC_CTG[] cFontDicTable = {
			LibFontDic.E_FONT_DIC_CTG.FONT_32_0,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_04,
			LibFontDic.E_FONT_DIC_CTG.CMN_NO_04,
		};
		libFontDraw.E_ALIGN[] cAlignTable = {
			libFontDraw.E_ALIGN.CENTER,
			libFontDraw.E_ALIGN.RIGHT,
			libFontDraw.E_ALIGN.LEFT,
		};

		m_Font = new libFontDraw[(int)E_FONT.MAX];
		for (int i = 0; i < m_Font.Length; i++) {
			// Each font object can show at most 16 glyphs; the last argument is true only for the
			// text font.
			m_Font[i] = new libFontDraw("font" + i, 16, LibFontDic.GetFontDic(cFontDicTable[i]), m_GameObject,
			                            cFontDicTable[i] == LibFontDic.E_FONT_DIC_CTG.FONT_32_0);
			m_Font[i].SetSortingLayerName(GameDefine.UI_FORE);
			m_Font[i].SetSortingOrder(60);
			m_Font[i].ALIGN = cAlignTable[i];
			m_Font[i].VALIGN = libFontDraw.E_VALIGN.MIDDLE;
			m_Font[i].SetMergin(LibFontDic.DEF_MERGIN[(int)cFontDicTable[i]]);
			// Each font gets a color animation so the result text can fade together with the
			// sprites.
			m_Font[i].AddColorAnim();
		}

		m_State = E_STATE.NONE;
		m_MoveCount = 0;
		m_bModeEnd = false;
		m_bTouchStart = false;
		m_TouchButtonNo = -1;
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Update() {
		// The root is inactive before InMenuTop and after an exit, so no state runs then.
		if (m_GameObject.activeInHierarchy == false) {
			return;
		}

		switch (m_State) {
		case E_STATE.TOP_2_GACYA:		// トップ又はバトル選択からやってくる
		case E_STATE.RESULT_2_GACYA_01:	// 結果から戻ってくる
			// Coming from the top or battle select, the screen slides from MENU_ALL_MOVE_X to 0
			// while the buttons fade in. Returning from a result only waits out the fade and
			// leaves the position alone.
			m_MoveCount++;
			{
				float fPosX = 0;
				// fPosX stays 0 on the final frame, so the screen lands exactly in place.
				if (m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME) {
					fPosX = libMath.SlowdownFloat(MenuBehaviour.MENU_ALL_MOVE_X, 0, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME);
				}
				if (m_State == E_STATE.TOP_2_GACYA) {
					m_GameObject.transform.localPosition = new Vector3(fPosX, 0, 0);
				}
				if (m_MoveCount >= MenuBehaviour.MENU_ALL_MOVE_TIME) {
					SetMove(E_STATE.GACYA_MAIN);
				}
			}
			break;

		case E_STATE.GACYA_MAIN:
			{
				// The index in this table is the button number: 0 to 2 match GACYA_TYPE and the
				// price table in Play, and 3 is the menu's shared return button.
				LibSprite[] pSpriteTable = {
					m_UI[(int)E_UI.NORMAL_1_BUTTON_BASE],
					m_UI[(int)E_UI.NORMAL_2_BUTTON_BASE],
					m_UI[(int)E_UI.RARE_BUTTON_BASE],
					MenuBehaviour.I.GetSprite(MenuBehaviour.E_UI.RETURN_BUTTON)
				};

				// チュートリアル中は矢印の先だけ押せる
				int step = TutorialStep();
				// Outside the tutorial the step is -1, so every button is enabled. From step 4 on,
				// only the arrowed target is enabled: step 4 the first normal gacha, step 5 the
				// rare gacha, and step 6 and up the return button.
				bool[] bTouchEnable = { step < 4, step < 4, step < 4, step < 4 };
				if (step == 4) {
					bTouchEnable[0] = true;
				}
				else if (step == 5) {
					bTouchEnable[2] = true;
				}
				else if (step >= 6) {
					bTouchEnable[3] = true;
				}

				bool bLastTouchFlag = m_bTouchStart;
				bool bTouchCheck = GameManager.SpriteCollider2dCheck(GameManager.I.CameraObject,
				                                                     pSpriteTable, ref m_bTouchStart, ref m_TouchButtonNo, false);

				// A tap counts on release: pressed last frame, not pressed now, and the check
				// reports a hit.
				if (bLastTouchFlag && m_bTouchStart == false && bTouchCheck) {
					// A disabled button only leaves the switch; the sprite and font updates below
					// still run.
					if (bTouchEnable[m_TouchButtonNo] == false) {
						break;
					}

					// Compared by reference against the menu's return sprite.
					if (pSpriteTable[m_TouchButtonNo] == MenuBehaviour.I.GetSprite(MenuBehaviour.E_UI.RETURN_BUTTON)) {
						libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.CANCEL), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
						MenuBehaviour.I.SetTutorialArrowActive(false, Vector3.zero);

						// バトル選択から来たならバトル選択へ、でなければトップへ
						if (MenuBehaviour.I.IsBattleSelect2Gacya()) {
							SetMove(E_STATE.GACYA_2_BATTLE_SELECT);
						}
						else {
							SetMove(E_STATE.GACYA_2_TOP);
						}
					}
					else {
						libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
						m_GacyaNo = m_TouchButtonNo;
						SetMove(E_STATE.GACYA_DIALOG);
					}
				}
			}
			break;

		case E_STATE.GACYA_DIALOG:
			// Waits for the dialog opened in SetMove(GACYA_DIALOG), which also wrote m_GacyaMax.
			if (DialogBehaviour.I.IsDialog == false) {
				MenuBehaviour.I.SetReturnButtonActive(true);

				if (m_GacyaMax <= 0) {
					// お金が足りない（もどるだけ）
					SetMove(E_STATE.GACYA_MAIN);
				}
				else {
					// Dialog button 1 draws m_GacyaMax times (for example 3), and any other button
					// draws once. Play runs here, before the box appears, so money and the save
					// have already changed during the animation.
					Play(DialogBehaviour.I.TapButtonNo == 1 ? m_GacyaMax : 1);
					SetMove(E_STATE.GACYA_2_BOX);
				}
			}
			break;

		case E_STATE.GACYA_2_BOX:
			m_MoveCount++;
			// Waits while the buttons fade out.
			if (m_MoveCount >= MenuBehaviour.MENU_ALL_ALPHA_TIME) {
				SetMove(E_STATE.BOX_IN);
			}
			break;

		case E_STATE.BOX_IN:
		case E_STATE.BOX_OPEN:
			// The glow steps one frame every 4 counts across the four sprites following
			// GACYA_BOX_EFFECT_00: counts 0-3 show frame 0, 4-7 show frame 1, and 16 wraps back to
			// frame 0.
			m_MoveCount++;

			// ボックス発光のコマ送り
			m_UI[(int)E_UI.BOX_EFFECT].SetSprite(MenuBehaviour.I.GetSprite(
				MenuBehaviour.E_SPRITE.GACYA_BOX_EFFECT_00 + (m_MoveCount / BOX_EFFECT_CHANGE_TIME) % 4));

			// BOX_IN lasts 40 frames. SetMove(BOX_OPEN) puts the count back at 40, so the glow
			// carries on without a jump and BOX_OPEN ends at 60, twenty frames later.
			if (m_State == E_STATE.BOX_IN && m_MoveCount >= BOX_WAIT_TIME) {
				SetMove(E_STATE.BOX_OPEN);
			}
			else if (m_State == E_STATE.BOX_OPEN && m_MoveCount >= BOX_WAIT_TIME + BOX_OPEN_TIME) {
				// The box is hidden before the first card, and m_ResultNo starts the card loop at
				// 0.
				m_UI[(int)E_UI.BOX].m_GameObject.SetActive(false);
				m_UI[(int)E_UI.BOX_EFFECT].m_GameObject.SetActive(false);
				m_ResultNo = 0;
				SetMove(E_STATE.CARD_IN);
			}
			break;

		case E_STATE.CARD_IN:
			m_MoveCount++;
			// Waits while the fades started by ResultCardDraw run.
			if (m_MoveCount >= MenuBehaviour.MENU_ALL_MOVE_TIME) {
				SetMove(E_STATE.CARD_MAIN);
			}
			break;

		case E_STATE.CARD_MAIN:
			{
				m_MoveCount++;
				// LV_MAX alternates between two sprites every 8 frames: counts 0-7 show frame 0,
				// and 8-15 show frame 1.
				if (m_Result[m_ResultNo] == E_RESULT.LV_MAX) {
					// LvMaxの点滅
					m_UI[(int)E_UI.LV_MAX].SetSprite(MenuBehaviour.I.GetSprite(
						MenuBehaviour.E_SPRITE.GACYA_LV_MAX_00 + (m_MoveCount / LV_MAX_CHANGE_TIME) % 2));
				}

				LibSprite[] pSpriteTable = {
					m_UI[(int)E_UI.NEXT_BUTTON],
					m_UI[(int)E_UI.CLOSE_BUTTON]
				};

				bool bLastTouchFlag = m_bTouchStart;
				bool bTouchCheck = GameManager.SpriteCollider2dCheck(GameManager.I.CameraObject,
				                                                     pSpriteTable, ref m_bTouchStart, ref m_TouchButtonNo, false);

				if (bLastTouchFlag && m_bTouchStart == false && bTouchCheck) {
					libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);

					// Next is shown only while cards remain, which keeps m_ResultNo below
					// m_ResultNum.
					if (pSpriteTable[m_TouchButtonNo] == m_UI[(int)E_UI.NEXT_BUTTON]) {
						// 次のカード
						m_ResultNo++;
						SetMove(E_STATE.CARD_IN);
					}
					else {
						SetMove(E_STATE.RESULT_2_GACYA_00);
					}
				}
			}
			break;

		case E_STATE.RESULT_2_GACYA_00:
			m_MoveCount++;
			// Waits for the result UI, text and card to fade out.
			if (m_MoveCount >= MenuBehaviour.MENU_ALL_ALPHA_TIME) {
				ResultDisable();
				MenuBehaviour.I.CardSetActive(false, 0, 1);

				// Play sets step 5 after the tutorial's normal draw. Here m_State is set directly,
				// so m_MoveCount is not reset and no SetMove entry actions run.
				if (TutorialStep() == 5) {
					// 次はレアガチャ
					DialogBehaviour.I.StartDialogSimple(82, 88, DialogBehaviour.E_IN_TYPE.ALPHA_IN);
					m_State = E_STATE.TUTORIAL_DIALOG;
				}
				else {
					// RESULT_2_GACYA_01 fades the buttons back in without sliding the screen.
					SetMove(E_STATE.RESULT_2_GACYA_01);
				}
			}
			break;

		case E_STATE.TUTORIAL_DIALOG:
			if (DialogBehaviour.I.IsDialog == false) {
				SetMove(E_STATE.RESULT_2_GACYA_01);
			}
			break;

		case E_STATE.GACYA_2_TOP:
		case E_STATE.GACYA_2_BATTLE_SELECT:
			m_MoveCount++;
			// The exit to battle select slides the screen from 0 to -MENU_ALL_MOVE_X.
			if (m_State == E_STATE.GACYA_2_BATTLE_SELECT) {
				// 左側へ消えていく
				m_GameObject.transform.localPosition = new Vector3(
					libMath.SlowdownFloat(0, -MenuBehaviour.MENU_ALL_MOVE_X, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME), 0, 0);
			}
			// The exit to the top ends at the sooner of MENU_ALL_ALPHA_TIME and
			// MENU_ALL_MOVE_TIME; the exit to battle select waits the full move time.
			if ((m_State == E_STATE.GACYA_2_TOP && m_MoveCount >= MenuBehaviour.MENU_ALL_ALPHA_TIME)
			    || m_MoveCount >= MenuBehaviour.MENU_ALL_MOVE_TIME) {
				m_bModeEnd = true;
				AllDisable();
				m_GameObject.SetActive(false);
				// Returns before the updates below, since everything is now inactive.
				return;
			}
			break;
		}

		// Each frame, sprites and fonts advance their color animations, and this is what drives
		// every fade started in SetMove.
		for (int i = 0; i < m_UI.Length; i++) {
			m_UI[i].Update();
		}
		for (int i = 0; i < m_Font.Length; i++) {
			m_Font[i].Update();
		}
	}

	/// <summary>
	/// トップ(true)又はバトル選択(false)からやってくる
	/// </summary>
	public void InMenuTop(bool bInTop) {
		// Only a visit from the top fades the title and return button in here; from battle select
		// they are left as they are.
		if (bInTop) {
			MenuBehaviour.I.SetTitleAlpha(true);
			MenuBehaviour.I.SetReturnButtonAlpha(true);
		}
		SetMove(E_STATE.TOP_2_GACYA);
	}

	/// <summary>
	/// ステート設定
	/// </summary>
	private void SetMove(E_STATE state) {
		// The count is reset for every state; BOX_OPEN overrides it below.
		m_State = state;
		m_MoveCount = 0;

		switch (m_State) {
		case E_STATE.TOP_2_GACYA:
		case E_STATE.RESULT_2_GACYA_01:
			if (m_State == E_STATE.TOP_2_GACYA) {
				MenuBehaviour.I.SetTitleName(MenuBehaviour.E_SPRITE.TITLE_GACYA);
				m_GameObject.SetActive(true);
				// The screen starts off to the side at MENU_ALL_MOVE_X, and Update slides it to 0.
				m_GameObject.transform.localPosition = new Vector3(MenuBehaviour.MENU_ALL_MOVE_X, 0, 0);
				m_bModeEnd = false;
			}
			MenuBehaviour.I.SetReturnButtonActive(true);
			// Fades in all nine button sprites: the bases, their text and their icons.
			for (int i = (int)E_UI.NORMAL_1_BUTTON_BASE; i <= (int)E_UI.RARE_BUTTON_ICON; i++) {
				UIAlphaAnim((E_UI)i, true, MenuBehaviour.MENU_ALL_MOVE_TIME);
			}
			break;

		case E_STATE.GACYA_MAIN:
			// Clearing the touch state keeps a press carried over from an earlier state from being
			// read as a release here.
			m_bTouchStart = false;
			m_TouchButtonNo = -1;

			// チュートリアルの矢印
			switch (TutorialStep()) {
			case 4:
				MenuBehaviour.I.SetTutorialArrowActive(true, MenuBehaviour.I.GetTutorialArrowPos(MenuBehaviour.TUTORIAL_ARROW_TYPE.GACYA_NORMAL_GACYA));
				break;
			case 5:
				MenuBehaviour.I.SetTutorialArrowActive(true, MenuBehaviour.I.GetTutorialArrowPos(MenuBehaviour.TUTORIAL_ARROW_TYPE.GACYA_RARE_GACYA));
				break;
			case 6:
				MenuBehaviour.I.SetTutorialArrowActive(true, MenuBehaviour.I.GetTutorialArrowPos(MenuBehaviour.TUTORIAL_ARROW_TYPE.MENU_ALL_RETURN), true);
				break;
			}
			break;

		case E_STATE.GACYA_DIALOG:
			MenuBehaviour.I.SetTutorialArrowActive(false, Vector3.zero);
			MenuBehaviour.I.SetReturnButtonActive(false);
			// Passes the chosen gacha type and the current money; the dialog writes the affordable
			// draw count into m_GacyaMax.
			DialogBehaviour.I.GacyaDialog(GACYA_TYPE[m_GacyaNo], GameData.I.GetMoney(), ref m_GacyaMax);
			break;

		case E_STATE.GACYA_2_BOX:
			MenuBehaviour.I.SetReturnButtonActive(false);
			for (int i = (int)E_UI.NORMAL_1_BUTTON_BASE; i <= (int)E_UI.RARE_BUTTON_ICON; i++) {
				UIAlphaAnim((E_UI)i, false, MenuBehaviour.MENU_ALL_ALPHA_TIME);
			}
			break;

		case E_STATE.BOX_IN:
			for (int i = (int)E_UI.NORMAL_1_BUTTON_BASE; i <= (int)E_UI.RARE_BUTTON_ICON; i++) {
				// The faded buttons are hidden outright, and the box sprite is picked as rare or
				// normal from the chosen gacha type.
				m_UI[i].m_GameObject.SetActive(false);
			}
			m_UI[(int)E_UI.BOX].SetSprite(MenuBehaviour.I.GetSprite(GACYA_TYPE[m_GacyaNo] == Gacya.E_GACYA_TYPE.RARE_NORMAL ?
				MenuBehaviour.E_SPRITE.GACYA_RARE_BOX_00 : MenuBehaviour.E_SPRITE.GACYA_NORMAL_BOX_00));
			UIAlphaAnim(E_UI.BOX, true, MenuBehaviour.MENU_ALL_MOVE_TIME);
			UIAlphaAnim(E_UI.BOX_EFFECT, true, MenuBehaviour.MENU_ALL_MOVE_TIME);
			libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.TREASURE_01), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
			break;

		case E_STATE.BOX_OPEN:
			// ボックスが開く（カウントはそのまま続ける）
			m_MoveCount = BOX_WAIT_TIME;
			m_UI[(int)E_UI.BOX].SetSprite(MenuBehaviour.I.GetSprite(GACYA_TYPE[m_GacyaNo] == Gacya.E_GACYA_TYPE.RARE_NORMAL ?
				MenuBehaviour.E_SPRITE.GACYA_RARE_BOX_01 : MenuBehaviour.E_SPRITE.GACYA_NORMAL_BOX_01));
			libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.TREASURE_02), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
			break;

		case E_STATE.CARD_IN:
			// Shows card m_ResultNo; Next in CARD_MAIN increments it before coming back here.
			ResultCardDraw(m_ResultNo);
			libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.TREASURE_03), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0);
			break;

		case E_STATE.CARD_MAIN:
			m_bTouchStart = false;
			m_TouchButtonNo = -1;
			break;

		case E_STATE.RESULT_2_GACYA_00:
			// Only active sprites are faded, because UIAlphaAnim activates its sprite and would
			// briefly show hidden badges.
			for (int i = (int)E_UI.CARD_EFFECT; i <= (int)E_UI.CLOSE_BUTTON; i++) {
				if (m_UI[i].m_GameObject.activeSelf) {
					UIAlphaAnim((E_UI)i, false, MenuBehaviour.MENU_ALL_ALPHA_TIME);
				}
			}
			for (int i = 0; i < m_Font.Length; i++) {
				m_Font[i].PlayColorAnim(new Color(1, 1, 1, 1), new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), MenuBehaviour.MENU_ALL_ALPHA_TIME, false);
			}
			// The shared card fades out with the same timing.
			MenuBehaviour.I.CardAlphaAnime3(false, 0, new Color(1, 1, 1, 1), new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), MenuBehaviour.MENU_ALL_ALPHA_TIME, false);
			break;

		case E_STATE.GACYA_2_TOP:
		case E_STATE.GACYA_2_BATTLE_SELECT:
			// The title and return button fade out only when leaving for the top.
			if (m_State == E_STATE.GACYA_2_TOP) {
				MenuBehaviour.I.SetTitleAlpha(false);
				MenuBehaviour.I.SetReturnButtonAlpha(false);
			}
			for (int i = (int)E_UI.NORMAL_1_BUTTON_BASE; i <= (int)E_UI.RARE_BUTTON_ICON; i++) {
				UIAlphaAnim((E_UI)i, false, MenuBehaviour.MENU_ALL_ALPHA_TIME);
			}
			break;
		}
	}

	/// <summary>
	/// ガチャを引いて、支払い、ユニットを入手又は合成してセーブ
	/// </summary>
	private void Play(int num) {
		// num must not exceed Gacya.GACYA_MAX, the size of ids and of every result array.
		int[] ids = new int[Gacya.GACYA_MAX];
		Gacya.GacyaPlay(GACYA_TYPE[m_GacyaNo], num, ref ids);

		// Prices follow button order, and the charge is price × num. For example, three rare draws
		// pass 1000 × 3 = 3000 with flag false, while the tutorial grant below passes true.
		int[] MONEY = { NORMAL_1_GACYA_MONEY, NORMAL_2_GACYA_MONEY, RARE_GACYA_MONEY };
		GameData.I.AddMoney((ulong)(MONEY[m_GacyaNo] * num), false);

		m_ResultNum = num;
		// Game data changes inside the loop, so a new unit drawn twice in one go comes out NEW,
		// then LV_UP.
		for (int i = 0; i < num; i++) {
			int id = ids[i];
			int lv = GameData.I.m_UnitSkillLv[id];
			m_ResultId[i] = id;
			m_ResultOldLv[i] = lv;

			if (GameData.I.IsUnitOpenFlag(id) == false) {
				GameData.I.SetUnitOpenFlag(id, true);
				m_Result[i] = E_RESULT.NEW;
			}
			else if (lv < ParamManager.I.GetSkillParam(ParamManager.I.GetParam(id).SkillId).MaxSkillLv) {
				GameData.I.m_UnitSkillLv[id] = ++lv;
				m_Result[i] = E_RESULT.LV_UP;
			}
			else {
				// At max level nothing changes, so the old and new levels are equal.
				m_Result[i] = E_RESULT.LV_MAX;
			}
			m_ResultLv[i] = lv;
		}

		// チュートリアル  ノーマルガチャ→5  レアガチャ→6
		if (TutorialStep() == 4) {
			// Step 4's normal draw moves the tutorial to step 5, which points Update and SetMove
			// at the rare button.
			GameData.I.SetVal(GameData.E_VAL.TUTORIAL_STEP, 5);
			GameData.I.AddMoney((ulong)RARE_GACYA_MONEY, true);	// チュートリアルのレアガチャ分
		}
		else if (TutorialStep() == 5) {
			GameData.I.SetVal(GameData.E_VAL.TUTORIAL_STEP, 6);
			// The first unit of the tutorial rare draw is kept in the save values.
			GameData.I.SetVal(GameData.E_VAL.TUTORIAL_RARE_GACYA_UNIT_ID, ids[0]);
		}

		MenuBehaviour.I.MoneyDraw();
		// Saved once, after all units, levels, money and tutorial values are set.
		GameManager.I.SaveGame();
	}

	/// <summary>
	/// 結果のカードを1枚描画
	/// </summary>
	private void ResultCardDraw(int no) {
		// Clears the previous card's box, badges, buttons and text before showing this one.
		ResultDisable();

		int id = m_ResultId[no];
		MenuBehaviour.I.CardSetActive(false, 0, 1);
		// The menu's shared card is reparented under this screen's root so it moves and hides with
		// it.
		MenuBehaviour.I.CardSetParent(m_GameObject, 0, 1);
		MenuCommon.CardDraw(0, id, m_ResultLv[no], CARD_POS, true);
		MenuBehaviour.I.CardAlphaAnime3(true, 0, new Color(1, 1, 1, 0), new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), MenuBehaviour.MENU_ALL_MOVE_TIME, false);

		// 新しいユニットはガチャ結果、持っているユニットはカード合成
		m_UI[(int)E_UI.RESULT_TITLE].SetSprite(MenuBehaviour.I.GetSprite(m_Result[no] == E_RESULT.NEW ?
			MenuBehaviour.E_SPRITE.GACYA_TITLE_GACYA_RESULT : MenuBehaviour.E_SPRITE.GACYA_TITLE_CARD_GOUSEI));
		// The blink restarts from frame 0 for each card.
		m_UI[(int)E_UI.LV_MAX].SetSprite(MenuBehaviour.I.GetSprite(MenuBehaviour.E_SPRITE.GACYA_LV_MAX_00));

		// Next appears while more cards remain, otherwise Close: with 3 results, cards 0 and 1
		// show Next and card 2 shows Close.
		E_UI[] uiTable = { E_UI.CARD_EFFECT, E_UI.CARD_BG, E_UI.RESULT_TITLE,
			no + 1 < m_ResultNum ? E_UI.NEXT_BUTTON : E_UI.CLOSE_BUTTON };
		for (int i = 0; i < uiTable.Length; i++) {
			UIAlphaAnim(uiTable[i], true, MenuBehaviour.MENU_ALL_MOVE_TIME);
		}

		if (m_Result[no] == E_RESULT.NEW) {
			UIAlphaAnim(E_UI.CARD_NEW, true, MenuBehaviour.MENU_ALL_MOVE_TIME);
		}
		else if (m_Result[no] == E_RESULT.LV_UP) {
			UIAlphaAnim(E_UI.LV_UP, true, MenuBehaviour.MENU_ALL_MOVE_TIME);
			UIAlphaAnim(E_UI.LV_R_ARROW, true, MenuBehaviour.MENU_ALL_MOVE_TIME);
			// The two levels are placed 0.3 to either side of the arrow's x of 0.39.
			m_Font[(int)E_FONT.OLD_LV].SetText(Number.ConvString(m_ResultOldLv[no], false, 2, false, Color.white), new Vector2(0.09f, -1.6f));
			m_Font[(int)E_FONT.NEW_LV].SetText(Number.ConvString(m_ResultLv[no], false, 2, false, Color.white), new Vector2(0.69f, -1.6f));
		}
		else {
			UIAlphaAnim(E_UI.LV_MAX, true, MenuBehaviour.MENU_ALL_MOVE_TIME);
		}

		m_Font[(int)E_FONT.UNIT_NAME].SetText(ParamManager.I.GetParam(id).Name, new Vector2(0.39f, -0.45f));
		// All three fonts fade in; the level fonts stay empty for NEW and LV_MAX because
		// ResultDisable released their text.
		for (int i = 0; i < m_Font.Length; i++) {
			m_Font[i].PlayColorAnim(new Color(1, 1, 1, 0), new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), MenuBehaviour.MENU_ALL_MOVE_TIME, false);
		}
	}

	/// <summary>
	/// UIを表示してフェードイン(true)、又はフェードアウト(false)
	/// </summary>
	private void UIAlphaAnim(E_UI ui, bool bIn, int frame) {
		Color cFromColor0 = new Color(1, 1, 1, 0);
		Color cFromColor1 = new Color(1, 1, 1, 1);
		// The sprite is activated either way; a fade out leaves it active at alpha 0 until
		// ResultDisable, AllDisable or BOX_IN deactivates it.
		m_UI[(int)ui].m_GameObject.SetActive(true);
		if (bIn) {
			// Alpha is set to 0 at once, before the animation first runs in the next Update.
			m_UI[(int)ui].SetAlpha(0);
			m_UI[(int)ui].m_ColorAnim.PlayAnim(cFromColor0, cFromColor0, cFromColor1, frame, false);
		}
		else {
			m_UI[(int)ui].m_ColorAnim.PlayAnim(cFromColor1, cFromColor1, cFromColor0, frame, false);
		}
	}

	/// <summary>
	/// 結果表示のUIを全て消す
	/// </summary>
	private void ResultDisable() {
		// Covers BOX_EFFECT through CLOSE_BUTTON, the box as well as all result UI, and leaves the
		// button sprites alone.
		for (int i = (int)E_UI.BOX_EFFECT; i < (int)E_UI.MAX; i++) {
			m_UI[i].m_GameObject.SetActive(false);
		}
		// Fonts stop fading and drop their glyphs.
		for (int i = 0; i < m_Font.Length; i++) {
			m_Font[i].StopColorAnim();
			m_Font[i].ReleaseText();
		}
	}

	/// <summary>
	/// すべてのオブジェクトを非アクティブにする
	/// </summary>
	private void AllDisable() {
		for (int i = 0; i < m_UI.Length; i++) {
			m_UI[i].m_GameObject.SetActive(false);
		}
		// ResultDisable adds the font cleanup; the sprite part repeats what the loop above did.
		ResultDisable();
	}

	/// <summary>
	/// チュートリアル中はそのステップ、でなければ-1
	/// </summary>
	private int TutorialStep() {
		// Returning -1 outside the tutorial makes every step check in this class fall through, and
		// step < 4 holds.
		if (GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL) == false) {
			return -1;
		}
		return GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP);
	}
}
