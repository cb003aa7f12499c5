/*
 * Shows one dialog at a time and runs it frame by frame. A Start call checks its input, lays out
 * the window, title band, one or two buttons and their texts, and starts a fade-in or slide-in.
 * Update then waits for a button tap, stores which button in TapButtonNo, fades the dialog out
 * through OutDialog, and tears it down in ExitDialog. The helper methods resolve message ids
 * through CmnMsgManager, and a chained mode pages through title/body id pairs inside one open
 * dialog. FadeBehaviour, also in this file, is a persistent singleton that drives a fade sprite's
 * color animation and reports when it ends.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake must run before any Start call, because all sprites and fonts are created there and every
/// later method indexes into them.
/// </summary>
public class DialogBehaviour : MonoBehaviour
{
	/// <summary>
	/// インスタンス
	/// </summary>
	private static DialogBehaviour s_instance;

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	public static DialogBehaviour I
	{
		// Set in Awake, so it is null until this object has awoken; if several instances awake,
		// the last one wins.
		get { return s_instance; }
	}
	
	/// <summary>
	/// アニメーション時間
	/// </summary>
	private static readonly int ALPHA_TIME = 5;

	/// <summary>
	/// アニメーション時間
	/// </summary>
	private static readonly int SLIDE_TIME = 10;

	/// <summary>
	/// 画像の種類
	/// </summary>
	public enum E_UI
	{
		/// <summary>
		/// 無し
		/// </summary>
		NONE = -1,

		/// <summary>
		/// ウィンドウ
		/// </summary>
		WINDOW = 0,

		/// <summary>
		/// タイトルの下地
		/// </summary>
		TITLE_BASE,

		/// <summary>
		/// ボタン0
		/// </summary>
		BUTTON_00,

		/// <summary>
		/// ボタン1
		/// </summary>
		BUTTON_01,

		/// <summary>
		/// 種類の数
		/// </summary>
		MAX
	}

	/// <summary>
	/// フォントの種類
	/// </summary>
	private enum E_FONT
	{
		/// <summary>
		/// タイトル
		/// </summary>
		TITLE,
		
		/// <summary>
		/// 説明
		/// </summary>
		INFO,

		/// <summary>
		/// ボタン0
		/// </summary>
		BUTTON_00,

		/// <summary>
		/// ボタン1
		/// </summary>
		BUTTON_01,

		/// <summary>
		/// 種類の数
		/// </summary>
		MAX
	}

	/// <summary>
	/// Update moves through these in order: an intro wait (slide or alpha), DIALOG_WAIT for input,
	/// ALPHA_OUT (which calls OutDialog right away), ALPHA_OUT_WAIT, and finally NONE via
	/// ExitDialog.
	/// </summary>
	private enum E_STATE
	{
		NONE = 0,
		
		SLIDE_IN_WAIT,

		ALPHA_IN_WAIT,

		DIALOG_WAIT,

		ALPHA_OUT,

		ALPHA_OUT_WAIT,

	}

	/// <summary>
	/// StartDialog accepts only ALPHA_IN and SLIDE_IN; NONE and MAX make it return without showing
	/// anything.
	/// </summary>
	public enum E_IN_TYPE
	{
		NONE = 0,

		ALPHA_IN,

		SLIDE_IN,

		MAX,

	}

	/// <summary>
	/// 続けてダイアログを出したい場合に使用
	/// </summary>
	public class ContinueDialogParam
	{
		/// <summary>
		/// Message ids, resolved through CmnMsgManager.GetMsg when the page is shown.
		/// </summary>
		public int titleId;
		public int infoId;
	}

	/// <summary>
	/// Read only by Update, and only while m_bUseDialog is true.
	/// </summary>
	private E_STATE				m_State;

	/// <summary>
	/// シンプルダイアログの画像
	/// </summary>
	private UnityLib.LibSprite[]	m_UI;

	/// <summary>
	/// シンプルダイアログのフォント
	/// </summary>
	private UnityLib.libFontDraw[]	m_Font;

	/// <summary>
	/// ダイアログを使用中か
	/// </summary>
	private bool					m_bUseDialog;

	/// <summary>
	/// Frame counter for the current intro or fade-out phase; StartDialog and OutDialog reset it to
	/// 0.
	/// </summary>
	private int						m_MoveCount;

	/// <summary>
	/// Held-touch flag written by SpriteCollider2dCheck; a change from true to false in DIALOG_WAIT
	/// counts as a tap.
	/// </summary>
	private bool					m_bTouchStart;

	/// <summary>
	/// 続けてダイアログか
	/// </summary>
	private List<ContinueDialogParam>	m_ContinueDialogList = new List<ContinueDialogParam>();
	
	/// <summary>
	/// Index of the chained page now on screen, in the range 0 to m_ContinueDialogList.Count - 1
	/// while a chain is open.
	/// </summary>
	private int						m_NowContinueDialogNo;

	/// <summary>
	/// -1 until a button is tapped, then 0 or 1. It is kept after ExitDialog so callers can read it
	/// once the dialog has closed; only the next StartDialog resets it.
	/// </summary>
	private int						m_TapButtonNo = -1;
	
	/// <summary>
	/// Index into the two-entry button array that Update builds, so 0 is BUTTON_00 and 1 is
	/// BUTTON_01.
	/// </summary>
	private int						m_TouchButtonNo = -1;

	/// <summary>
	/// ダイアログを使用しているか
	/// </summary>
	public bool IsDialog
	{
		get { return m_bUseDialog; }
	}
	
	/// <summary>
	/// タップしたボタンの番号
	/// </summary>
	public int TapButtonNo
	{
		get { return m_TapButtonNo; }
	}

	/// <summary>
	/// 起動時処理
	/// </summary>
	private void Awake()
	{
		s_instance = this;

		{
			// Indexed by E_UI; both buttons use the same texture.
			string[]	TEX_NAME =
			{
				"tex_dialog_window_00",
				"tex_dialog_title_base",
				"tex_dialog_button_00",
				"tex_dialog_button_00",
			};
			string[]	SORTING_LAYER =
			{
				"UiDialog", 
				"UiDialog",
				"UiDialog",
				"UiDialog",
			};
			// The window draws at 0 and the title band and buttons at 10, so they appear on top of
			// it.
			int[]	SORTING_ORDER =
			{
				0,
				10,
				10,
				10,
			};

			m_UI	= new UnityLib.LibSprite[(int)E_UI.MAX];
			for (int i = 0; i < (int)E_UI.MAX; i++)
			{
				Sprite tex = null;
				UnityLib.LibResource.I.SearchAsset<Sprite>(TEX_NAME[i], out tex);
				// Only the window hangs directly under this object; the other sprites are its
				// children, so they move with it during the slide-in.
				if (i == (int)E_UI.WINDOW)
				{
					m_UI[i] = new UnityLib.LibSprite(tex, gameObject, "ui"+i);
				}
				else
				{
					m_UI[i] = new UnityLib.LibSprite(tex, m_UI[(int)E_UI.WINDOW].m_GameObject, "ui"+i);
				}
				// Every sprite starts hidden; StartDialog shows the ones a dialog needs.
				m_UI[i].m_GameObject.SetActive(false);
				m_UI[i].SetSortingLayerName(SORTING_LAYER[i]);
				m_UI[i].SetSortingOrder(SORTING_ORDER[i]);
			}
		}

		{
			string[]	SORTING_LAYER =
			{
				"UiDialog", 
				"UiDialog",
				"UiDialog",
				"UiDialog",
			};
			// Text sorts at 20, above the window (0) and the band and buttons (10).
			int[]	SORTING_ORDER =
			{
				20,
				20,
				20,
				20,
			};
			int[]	FONT_Y =
			{
				16,
				150,
				6,
				6,
			};
			UnityLib.libFontDraw.E_ALIGN[]	FONT_ALIGN =
			{
				UnityLib.libFontDraw.E_ALIGN.CENTER,
				UnityLib.libFontDraw.E_ALIGN.CENTER,
				UnityLib.libFontDraw.E_ALIGN.CENTER,
				UnityLib.libFontDraw.E_ALIGN.CENTER,
			};
			UnityLib.libFontDraw.E_VALIGN[]	FONT_VALIGN =
			{
				UnityLib.libFontDraw.E_VALIGN.MIDDLE,
				UnityLib.libFontDraw.E_VALIGN.TOP,
				UnityLib.libFontDraw.E_VALIGN.MIDDLE,
				UnityLib.libFontDraw.E_VALIGN.MIDDLE,
			};

			m_Font	= new UnityLib.libFontDraw[(int)E_FONT.MAX];
			for (int i = 0; i < m_Font.Length; i++)
			{
				// Each button's text is parented to its button sprite, so hiding BUTTON_01's
				// sprite also hides its label. Title and body text hang under the window.
				if (i == (int)E_FONT.BUTTON_00)
				{
					m_Font[i] = new UnityLib.libFontDraw("font"+i, FONT_Y[i], UnityLib.LibFontDic.GetFontDic(UnityLib.LibFontDic.E_FONT_DIC_CTG.FONT_32_0), m_UI[(int)E_UI.BUTTON_00].m_GameObject, true);
				}
				else if (i == (int)E_FONT.BUTTON_01)
				{
					m_Font[i] = new UnityLib.libFontDraw("font"+i, FONT_Y[i], UnityLib.LibFontDic.GetFontDic(UnityLib.LibFontDic.E_FONT_DIC_CTG.FONT_32_0), m_UI[(int)E_UI.BUTTON_01].m_GameObject, true);
				}
				else
				{
					m_Font[i] = new UnityLib.libFontDraw("font"+i, FONT_Y[i], UnityLib.LibFontDic.GetFontDic(UnityLib.LibFontDic.E_FONT_DIC_CTG.FONT_32_0), m_UI[(int)E_UI.WINDOW].m_GameObject, true);
				}
				m_Font[i].SetSortingLayerName(SORTING_LAYER[i]);
				m_Font[i].SetSortingOrder(SORTING_ORDER[i]);
				m_Font[i].ALIGN		= FONT_ALIGN[i];
				m_Font[i].VALIGN	= FONT_VALIGN[i];
				m_Font[i].AddColorAnim();
				m_Font[i].SetMergin(UnityLib.LibFontDic.DEF_MERGIN[0]);
			}
		}

		m_State				= E_STATE.NONE;
		m_bUseDialog		= false;
		m_TapButtonNo		= -1;
		m_bTouchStart		= false;
		m_TouchButtonNo		= -1;
		m_MoveCount			= 0;
		m_ContinueDialogList.Clear();
		m_NowContinueDialogNo	= 0;
	}
	
	/// <summary>
	/// 更新時処理
	/// </summary>
	private void Update()
	{
		// While no dialog is open nothing runs here, not even sprite or font updates.
		if (m_bUseDialog)
		{
			switch (m_State)
			{
			case E_STATE.SLIDE_IN_WAIT:
				{
					m_MoveCount++;

					float	posX	= 0;
					// m_MoveCount 1 to 9 eases x from MenuBehaviour.MENU_ALL_MOVE_X toward 0. On
					// frame 10, posX keeps its initial 0, so the window lands exactly in place and
					// input starts.
					if (m_MoveCount < SLIDE_TIME)
					{
						posX	= UnityLib.libMath.SlowdownFloat(MenuBehaviour.MENU_ALL_MOVE_X, 0, m_MoveCount, SLIDE_TIME);
					}
					else
					{
						m_State	= E_STATE.DIALOG_WAIT;
					}
					gameObject.transform.localPosition = new Vector3(posX, 0, 0);
				}
				break;
			case E_STATE.ALPHA_IN_WAIT:
				m_MoveCount++;

				// After ALPHA_TIME (5) frames the fade-in started by StartDialog counts as
				// finished.
				if (m_MoveCount >= ALPHA_TIME)
				{
					m_State	= E_STATE.DIALOG_WAIT;
				}
				break;
			case E_STATE.DIALOG_WAIT:
				{
					// The order here fixes m_TouchButtonNo: 0 means BUTTON_00 and 1 means
					// BUTTON_01.
					UnityLib.LibSprite[]	buttonSprite	=
					{
						m_UI[(int)E_UI.BUTTON_00],
						m_UI[(int)E_UI.BUTTON_01],
					};

					// ボタン部分のボタンにヒットしているか
					bool	bOldTouchStart	= m_bTouchStart;
					// bCol is the check's result and must be true for a release to count as a tap.
					bool	bCol			= GameManager.SpriteCollider2dCheck(GameManager.I.CameraObject, buttonSprite, ref m_bTouchStart, ref m_TouchButtonNo, false);

					if (bOldTouchStart == false && m_bTouchStart == true)
					{
					}
					else if (bOldTouchStart == true && m_bTouchStart == false)
					{
						if (bCol == true)
						{
							// A chained dialog shows only BUTTON_00, so only that button is
							// handled.
							if (m_ContinueDialogList.Count > 0)
							{
								// 続けてダイアログの場合
								if (buttonSprite[m_TouchButtonNo] == m_UI[(int)E_UI.BUTTON_00])
								{
									UnityLib.libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false);
									m_TapButtonNo = 0;

									// Advances the page. Past the last page the dialog fades out;
									// otherwise only the texts are swapped and the state stays
									// DIALOG_WAIT. Example: with 3 pages, taps move the index
									// 0→1→2, and the third tap makes it 3 and closes the dialog.
									m_NowContinueDialogNo++;
									if (m_NowContinueDialogNo >= m_ContinueDialogList.Count)
									{
										m_State	= E_STATE.ALPHA_OUT;
									}
									else
									{
										StartContinueDialogCore(m_NowContinueDialogNo, E_IN_TYPE.ALPHA_IN);
									}
								}
							}
							else
							{
								// Records which of the two buttons was tapped; the dialog closes
								// either way.
								if (buttonSprite[m_TouchButtonNo] == m_UI[(int)E_UI.BUTTON_00])
								{
									UnityLib.libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false);
									m_TapButtonNo	= 0;
								}
								else if (buttonSprite[m_TouchButtonNo] == m_UI[(int)E_UI.BUTTON_01])
								{
									UnityLib.libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false);
									m_TapButtonNo	= 1;
								}
								// ボタンを押した場合ダイアログを非表示
								m_State	= E_STATE.ALPHA_OUT;
							}
						}
					}
				}
				break;
			case E_STATE.ALPHA_OUT:
				{
					// OutDialog moves the state on to ALPHA_OUT_WAIT, so this case runs for a
					// single frame per close.
					OutDialog();
				}
				break;
			case E_STATE.ALPHA_OUT_WAIT:
				m_MoveCount++;

				// After ALPHA_TIME frames the fade-out is done, and ExitDialog hides everything
				// and clears the flag.
				if (m_MoveCount >= ALPHA_TIME)
				{
					ExitDialog();
				}
				break;
			case E_STATE.NONE:
			default:
				// A dialog flagged in use but in NONE state simply stops updating.
				m_bUseDialog	= false;
				break;
			}

			// Advances each sprite's and font's animations; the fades started by StartDialog and
			// OutDialog only progress here.
			for (int i = 0; i < m_UI.Length; i++)
			{
				m_UI[i].Update();
			}
			for (int i = 0; i < m_Font.Length; i++)
			{
				m_Font[i].Update();

				// StartDialog stops the body text's own color animation and OutDialog never
				// restarts it. Copying the title's alpha every frame is what fades the body text
				// in and out with the title.
				if (i == (int)E_FONT.INFO)
				{
					// タイトルより透明度優先の設定
					float	alpha	= m_Font[(int)E_FONT.TITLE].GetAlpha();
					m_Font[i].SetAlpha(alpha);
				}

			}
		}
	}

	/// <summary>
	/// シンプルダイアログの開始
	/// </summary>
	/// <param name="titleId">タイトルのID</param>
	/// <param name="infoId">下地のID</param>
	/// <param name="type">表示開始の種類</param>
	public void StartDialogSimple(int titleId, int infoId, E_IN_TYPE type)
	{
		// Message 16 is the single button label, the same id used by the other one-button dialogs
		// here.
		int[]	buttonStrId	=
		{
			16,// OK
		};

		// Goes through the id overload, which resolves the texts and then calls the string
		// overload.
		StartDialog(titleId, infoId, 1, buttonStrId, type);
	}

	/// <summary>
	/// シンプルダイアログの開始
	/// </summary>
	/// <param name="titleId">タイトルのID</param>
	/// <param name="infoId">下地のID</param>
	/// <param name="type">表示開始の種類</param>
	public void StartDialogSimpleYesNo(int titleId, int infoId, E_IN_TYPE type)
	{
		int[]	buttonStrId	=
		{
			46,// はい
			47,// いいえ
		};
		StartDialog(titleId, infoId, 2, buttonStrId, type);
	}

	/// <summary>
	/// ダイアログの開始
	/// </summary>
	/// <param name="titleId">タイトルのID</param>
	/// <param name="infoId">下地のID</param>
	/// <param name="buttonNum">ボタンの数</param>
	/// <param name="buttonStrId">ボタンに描画する文章</param>
	/// <param name="type">表示開始の種類</param>
	public void StartDialog(int titleId, int infoId, int buttonNum, int[] buttonStrId, E_IN_TYPE type)
	{
		// A missing or empty id list is ignored before any message lookup.
		if (buttonStrId == null || buttonStrId.Length <= 0)
		{
			return;
		}

		// Button labels are resolved here; title and body are resolved in the call below.
		string[]	buttonStr	= new string[buttonStrId.Length];
		for (int i = 0; i < buttonStr.Length; i++)
		{
			buttonStr[i]	= CmnMsgManager.I.GetMsg(buttonStrId[i]);
		}
		StartDialog(CmnMsgManager.I.GetMsg(titleId), CmnMsgManager.I.GetMsg(infoId), buttonNum, buttonStr, type);
	}


	/// <summary>
	/// 続けてダイアログの開始
	/// </summary>
	/// <param name="param">各ダイアログのタイトルと説明のID</param>
	/// <param name="type">表示開始の種類</param>
	public void StartContinueDialog(ContinueDialogParam[] param, E_IN_TYPE type)
	{
		// Refused while any dialog is open, so the list is only filled when ExitDialog or Awake
		// has left it empty.
		if (m_bUseDialog)
		{
			return;
		}

		if (param.Length <= 0)
		{
			return;
		}

		// Copies each pair into a new object, so the caller may change its array afterwards.
		for (int i = 0; i < param.Length; i++)
		{
			ContinueDialogParam	work	= new ContinueDialogParam();
			work.titleId	= param[i].titleId;
			work.infoId		= param[i].infoId;
			m_ContinueDialogList.Add(work);
		}
		m_NowContinueDialogNo	= 0;

		// Page 0 opens the dialog; Update calls the core again for later pages.
		StartContinueDialogCore(m_NowContinueDialogNo, type);
	}

	/// <summary>
	/// 続けてダイアログの指定番号を表示
	/// </summary>
	/// <param name="no">表示するダイアログの番号</param>
	/// <param name="type">表示開始の種類</param>
	private void StartContinueDialogCore(int no, E_IN_TYPE type)
	{
		// Indexes outside the list are ignored.
		if (no < 0)
		{
			return;
		}
		if (m_ContinueDialogList.Count <= 0 || m_ContinueDialogList.Count <= no)
		{
			return;
		}

		// First page of a multi-page chain: a full dialog open with one button labelled message
		// 84.
		if (no == 0 && m_ContinueDialogList.Count > 1)
		{
			int[]	buttonStrId	=
			{
				84,// 次へ
			};
			StartDialog(m_ContinueDialogList[no].titleId, m_ContinueDialogList[no].infoId, 1, buttonStrId, type);
		}
		else if (no == 0 && m_ContinueDialogList.Count == 1)
		{
			// A one-page chain behaves like StartDialogSimple.
			StartDialogSimple(m_ContinueDialogList[no].titleId, m_ContinueDialogList[no].infoId, type);
		}
		else
		{
			// Later pages: the dialog is already open, so only the title and body are replaced, at
			// the same positions StartDialog uses, with no new fade.
			m_Font[(int)E_FONT.TITLE].SetText(CmnMsgManager.I.GetMsg(m_ContinueDialogList[no].titleId), new Vector2(0, 1.87f));
			m_Font[(int)E_FONT.INFO].SetText(CmnMsgManager.I.GetMsg(m_ContinueDialogList[no].infoId), new Vector2(0, 1.31f));

			// 最後の場合
			if (no == m_ContinueDialogList.Count - 1)
			{
				// On the last page the button label changes from message 84 to message 16.
				m_Font[(int)E_FONT.BUTTON_00].SetText(CmnMsgManager.I.GetMsg(16), new Vector2(0, 0.04f));// OK
			}
		}
	}

	/// <summary>
	/// ダイアログの開始
	/// </summary>
	/// <param name="title">タイトル</param>
	/// <param name="info">下地</param>
	/// <param name="buttonNum">ボタンの数</param>
	/// <param name="buttonStr">ボタンに描画する文章</param>
	/// <param name="type">表示開始の種類</param>
	public void StartDialog(string title, string info, int buttonNum, string[] buttonStr, E_IN_TYPE type)
	{
		// Only one dialog at a time; a second request while one is open is dropped.
		if (m_bUseDialog)
		{
			return;
		}

		// Each failed check returns silently, with no state changed and nothing shown.
		if (title == null || title.Length <= 0 || info == null || info.Length <= 0)
		{
			return;
		}
		if (buttonNum <= 0 || buttonStr == null || buttonStr.Length <= 0)
		{
			return;
		}

		// Relies on the enum order, so only ALPHA_IN and SLIDE_IN pass.
		if (type <= E_IN_TYPE.NONE || type >= E_IN_TYPE.MAX)
		{
			return;
		}
		
		for (int i = 0; i < buttonStr.Length; i++)
		{
			if (buttonStr[i] == null || buttonStr[i].Length <= 0)
			{
				return;
			}
		}

		m_bUseDialog	= true;

		// The fade length for sprites, title and buttons. SLIDE_IN uses SLIDE_TIME (10) instead of
		// 5 so the fade and the slide finish together.
		int	alphaTime	= ALPHA_TIME;
		switch (type)
		{
		case E_IN_TYPE.ALPHA_IN:
			m_State		= E_STATE.ALPHA_IN_WAIT;
			break;
		case E_IN_TYPE.SLIDE_IN:
			m_State		= E_STATE.SLIDE_IN_WAIT;
			// Starts at the same x that Update's SLIDE_IN_WAIT eases away from.
			gameObject.transform.localPosition = new Vector3(MenuBehaviour.MENU_ALL_MOVE_X, 0, 0);
			alphaTime	= SLIDE_TIME;
			break;
		default:
			m_State		= E_STATE.DIALOG_WAIT;
			break;
		}

		// Clears the previous result and touch state so an old tap cannot carry into this dialog.
		m_TapButtonNo		= -1;
		m_bTouchStart		= false;
		m_TouchButtonNo		= -1;
		m_MoveCount			= 0;

		// ボタンの数は1~2
		buttonNum			= UnityLib.libMath.Clamp(buttonNum, 1, 2);

		Color	start		= new Color(1, 1, 1, 0.0f);
		Color	end			= new Color(1, 1, 1, 1);

		E_UI[]	uiTypes	=
		{
			E_UI.WINDOW,
			E_UI.TITLE_BASE,
			E_UI.BUTTON_00,
			E_UI.BUTTON_01,
		};
		// Entries line up with uiTypes; the button x values are the two-button layout.
		Vector3[]	posTbl	=
		{
			new Vector3(0.0f, -0.3f, 0.0f),
			new Vector3(0, 1.82f, 0),
			new Vector3(-1.39f, -1.74f, 0),
			new Vector3(1.44f, -1.74f, 0),
		};
		for (int i = 0; i < uiTypes.Length; i++)
		{
			if (uiTypes[i] == E_UI.BUTTON_00)
			{
				// With one button, BUTTON_00 is centred at x = 0.
				if (buttonNum == 1)
				{
					posTbl[i].x	= 0;
				}
			}
			else if (uiTypes[i] == E_UI.BUTTON_01)
			{
				if (buttonNum == 1)
				{
					// With one button, BUTTON_01 stays hidden and gets no fade.
					m_UI[(int)uiTypes[i]].m_GameObject.SetActive(false);
					continue;
				}
			}

			// Alpha is set to 0 before the sprite is activated, so it does not show at full
			// opacity before the animation begins.
			m_UI[(int)uiTypes[i]].SetAlpha(0.0f);
			m_UI[(int)uiTypes[i]].m_GameObject.SetActive(true);
			m_UI[(int)uiTypes[i]].SetPos(posTbl[i]);

			// Animates the color from alpha 0 to 1 over alphaTime frames.
			m_UI[(int)uiTypes[i]].m_ColorAnim.PlayAnim(start, start, end, alphaTime, false);
		}
        
		m_Font[(int)E_FONT.TITLE].SetText(title, new Vector2(0, 1.87f));
		m_Font[(int)E_FONT.TITLE].SetAlpha(0.0f);
		m_Font[(int)E_FONT.TITLE].PlayColorAnim(start, start, end, alphaTime, false);

		m_Font[(int)E_FONT.INFO].SetText(info, new Vector2(0, 1.31f));
		m_Font[(int)E_FONT.INFO].SetAlpha(0.0f);
		// Its alpha is driven by Update, which copies the title's alpha.
		m_Font[(int)E_FONT.INFO].StopColorAnim();

		m_Font[(int)E_FONT.BUTTON_00].SetText(buttonStr[0], new Vector2(0, 0.04f));
		m_Font[(int)E_FONT.BUTTON_00].SetAlpha(0.0f);
		m_Font[(int)E_FONT.BUTTON_00].PlayColorAnim(start, start, end, alphaTime, false);

		// With two buttons buttonStr[1] is read, so the array needs at least two entries.
		if (buttonNum > 1)
		{
			m_Font[(int)E_FONT.BUTTON_01].SetText(buttonStr[1], new Vector2(0, 0.04f));
			m_Font[(int)E_FONT.BUTTON_01].SetAlpha(0.0f);
			m_Font[(int)E_FONT.BUTTON_01].PlayColorAnim(start, start, end, alphaTime, false);
		}
	}

	/// <summary>
	/// Also callable directly to dismiss a dialog: Update then waits ALPHA_TIME frames and calls
	/// ExitDialog. Does nothing when no dialog is open.
	/// </summary>
	public void OutDialog()
	{
		if (!m_bUseDialog)
		{
			return;
		}

		m_State		= E_STATE.ALPHA_OUT_WAIT;

		m_MoveCount	= 0;

		Color	start		= new Color(1, 1, 1, 1);
		Color	end			= new Color(1, 1, 1, 0);

		E_UI[]	uiTypes	=
		{
			E_UI.WINDOW,
			E_UI.TITLE_BASE,
			E_UI.BUTTON_00,
			E_UI.BUTTON_01,
		};
		for (int i = 0; i < uiTypes.Length; i++)
		{
			// Skips the hidden second button of a one-button dialog.
			if (!m_UI[(int)uiTypes[i]].m_GameObject.activeInHierarchy)
			{
				continue;
			}
			m_UI[(int)uiTypes[i]].m_ColorAnim.PlayAnim(start, start, end, ALPHA_TIME, false);
		}

		// The body text is not faded here; it follows the title's alpha in Update.
		m_Font[(int)E_FONT.TITLE].PlayColorAnim(start, start, end, ALPHA_TIME, false);
		m_Font[(int)E_FONT.BUTTON_00].PlayColorAnim(start, start, end, ALPHA_TIME, false);
		m_Font[(int)E_FONT.BUTTON_01].PlayColorAnim(start, start, end, ALPHA_TIME, false);
	}

	/// <summary>
	/// 起動ダイアログを使用終了
	/// </summary>
	public void ExitDialog()
	{
		// Does nothing when no dialog is open.
		if (!m_bUseDialog)
		{
			return;
		}

		m_bUseDialog	= false;
		m_State			= E_STATE.NONE;

		E_UI[]	uiTypes	=
		{
			E_UI.WINDOW,
			E_UI.TITLE_BASE,
			E_UI.BUTTON_00,
			E_UI.BUTTON_01,
		};

		for (int i = 0; i < uiTypes.Length; i++)
		{
			// Hides all four sprites, and the texts parented to them go with them.
			m_UI[(int)uiTypes[i]].m_GameObject.SetActive(false);
		}

		m_Font[(int)E_FONT.TITLE].ReleaseText();
		m_Font[(int)E_FONT.INFO].ReleaseText();
		m_Font[(int)E_FONT.BUTTON_00].ReleaseText();
		m_Font[(int)E_FONT.BUTTON_01].ReleaseText();

		// Empties the chain so the next StartContinueDialog starts from page 0.
		m_ContinueDialogList.Clear();
		m_NowContinueDialogNo	= 0;
	}

	/// <summary>
	/// ボタン押下待ち中
	/// </summary>
	public bool IsDialogWait()
	{
		// True only after the intro ends and before a tap or OutDialog starts the fade-out.
		return ( m_State == E_STATE.DIALOG_WAIT );
	}

	/// <summary>
	/// WWWエラーダイアログの開始
	/// </summary>
	public void WWWErrorDialog()
	{
		string[]	buttonStr	=
		{
			CmnMsgManager.I.GetMsg(16),
		};
		string	info	= CmnMsgManager.I.GetMsg(2);
		// On timeout, message 3 replaces the base text. Otherwise the error text, or message 19
		// when there is none, is added after a line break.
		if (WWWWrapper.I.IsWWWTimeout)
		{
			info	= CmnMsgManager.I.GetMsg(3);
		}
		else
		{
			string	errorMsg	= WWWWrapper.I.GetWWWErrorText();
			if (errorMsg != null)
			{
				bool bForbidden = false;
				// The error text goes through CheckString with the 32 font dictionary before
				// display.
				info	= info + "\n" + UnityLib.LibFontDic.CheckString(errorMsg, ref bForbidden, UnityLib.LibFontDic.GetFontDic(UnityLib.LibFontDic.E_FONT_DIC_CTG.FONT_32_0));
			}
			else
			{
				info	= info + "\n" + CmnMsgManager.I.GetMsg(19);// 稀に変なエラーが出る
			}
		}

		// Message 1 is the title; there is one button, and it fades in.
		StartDialog(CmnMsgManager.I.GetMsg(1), info, 1, buttonStr, DialogBehaviour.E_IN_TYPE.ALPHA_IN);
	}

	/// <summary>
	/// ガチャダイアログの開始
	/// </summary>
	/// <param name="type">ガチャの種類</param>
	/// <param name="money">所持金</param>
	/// <param name="gacyaMax">引ける回数</param>
	public void GacyaDialog(Gacya.E_GACYA_TYPE type, ulong money, ref int gacyaMax)
	{
		string	info	= string.Empty;
		int	titleMsgId	= 4;
		int	buttonNum	= 1;
		ulong	affordableNum	= 0;
		if (type == Gacya.E_GACYA_TYPE.RARE_NORMAL || type == Gacya.E_GACYA_TYPE.RARE_SP)
		{
			titleMsgId	= 5;
			// The currency and price depend on the gacha type. Example: money 250 with a price of
			// 100 gives affordableNum 2.
			affordableNum	= money / (ulong)GacyaPlay.RARE_GACYA_MONEY;
			info	= CmnMsgManager.I.GetMsg(18);// 金貨
		}
		else if (type == Gacya.E_GACYA_TYPE.NORMAL_2)
		{
			titleMsgId	= 154;
			affordableNum	= money / (ulong)GacyaPlay.NORMAL_2_GACYA_MONEY;
			info	= CmnMsgManager.I.GetMsg(155);// PvP用ポイント
		}
		else
		{
			affordableNum	= money / (ulong)GacyaPlay.NORMAL_1_GACYA_MONEY;
			info	= CmnMsgManager.I.GetMsg(17);// ゲームゴールド
		}
		// Clamped to 0..Gacya.GACYA_MAX and handed back through the ref parameter for the caller.
		// affordableNum 2 gives gacyaMax 2, provided GACYA_MAX is at least 2.
		gacyaMax	= (int)UnityLib.libMath.Clamp(affordableNum, 0UL, (ulong)Gacya.GACYA_MAX);
		// More than one affordable draw adds a second button.
		if (gacyaMax > 1)
		{
			buttonNum	= 2;
		}

		string[]	buttonStr	= new string[buttonNum];
		if (buttonNum == 1)
		{
			if (gacyaMax <= 0)
			{
				buttonStr[0]	= CmnMsgManager.I.GetMsg(153);// もどる
			}
			else
			{
				// Exactly one affordable draw gives a single button with message 6.
				buttonStr[0]	= CmnMsgManager.I.GetMsg(6);
			}
		}
		else if (buttonNum == 2)
		{
			buttonStr[0]	= CmnMsgManager.I.GetMsg(6);
			// The second label is chosen by count: gacyaMax 2 uses message 7, and 3 uses message
			// 8.
			buttonStr[1]	= CmnMsgManager.I.GetMsg(7 + (gacyaMax - 2));
		}

		bool	bForbidden	= false;
		// The body starts with the currency label and the current money, then a line break.
		info	= info + UnityLib.LibFontDic.CheckString(Number.ConvStringULong(money, false, 10, false, Color.white), ref bForbidden, UnityLib.LibFontDic.GetFontDic(UnityLib.LibFontDic.E_FONT_DIC_CTG.FONT_32_0)) + "\n";
		if (gacyaMax <= 0)
		{	
			info	+= CmnMsgManager.I.GetMsg(23);
		}
		else
		{
			// Shows the unclamped affordableNum between messages 21 and 22, so it can be larger
			// than gacyaMax.
			info	= info + CmnMsgManager.I.GetMsg(21) + UnityLib.LibFontDic.CheckString(Number.ConvStringULong(affordableNum, false, 2, false, Color.white), ref bForbidden, UnityLib.LibFontDic.GetFontDic(UnityLib.LibFontDic.E_FONT_DIC_CTG.FONT_32_0)) + CmnMsgManager.I.GetMsg(22);
		}

		// This dialog slides in instead of fading.
		StartDialog(CmnMsgManager.I.GetMsg(titleMsgId), info, buttonNum, buttonStr, DialogBehaviour.E_IN_TYPE.SLIDE_IN);
	}

	/// <summary>
	/// 名前入力決定ダイアログの開始
	/// </summary>
	/// <param name="inputName">入力した名前</param>
	public void NameInputDecisionDialog(string inputName)
	{
		string[]	buttonStr	=
		{
			CmnMsgManager.I.GetMsg(46),// はい
			CmnMsgManager.I.GetMsg(47),// いいえ
		};
		string	info	= string.Empty;

		// The entered name sits between messages 44 and 45; title 43 and yes/no buttons.
		info	= CmnMsgManager.I.GetMsg(44);
		info	+= inputName;
		info	+= CmnMsgManager.I.GetMsg(45);

		StartDialog(CmnMsgManager.I.GetMsg(43), info, 2, buttonStr, DialogBehaviour.E_IN_TYPE.ALPHA_IN);
	}

	/// <summary>
	/// 購入履歴ダイアログの開始
	/// </summary>
	public void PurchaseHistoryDialog()
	{
		string[]	buttonStr	=
		{
			CmnMsgManager.I.GetMsg(16),
		};

		// Messages 199, 200 and 201 frame the purchased and free amounts from GameData.
		string	info	= CmnMsgManager.I.GetMsg(199);
		bool	bFull	= false;
		info	+= UnityLib.LibFontDic.CheckString(Number.ConvStringULong(GameData.I.GetPurchaseMoney(), false, 10, false, Color.white), ref bFull, UnityLib.LibFontDic.GetFontDic(UnityLib.LibFontDic.E_FONT_DIC_CTG.FONT_32_0));
		info	+= CmnMsgManager.I.GetMsg(200);
		info	+= UnityLib.LibFontDic.CheckString(Number.ConvStringULong(GameData.I.GetFreeGameMoney(), false, 10, false, Color.white), ref bFull, UnityLib.LibFontDic.GetFontDic(UnityLib.LibFontDic.E_FONT_DIC_CTG.FONT_32_0));
		info	+= CmnMsgManager.I.GetMsg(201);

		StartDialog(CmnMsgManager.I.GetMsg(198), info, 1, buttonStr, DialogBehaviour.E_IN_TYPE.ALPHA_IN);
	}
}

/// <summary>
/// フェードを望んでいる方へ
/// </summary>
public class FadeBehaviour : MonoBehaviour
{
	/// <summary>
	/// フェードの画像
	/// </summary>
	private UnityLib.LibSprite	m_FadeSprite;

	/// <summary>
	/// シングルトンのインスタンス
	/// </summary>
	private static FadeBehaviour	s_instance;
	/// <summary>
	/// フェードチップの基本サイズ
	/// </summary>
	public static readonly Vector2 FADE_CHIP_BASE_SIZE		= new Vector2(640, 1136);
	/// <summary>
	/// フェードチップの基本スケール
	/// </summary>
	public static readonly Vector3 FADE_CHIP_BASE_SCALE	= new Vector3(2, 2, 1);

	/// <summary>
	/// インスタンスの取得
	/// </summary>
	public static FadeBehaviour I
	{
		get
		{
			return	s_instance;
		}
	}

	/// <summary>
	/// 起動時処理
	/// </summary>
	private void Awake()
	{
		s_instance	= this;

		// A 640 x 1136 rectangle cut from tex_dot, centre-pivoted.
		Rect	rect	= new Rect(0, 0, FADE_CHIP_BASE_SIZE.x, FADE_CHIP_BASE_SIZE.y);
		m_FadeSprite	= new UnityLib.LibSprite( "tex_dot"
												, rect
												, UnityLib.LibSprite.CENTER_PIVOT
												, GameManager.BASE_SPRITE_PIXEL_TO_UNITS
												, gameObject
												, "fadeSprite" );
		// Scale 2 is set directly and through the scale animation so both hold the same value.
		m_FadeSprite.SetScale( FADE_CHIP_BASE_SCALE );
		m_FadeSprite.m_ScaleAnim.PlayAnim(FADE_CHIP_BASE_SCALE, FADE_CHIP_BASE_SCALE, FADE_CHIP_BASE_SCALE, 0);
		// The UiFade sorting layer decides what the fade covers.
		m_FadeSprite.SetSortingLayerName("UiFade");

		// Keeps the fade object across scene loads.
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// 更新時処理
	/// </summary>
	private void Update()
	{
		// Advances the color animation started by SetFade; IsFadeEnd depends on this running.
		m_FadeSprite.Update();
	}

	/// <summary>
	/// フェードの有効無効を設定
	/// </summary>
	/// <param name="bActive">有効か</param>
	public void	SetActive(bool bActive)
	{
		m_FadeSprite.m_GameObject.SetActive(bActive);
	}

	/// <summary>
	/// フェードを設定
	/// </summary>
	/// <param name="StColor">開始色</param>
	/// <param name="endColor">終了色</param>
	/// <param name="time">時間</param>
	public void	SetFade(Color StColor,Color endColor,int time)
	{
		// StColor is passed as both the first and second color, the same pattern the dialog uses.
		m_FadeSprite.m_ColorAnim.PlayAnim( StColor, StColor, endColor, time );
	}

	/// <summary>
	/// フェード終了しているか
	/// </summary>
	/// <returns>終了したら真、していないなら偽</returns>
	public bool IsFadeEnd()
	{
		// Reads the color animation's end flag, so it is meaningful only after a SetFade call.
		return m_FadeSprite.m_ColorAnim.IsEndAnim;
	}
}
