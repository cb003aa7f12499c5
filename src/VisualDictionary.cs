/*
 * Runs a paged list of unit cards, opened either in browsing mode or in a formation mode that
 * picks a unit for one party slot. A caller enters through InTop or InFormation, which call
 * SetMove to lay out and fade in the UI and start a slide-in; Update then advances a small state
 * machine once per frame: slide in, main touch handling, slide or fade out, and a wait while
 * MenuBehaviour shows a unit's details. UnitListUpdate builds the per-category lists, and
 * AddZukanPage, ChangeDrawCtg and SortButtonExec redraw the current page through
 * MenuCommon.ZukanDraw. The card sprites are shared ones owned by MenuBehaviour, looked up by slot
 * index, and IsEnd tells the caller when the exit animation has finished.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityLib;

/// 
/// @class  ビジュアル図鑑クラス
/// @brief  ビジュアル図鑑の初期化/更新/表示等を行う
/// 
public sealed class VisualDictionary
{
  /// ビジュアル図鑑一覧の座標
  private static readonly float LIST_WINDOW_X = 0.68f;
  /// <summary>
  /// Anchor of the list layout: every UI sprite position in SetMove, every number font position and
  /// the card origin passed to ZukanDraw are written as offsets from LIST_WINDOW_X and
  /// LIST_WINDOW_Y, so changing these two moves the whole screen together.
  /// </summary>
  private static readonly float LIST_WINDOW_Y = -0.43f;

  /// カードの文字のフェードアウトにかかるフレーム
  private static readonly int CARD_STR_ALPHA_OUT_TIME = 30;
  /// カードの文字のフェードの待機フレーム
  private static readonly int CARD_STR_ALPHA_WAIT_TIME = 60;




  /**
   * ビジュアル図鑑の状態
   */
  enum E_STATE
  {
    /// <summary>
    /// TO_VISUAL_DIC and VISUAL_DIC_TO_RETURN are entered through SetMove, which starts their
    /// animations and resets the frame counter; VISUAL_DIC_UNIT_INFO and the way back from it to
    /// VISUAL_DIC_MAIN are assigned directly in Update. NONE holds only until the first InTop or
    /// InFormation, and Update's switch has no case for it.
    /// </summary>
    NONE = 0,
    TO_VISUAL_DIC,            //!< ビジュアル図鑑に入る演出
    VISUAL_DIC_MAIN,          //!< ビジュアル図鑑のメイン処理
    VISUAL_DIC_TO_RETURN,     //!< 元の状態に戻る演出
    VISUAL_DIC_UNIT_INFO      //!< ユニット情報に移動中
  }

  /**
   * UI
   */
  public enum E_UI
  {
    NONE = -1,
    /// <summary>
    /// These values double as indices into m_UI, so the sprite, sorting layer and sorting order
    /// arrays in the constructor must list their entries in this same order; their declared size
    /// MAX makes the compiler reject a wrong count. SetMove also tests TAB_ALL_BUTTON &lt;= id
    /// &lt;= TAB_LONG_STR as a range, which only works while the eight tab entries stay contiguous.
    /// </summary>
    LIST_PAGE_L = 0,    //!< 一覧の左ページめくりボタン
    LIST_PAGE_R,        //!< 一覧の右ページめくりボタン
    LIST_WINDOW,        //!< 一覧のウィンドウ
    LIST_HAZUSU_BUTTON, //!< 解除ボタン
    LIST_SORT_BUTTON,   //!< ソートボタン
    NOW_SORT_NAME,      //!< 今のソート名
    NEXT_SORT_NAME,     //!< 次のソート名
    TAB_ALL_BUTTON,     //!< 「すべて」タブのボタン
    TAB_SHORT_BUTTON,   //!< 「短」タブのボタン
    TAB_MIDDLE_BUTTON,  //!< 「中」タブのボタン
    TAB_LONG_BUTTON,    //!< 「長」タブのボタン
    TAB_ALL_STR,        //!< 「すべて」タブの文字
    TAB_SHORT_STR,      //!< 「短」タブの文字
    TAB_MIDDLE_STR,     //!< 「中」タブの文字
    TAB_LONG_STR,       //!< 「長」タブの文字
    NUMBER_OF,          //!< 「個／」
    WINDOW_HUTA,        //!< 「個／」の覆い隠し
    MAX
  }

  /**
   * ビジュアル図鑑一覧の分類
   */
  enum E_LIST_CTG
  {
    /// <summary>
    /// ALL and the three range lists hold only opened units, and an opened unit enters at most one
    /// range list; VISUAL_DIC_ALL holds every unit that has parameters, opened or not. MAX sizes
    /// both m_DicListArray and m_DicListPageMaxArray.
    /// </summary>
    ALL = 0,
      SHORT,
      MIDDLE,
      LOMG,
      VISUAL_DIC_ALL,
      MAX
  }

  /**
   * ビジュアル図鑑一覧のソート
   */
  enum E_LIST_SORT
  {
    /// <summary>
    /// The order matters: SortButtonExec and SetSortCtgSprite step through these values by adding
    /// one and wrapping at MAX back to ID, and SetSortCtgSprite uses the value as an index into its
    /// seven-entry sprite table, which must follow this order.
    /// </summary>
    ID = 0,
      ATK = 1,
      DEF,
      LIFE,
      RARE,
      ATTR,
      GET,
      MAX
  }

  /**
   * 数字用フォント
   */
  enum E_NUM_FONT
  {
    /// <summary>
    /// Indices into m_NumFont; the constructor's length, layer and order arrays follow this order.
    /// LIST_NUM shows the entry count of the current category, LIST_PAGE_BUNBO the page count and
    /// LIST_PAGE_BUNSHI the one-based current page.
    /// </summary>
    LIST_NUM = 0, //!< 一覧の数
      LIST_PAGE_BUNBO = 1, //!< ページの分母
      LIST_PAGE_BUNSHI = 2, //!< ページの分子

      MAX
  }

  /**
   * カードの文字のアルファ変更状態
   */
  enum E_CARD_STR_ALPHA_MODE
  {
    /// <summary>
    /// Phases of the card text blink used only in formation mode, cycled in this order by Update:
    /// WAIT_0 holds full alpha for CARD_STR_ALPHA_WAIT_TIME frames, OUT fades to zero over
    /// CARD_STR_ALPHA_OUT_TIME frames, WAIT_1 holds zero, IN fades back. With 60 and 30 frames, one
    /// full cycle lasts 60+30+60+30 = 180 frames.
    /// </summary>
    WAIT_0 = 0,
    OUT,
    WAIT_1,
    IN
  }





  /// <summary>
  /// Root of every sprite and font of this screen. While it is inactive, Update returns at once,
  /// and SetMove reparents MenuBehaviour's cards under it so they slide together with the list.
  /// </summary>
  private GameObject   m_GameObject;

  private E_STATE      m_State;

  /// <summary>
  /// Indexed by E_UI; created once in the constructor and then shown, hidden, placed and faded by
  /// SetMove and ChangeDrawCtg.
  /// </summary>
  private LibSprite[]  m_UI;
  /// <summary>
  /// Indexed by E_NUM_FONT; the texts are set by SetMove, ChangeDrawCtg and SetNowZukanPageNo.
  /// </summary>
  private libFontDraw[] m_NumFont;

  //***************
  //ビジュアル図鑑一覧の情報
  private List<ZukanClass>[] m_DicListArray = new List<ZukanClass>[(int)E_LIST_CTG.MAX]; //!< ビジュアル図鑑一覧(全数/短距離/中距離/長距離/未開放)
  /// <summary>
  /// Unit ids of the cards on the current page as filled by MenuCommon.ZukanDraw; entry i belongs
  /// to card slot i, which is how Update turns a touched card base sprite into a unit id for the
  /// party, the cost check or unit info.
  /// </summary>
  private List<int> m_DicListDrawList = new List<int>(); //!< ビジュアル図鑑一覧の描画リスト
  //リストのページを0～(ページ数－１)で保持する
  private int [] m_DicListPageMaxArray = new int[(int)E_LIST_CTG.MAX];   //!< ビジュアル図鑑の種類ごとに分母を保持するために用意
  /// <summary>
  /// Selects which entry of m_DicListArray and m_DicListPageMaxArray is shown; changed by
  /// ChangeDrawCtg, set to VISUAL_DIC_ALL in browsing mode and reset to ALL by UnitListUpdate.
  /// </summary>
  private E_LIST_CTG       m_NowDicListCtg;                              //!< いまのビジュアル図鑑の分類
  /// <summary>
  /// Public and also set from the caller by InFormation, so it can arrive out of range until
  /// AddZukanPage(0, ...) wraps it during SetMove.
  /// </summary>
  public  int              m_DicListPageNo;                              //!< いまのビジュアル図鑑の表示ページ
  /// <summary>
  /// Number of card slots filled on the current page, as returned by ZukanDraw; the per-card loops
  /// and both touch lookups stop at this count.
  /// </summary>
  private int              m_DicListDrawNum;                             //!< いま描画しているビジュアル図鑑一覧の描画数
  /// <summary>
  /// The release button is shown only while this is true; InFormation sets it from its argument,
  /// and InTop and the end of the exit animation clear it.
  /// </summary>
  private bool             m_bHazusuButton;                              //!< 解除ボタンを描画するかどうか
  //***************
  //フォーメーションのための情報
  private bool       m_bFormationMode;         //!< フォーメーションモードかどうか
  /// <summary>
  /// A unit whose Rarity exceeds this value cannot be chosen in formation mode.
  /// </summary>
  private int        m_FormationRemainCost;    //!< フォーメーションの残りコスト
  /// <summary>
  /// Stored by reference as passed to InFormation; a unit whose id appears in it cannot be chosen,
  /// and it is set back to null on exit.
  /// </summary>
  private List<int>  m_UseUnitIdList;          //!< すでに使っているユニットIDのリスト
  /// <summary>
  /// Slot being changed in the party; while it is negative, neither the release button nor a unit
  /// choice writes anything to the party.
  /// </summary>
  private int        m_FormationChangeCurrentNo;      //!< フォーメーション変更パーティの変更対象ユニットNO
  /// <summary>
  /// Party number passed with the slot to GameData.I.SetPartyUnitId.
  /// </summary>
  private int        m_FormationChangePartyNo;        //!< フォーメーション変更パーティのパーティNO
  //***************
  private int            m_MoveCount;  //!< 移動処理等を行ったフレーム数
  /// <summary>
  /// Set when the exit animation finishes and read through IsEnd; SetMove clears it when the screen
  /// is entered again.
  /// </summary>
  private bool           m_bModeEnd;   //!< モード終了したか
  /// <summary>
  /// Current sort; UnitListUpdate resets it to ID without sorting, and SortButtonExec advances it
  /// one step per press.
  /// </summary>
  private E_LIST_SORT    m_ListSort;   //!< ビジュアル図鑑一覧の対象ソート
  //***************
  //タッチ関連
  private bool              m_bTouchStart;         //!< ビジュアル図鑑一覧の何かをタッチしたか
  /// <summary>
  /// Index into the touch_sprite_ary that Update rebuilds each frame, recorded at the moment a
  /// touch starts; the release action is chosen from this index, not from where the finger is
  /// lifted.
  /// </summary>
  private int               m_TouchButtonNo = -1;  //!< タッチしたspriteのindex
  /// <summary>
  /// True only when the touch began on a drawn card that shows a known unit.
  /// </summary>
  private bool              m_bTouchUnit;          //!< ユニットにタッチしているか
  /// <summary>
  /// Card slot of the touched unit, or -1; sliding off the card sets it back to -1, which cancels
  /// both the long press and, in browsing mode, the tap on release.
  /// </summary>
  private int               m_TouchUnitIndex = -1; //!< ビジュアル図鑑一覧書の何にタッチしたか
  /// <summary>
  /// Counts frames the finger stays on the same unit card; at MenuBehaviour.UNIT_LONG_TOUCH_TIME
  /// the unit info opens.
  /// </summary>
  private int               m_UnitLongTouchCount;  //!< 長押しを認識するのに何フレーム表示されてないといけないか
  
  // カードの文字のフェード
  E_CARD_STR_ALPHA_MODE m_CardStrAlphaMode; //!< カードの文字の状態
  /// <summary>
  /// Frames spent in the current blink phase; reset to 0 at every phase change and whenever the
  /// slide-in ends, the page turns or the category changes, so a fresh page starts at full alpha.
  /// </summary>
  private int m_CardStrAlphaCount;


  /**
   * コンストラクタ
   */
  public VisualDictionary()
  {
    //***************
    m_GameObject    = new GameObject( "VisualDictionary" );
    // Hung under the menu object and kept inactive until SetMove enters TO_VISUAL_DIC.
    m_GameObject.transform.parent = MenuBehaviour.I.gameObject.transform;
    m_GameObject.SetActive( false );
    
    //***************
    //UI
    MenuBehaviour.E_SPRITE[] sprite_id = new MenuBehaviour.E_SPRITE[(int)E_UI.MAX] {
      MenuBehaviour.E_SPRITE.LIST_PAGE_L,
        MenuBehaviour.E_SPRITE.LIST_PAGE_R,
        MenuBehaviour.E_SPRITE.LIST_WINDOW,
        MenuBehaviour.E_SPRITE.LIST_HAZUSU_BUTTON,
        MenuBehaviour.E_SPRITE.LIST_SORT_BUTTON,
        MenuBehaviour.E_SPRITE.LIST_SORT_CTG_ID,
        MenuBehaviour.E_SPRITE.LIST_SORT_CTG_ATK,
        MenuBehaviour.E_SPRITE.LIST_CTG_TAB_BUTTON,
        MenuBehaviour.E_SPRITE.LIST_CTG_TAB_BUTTON,
        MenuBehaviour.E_SPRITE.LIST_CTG_TAB_BUTTON,
        MenuBehaviour.E_SPRITE.LIST_CTG_TAB_BUTTON,
        MenuBehaviour.E_SPRITE.LIST_CTG_TAB_ALL,
        MenuBehaviour.E_SPRITE.LIST_CTG_TAB_SHORT,
        MenuBehaviour.E_SPRITE.LIST_CTG_TAB_MIDDLE,
        MenuBehaviour.E_SPRITE.LIST_CTG_TAB_LONG,
        MenuBehaviour.E_SPRITE.ZUKAN_NUMBER_OF,
        MenuBehaviour.E_SPRITE.ZUKAN_WINDOW_HUTA
        };
    // Parallel to sprite_id and indexed by E_UI: page arrows and the tab parts sit on UiFore, the
    // window, buttons, sort names and count label on UiBack.
    string[] sorting_layer = new string[(int)E_UI.MAX]{
      "UiFore", "UiFore",
      "UiBack", "UiBack", "UiBack",
      "UiBack", "UiBack",
      "UiFore", "UiFore", "UiFore", "UiFore",
      "UiFore", "UiFore", "UiFore", "UiFore",
      "UiBack", "UiBack"
    };
    // Sorting order inside each layer, indexed by E_UI: on UiBack the window at 10 stays behind
    // the release and sort buttons at 20 and the sort names at 30; on UiFore the tab text at 110
    // sits above the tab buttons at 100.
    int[] sorting_order = new int[(int)E_UI.MAX]{
      100, 100,
      10, 20, 20,
      30, 30,
      100, 100, 100, 100,
      110, 110, 110, 110,
      20, 20
    };

    m_UI = new LibSprite[(int)E_UI.MAX];
    for (int i=0; i<(int)E_UI.MAX; i++)
    {
      // Each sprite starts inactive; SetMove decides per mode which ones to show, place and fade
      // in.
      m_UI[i] = new LibSprite( MenuBehaviour.I.GetSprite(sprite_id[i]), m_GameObject, "ui"+i );
      m_UI[i].m_GameObject.SetActive( false );
      m_UI[i].SetSortingLayerName( sorting_layer[i] );
      m_UI[i].SetSortingOrder( sorting_order[i] );
    }

    //***************
    //数字用フォント
    // フォントの追加 文字色アニメが必要ならば最後にAddColorAnim()ですること！
    LibFontDic.E_FONT_DIC_CTG[] num_font_ctg = new LibFontDic.E_FONT_DIC_CTG[ (int)E_NUM_FONT.MAX ] {
      LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,
      LibFontDic.E_FONT_DIC_CTG.CMN_NO_02,
      LibFontDic.E_FONT_DIC_CTG.CMN_NO_02
    };
    // Digit capacity of each font: four for the entry count and three for each page number.
    int[] num_font_len = new int[(int)E_NUM_FONT.MAX] {
      4,
      3,
      3
    };
    string[] num_font_layer = new string[(int)E_NUM_FONT.MAX]{
      "UiBack",
      "UiBack",
      "UiBack"
    };
    int[] num_font_order = new int[(int)E_NUM_FONT.MAX]{
      30,
      20,
      20
    };
    m_NumFont = new libFontDraw[ (int)E_NUM_FONT.MAX ];
    for (int i=0; i<(int)E_NUM_FONT.MAX; i++)
      {
        // The color animation is added last for every font, as the note above requires, because
        // SetMove fades each font in and out through PlayColorAnim.
        m_NumFont[i] = new libFontDraw( "num_"+i, num_font_len[i], LibFontDic.GetFontDic(num_font_ctg[i]), m_GameObject, false );
        m_NumFont[i].SetSortingLayerName( num_font_layer[i] );
        m_NumFont[i].SetSortingOrder( num_font_order[i] );
        m_NumFont[i].SetMergin( LibFontDic.DEF_MERGIN[(int)num_font_ctg[i]] );
        m_NumFont[i].AddColorAnim();
      }

    // The count is right aligned; the page number is right aligned at X+2.59 and the page count
    // left aligned at X+2.98, so the two grow outward from the gap between them.
    m_NumFont[(int)E_NUM_FONT.LIST_NUM].ALIGN        = libFontDraw.E_ALIGN.RIGHT;
    m_NumFont[(int)E_NUM_FONT.LIST_NUM].VALIGN       = libFontDraw.E_VALIGN.MIDDLE;
    m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].ALIGN  = libFontDraw.E_ALIGN.LEFT;
    m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].VALIGN = libFontDraw.E_VALIGN.MIDDLE;
    m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNSHI].ALIGN  = libFontDraw.E_ALIGN.RIGHT;
    m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNSHI].VALIGN = libFontDraw.E_VALIGN.MIDDLE;
    
    //***************
    m_NowDicListCtg   = E_LIST_CTG.ALL;
    m_DicListPageNo   = 0;
    m_DicListDrawNum  = 0;
    m_ListSort      = E_LIST_SORT.ID;
    // The lists must exist before UnitListUpdate runs, because it calls Clear on each of them.
    for (int i=0; i < (int)E_LIST_CTG.MAX; i++) {
      m_DicListArray[i] = new List<ZukanClass>();
    }
    // Fills the lists and page counts; it also resets category, page, draw count and sort to the
    // same values set just above.
    UnitListUpdate();

    //***************
    m_State     = E_STATE.NONE;
    m_MoveCount = 0;
    m_bModeEnd  = false;

    //***************
    //フォーメーションのための情報初期化
    m_bFormationMode          = false;
    m_FormationRemainCost     = 0;
    // No use list until InFormation supplies one; Update reads it only on the formation branch.
    m_UseUnitIdList           = null;
    // -1 means no party slot is being changed, which disables the release button and unit choice.
    m_FormationChangeCurrentNo = -1;
    m_FormationChangePartyNo = -1;
    //***************
    //タッチ関連
    m_bTouchStart        = false;
    m_TouchButtonNo      = -1;
    m_bTouchUnit         = false;
    m_TouchUnitIndex     = -1;
    m_UnitLongTouchCount = 0;

    // カードの文字のフェード
    m_CardStrAlphaMode = E_CARD_STR_ALPHA_MODE.WAIT_0;
    m_CardStrAlphaCount = 0;
  }

  /**
   * デストラクタ
   */
  ~VisualDictionary()
  {
    // Only drops the references; the GameObject itself is not destroyed by this finalizer.
    m_NumFont   = null;
    m_UI        = null;
    m_GameObject  = null;
  }

  /// モード終了したか
  public bool IsEnd
  {
    // Becomes true on the last frame of the exit animation; stays false from the next InTop or
    // InFormation until then.
    get { return m_bModeEnd; }
  }




  /**
   * 更新
   */
  public void Update()
    {
      // Nothing advances while the root is inactive, including the time CallbackUnitInfo(true)
      // hides it for the unit info screen, and no sprite or font is updated.
      if ( m_GameObject.activeInHierarchy==false ) return;

      switch (m_State) {

      case E_STATE.TO_VISUAL_DIC:
        {
          // Slide-in: for frames 1 up to MENU_ALL_MOVE_TIME-1, x eases from MENU_ALL_MOVE_X toward
          // 0 through SlowdownFloat.
          m_MoveCount++;
          float x = 0.0f;
          if (m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME)
            {
              x = libMath.SlowdownFloat( MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME );
            }
          else
            {
              // On the frame the count reaches MENU_ALL_MOVE_TIME, x keeps its 0 default, so the
              // position written below lands exactly at rest, and the state switches to main.
              SetMove( E_STATE.VISUAL_DIC_MAIN );
              // フォーメーションならカードの文字をフェードさせる
              if (m_bFormationMode)
                {
                  // Restarting the blink here makes the card text begin with the full-alpha wait
                  // as soon as the list is in place.
                  m_CardStrAlphaMode = E_CARD_STR_ALPHA_MODE.WAIT_0;
                  m_CardStrAlphaCount = 0;
                  // Only drawn slots whose text sprite is active and holds a sprite are touched;
                  // any color animation on them is stopped before the main state starts setting
                  // their alpha each frame.
                  for (int i=0; i<m_DicListDrawNum; i++ )
                    {
                      LibSprite unit_sprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.STRING_00, i );
                      if ( unit_sprite.m_GameObject.activeInHierarchy==true
                           && unit_sprite.GetSprite()!=null )
                        {
                          unit_sprite.m_ColorAnim.StopAnim = true;
                        }
                    }
                }
            }
          
          // Written every frame of the slide-in, including the final one.
          m_GameObject.transform.localPosition = new Vector3( x, 0.0f, 0.0f );
        }
        break;

      case E_STATE.VISUAL_DIC_MAIN:
        {
          // フォーメーションならカードの文字をフェードさせる
          if (m_bFormationMode)
            {
                {
                  // The counter is raised before the test, so WAIT_0 switches to OUT on the frame
                  // the count reaches 60, after 60 frames at full alpha.
                  m_CardStrAlphaCount++;
                  float alpha = 1.0f;
                  switch (m_CardStrAlphaMode) {
                  case E_CARD_STR_ALPHA_MODE.WAIT_0:
                    alpha = 1.0f;
                    if (m_CardStrAlphaCount >= CARD_STR_ALPHA_WAIT_TIME)
                      {
                        m_CardStrAlphaMode = E_CARD_STR_ALPHA_MODE.OUT;
                        m_CardStrAlphaCount = 0;
                      } break;

                  case E_CARD_STR_ALPHA_MODE.OUT:
                    // Frames 1 to 29 take VelocityFloat's value between 1 and 0; frame 30 sets
                    // exactly 0 and moves on to WAIT_1.
                    if (m_CardStrAlphaCount >= CARD_STR_ALPHA_OUT_TIME)
                      {
                        alpha = 0.0f;
                        m_CardStrAlphaMode = E_CARD_STR_ALPHA_MODE.WAIT_1;
                        m_CardStrAlphaCount = 0;
                      }
                    else
                      {
                        alpha = libMath.VelocityFloat( 1.0f, 0.0f, m_CardStrAlphaCount, CARD_STR_ALPHA_OUT_TIME );
                      }
                    break;

                  case E_CARD_STR_ALPHA_MODE.WAIT_1:
                    // Holds the text fully transparent for CARD_STR_ALPHA_WAIT_TIME frames before
                    // fading back in.
                    alpha = 0.0f;
                    if (m_CardStrAlphaCount >= CARD_STR_ALPHA_WAIT_TIME)
                      {
                        m_CardStrAlphaMode = E_CARD_STR_ALPHA_MODE.IN;
                        m_CardStrAlphaCount = 0;
                      } break;

                  case E_CARD_STR_ALPHA_MODE.IN:
                    // Mirror of OUT: VelocityFloat from 0 toward 1, exactly 1 on the last frame,
                    // then back to WAIT_0.
                    if (m_CardStrAlphaCount >= CARD_STR_ALPHA_OUT_TIME)
                      {
                        alpha = 1.0f;
                        m_CardStrAlphaMode = E_CARD_STR_ALPHA_MODE.WAIT_0;
                        m_CardStrAlphaCount = 0;
                      }
                    else
                      {
                        alpha = libMath.VelocityFloat( 0.0f, 1.0f, m_CardStrAlphaCount, CARD_STR_ALPHA_OUT_TIME );
                      } break;
                  }

                  // 描画されているカードだけアルファ変更
                  for (int i=0; i<m_DicListDrawNum; i++)
                    {
                      // Same filter as at the end of the slide-in, so slots past m_DicListDrawNum
                      // or without a text sprite are left as they are.
                      LibSprite unit_sprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.STRING_00, i );
                      if ( unit_sprite.m_GameObject.activeInHierarchy==true
                           && unit_sprite.GetSprite()!=null )
                        {
                          unit_sprite.SetAlpha( alpha );
                        }
                    }
                }
            }

          // Rebuilt every frame; its index layout is what m_TouchButtonNo stores: 0 and 1 are the
          // page arrows, 2 the shared return button, 3 sort, 4 release, 5 to 8 the tabs, and 9
          // onward the card base sprites of slots 0 to 23.
          LibSprite[] touch_sprite_ary = new LibSprite[]{
            m_UI[(int)E_UI.LIST_PAGE_L],
            m_UI[(int)E_UI.LIST_PAGE_R],
            MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ),
            m_UI[(int)E_UI.LIST_SORT_BUTTON],
            m_UI[(int)E_UI.LIST_HAZUSU_BUTTON],
            m_UI[(int)E_UI.TAB_ALL_BUTTON],
            m_UI[(int)E_UI.TAB_SHORT_BUTTON],
            m_UI[(int)E_UI.TAB_MIDDLE_BUTTON],
            m_UI[(int)E_UI.TAB_LONG_BUTTON],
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
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 10 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 11 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 12 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 13 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 14 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 15 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 16 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 17 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 18 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 19 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 20 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 21 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 22 ),
            MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, 23 )
            };

          // The previous touch flag lets start and release be detected as edges; tmp_touch_no is
          // handed to the collision check and only copied into m_TouchButtonNo when a touch
          // starts, so a release acts on what was pressed first.
          bool bPrevTouchStart = m_bTouchStart;
          int tmp_touch_no = m_TouchButtonNo;

          bool bColliderHit = GameManager.SpriteCollider2dCheck( GameManager.I.CameraObject,
                                                                 touch_sprite_ary,
                                                                 ref m_bTouchStart,
                                                                 ref tmp_touch_no,
                                                                 true );
          
          // タッチ始めた瞬間
          if ( bPrevTouchStart==false && m_bTouchStart==true )
            {
              //画面タッチした値保持
              m_bTouchUnit     = false;
              // A new touch clears any earlier unit touch and long-press count before the hit is
              // examined.
              m_TouchUnitIndex = -1;
              m_UnitLongTouchCount = 0;
              
              m_TouchButtonNo = tmp_touch_no;

              // 当たり判定にヒットしたならば
              if ( bColliderHit==true )
                {
                  // ボタンならユニットのタッチとしない
                  if ( touch_sprite_ary[m_TouchButtonNo]==MenuBehaviour.I.GetSprite(MenuBehaviour.E_UI.RETURN_BUTTON)
                       || touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.LIST_PAGE_L]
                       || touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.LIST_PAGE_R]
                       || touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.LIST_SORT_BUTTON]
                       || touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.LIST_HAZUSU_BUTTON]
                       || touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.TAB_ALL_BUTTON]
                       || touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.TAB_SHORT_BUTTON]
                       || touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.TAB_MIDDLE_BUTTON]
                       || touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.TAB_LONG_BUTTON] )
                    {
                      // Buttons act only on release, so pressing one starts no unit touch and no
                      // long press.
                      ;//何もしない
                    }
                  else
                    {
                      // Looks for the drawn slot whose base sprite was hit; slots at or past
                      // m_DicListDrawNum end the search.
                      for( int i=0; i<MenuBehaviour.CARD_MAX; i++ )
                        {
                          if ( i>=m_DicListDrawNum ) break;
                          if ( touch_sprite_ary[m_TouchButtonNo]==MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, i) )
                            {
                              // 「図鑑にはあるけれど未だ開放されていないユニット」だったら切る
                              if ( touch_sprite_ary[m_TouchButtonNo].GetSprite()==MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.ZUKAN_UNKNOWN ) )
                                {
                                  // A card showing the ZUKAN_UNKNOWN sprite is a listed but
                                  // unopened unit, so the search stops with m_bTouchUnit false and
                                  // m_TouchUnitIndex at -1: no long press, and in browsing mode no
                                  // unit info on release.
                                  break;
                                }
                              
                              m_bTouchUnit     = true;
                              m_TouchUnitIndex = i;

                              break;
                            }
                        }
                    }
                }
            }
          // タッチ終わった瞬間
          else if ( bPrevTouchStart==true && m_bTouchStart==false )
            {
              // 当たり判定にヒットしたならば
              if ( bColliderHit==true )
                {
                  // 戻るボタン
                  if ( touch_sprite_ary[m_TouchButtonNo]==MenuBehaviour.I.GetSprite( MenuBehaviour.E_UI.RETURN_BUTTON ) )
                    {
                      // Return plays the cancel sound and starts the exit animation; the screen
                      // only ends later, in VISUAL_DIC_TO_RETURN.
                      libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.CANCEL), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                      SetMove( E_STATE.VISUAL_DIC_TO_RETURN );
                    }
                  // ページめくり
                  else if ( touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.LIST_PAGE_L] )
                    {
                      libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                      // AddZukanPage wraps at either end of the list; the blink restarts so the
                      // new page's text begins at full alpha.
                      AddZukanPage( -1, false );
                      m_CardStrAlphaMode = E_CARD_STR_ALPHA_MODE.WAIT_0;
                      m_CardStrAlphaCount = 0;
                    }
                  else if ( touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.LIST_PAGE_R] )
                    {
                      libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                      AddZukanPage( 1, false );
                      m_CardStrAlphaMode = E_CARD_STR_ALPHA_MODE.WAIT_0;
                      m_CardStrAlphaCount = 0;
                    }
                  // ソートボタン
                  else if ( touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.LIST_SORT_BUTTON] )
                    {
                      libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                      // Advances the sort, refreshes the sort labels and redraws the current page.
                      SortButtonExec();
                    }
                  // 解除ボタン
                  else if ( touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.LIST_HAZUSU_BUTTON] )
                    {
                      // Release empties the slot by writing -1 as its unit id and exits; without a
                      // slot number the press does nothing, not even a sound.
                      if ( m_FormationChangeCurrentNo>=0 )
                        {
                          libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                          GameData.I.SetPartyUnitId( m_FormationChangePartyNo, m_FormationChangeCurrentNo, -1 );
                          SetMove( E_STATE.VISUAL_DIC_TO_RETURN );
                        }
                    }
                  // カテゴリータブ
                  else if ( touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.TAB_ALL_BUTTON] )
                    {
                      // A tab redraws only when it names a different category; pressing the
                      // current tab is silent.
                      if ( m_NowDicListCtg!=E_LIST_CTG.ALL )
                        {
                          libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                          ChangeDrawCtg( E_LIST_CTG.ALL );
                        }
                    }
                  else if ( touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.TAB_SHORT_BUTTON] )
                    {
                      if ( m_NowDicListCtg!=E_LIST_CTG.SHORT )
                        {
                          libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                          ChangeDrawCtg( E_LIST_CTG.SHORT );
                        }
                    }
                  else if ( touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.TAB_MIDDLE_BUTTON] )
                    {
                      if ( m_NowDicListCtg!=E_LIST_CTG.MIDDLE )
                        {
                          libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                          ChangeDrawCtg( E_LIST_CTG.MIDDLE );
                        }
                    }
                  else if ( touch_sprite_ary[m_TouchButtonNo]==m_UI[(int)E_UI.TAB_LONG_BUTTON] )
                    {
                      if ( m_NowDicListCtg!=E_LIST_CTG.LOMG )
                        {
                          libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                          ChangeDrawCtg( E_LIST_CTG.LOMG );
                        }
                    }
                  // ユニットの部分
                  else
                    {
                      // ユニット情報に移動したり
                      for( int i=0; i<MenuBehaviour.CARD_MAX; i++ )
                        {
                          // Maps the released card back to its slot using the index recorded at
                          // touch start, ignoring slots past m_DicListDrawNum.
                          if ( i>=m_DicListDrawNum ) break;
                          if ( touch_sprite_ary[m_TouchButtonNo]==MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.BASE, i) )
                            {
                              //----------
                              // フォーメーションから来たならば
                              if ( m_bFormationMode==true )
                                {
                                  //----------
                                  // 決定可能なユニットかどうか判定する
                                  bool    decide = true;

                                  // 使っているユニットならば不可
                                  for( int j=0; j<m_UseUnitIdList.Count; j++ )
                                    {
                                      // A unit already listed as in use cannot be chosen.
                                      if ( m_DicListDrawList[i]==m_UseUnitIdList[j] )
                                        {
                                          decide = false;
                                          break;
                                        }
                                    }

                                  // 残りコスト超えたら不可
                                  if ( decide==true )
                                    {
                                      // Rarity is compared with the remaining cost: with 3 left,
                                      // rarity 4 is rejected and rarity 3 accepted; a unit without
                                      // parameters passes this check.
                                      Param param = ParamManager.I.GetParam(m_DicListDrawList[i]);
                                      if ( param != null )
                                        {
                                          if ( param.Rarity > m_FormationRemainCost ) decide = false;
                                        }
                                    }

                                  // An accepted unit is written into the party slot and the screen
                                  // exits; a rejected one gets no sound and the list stays open.
                                  if ( decide==true
                                       && m_FormationChangeCurrentNo >= 0 )
                                    {
                                      GameData.I.SetPartyUnitId( m_FormationChangePartyNo,
                                                                 m_FormationChangeCurrentNo,
                                                                 m_DicListDrawList[i] );
                                      libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                                      SetMove( E_STATE.VISUAL_DIC_TO_RETURN );
                                    }
                                }
                              // 今はフォーメーションじゃないならば
                              else
                                {
                                  // Browsing mode opens unit info only when the touch began on a
                                  // known unit and never slid off; the id comes from that slot's
                                  // draw list entry and its skill level from GameData.
                                  if ( m_TouchUnitIndex!=-1 )
                                    {
                                      libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                                      // Set directly rather than through SetMove; StartUnitInfo
                                      // receives CallbackUnitInfo, which hides this screen while
                                      // the info is shown and shows it again afterwards.
                                      m_State = E_STATE.VISUAL_DIC_UNIT_INFO;
                                      int unitId = m_DicListDrawList[m_TouchUnitIndex];
                                      MenuBehaviour.I.StartUnitInfo( new CallbackUnitInfo(this.CallbackUnitInfo), unitId, GameData.I.m_UnitSkillLv[unitId] );
                                    }
                                }

                              break;
                            }
                        }
                      //----------
                    }
                }
            }
          else if ( bPrevTouchStart==true && m_bTouchUnit==true && m_TouchUnitIndex!=-1 )
            {
              // ボタン上にいなくなったらキャンセル
              if ( m_TouchButtonNo==tmp_touch_no )
                {
                  // While the hit index stays the one recorded at touch start, each held frame
                  // counts toward the long press.
                  m_UnitLongTouchCount++;
                  if ( m_UnitLongTouchCount>=MenuBehaviour.UNIT_LONG_TOUCH_TIME )
                    {
                      libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.OK), LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
                      // Clearing the flag means that when the main state resumes, lifting this
                      // finger is not taken as a release, so the card is not acted on a second
                      // time.
                      m_bTouchStart = false;
                      // チャチャっと移動
                      m_UnitLongTouchCount = 0;
                      m_State = E_STATE.VISUAL_DIC_UNIT_INFO;
                      int unitId = m_DicListDrawList[m_TouchUnitIndex];
                      MenuBehaviour.I.StartUnitInfo( new CallbackUnitInfo(this.CallbackUnitInfo), unitId, GameData.I.m_UnitSkillLv[unitId] );
                    }
                }
              else
                {
                  // Sliding off the card cancels the long press and also the browsing-mode tap on
                  // release.
                  m_TouchUnitIndex = -1;
                }
            }

        } break;

      case E_STATE.VISUAL_DIC_TO_RETURN:
        {
          bool change_mode = false;
          
          m_MoveCount++;
          // Formation exit slides the list left from 0 to -MENU_ALL_MOVE_X over MENU_ALL_MOVE_TIME
          // frames; browsing exit only waits MENU_ALL_ALPHA_TIME frames for the fades SetMove
          // started.
          if ( m_bFormationMode==true )
            {
              // 左に移動して
              float x = 0.0f;
              if (m_MoveCount < MenuBehaviour.MENU_ALL_MOVE_TIME)
                {
                  x = libMath.SlowdownFloat( 0.0f, -MenuBehaviour.MENU_ALL_MOVE_X, m_MoveCount, MenuBehaviour.MENU_ALL_MOVE_TIME );
                  m_GameObject.transform.localPosition = new Vector3( x, 0.0f, 0.0f );
                }
              else
                {
                  change_mode = true;
                }
            }
          else
            {
              if ( m_MoveCount>=MenuBehaviour.MENU_ALL_ALPHA_TIME )
                {
                  change_mode = true;
                }
            }
          
          if ( change_mode==true )
            {
              // End of exit: IsEnd turns true, the formation inputs and release flag are dropped,
              // and the root is hidden, which also stops Update.
              m_bModeEnd = true;
              //その他情報のクリア 現状ここに記述する必要は無いがとりあえずクリアー
              m_bFormationMode   = false;
              m_UseUnitIdList    = null;
              m_FormationRemainCost     = 0;
              m_FormationChangeCurrentNo = -1;
              m_FormationChangePartyNo  = -1;
              m_bHazusuButton    = false;
              m_GameObject.SetActive( false );
              // Returning here skips the sprite and font updates on this last frame.
              return;
            }
        } break;

      case E_STATE.VISUAL_DIC_UNIT_INFO:
        {
          // Waits for MenuBehaviour's unit info to finish; this runs only after CallbackUnitInfo
          // has made the root active again.
          if ( MenuBehaviour.I.IsUnitInfoEnd()==true )
            {
              m_State = E_STATE.VISUAL_DIC_MAIN;
            }
        } break;
      }

      // Runs in every state on each active frame, after the state work above, except the final
      // exit frame.
      for (int i=0; i<m_UI.Length; i++)
        {
          m_UI[i].Update();
        }
      
      for (int i=0; i<m_NumFont.Length; i++) {
        m_NumFont[i].Update();
      }
    }
  



  /**
   * フォーメーションモードで追加
   * @param nowPageNo 表示しているページ
   * @param useIdList 使われているユニットIDリスト
   * @param remainCost フォーメーションの残りコスト
   */
  public void InFormation( int nowPageNo, List<int> useIdList, int remainCost, int changeCurrentNo, bool bHazusuButton, int changePartyNo )
  {
    // Formation entry: the caller gives the starting page, the ids already used, the remaining
    // cost, the slot and party to change and whether to show the release button; the category is
    // not reset here or in SetMove, and a page out of range is wrapped by AddZukanPage during
    // SetMove.
    m_bFormationMode = true;
    m_DicListPageNo = nowPageNo;
    // Stored by reference, so changes the caller makes to this list are seen while the screen is
    // open.
    m_UseUnitIdList = useIdList;
    m_FormationRemainCost = remainCost;
    m_FormationChangeCurrentNo = changeCurrentNo;
    m_FormationChangePartyNo = changePartyNo;
    m_bHazusuButton = bHazusuButton;
    //
    SetMove( E_STATE.TO_VISUAL_DIC );
  }

  /**
   * 通常モードで追加
   */
  public void InTop()
  {
    // Browsing entry: SetMove resets the page to 0 and shows the list of every unit, opened or
    // not.
    m_bFormationMode = false;
    m_bHazusuButton  = false;
    //
    SetMove( E_STATE.TO_VISUAL_DIC );
  }

  /**
   * 移動準備
   * @param state 変更後の状態
   */
  private void SetMove( E_STATE state )
  {
    // States without a case below, such as VISUAL_DIC_MAIN, are only recorded here.
    m_State = state;
    
    switch (m_State)
      {
      case E_STATE.TO_VISUAL_DIC:
        {
          //通常モードの場合
          if ( m_bFormationMode==false )
            {
              //半透明状態＆タイトルロゴセット
              MenuBehaviour.I.SetTitleName( MenuBehaviour.E_SPRITE.TITLE_ZUKAN );
              // The shared title and return button are switched into their faded look for browsing
              // mode; the exit case switches them back.
              MenuBehaviour.I.SetTitleAlpha( true );
              MenuBehaviour.I.SetReturnButtonAlpha( true );

              //カテゴリーと図鑑ページのリストを初期化
              m_DicListPageNo   = 0;
              // Browsing mode always shows VISUAL_DIC_ALL, where no tab counts as current, and the
              // tabs, sort and count stay hidden in this mode.
              m_NowDicListCtg = E_LIST_CTG.VISUAL_DIC_ALL;
            }
  
          //有効にする
          m_GameObject.SetActive( true );
            
          m_bModeEnd  = false;
            
          // Cards are reparented under this root so the slide moves them together with the list.
          MenuBehaviour.I.AllCardSetParent( m_GameObject );

          // Starts off to the side at MENU_ALL_MOVE_X; Update eases it to 0 and then enters the
          // main state.
          m_GameObject.transform.localPosition = new Vector3( MenuBehaviour.MENU_ALL_MOVE_X, 0.0f, 0.0f );
          m_MoveCount = 0;

          Color from_col = new Color( 1.0f, 1.0f, 1.0f, 0.0f );  // アニメーション開始色
          Color start_col = new Color( 1.0f, 1.0f, 1.0f, 1.0f ); // アニメーション開始待機中に表示させておく色

          // ui_id and pos are parallel: pos[i] is the position of ui_id[i], not of E_UI value i,
          // although the two orders match here.
          E_UI[] ui_id = new E_UI[]{
            E_UI.LIST_PAGE_L,
            E_UI.LIST_PAGE_R,
            E_UI.LIST_WINDOW,
            E_UI.LIST_HAZUSU_BUTTON,
            E_UI.LIST_SORT_BUTTON,
            E_UI.NOW_SORT_NAME,
            E_UI.NEXT_SORT_NAME,
            E_UI.TAB_ALL_BUTTON,
            E_UI.TAB_SHORT_BUTTON,
            E_UI.TAB_MIDDLE_BUTTON,
            E_UI.TAB_LONG_BUTTON,
            E_UI.TAB_ALL_STR,
            E_UI.TAB_SHORT_STR,
            E_UI.TAB_MIDDLE_STR,
            E_UI.TAB_LONG_STR,
            E_UI.NUMBER_OF,
            E_UI.WINDOW_HUTA
          };
          Vector3[] pos = new Vector3[]{
            new Vector3( LIST_WINDOW_X + 1.82f,  LIST_WINDOW_Y - 1.88f,  0.0f ),
            new Vector3( LIST_WINDOW_X + 3.75f,  LIST_WINDOW_Y - 1.88f,  0.0f ),
            new Vector3( LIST_WINDOW_X,          LIST_WINDOW_Y,          0.0f ),
            new Vector3( LIST_WINDOW_X - 1.03f,  LIST_WINDOW_Y - 1.88f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 3.11f,  LIST_WINDOW_Y - 1.88f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 3.69f,  LIST_WINDOW_Y - 1.98f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 2.48f,  LIST_WINDOW_Y - 1.98f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 3.77f,  LIST_WINDOW_Y + 2.26f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 2.41f,  LIST_WINDOW_Y + 2.26f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 1.05f,  LIST_WINDOW_Y + 2.26f,  0.0f ),
            new Vector3( LIST_WINDOW_X + 0.31f,  LIST_WINDOW_Y + 2.26f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 3.77f,  LIST_WINDOW_Y + 2.26f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 2.41f,  LIST_WINDOW_Y + 2.26f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 1.05f,  LIST_WINDOW_Y + 2.26f,  0.0f ),
            new Vector3( LIST_WINDOW_X + 0.31f,  LIST_WINDOW_Y + 2.26f,  0.0f ),
            new Vector3( LIST_WINDOW_X + 2.96f,  LIST_WINDOW_Y + 2.30f,  0.0f ),
            new Vector3( LIST_WINDOW_X - 1.64f,  LIST_WINDOW_Y + 2.35f,  0.0f )
          };
            
          //-----
          for( int i=0; i<ui_id.Length; i++ ) {
            //-----
            if ( ui_id[i]==E_UI.LIST_HAZUSU_BUTTON
                 && m_bHazusuButton==false )
              {
                // The release button is shown only when InFormation asked for it.
                m_UI[(int)ui_id[i]].m_GameObject.SetActive( false );
                continue;
              }
            //-----
            else if ( ui_id[i]==E_UI.LIST_SORT_BUTTON
                      && m_bFormationMode==false )
              {
                // Sort button, sort names, tabs, count label and its cover appear only in
                // formation mode; in browsing mode each is hidden and skipped before any position
                // or fade is set.
                m_UI[(int)ui_id[i]].m_GameObject.SetActive( false );
                continue;
              }
            //-----
            else if ( ui_id[i]==E_UI.NOW_SORT_NAME ||
                      ui_id[i]==E_UI.NEXT_SORT_NAME)
              {
                // In formation mode the sort names fall through to the common fade-in below,
                // because this else-if branch has already matched and no later branch is tried.
                if (m_bFormationMode == false)
                  {
                    m_UI[(int)ui_id[i]].m_GameObject.SetActive(false);
                    continue;
                  }
              }

            //-----
            else if ( E_UI.TAB_ALL_BUTTON <= ui_id[i] && ui_id[i] <= E_UI.TAB_LONG_STR
                      && m_bFormationMode==false)
              {
                m_UI[(int)ui_id[i]].m_GameObject.SetActive( false );
                continue;
              }
            //-----
            else if ( ui_id[i]==E_UI.NUMBER_OF &&
                      m_bFormationMode==false)
              {
                m_UI[(int)ui_id[i]].m_GameObject.SetActive(false);
                continue;
              }
            //-----
            else if ( ui_id[i]==E_UI.WINDOW_HUTA &&
                      m_bFormationMode == false)
              {
                m_UI[(int)ui_id[i]].m_GameObject.SetActive(false);
                continue;
              }

            //****************************
            m_UI[(int)ui_id[i]].SetAlpha( 0.0f );
            m_UI[(int)ui_id[i]].m_GameObject.SetActive( true );
            //***
            m_UI[(int)ui_id[i]].SetPos( pos[i] );
            //***
            //タブの場合、選択中ならば非表示アニメにする
            bool bSelected = false;
            // The three tab buttons other than the current category fade in toward TAB_DISABLE_COL
            // and the current one toward white; tab text and non-tab sprites never match, and in
            // VISUAL_DIC_ALL no tab matches.
            if ( m_NowDicListCtg==E_LIST_CTG.ALL )
              {
                if ( ui_id[i]==E_UI.TAB_SHORT_BUTTON
                     || ui_id[i]==E_UI.TAB_MIDDLE_BUTTON
                     || ui_id[i]==E_UI.TAB_LONG_BUTTON ) bSelected = true;
              }
            else if ( m_NowDicListCtg==E_LIST_CTG.SHORT )
              {
                if ( ui_id[i]==E_UI.TAB_ALL_BUTTON
                     || ui_id[i]==E_UI.TAB_MIDDLE_BUTTON
                     || ui_id[i]==E_UI.TAB_LONG_BUTTON ) bSelected = true;
              }
            else if ( m_NowDicListCtg==E_LIST_CTG.MIDDLE )
              {
                if ( ui_id[i]==E_UI.TAB_ALL_BUTTON
                     || ui_id[i]==E_UI.TAB_SHORT_BUTTON
                     || ui_id[i]==E_UI.TAB_LONG_BUTTON ) bSelected = true;
              }
            else if ( m_NowDicListCtg==E_LIST_CTG.LOMG )
              {
                if ( ui_id[i]==E_UI.TAB_ALL_BUTTON
                     || ui_id[i]==E_UI.TAB_SHORT_BUTTON
                     || ui_id[i]==E_UI.TAB_MIDDLE_BUTTON ) bSelected = true;
              }
            if ( bSelected )
              {
                Color tmp_from = new Color( MatchingRanking.TAB_DISABLE_COL.r,
                                            MatchingRanking.TAB_DISABLE_COL.g,
                                            MatchingRanking.TAB_DISABLE_COL.b,
                                            0.0f );
                Color tmp_to = new Color( MatchingRanking.TAB_DISABLE_COL.r,
                                          MatchingRanking.TAB_DISABLE_COL.g,
                                          MatchingRanking.TAB_DISABLE_COL.b,
                                          1.0f );

                m_UI[(int)ui_id[i]].m_ColorAnim.PlayAnim( tmp_from, tmp_from, tmp_to, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
              }
            else
              {
                m_UI[(int)ui_id[i]].m_ColorAnim.PlayAnim( from_col,
                                                          from_col,
                                                          start_col,
                                                          MenuBehaviour.MENU_ALL_MOVE_TIME, false );
              }
          }

          // フォーメーションならばソートボタンの名前を適正化しておく
          if ( m_bFormationMode==true )
            {
              // Shows the names of the current and next sort beside the sort button.
              SetSortCtgSprite();
            }

          //**********
          //ユニットの描画
          AddZukanPage( 0, true ); // リストの描画

          //***
          //一覧のナンバーなど
          if ( m_DicListArray[(int)m_NowDicListCtg].Count > 0 )
            {
              // The first draw above left card alpha alone so this fade can bring the cards in; it
              // is skipped when the current category is empty.
              MenuBehaviour.I.CardAlphaAnime( true, m_DicListDrawNum, m_DicListDrawNum,
                                              from_col, from_col, start_col,
                                              MenuBehaviour.MENU_ALL_MOVE_TIME, false );
            }
          if ( m_bFormationMode==true )
            {
              // The count of the current category is shown only in formation mode, where its
              // NUMBER_OF label is visible too.
              m_NumFont[(int)E_NUM_FONT.LIST_NUM].ALIGN = libFontDraw.E_ALIGN.RIGHT;
              m_NumFont[(int)E_NUM_FONT.LIST_NUM].SetText( Number.ConvString( m_DicListArray[(int)m_NowDicListCtg].Count, false, 4, false, new Color(255.0f, 255.0f, 255.0f, 128.0f) ),
                                                           new Vector2( LIST_WINDOW_X+3.88f, LIST_WINDOW_Y+2.31f ) ); // ※大きさを守らないと判定がずれる
              m_NumFont[(int)E_NUM_FONT.LIST_NUM].SetAlpha( 0.0f );
              m_NumFont[(int)E_NUM_FONT.LIST_NUM].PlayColorAnim( from_col, from_col, start_col, MenuBehaviour.MENU_ALL_MOVE_TIME, false );
            }
          // Page count of the current category, faded in like the other fonts.
          m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].SetText( Number.ConvString( m_DicListPageMaxArray[(int)m_NowDicListCtg], false, 4, false, new Color(255.0f, 255.0f, 255.0f, 128.0f) ),
                                                              new Vector2( LIST_WINDOW_X+2.98f, LIST_WINDOW_Y-1.87f ) );
          m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].SetAlpha( 0.0f );
          m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].PlayColorAnim( from_col, from_col, start_col, MenuBehaviour.MENU_ALL_MOVE_TIME, false );

          // Shown one-based, then faded in.
          SetNowZukanPageNo( m_DicListPageNo ); // 一覧のページ分子を設定
          m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNSHI].SetAlpha( 0.0f );
          m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNSHI].PlayColorAnim( from_col, from_col, start_col, MenuBehaviour.MENU_ALL_MOVE_TIME, false );

          // With a single page, the arrows are hidden again after the loop above activated them.
          if ( m_DicListPageMaxArray[(int)m_NowDicListCtg] <= 1 )
            {
              m_UI[(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive( false );
              m_UI[(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive( false );
            }
        }
        break;

      case E_STATE.VISUAL_DIC_TO_RETURN:
        {
          // Browsing exit fades over MENU_ALL_ALPHA_TIME and restores the title and return button;
          // formation exit uses MENU_ALL_MOVE_TIME so the fades finish on the same frame as the
          // slide Update performs.
          int move_time = MenuBehaviour.MENU_ALL_ALPHA_TIME;
          if ( m_bFormationMode==false )
            {
              MenuBehaviour.I.SetTitleAlpha( false );
              MenuBehaviour.I.SetReturnButtonAlpha( false );
              move_time = MenuBehaviour.MENU_ALL_ALPHA_TIME;
            }
          else
            {
              move_time = MenuBehaviour.MENU_ALL_MOVE_TIME; // 同時待ち
            }

          //***********

          m_MoveCount = 0;

          // Everything fades from opaque to transparent, including entries that were hidden for
          // this mode.
          Color from_col = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
          Color to_col = new Color( 1.0f, 1.0f, 1.0f, 0.0f );

          E_UI[] ui_id = new E_UI[]{
            E_UI.LIST_PAGE_L,
            E_UI.LIST_PAGE_R,
            E_UI.LIST_WINDOW,
            E_UI.LIST_HAZUSU_BUTTON,
            E_UI.LIST_SORT_BUTTON,
            E_UI.TAB_ALL_BUTTON,
            E_UI.TAB_SHORT_BUTTON,
            E_UI.TAB_MIDDLE_BUTTON,
            E_UI.TAB_LONG_BUTTON,
            E_UI.TAB_ALL_STR,
            E_UI.TAB_SHORT_STR,
            E_UI.TAB_MIDDLE_STR,
            E_UI.TAB_LONG_STR,
            E_UI.NOW_SORT_NAME,
            E_UI.NEXT_SORT_NAME,
            E_UI.NUMBER_OF,
            E_UI.WINDOW_HUTA
          };

          //-----
          for( int i=0; i<ui_id.Length; i++ ) {
            //***
            //タブの場合、選択中ならば非表示アニメにする
            bool bSelected = false;
            // The three non-current tabs keep their TAB_DISABLE_COL tint while fading, the same
            // rule as on entry.
            if ( m_NowDicListCtg==E_LIST_CTG.ALL )
              {
                if ( ui_id[i]==E_UI.TAB_SHORT_BUTTON
                     || ui_id[i]==E_UI.TAB_MIDDLE_BUTTON
                     || ui_id[i]==E_UI.TAB_LONG_BUTTON ) bSelected = true;
              }
            else if ( m_NowDicListCtg==E_LIST_CTG.SHORT )
              {
                if ( ui_id[i]==E_UI.TAB_ALL_BUTTON
                     || ui_id[i]==E_UI.TAB_MIDDLE_BUTTON
                     || ui_id[i]==E_UI.TAB_LONG_BUTTON ) bSelected = true;
              }
            else if ( m_NowDicListCtg==E_LIST_CTG.MIDDLE )
              {
                if ( ui_id[i]==E_UI.TAB_ALL_BUTTON
                     || ui_id[i]==E_UI.TAB_SHORT_BUTTON
                     || ui_id[i]==E_UI.TAB_LONG_BUTTON ) bSelected = true;
              }
            else if ( m_NowDicListCtg==E_LIST_CTG.LOMG )
              {
                if ( ui_id[i]==E_UI.TAB_ALL_BUTTON
                     || ui_id[i]==E_UI.TAB_SHORT_BUTTON
                     || ui_id[i]==E_UI.TAB_MIDDLE_BUTTON ) bSelected = true;
              }
            if ( bSelected )
              {
                Color tmp_from = new Color( MatchingRanking.TAB_DISABLE_COL.r,
                                            MatchingRanking.TAB_DISABLE_COL.g,
                                            MatchingRanking.TAB_DISABLE_COL.b,
                                            0.0f );
                Color tmp_to = new Color( MatchingRanking.TAB_DISABLE_COL.r,
                                          MatchingRanking.TAB_DISABLE_COL.g,
                                          MatchingRanking.TAB_DISABLE_COL.b,
                                          1.0f );

                m_UI[(int)ui_id[i]].m_ColorAnim.PlayAnim( tmp_from, tmp_from, tmp_to, move_time, false );
              }
            else
              {
                m_UI[(int)ui_id[i]].m_ColorAnim.PlayAnim( from_col,
                                                          from_col,
                                                          to_col,
                                                          move_time, false );
              }
          }
            
          //**********
          //ユニットの描画
          MenuBehaviour.I.CardAlphaAnime( false, m_DicListDrawNum, m_DicListDrawNum,
                                          from_col, from_col, to_col,
                                          move_time, false );
          
          //***
          //一覧のナンバーなど
          m_NumFont[(int)E_NUM_FONT.LIST_NUM].PlayColorAnim( from_col, from_col, to_col, move_time, false );
          // All three fonts fade out over the same time as the sprites and cards.
          m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].PlayColorAnim( from_col, from_col, to_col, move_time, false );
          m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNSHI].PlayColorAnim( from_col, from_col, to_col, move_time, false );
        }
        break;

      // m_MoveCountをカウントしている場合は、必ず0クリアすること！
      
      case E_STATE.VISUAL_DIC_UNIT_INFO:
        {
          /* nop */
        } break;
      }
  }





  /**
   * ユニットリストを更新
   */
  public void UnitListUpdate()
  {
    // Rebuilds every list from ParamManager and GameData and resets the view state; it does not
    // redraw, which is left to SetMove or AddZukanPage.
    m_NowDicListCtg   = E_LIST_CTG.ALL;
    m_DicListPageNo   = 0;
    m_DicListDrawNum  = 0;
    m_ListSort      = E_LIST_SORT.ID;
    for (int i=0; i < (int)E_LIST_CTG.MAX; i++) {
      m_DicListArray[i].Clear();
      // Every category starts at one page, so an empty list still reports 1.
      m_DicListPageMaxArray[i] = 1;
    }

    for (int i=0; i<GameData.UNIT_MAX; i++)
      {
        // Index i is the unit id: it selects parameters, skill level, get number and open flag,
        // and the loop stops at whichever of UNIT_MAX and GetParamMax is smaller.
        if (i >= ParamManager.I.GetParamMax()) break;
        
        Param unit_param = ParamManager.I.GetParam(i);
        // Ids without parameters are left out of every list.
        if (unit_param == null) continue;

        // One ZukanClass object per unit, the same object in every list it enters.
        ZukanClass zukan_class       = new ZukanClass();
        zukan_class.unitParam        = unit_param;
        zukan_class.skillLv          = GameData.I.m_UnitSkillLv[i];
        zukan_class.getNo            = GameData.I.m_UnitGetNumber[i];
        if (GameData.I.IsUnitOpenFlag(i))
          {
            zukan_class.bNotHave = false;
            //-----
            // 先にカテゴリーから整理
            m_DicListArray[(int)E_LIST_CTG.ALL].Add( zukan_class );
            
            // An opened unit enters ALL and the one range list matching its Ctg; a unit with any
            // other Ctg appears only in ALL among these.
            if (unit_param.Ctg == Unit.E_UNIT_CTG.SHORT)
              {
                m_DicListArray[(int)E_LIST_CTG.SHORT].Add( zukan_class );
              }
            else if (unit_param.Ctg == Unit.E_UNIT_CTG.MIDDLE)
              {
                m_DicListArray[(int)E_LIST_CTG.MIDDLE].Add( zukan_class );
              }
            else if (unit_param.Ctg == Unit.E_UNIT_CTG.LONG)
              {
                m_DicListArray[(int)E_LIST_CTG.LOMG].Add( zukan_class );
              }
          }
        else
          { // 「未開放」一覧は公開状態に関わらず全ユニットを登録しておく
            // An unopened unit is flagged bNotHave and enters only VISUAL_DIC_ALL.
            zukan_class.bNotHave = true;
          }
        //-----
        m_DicListArray[(int)E_LIST_CTG.VISUAL_DIC_ALL].Add( zukan_class );      
      }

    // ページ数計算
    for (int i=0; i < (int)E_LIST_CTG.MAX; i++)
      {
        // Ceiling division: with a page size of 24, 50 entries give 50/24 = 2 and an exact 2.08,
        // which is larger, so 3 pages; 48 entries give exactly 2.
        if (m_DicListArray[i].Count > 0)
          {
            float exact_page_num = (float)m_DicListArray[i].Count / (float)MenuBehaviour.CARD_MAX;
            m_DicListPageMaxArray[i] = m_DicListArray[i].Count / MenuBehaviour.CARD_MAX;
            if (exact_page_num > m_DicListPageMaxArray[i]) m_DicListPageMaxArray[i]++;
          }
      }
  }

  /**
   * 描画するユニットの分類を切替える
   * @param ctg 切替え後の分類
   */
  private void ChangeDrawCtg( E_LIST_CTG ctg )
  {
    // Switching category always returns to the first page and redraws at once at full alpha, since
    // bFirst is false.
    m_NowDicListCtg	= ctg;
    m_DicListPageNo	= 0;
    AddZukanPage( 0, false );
    m_CardStrAlphaMode = E_CARD_STR_ALPHA_MODE.WAIT_0;
    m_CardStrAlphaCount = 0;

    // Count, page count and page number are rewritten for the new category.
    m_NumFont[(int)E_NUM_FONT.LIST_NUM].SetText( Number.ConvString( m_DicListArray[(int)m_NowDicListCtg].Count, false, 4, false, new Color(255.0f, 255.0f, 255.0f, 128.0f) ),
                                                 new Vector2( LIST_WINDOW_X+3.88f, LIST_WINDOW_Y+2.31f ) ); // ※大きさを守らないと判定がずれる
    m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNBO].SetText( Number.ConvString( m_DicListPageMaxArray[(int)m_NowDicListCtg], false, 4, false, new Color(255.0f, 255.0f, 255.0f, 128.0f) ),
                                                        new Vector2( LIST_WINDOW_X+2.98f, LIST_WINDOW_Y-1.87f ) );

    SetNowZukanPageNo( m_DicListPageNo );

    E_UI[] tab_ui_id = new E_UI[]{ E_UI.TAB_ALL_BUTTON, E_UI.TAB_SHORT_BUTTON, E_UI.TAB_MIDDLE_BUTTON, E_UI.TAB_LONG_BUTTON };
    for (int i=0; i<tab_ui_id.Length; i++)
      {
        // Tab colors are set directly after stopping any running fade: TAB_DISABLE_COL for the
        // three other tabs, white for the current one.
        m_UI[(int)tab_ui_id[i]].m_ColorAnim.StopAnim = true;

        //タブの場合、選択中ならば非表示アニメにする
        bool    bSelected = false;
        if ( m_NowDicListCtg==E_LIST_CTG.ALL )
          {
            if ( tab_ui_id[i]==E_UI.TAB_SHORT_BUTTON
                 || tab_ui_id[i]==E_UI.TAB_MIDDLE_BUTTON
                 || tab_ui_id[i]==E_UI.TAB_LONG_BUTTON ) bSelected = true;
          }
        else if ( m_NowDicListCtg==E_LIST_CTG.SHORT )
          {
            if ( tab_ui_id[i]==E_UI.TAB_ALL_BUTTON
                 || tab_ui_id[i]==E_UI.TAB_MIDDLE_BUTTON
                 || tab_ui_id[i]==E_UI.TAB_LONG_BUTTON ) bSelected = true;
          }
        else if ( m_NowDicListCtg==E_LIST_CTG.MIDDLE )
          {
            if ( tab_ui_id[i]==E_UI.TAB_ALL_BUTTON
                 || tab_ui_id[i]==E_UI.TAB_SHORT_BUTTON
                 || tab_ui_id[i]==E_UI.TAB_LONG_BUTTON ) bSelected = true;
          }
        else if ( m_NowDicListCtg==E_LIST_CTG.LOMG )
          {
            if ( tab_ui_id[i]==E_UI.TAB_ALL_BUTTON
                 || tab_ui_id[i]==E_UI.TAB_SHORT_BUTTON
                 || tab_ui_id[i]==E_UI.TAB_MIDDLE_BUTTON ) bSelected = true;
          }

        if ( bSelected )
          {
            m_UI[(int)tab_ui_id[i]].SetColor( MatchingRanking.TAB_DISABLE_COL );
          }
        else
          {
            m_UI[(int)tab_ui_id[i]].SetColor( new Color(1.0f,1.0f,1.0f,1.0f) );
          }
      }

    //ページめくりボタンの活性化等 ※1ページなら描画はオフ
    if ( m_DicListPageMaxArray[(int)m_NowDicListCtg] <= 1 )
      {
        m_UI[(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive( false );
        m_UI[(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive( false );
      }
    else
      {
        // Arrows for a multi-page list are shown with any fade stopped and full alpha, since they
        // may have stayed hidden since entry and never faded in.
        m_UI[(int)E_UI.LIST_PAGE_L].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.LIST_PAGE_L].m_ColorAnim.StopAnim = true;
        m_UI[(int)E_UI.LIST_PAGE_L].SetAlpha( 1.0f );
        m_UI[(int)E_UI.LIST_PAGE_R].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.LIST_PAGE_R].m_ColorAnim.StopAnim = true;
        m_UI[(int)E_UI.LIST_PAGE_R].SetAlpha( 1.0f );
      }
  }

  /**
   * ビジュアル図鑑のページを追加または減算する
   * @param add 追加ページ数
   * @param bFirst 最初の処理ならばtrue
   */
  private void AddZukanPage( int add, bool bFirst )
  {
    // Wraps by one step: with 3 pages, -1 from page 0 gives -1 and becomes 2, +1 from page 2 gives
    // 3 and becomes 0; any value past the end becomes 0, and add 0 just re-validates the page.
    m_DicListPageNo += add;
    if ( m_DicListPageNo<0 )
      {
        m_DicListPageNo = m_DicListPageMaxArray[(int)m_NowDicListCtg] - 1;
      }
    else if ( m_DicListPageNo>=m_DicListPageMaxArray[(int)m_NowDicListCtg] )
      {
        m_DicListPageNo = 0;
      }

    // Clears the last page's ids and hides every card, so slots the new page does not fill stay
    // hidden.
    m_DicListDrawList.Clear();
    
    MenuBehaviour.I.AllCardSetActive( false );
    
    // ユニット自体の結果を取ってくる
    if (m_DicListArray[(int)m_NowDicListCtg].Count > 0)
      {
        // ZukanDraw lays out the page at an offset from the window anchor, fills m_DicListDrawList
        // and returns how many slots it filled; the formation use list and remaining cost are
        // passed along to it.
        m_DicListDrawNum = MenuCommon.ZukanDraw( ref m_DicListArray[(int)m_NowDicListCtg], m_DicListPageNo,
                                                 new Vector3( LIST_WINDOW_X-3.75f, LIST_WINDOW_Y+1.2f, 0.0f ), ref m_DicListDrawList,
                                                 m_bFormationMode, ref m_UseUnitIdList, m_FormationRemainCost );

        // Each layer of a filled slot is shown only if it holds a sprite; on redraws every shown
        // layer gets full alpha with its fade stopped, while on the first draw alpha is left for
        // SetMove's CardAlphaAnime.
        for (int i=0; i<m_DicListDrawNum; i++ )
          {
            LibSprite unit_sprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.UNIT, i );
            if ( unit_sprite.GetSprite()!=null )
              {
                unit_sprite.m_GameObject.SetActive( true );
                if ( bFirst==false )
                  {
                    unit_sprite.SetAlpha( 1.0f );
                    unit_sprite.m_ColorAnim.StopAnim = true;
                  }
              }

            LibSprite unit_waku_sprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.WAKU, i );
            if ( unit_waku_sprite.GetSprite()!=null )
              {
                unit_waku_sprite.m_GameObject.SetActive( true );
                if ( bFirst==false )
                  {
                    unit_waku_sprite.SetAlpha( 1.0f );
                    unit_waku_sprite.m_ColorAnim.StopAnim = true;
                  }
              }

            LibSprite unit_base_sprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, i );
            if ( unit_base_sprite.GetSprite()!=null )
              {
                unit_base_sprite.m_GameObject.SetActive( true );
                if ( bFirst==false )
                  {
                    unit_base_sprite.SetAlpha( 1.0f );
                    unit_base_sprite.m_ColorAnim.StopAnim = true;
                  }
              }

            LibSprite unit_rare_sprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.RARE, i );
            if ( unit_rare_sprite.GetSprite()!=null )
              {
                unit_rare_sprite.m_GameObject.SetActive( true );
                if ( bFirst==false )
                  {
                    unit_rare_sprite.SetAlpha( 1.0f );
                    unit_rare_sprite.m_ColorAnim.StopAnim = true;
                  }
              }

            LibSprite unit_ctg_sprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.CTG, i );
            if ( unit_ctg_sprite.GetSprite()!=null )
              {
                unit_ctg_sprite.m_GameObject.SetActive( true );
                if ( bFirst==false )
                  {
                    unit_ctg_sprite.SetAlpha( 1.0f );
                    unit_ctg_sprite.m_ColorAnim.StopAnim = true;
                  }
              }

            LibSprite unit_lv_sprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.LV, i );
            if ( unit_lv_sprite.GetSprite()!=null )
              {
                unit_lv_sprite.m_GameObject.SetActive( true );
                if ( bFirst==false )
                  {
                    unit_lv_sprite.SetAlpha( 1.0f );
                    unit_lv_sprite.m_ColorAnim.StopAnim = true;
                  }
              }

            LibSprite unit_lv_max_sprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.LV_MAX, i );
            if ( unit_lv_max_sprite.GetSprite()!=null )
              {
                unit_lv_max_sprite.m_GameObject.SetActive( true );
                if ( bFirst==false )
                  {
                    unit_lv_max_sprite.SetAlpha( 1.0f );
                    unit_lv_max_sprite.m_ColorAnim.StopAnim = true;
                  }
              }

            LibSprite tone_down_sprite = MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.TONE_DOWN, i);
            if (tone_down_sprite.GetSprite() != null)
              {
                tone_down_sprite.m_GameObject.SetActive(true);
                if ( bFirst==false )
                  {
                    tone_down_sprite.SetAlpha( 1.0f );
                    tone_down_sprite.m_ColorAnim.StopAnim = true;
                  }
              }

            LibSprite string_00_sprite = MenuBehaviour.I.GetUnitSprite(MenuBehaviour.E_CARD_CTG.STRING_00, i);
            if (string_00_sprite.GetSprite() != null)
              {
                string_00_sprite.m_GameObject.SetActive(true);
                if ( bFirst==false )
                  {
                    string_00_sprite.SetAlpha( 1.0f );
                    string_00_sprite.m_ColorAnim.StopAnim = true;
                  }
              }

            // The per-card number font follows the same rule, and only when it holds text.
            libFontDraw t_font = MenuBehaviour.I.GetUnitNumFont( i );
            if ( t_font.TEXT_NUM>0 && bFirst==false )
              {
                t_font.SetAlpha( 1.0f );
                t_font.StopColorAnim();
              }
          }
      }

    // 描画ページを表示
    SetNowZukanPageNo( m_DicListPageNo );
  }

  /**
   * 表示するページの分子を設定する
   * @param pageNo ページ
   */
  private void SetNowZukanPageNo( int pageNo )
  {
    // Stores the page and shows it one-based: page 0 displays as 1.
    m_DicListPageNo = pageNo;
    
    m_NumFont[(int)E_NUM_FONT.LIST_PAGE_BUNSHI].SetText( Number.ConvString( m_DicListPageNo+1, false, 4, false, new Color(255.0f, 255.0f, 255.0f, 128.0f) ),
                                                         new Vector2( LIST_WINDOW_X+2.59f, LIST_WINDOW_Y-1.87f ) );
  }

  /**
   * 他のシーンへ移動した時のコールバック
   * @param bIn 他シーンに入る時ならtrue
   */
  private void CallbackUnitInfo( bool bIn )
  {
    // Entering unit info hides this root, which also pauses Update; leaving shows it again so
    // Update can see IsUnitInfoEnd.
    if ( bIn==true )
      {
        m_GameObject.SetActive( false );
      }
    else
      {
        m_GameObject.SetActive( true );
      }
    
    // MenuBehaviour gets the same notice so it can switch its own parts.
    MenuBehaviour.I.CallbackUnitInfo(bIn);

    // チュートリアル中はリターンボタンを消す
    if ( GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL) )
      {
        // During the tutorial the return button stays hidden after every switch.
        MenuBehaviour.I.SetReturnButtonActive( false );
      }
  }

  /**
   * @brief ソートボタンの処理
   */
  private void SortButtonExec()
  {
    // Advances to the next sort, wrapping from GET back to ID; after sorting, the labels are
    // refreshed and the current page is redrawn at full alpha, while the page number is kept.
    m_ListSort = (E_LIST_SORT)((int)m_ListSort + 1);
    if (m_ListSort >= E_LIST_SORT.MAX) m_ListSort = E_LIST_SORT.ID;

    if (m_ListSort == E_LIST_SORT.ID)//ID
      {
        // Formation mode sorts ALL and the three range lists, the ones its tabs show; browsing
        // mode sorts only VISUAL_DIC_ALL. List.Sort is not stable, so units that compare equal may
        // change order between presses.
        if ( m_bFormationMode )
          {
            for( int i=0; i<(int)E_LIST_CTG.MAX; i++ )
              {
                if ( i==(int)E_LIST_CTG.VISUAL_DIC_ALL ) continue;
                m_DicListArray[i].Sort( ZukanClass.Compare_ID_Asc );
              }
          }
        else
          {
            m_DicListArray[(int)E_LIST_CTG.VISUAL_DIC_ALL].Sort( ZukanClass.Compare_ID_Asc );
          }
      }
    else if (m_ListSort == E_LIST_SORT.ATK)//ATK
      {
        if ( m_bFormationMode )
          {
            for( int i=0; i<(int)E_LIST_CTG.MAX; i++ )
              {
                if ( i==(int)E_LIST_CTG.VISUAL_DIC_ALL ) continue;
                m_DicListArray[i].Sort( ZukanClass.Compare_ATK_Desc );
              }
          }
        else
          {
            m_DicListArray[(int)E_LIST_CTG.VISUAL_DIC_ALL].Sort( ZukanClass.Compare_ATK_Desc );
          }
      }
    else if (m_ListSort == E_LIST_SORT.DEF)//DEF
      {
        if ( m_bFormationMode )
          {
            for( int i=0; i<(int)E_LIST_CTG.MAX; i++ )
              {
                if ( i==(int)E_LIST_CTG.VISUAL_DIC_ALL ) continue;
                m_DicListArray[i].Sort( ZukanClass.Compare_DEF_Desc );
              }
          }
        else
          {
            m_DicListArray[(int)E_LIST_CTG.VISUAL_DIC_ALL].Sort( ZukanClass.Compare_DEF_Desc );
          }
      }
    else if (m_ListSort == E_LIST_SORT.LIFE)//LIFE
      {
        if ( m_bFormationMode )
          {
            for( int i=0; i<(int)E_LIST_CTG.MAX; i++ )
              {
                if ( i==(int)E_LIST_CTG.VISUAL_DIC_ALL ) continue;
                m_DicListArray[i].Sort( ZukanClass.Compare_LIFE_Desc );
              }
          }
        else
          {
            m_DicListArray[(int)E_LIST_CTG.VISUAL_DIC_ALL].Sort( ZukanClass.Compare_LIFE_Desc );
          }
      }
    else if (m_ListSort == E_LIST_SORT.RARE)//RARE
      {
        if ( m_bFormationMode )
          {
            for( int i=0; i<(int)E_LIST_CTG.MAX; i++ )
              {
                if ( i==(int)E_LIST_CTG.VISUAL_DIC_ALL ) continue;
                m_DicListArray[i].Sort( ZukanClass.Compare_RARE_Desc );
              }
          }
        else
          {
            m_DicListArray[(int)E_LIST_CTG.VISUAL_DIC_ALL].Sort( ZukanClass.Compare_RARE_Desc );
          }
      }
    else if (m_ListSort == E_LIST_SORT.ATTR)//ATTR
      {
        if ( m_bFormationMode )
          {
            for( int i=0; i<(int)E_LIST_CTG.MAX; i++ )
              {
                if ( i==(int)E_LIST_CTG.VISUAL_DIC_ALL ) continue;
                m_DicListArray[i].Sort( ZukanClass.Compare_ATTR_Asc );
              }
          }
        else
          {
            m_DicListArray[(int)E_LIST_CTG.VISUAL_DIC_ALL].Sort( ZukanClass.Compare_ATTR_Asc );
          }
      }
    else if (m_ListSort == E_LIST_SORT.GET)//GET
      {
        if ( m_bFormationMode )
          {
            for( int i=0; i<(int)E_LIST_CTG.MAX; i++ )
              {
                if ( i==(int)E_LIST_CTG.VISUAL_DIC_ALL ) continue;
                m_DicListArray[i].Sort( ZukanClass.Compare_GetNo_Desc );
              }
          }
        else
          {
            m_DicListArray[(int)E_LIST_CTG.VISUAL_DIC_ALL].Sort( ZukanClass.Compare_GetNo_Desc );
          }
      }

    //ソートボタン脇のソート名切り替え
    SetSortCtgSprite();
    
    // リストの表示のやり直し
    AddZukanPage( 0, false );
  }

  /**
   * @brief 今と次のソート名の表示を、今の状態に合わせて更新する
   */
  private void SetSortCtgSprite()
  {
    // Next wraps the same way as SortButtonExec, so while GET is current the next label shows ID;
    // the sprite table below must follow E_LIST_SORT order.
    E_LIST_SORT now = m_ListSort;
    E_LIST_SORT next = (E_LIST_SORT)((int)m_ListSort + 1);
    if (next >= E_LIST_SORT.MAX) next = E_LIST_SORT.ID;
    //
    MenuBehaviour.E_SPRITE[] sprite_id = new MenuBehaviour.E_SPRITE[]{
      MenuBehaviour.E_SPRITE.LIST_SORT_CTG_ID,
      MenuBehaviour.E_SPRITE.LIST_SORT_CTG_ATK,
      MenuBehaviour.E_SPRITE.LIST_SORT_CTG_DEF,
      MenuBehaviour.E_SPRITE.LIST_SORT_CTG_LIFE,
      MenuBehaviour.E_SPRITE.LIST_SORT_CTG_RARE,
      MenuBehaviour.E_SPRITE.LIST_SORT_CTG_ATTR,
      MenuBehaviour.E_SPRITE.LIST_SORT_CTG_NEW
    };
      //上側の名前更新
      m_UI[(int)E_UI.NOW_SORT_NAME].SetSprite( MenuBehaviour.I.GetSprite( sprite_id[(int)now] ) );
      //下側の名前更新
      m_UI[(int)E_UI.NEXT_SORT_NAME].SetSprite( MenuBehaviour.I.GetSprite( sprite_id[(int)next] ) );
  }
}
