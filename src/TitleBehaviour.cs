/*
 * Runs the startup screen as a per-frame state machine in Update. On first launch it fades a logo
 * in from white over a base sprite, holds it, fades to black, then shows an info image until a tap
 * or a timeout before fading into the title. On later visits Awake goes straight to the title
 * because GameManager.I.m_bLogoEnd is already set. Each transition starts a fade on the shared
 * FadeBehaviour.I and then polls IsFadeEnd in a *_WAIT state. Tapping the title background plays a
 * sound, fades out, and StartGame picks the next scene.
 */
using UnityEngine;
using UnityLib;
using MagicTower;
//----------------------------------------
// タイトルビヘイビア.
//----------------------------------------
public class TitleBehaviour : MonoBehaviour
{
    /// <summary>
    /// Awake always overwrites this value, either directly or through SetTitleTop.
    /// </summary>
    private E_STATE m_State = E_STATE.LOGO_FADE_IN;
	// UIリソース.
    private LibSprite[] m_UI = null;
    // Fontリソース.
    private libFontDraw[] m_Font = null;
    // ロゴ状態でのウェイトカウント.
    private int m_WaitCount = 0;
    // タップ開始か.
    private bool m_bTouchStart = false;
    // タップした所にあるボタン番号
    private int m_TouchButtonNo = -1;
    //----------------------------------------
	// ステート.
    //----------------------------------------
    private enum E_STATE
    {
      /// <summary>
      /// A one-frame state: it starts the fade and moves straight to LOGO_FADE_IN_WAIT.
      /// </summary>
      LOGO_FADE_IN,
      LOGO_FADE_IN_WAIT,
      LOGO_WAIT,
      /// <summary>
      /// Also a one-frame state; it starts the fade to black and moves on.
      /// </summary>
      LOGO_FADE_OUT,
      LOGO_FADE_OUT_WAIT,
      /// <summary>
      /// Entered only through SetTitleTop, from Awake or after the info screen.
      /// </summary>
      TITLE_FADE_IN_WAIT,
      TITLE_MAIN,
      TITLE_FADE_OUT_WAIT,
      TITLE_INFO_FADE_IN_WAIT,
      TITLE_INFO_WAIT,
      TITLE_INFO_FADE_OUT_WAIT,
    };
    //----------------------------------------
	// UI.
    //----------------------------------------
    private enum E_UI
    {
      /// <summary>
      /// Awake's uiRes, uiRenLayer and uiRenOrder arrays are indexed by these values, so their
      /// entries must stay in this order.
      /// </summary>
      LOGO,
      LOGO_BASE,
      TITLE_BG,
      TITLE_LOGO,
      TITLE_TAP_START,
      TITLE_COPYRIGHT,
      TITLE_INFO_00,
      /// <summary>
      /// MAX sizes those arrays and bounds every sprite loop, so it must stay last.
      /// </summary>
      MAX,
    };
    //----------------------------------------
	// フォント.
    //----------------------------------------
    private enum E_FONT
    {
      /// <summary>
      /// The font arrays in Awake are indexed by these values in the same way.
      /// </summary>
      VERSION,
      MAX,
    }
    //----------------------------------------
	// ロゴのフェードイン時間.
    //----------------------------------------
    static readonly int TITLE_LOGO_FADEIN = 60;
    //----------------------------------------
	// ロゴのウェイト時間.
    //----------------------------------------
    static readonly int TITLE_LOGO_WAIT = 90;
    //----------------------------------------
	// タイトル説明のウェイト時間.
    //----------------------------------------
    static readonly int TITLE_INFO_WAIT = 600;
    //----------------------------------------
	// ロゴのフェードアウト時間.
    //----------------------------------------
    static readonly int TITLE_LOGO_FADEOUT = 60;
    //----------------------------------------
	// 初期化.
    //----------------------------------------
	void Awake()
    {
			GameManager.I.m_bTitlePlayBgm = true;
			// Preloads the menu BGM that SetTitleTop later plays.
			LibResource.I.LoadFromResource(GameSound.GetBgmName(E_BGM_ID.MENU));
      // The LOGO_BASE entry is empty because the loop builds that sprite from "tex_dot" instead of
      // from this table.
      string[] uiRes = new string[(int)E_UI.MAX]
      {
        "tex_logo_0",
        string.Empty,
        "tex_title_bg",
        "tex_title_logo",
        "tex_title_tap_start",
        "tex_title_copyright",
        "tex_title_02_0",
      };
      string[] uiRenLayer = new string[(int)E_UI.MAX]
      {
        "UiFore",
        "UiBack",
        "UiFore",
        "UiFore",
        "UiFore",
        "UiFore",
        "UiFore",
      };
      int[] uiRenOrder = new int[(int)E_UI.MAX]
      {
        0,
        0,
        0,
        10,
        10,
        10,
        0,
      };
      m_UI = new LibSprite[(int)E_UI.MAX];
      for (int i = 0; i < (int)E_UI.MAX; i++)
      {
        if(i == (int)E_UI.LOGO_BASE)
        {
          // LOGO_BASE is sized and scaled from FadeBehaviour's chip base constants rather than
          // loaded from a named texture.
          Rect baseRect = new Rect(0.0f, 0.0f, FadeBehaviour.FADE_CHIP_BASE_SIZE.x, FadeBehaviour.FADE_CHIP_BASE_SIZE.y);
          m_UI[i] = new LibSprite("tex_dot", baseRect, LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS, gameObject, "ui" + i);
          m_UI[i].SetScale(FadeBehaviour.FADE_CHIP_BASE_SCALE);
        }else{
          m_UI[i] = new LibSprite(uiRes[i], gameObject, "ui" + i);
        }
        // Every sprite starts hidden; SetLogoTop, SetTitleTop, SetTitleInfoTop and the
        // TITLE_FADE_IN_WAIT branch reveal the ones each phase needs.
        m_UI[i].m_GameObject.SetActive(false);
        m_UI[i].SetSortingLayerName(uiRenLayer[i]);
        m_UI[i].SetSortingOrder(uiRenOrder[i]);
      }
      string[] fontRenLayer = new string[(int)E_FONT.MAX]
      {
        "UiFore",
      };
      int[] fontRenOrder = new int[(int)E_FONT.MAX]
      {
        10,
      };
      int[] fontTextMax = new int[(int)E_FONT.MAX]
      {
        15,
      };
      libFontDraw.E_ALIGN[] fontAlign = new libFontDraw.E_ALIGN[(int)E_FONT.MAX]
      {
        libFontDraw.E_ALIGN.RIGHT,
      };
      libFontDraw.E_VALIGN[] fontVAlign = new libFontDraw.E_VALIGN[(int)E_FONT.MAX]
      {
        libFontDraw.E_VALIGN.MIDDLE,
      };
      m_Font = new libFontDraw[(int)E_FONT.MAX];
      for (int i = 0; i < m_Font.Length; i++)
      {
        m_Font[i] = new libFontDraw("font" + i, fontTextMax[i], LibFontDic.GetFontDic(LibFontDic.E_FONT_DIC_CTG.FONT_32_0), gameObject, true);
        m_Font[i].SetSortingLayerName(fontRenLayer[i]);
        m_Font[i].SetSortingOrder(fontRenOrder[i]);
        m_Font[i].ALIGN = fontAlign[i];
        m_Font[i].VALIGN = fontVAlign[i];
        m_Font[i].SetMergin(new Vector2(-7.0f, 8.0f));
      }
      m_bTouchStart = false;
      m_TouchButtonNo = -1;
      // When the logo has already played in this session, the logo and info phases are skipped.
      if (GameManager.I.m_bLogoEnd)
      {
        SetTitleTop();
      }
      else
      {
        m_State = E_STATE.LOGO_FADE_IN;
      }
    }
    //----------------------------------------
	// 終了.
    //----------------------------------------
    void OnDestroy()
    {
    }
    //----------------------------------------
	// 更新.
    //----------------------------------------
    void Update()
    {
      switch (m_State)
      {
        case E_STATE.LOGO_FADE_IN:
          FadeBehaviour.I.SetActive(true);
          // Fades from opaque white to clear white, uncovering the logo sprites that SetLogoTop
          // activates on the same frame.
          FadeBehaviour.I.SetFade(new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 0.0f), TITLE_LOGO_FADEIN);
          m_State = E_STATE.LOGO_FADE_IN_WAIT;
          SetLogoTop();
          break;
        case E_STATE.LOGO_FADE_IN_WAIT:
          if (FadeBehaviour.I.IsFadeEnd())
          {
            m_State = E_STATE.LOGO_WAIT;
            m_WaitCount = TITLE_LOGO_WAIT;
            // The fade overlay stays inactive while the logo is held.
            FadeBehaviour.I.SetActive(false);
          }
          break;
        case E_STATE.LOGO_WAIT:
          // The counter reaches -1 only on the 91st decrement after being set to 90, so the hold
          // lasts TITLE_LOGO_WAIT + 1 frames.
          m_WaitCount--;
          if (m_WaitCount < 0)
          {
            m_State = E_STATE.LOGO_FADE_OUT;
          }
          break;
        case E_STATE.LOGO_FADE_OUT:
          FadeBehaviour.I.SetActive(true);
          FadeBehaviour.I.SetFade(new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(0.0f, 0.0f, 0.0f, 1.0f), TITLE_LOGO_FADEOUT);
          m_State = E_STATE.LOGO_FADE_OUT_WAIT;
          break;
        case E_STATE.LOGO_FADE_OUT_WAIT:
          if (FadeBehaviour.I.IsFadeEnd())
          {
            // Recording this lets a later Awake skip the logo and go straight to SetTitleTop.
            GameManager.I.m_bLogoEnd = true;
            SetTitleInfoTop();
          }
          break;
        case E_STATE.TITLE_INFO_FADE_IN_WAIT:
          if (FadeBehaviour.I.IsFadeEnd())
          {
            m_State = E_STATE.TITLE_INFO_WAIT;
            m_WaitCount = TITLE_INFO_WAIT;
            FadeBehaviour.I.SetActive(false);
          }
          break;
        case E_STATE.TITLE_INFO_WAIT:
          bool bDone =false;
          // A tap needs a press on one frame and a release on a later frame. m_bTouchStart carries
          // the press across frames, and the else-if keeps both from counting on the same frame.
          bool bTouchPrev = m_bTouchStart;
          if(!bTouchPrev && LibInput.I.IsTouchStart)
          {
            m_bTouchStart = true;
          }else
          if(bTouchPrev && m_bTouchStart && LibInput.I.IstouchEnd)
          {
            m_bTouchStart = false;
            bDone = true;
          }
          // The screen ends on whichever comes first: a completed tap or the countdown
          // (TITLE_INFO_WAIT 600, set when the fade-in ends) going below zero.
          m_WaitCount--;
          if (m_WaitCount < 0 || bDone)
          {
            m_State = E_STATE.TITLE_INFO_FADE_OUT_WAIT;
            FadeBehaviour.I.SetActive(true);
            FadeBehaviour.I.SetFade(new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(0.0f, 0.0f, 0.0f, 1.0f), TITLE_LOGO_FADEOUT);
          }
        break;

        case E_STATE.TITLE_INFO_FADE_OUT_WAIT:
          if (FadeBehaviour.I.IsFadeEnd())
          {
            SetTitleTop();
          }
        break;
        case E_STATE.TITLE_FADE_IN_WAIT:
          if (FadeBehaviour.I.IsFadeEnd())
          {
            m_State = E_STATE.TITLE_MAIN;
            FadeBehaviour.I.SetActive(false);
            // The tap prompt appears only after the fade-in, starting transparent and looping a
            // 30-length colour animation between opaque and transparent white.
            m_UI[(int)E_UI.TITLE_TAP_START].m_GameObject.SetActive(true);
            m_UI[(int)E_UI.TITLE_TAP_START].SetPos(new Vector3(0.0f, -2.02f, 0.0f));
            m_UI[(int)E_UI.TITLE_TAP_START].SetAlpha(0.0f);
            m_UI[(int)E_UI.TITLE_TAP_START].m_ColorAnim.PlayAnim(
              new Color(1.0f, 1.0f, 1.0f, 1.0f),
              new Color(1.0f, 1.0f, 1.0f, 1.0f),
              new Color(1.0f, 1.0f, 1.0f, 0.0f), 30, true);
          }
          break;
        case E_STATE.TITLE_MAIN:
          // Only the background is tested, so a hit index can only be 0.
          LibSprite[] spriteArray = new LibSprite[]
          {
            m_UI[(int)E_UI.TITLE_BG],
          };
          bool bTouchStart = m_bTouchStart;
          // SpriteCollider2dCheck updates m_bTouchStart and m_TouchButtonNo by ref. Comparing them
          // with the copy taken before the call tells a new press (the empty branch) from a
          // release.
          bool bTouchOn = GameManager.SpriteCollider2dCheck(GameManager.I.CameraObject, spriteArray, ref m_bTouchStart, ref m_TouchButtonNo);
          if (!bTouchStart && m_bTouchStart)
          {
          }
          else
          if (bTouchStart && !m_bTouchStart && bTouchOn && spriteArray[m_TouchButtonNo] == m_UI[(int)E_UI.TITLE_BG])
          {
            // Reached on the frame the touch is released while it is still over the background;
            // the fade to black must finish before StartGame runs.
            libSEPlayer.Play(GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX);
            FadeBehaviour.I.SetActive(true);
            FadeBehaviour.I.SetFade(new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(0.0f, 0.0f, 0.0f, 1.0f), TITLE_LOGO_FADEOUT);
            m_State = E_STATE.TITLE_FADE_OUT_WAIT;
          }
          break;
        case E_STATE.TITLE_FADE_OUT_WAIT:
          if (FadeBehaviour.I.IsFadeEnd())
          {
            StartGame();
          }
          break;
      }
      // Sprites and fonts are updated every frame in every state, after the state step, so
      // animations such as the tap prompt keep running.
      for (int i = 0; i < (int)E_UI.MAX; i++)
      {
        m_UI[i].Update();
      }
      for (int i = 0; i < m_Font.Length; i++)
      {
        m_Font[i].Update();
      }
    }
    //----------------------------------------
	// ロゴ状態セットアップ.
    //----------------------------------------
    private void SetLogoTop()
    {
      // Only the sprites are shown here; the white fade in Update covers them at first.
      m_UI[(int)E_UI.LOGO].m_GameObject.SetActive(true);
      m_UI[(int)E_UI.LOGO_BASE].m_GameObject.SetActive(true);
    }
    //----------------------------------------
	// タイトル状態セットアップ.
    //----------------------------------------
    private void SetTitleTop()
    {
      m_State = E_STATE.TITLE_FADE_IN_WAIT;
      FadeBehaviour.I.SetActive(true);
      FadeBehaviour.I.SetFade(new Color(0.0f, 0.0f, 0.0f, 1.0f), new Color(0.0f, 0.0f, 0.0f, 0.0f), TITLE_LOGO_FADEIN);
      m_UI[(int)E_UI.TITLE_INFO_00].m_GameObject.SetActive(false);
      m_UI[(int)E_UI.LOGO].m_GameObject.SetActive(false);
      m_UI[(int)E_UI.LOGO_BASE].m_GameObject.SetActive(false);
      m_UI[(int)E_UI.TITLE_BG].m_GameObject.SetActive(true);
      m_UI[(int)E_UI.TITLE_BG].SetPos(Vector3.zero);
      m_UI[(int)E_UI.TITLE_BG].SetScale(new Vector3(1.109375f, 1.109375f, 1.109375f));
      m_UI[(int)E_UI.TITLE_LOGO].m_GameObject.SetActive(true);
      m_UI[(int)E_UI.TITLE_LOGO].SetPos(new Vector3(0.0f, 0.34f, 0.0f));
      m_UI[(int)E_UI.TITLE_COPYRIGHT].m_GameObject.SetActive(true);
      m_UI[(int)E_UI.TITLE_COPYRIGHT].SetPos(new Vector3(0.0f, -2.95f, 0.0f));
      bool bForbidden = false;
      // The version string goes through CheckString with the same font dictionary used to build
      // the font, then is drawn at a fixed position.
      m_Font[(int)E_FONT.VERSION].SetText(LibFontDic.CheckString(GameData.TITLE_VERSION_STR, ref bForbidden, LibFontDic.GetFontDic(LibFontDic.E_FONT_DIC_CTG.FONT_32_0)), new Vector2(5.31f,-2.88f));
      // The touch state is cleared so a press left over from the info screen cannot start the
      // game.
      m_bTouchStart = false;
      m_TouchButtonNo = -1;
      LibBgmPlayer.Play(GameSound.GetBgmName(E_BGM_ID.MENU), LibAudioUtility.BGM_VOLUME_RATE_MAX, true, 0);
	  }
    //----------------------------------------
	// タイトル説明セットアップ.
    //----------------------------------------
    private void SetTitleInfoTop()
    {
      // Fades in from black over the info image; the TITLE_INFO_FADE_IN_WAIT branch starts the
      // countdown once the fade ends.
      m_State = E_STATE.TITLE_INFO_FADE_IN_WAIT;
      FadeBehaviour.I.SetActive(true);
      FadeBehaviour.I.SetFade(new Color(0.0f, 0.0f, 0.0f, 1.0f), new Color(0.0f, 0.0f, 0.0f, 0.0f), TITLE_LOGO_FADEIN);
      m_UI[(int)E_UI.LOGO].m_GameObject.SetActive(false);
      m_UI[(int)E_UI.LOGO_BASE].m_GameObject.SetActive(false);
      m_UI[(int)E_UI.TITLE_INFO_00].m_GameObject.SetActive(true);
      m_UI[(int)E_UI.LOGO_BASE].m_GameObject.SetActive(true);
      m_bTouchStart = false;
      m_TouchButtonNo = -1;
      // Zeroed here; the real countdown value is set only when the fade-in finishes.
      m_WaitCount = 0;
    }
    //----------------------------------------
	// シーン移動.
    //----------------------------------------
    void StartGame()
    {
      // The battle scene is chosen only when the suspend flag is set and the saved battle info
      // exists; otherwise the menu scene loads.
      if (GameData.I.IsFlag(GameData.E_FLAG.SUSPEND_BATTLE) && GameData.I.m_SuspendBattleInfo != null)
      {
				GameManager.I.ChangeScene("battle");
      }else{
				GameManager.I.ChangeScene("menu");
      }
  	}
}
