using UnityEngine;
using System.IO;
using UnityLib;

public class MenuBehaviour : MonoBehaviour {

    // ===========================================================
    //                     定数
    // ===========================================================

    public static readonly int MENU_FADE_IN_TIME = 30;
    /// <summary>
    /// Frame length of the alpha animations on the top buttons, title band, title name, return
    /// button and money icon. It is shorter than MENU_ALL_MOVE_TIME (6 against 10), so a fade has
    /// finished before the wait states count out and switch state.
    /// </summary>
    public static readonly int MENU_ALL_ALPHA_TIME = 6;
    /// <summary>
    /// Number of frames that MENU_TOP_IN_WAIT, MENU_TOP_OUT_WAIT and TUTORIAL_FIRST_BATTLE_00_IN
    /// count m_MoveCount up to before moving on. It is also the fade length of the money number and
    /// the fixed animation length used by CardAlphaAnime3.
    /// </summary>
    public static readonly int MENU_ALL_MOVE_TIME = 10;
    public static readonly float MENU_ALL_MOVE_X = 6f;
    public static readonly float PARTY_ALL_MOVE_X = 2f;
    public static readonly int PARTY_ALL_MOVE_TIME = 10;
    /// <summary>
    /// Largest amount MoneyDraw shows. Larger balances are clamped to it before they are formatted,
    /// so a balance of 12345678901 is displayed as 9999999999.
    /// </summary>
    public static readonly ulong MONEY_DRAW_MAX = 9999999999;

    public static readonly int UNIT_LONG_TOUCH_TIME = 30;

    /// <summary>
    /// Horizontal swing of the tutorial arrow's bob. Update moves the arrow between its base x and
    /// base x - 0.3 and back again, spending TUTORIAL_ARROW_MOVE_TIME frames on each half.
    /// </summary>
    private static readonly float TUTORIAL_ARROW_MOVE_X = -0.3f;
    private static readonly int TUTORIAL_ARROW_MOVE_TIME = 30;

    public static readonly int CARD_ROW_MAX = 3;
    public static readonly int CARD_COLUMN_MAX = 8;
    /// <summary>
    /// Size of the card slot pool: 8 × 3 = 24 slots. Each slot is made of E_CARD_CTG.MAX sprite
    /// layers plus one number font.
    /// </summary>
    public static readonly int CARD_MAX = CARD_COLUMN_MAX * CARD_ROW_MAX;

    // ===========================================================
    //                     列挙
    // ===========================================================

    enum E_STATE : int
    {
        /// <summary>
        /// States read by Update. MENU_FADE_IN and MENU_FADE_IN_WAIT run once at scene start and
        /// then jump to m_NextState. The MENU_* states wrap the submenus, and the TUTORIAL_* states
        /// walk the guided first session. MENU_NORMAL_BATTLE and MENU_MATCHING_BATTLE are only
        /// reached from MENU_EXIT, just before the scene change.
        /// </summary>
        MENU_FADE_IN = 0,
        MENU_FADE_IN_WAIT,
        MENU_TOP,
        MENU_TOP_IN_WAIT,
        MENU_TOP_OUT_WAIT,
        MENU_FORMATION,
        MENU_NORMAL_BATTLE,
        MENU_MATCHING_BATTLE,
        MENU_CONFIRMATION,
        MENU_BATTLE_SELECT,
        MENU_GACYA_PLAY,
        MENU_VISUAL_DICTIONARY,
        MENU_EXIT,
        MENU_RETURN_BATTLE_SELECT,
        MENU_FORMATION_2_VISUAL_DOCTIONARY,
        MENU_CONFIRMATION_2_VISUAL_DICTIONARY,
        MENU_RANKING,
        MENU_OTHER_MENU,
        TUTORIAL_NAME_INPUT,
        TUTORIAL_PARTY_SELECT,
        TUTORIAL_FIRST_BATTLE_00_IN,
        TUTORIAL_FIRST_BATTLE_00_DIALOG_00,
        TUTORIAL_FIRST_BATTLE_00_MAIN,
        TUTORIAL_GACYA_00_DIALOG_00,
        TUTORIAL_GACYA_00_MAIN,
        TUTORIAL_SET_FORMATION_00_DIALOG_00,
        TUTORIAL_SET_FORMATION_00_MAIN,
        TUTORIAL_END_DIALOG,
        NEW_VERSION_INFO_DIALOG,
    };

    /// <summary>
    /// Index into m_SpriteData. Awake loads TEX_NAME[i] into slot i, so the members of this enum
    /// must stay in the same order as the TEX_NAME list; inserting a member without inserting its
    /// texture name shifts every later sprite by one. NONE makes GetSprite return null.
    /// </summary>
    public enum E_SPRITE : int
    {
        NONE = -1,                                              // なし
        BG = 0,                                                 // 背景
        RETURN_BUTTON,                                          // もどるボタン
        TITLE_OBI,                                              // タイトル背景
        TITLE_HENSEI,                                           // 編成
        TITLE_BATTLE,                                           // バトル
        TITLE_GACYA,                                            // ガチャ
        TITLE_ZUKAN,                                            // 図鑑
        TITLE_OTHER,                                            // その他
        TITLE_RANKING,                                          // ランキング
        ATTR_LIST,                                              // 属性リスト
        LIST_WINDOW,                                            // 一覧 枠
        LIST_PAGE_L,                                            // 一覧 ページめくり左
        LIST_PAGE_R,                                            // 一覧 ページめくり右
        LIST_HAZUSU_BUTTON,                                     // 一覧 外す
        LIST_SORT_BUTTON,                                       // 一覧 ソートボタン
        CARD_WAKU_0,                                            // カード 枠0
        CARD_WAKU_1,                                            // カード 枠1
        CARD_WAKU_2,                                            // カード 枠2
        CARD_BASE_0,                                            // カード 白背景0
        CARD_BASE_1,                                            // カード 白背景1
        CARD_BASE_2,                                            // カード 白背景2
        CARD_BLANK,                                             // カード 未所持
        CARD_BLANK_2,                                           //カード 未所持2
        CARD_RARE_1,                                            // カード レア度1
        CARD_RARE_2,                                            // カード レア度2
        CARD_RARE_3,                                            // カード レア度3
        CARD_RARE_4,                                            // カード レア度4
        CARD_RARE_5,                                            // カード レア度5
        CARD_RARE_6,                                            // カード レア度6
        CARD_UNIT_CTG_S,                                        // カード ユニット 近接
        CARD_UNIT_CTG_M,                                        // カード ユニット 中距離
        CARD_UNIT_CTG_L,                                        // カード ユニット 遠距離 
        CARD_LV,                                                // カード LV
        CARD_LV_MAX,                                            // カード LV MAX
        CARD_TONEDOWN,                                          // カード トーンダウン
        CARD_PARTY_STR,                                         // カード 編成中 
        CARD_COST_STR,                                          // カード 使用コスト
        MONEY_ICON,                                             // お金アイコン
        PARTY_NUM_BASE,                                         // 編成 部隊番号ベース
        PARTY_COST_BASE,                                        // 編成 コストベース
        PARTY_STRING,                                           // 編成 編成タグ
        MATCHING_SAVE_BUTTON,                                   // 部隊保存ボタン
        VS_BUTTON_00,                                          // バトル確認 対戦ボタン
        VS_BUTTON_01,                                          // バトル確認 対戦ボタン
        VS_PLAYER,                                              // バトル確認 Player編成
        VS_ENEMY,                                               // バトル確認 Enemy編成
        TOP_BATTLE_BUTTON,                                      // トップメニュー バトルボタン
        TOP_FORMATION_BUTTON,                                   // トップメニュー 編成ボタン
        TOP_GACYA_BUTTON,                                       // トップメニュー ガチャボタン
        TOP_CARD_LIST_BUTTON,                                   // トップメニュー 図鑑ボタン
        TOP_OTHERS_BUTTON,                                      // トップメニュー その他ボタン
        NORMAL_BATTLE_BUTTON,                                   // バトル選択メニュー ノーマルバトルボタン
        MATCHING_BATTLE_BUTTON,                                 // バトル選択メニュー　対人戦ボタン
        RANKING_BUTTON,                                         // バトル選択メニュー ランキングボタン
        NORMAL_GACYA_BUTTON,                                    // ガチャメニュー ガチャ1ボタン
        NORMAL_GACYA_2_BUTTON,                                  // ガチャメニュー ガチャ2ボタン
        RARE_GACYA_BUTTON,                                      // ガチャメニュー ガチャ3ボタン                                     
        SHOP_BUTTON,                                            // その他 ショップボタン
        TEC_BATTLE_BUTTON,                                      // バトル選択メニュー テクニカルバトルボタン
        NORMAL_BATTLE_BUTTON_ICON,                              // バトル選択メニュー ノーマルバトルボタン アイコン
        MATCHING_BATTLE_BUTTON_ICON,                            // バトル選択メニュー　対人戦ボタン　アイコン
        RANKING_BUTTON_ICON,                                    // バトル選択メニュー ランキングボタン　アイコン
        NORMAL_GACYA_BUTTON_ICON,                               // ガチャメニュー ガチャ1ボタン　アイコン
        RARE_GACYA_BUTTON_ICON,                                 // ガチャメニュー ガチャ3ボタン　アイコン                                     
        SHOP_BUTTON_ICON,                                       // その他 ショップボタン　アイコン
        TEC_BATTLE_BUTTON_ICON,                                 // バトル選択メニュー テクニカルバトルボタン　アイコン
        SELECT_BUTTON_BASE,                                     // 確認 ボタンベース
        UNIT_INFO_BG,                                  // 詳細 背景
        CLOSE_BUTTON,                                       // とじる
        UNIT_INFO_NAME_BASE,                           // 詳細 名前ベース
        UNIT_INFO_NO_BASE,                             // 詳細 No.ベース
        UNIT_INFO_RARE_01,                             // 詳細 レア度01
        UNIT_INFO_RARE_02,                             // 詳細 レア度02
        UNIT_INFO_RARE_03,                             // 詳細 レア度03
        UNIT_INFO_RARE_04,                             // 詳細 レア度04
        UNIT_INFO_RARE_05,                             // 詳細 レア度05
        UNIT_INFO_RARE_06,                             // 詳細 レア度06
        UNIT_INFO_STATUS_BASE,                         // 詳細 ステータスベース
        UNIT_INFO_LIFE,                                // 詳細 ライフ
        UNIT_INFO_ATK,                                 // 詳細 ATK
        UNIT_INFO_DEF,                                 // 詳細 DEF
        UNIT_INFO_COST,                                // 詳細 コスト
        UNIT_INFO_ATTR,                                // 詳細 属性
        UNIT_INFO_ATTR_0,                              // 詳細 属性0
        UNIT_INFO_ATTR_1,                              // 詳細 属性1
        UNIT_INFO_ATTR_2,                              // 詳細 属性2
        UNIT_INFO_ATTACK_TYPE_SHORT,                   // 詳細 攻撃タイプ-近接
        UNIT_INFO_ATTACK_TYPE_MIDDLE,                  // 詳細 攻撃タイプ-中距離
        UNIT_INFO_ATTACK_TYPE_LONG_1,                  // 詳細 攻撃タイプ-遠距離１
        UNIT_INFO_ATTACK_TYPE_LONG_2,                  // 詳細 攻撃タイプ-遠距離２
        UNIT_INFO_ATTACK_TYPE_BASE,                    // 詳細 攻撃タイプベース
        UNIT_INFO_SKILL_INFO_BASE,                     // 詳細 スキル情報ベース
        UNIT_INFO_SKILL_LV_BASE,                       // 詳細 スキルレベルベース
        GACYA_TITLE_CARD_GOUSEI,                                // ガチャ タイトル カード合成
        GACYA_TITLE_GACYA_RESULT,                               // ガチャ タイトル ガチャ結果
        CARD_NEW,                                               // カード NEW!
        GACYA_CARD_BG,                                          // ガチャ カード下背景
        GACYA_CARD_EFFECT_00,                                   // ガチャ カード エフェクト00
        GACYA_LV_UP,                                            // ガチャ LvUp
        GACYA_LV_MAX_00,                                        // ガチャ LvMax 00
        GACYA_LV_MAX_01,                                        // ガチャ LvMax 01
        GACYA_NORMAL_BOX_00,                                    // ガチャ ノーマルボックス 00
        GACYA_NORMAL_BOX_01,                                    // ガチャ ノーマルボックス 01
        GACYA_RARE_BOX_00,                                      // ガチャ レアボックス 00
        GACYA_RARE_BOX_01,                                      // ガチャ レアボックス 01
        GACYA_BOX_EFFECT_00,                                    // ガチャ ボックス発光 00
        GACYA_BOX_EFFECT_01,                                    // ガチャ ボックス発光 01
        GACYA_BOX_EFFECT_02,                                    // ガチャ ボックス発光 02
        GACYA_BOX_EFFECT_03,                                    // ガチャ ボックス発光 03
        GACYA_LV_R_ARROW,                                       // 矢印
        NEXT_BUTTON,                                            // 次へボタン
        COMMON_CLOSE_BUTTON,                                    // とじるボタン
        NORMAL_BATTLE_WINDOW,                                   // ノーマルバトル 枠
        NORMAL_BATTLE_AREA_1_ICON,                              // ノーマルバトル エリア1アイコン
        NORMAL_BATTLE_AREA_2_ICON,                              // ノーマルバトル エリア2アイコン
        NORMAL_BATTLE_AREA_3_ICON,                              // ノーマルバトル エリア3アイコン
        NORMAL_BATTLE_AREA_4_ICON,                              // ノーマルバトル エリア4アイコン
        NORMAL_BATTLE_AREA_5_ICON,                              // ノーマルバトル エリア5アイコン
        NORMAL_BATTLE_CURRENT_ICON,                             // ノーマルバトル 現在地アイコン
        NORMAL_BATTLE_BLACK_ICON,                               // ノーマルバトル クリア済みアイコン
        NORMAL_BATTLE_BOSS_1_ICON,                              // ノーマルバトル 中ボススポット アイコン
        NORMAL_BATTLE_BOSS_2_ICON,                              // ノーマルバトル 最終ボススポット アイコン
        NORMAL_BATTLE_KEY_1_ICON,                               // ノーマルバトル かぎ1 アイコン
        NORMAL_BATTLE_KEY_2_ICON,                               // ノーマルバトル かぎ2 アイコン
        NORMAL_BATTLE_TITLE_BG,                                 // ノーマルバトル タイトル背景
        RANKING_WINDOW,                                         // ランキング 枠
        RANKING_TAB_BUTTON,                                     // ランキング タブボタン
        RANKING_MYRANK_STR,                                     // ランキング 自己ランク文字
        RANKING_RANK1ST_STR,                                    // ランキング  1st文字
        RANKING_PAGE_WINDOW,                                    // ランキング ページ選択 枠
        LIST_CTG_TAB_BUTTON,                                    // 一覧 カテゴリタブボタン
        LIST_CTG_TAB_ALL,                                       // 一覧 カテゴリタブ 全て
        LIST_CTG_TAB_SHORT,                                     // 一覧 カテゴリタブ 近距離
        LIST_CTG_TAB_MIDDLE,                                    // 一覧 カテゴリタブ 中距離
        LIST_CTG_TAB_LONG,                                      // 一覧 カテゴリタブ 遠距離
        LIST_SORT_CTG_ID,                                       // 一覧 ソート種類 ID
        LIST_SORT_CTG_RARE,                                     // 一覧 ソート種類 レア度
        LIST_SORT_CTG_LIFE,                                     // 一覧 ソート種類 ライフ
        LIST_SORT_CTG_ATK,                                      // 一覧 ソート種類 ATK
        LIST_SORT_CTG_DEF,                                      // 一覧 ソート種類 DEF
        LIST_SORT_CTG_NEW,                                      // 一覧 ソート種類 NEW
        LIST_SORT_CTG_ATTR,                                     //  一覧 ソート種類 属性
        MATCHING_SAVE_CHECK_ICON,                               // 対戦保存 チェック
        FORMATION_HAZUSU_ICON,                                  // 編成 外す
        FORMATION_CHANGE_ICON,                                  // 編成 入替
        NAME_INPUT_WINDOW,                                      // 名前入力 窓
        NAME_INPUT_FIELD,                                       // 名前入力 入力枠
        COMMON_DECISION_BUTTON,                                 // 決定ボタン
        TUTORIAL_ARROW,                                         // チュートリアルの矢印
        FORMATION_UNDER_LINE,                                   // 編成 しき
        FORMATION_COST_STR,                                     // 編成 コスト文字
        FORMATION_UNIT_STR,                                     // 編成 ユニット文字
        FORMATION_NUM_SLASH,                                    // 編成 スラッシュ
        CREDIT_00,                                              // クレジット
        CREDIT_01,                                              // クレジット
        GO_GACYA_BUTTON,                                        // ガチャに行くボタン
        ZUKAN_NO,                                               // 図鑑 No.
        ZUKAN_UNKNOWN,                                          // 図鑑 ？
        ZUKAN_NUMBER_OF,                                        // 図鑑 …体
        ZUKAN_WINDOW_HUTA,                                      // 図鑑 窓蓋
        TECHNICAL_BATTLE_AREA_ICON_00,                         // テクニカルバトル エリアアイコン00
        TECHNICAL_BATTLE_AREA_ICON_01,                         // テクニカルバトル エリアアイコン01
        GO_NORMAL_BATTLE_BUTTON,                                // ノーマルバトルに行くボタン
        GO_TECHNICAL_BATTLE_BUTTON,                             // テクニカルバトルに行くボタン
        LIMITED_BUTTON,                                         // 限定ボタン
        TO_LOW_COST_FORMATION_BUTTON,                           // 低コスト用編成に行くボタン
        TO_NORMAL_COST_FORMATION_BUTTON,                        // 通常コスト用編成に行くボタン
        /// <summary>
        /// Count of sprite slots. It sizes m_SpriteData and is the upper bound GetSprite checks
        /// against.
        /// </summary>
        MAX,

    }

    /// <summary>
    /// Index into m_UI. Awake builds one LibSprite per member, reading UI_SPRITE, UI_FRONT_ORDER
    /// and UI_SORTING_ORDER at the same index, so all three arrays follow this order.
    /// </summary>
    public enum E_UI
    {
        NONE = -1,                          // なし
        BG = 0,                             // 背景
        RETURN_BUTTON,                      // もどるボタン
        TITLE_OBI,                          // タイトル帯
        /// <summary>
        /// Built with E_SPRITE.NONE, so it starts with no picture; SetTitleName supplies the sprite
        /// later.
        /// </summary>
        TITLE_NAME,                         // タイトル名
        TOP_BATTLE_BUTTON,                  // トップメニュー バトルボタン
        TOP_FORMATION_BUTTON,               // トップメニュー 編成ボタン
        TOP_GACYA_BUTTON,                   // トップメニュー ガチャボタン
        TOP_CARD_LIST_BUTTON,               // トップメニュー 図鑑ボタン
        TOP_OTHERS_BUTTON,                  // トップメニュー その他ボタン
        MONEY_ICON,                         // マネーアイコン
        TUTORIAL_ARROW,                     // チュートリアルの矢印
        MAX,

    };

    /// <summary>
    /// Text fonts held in m_Font. The only entry draws the user name.
    /// </summary>
    enum E_FONT : int
    {
        USER_NAME = 0,
        MAX,
    };

    /// <summary>
    /// Number fonts held in m_NumFont. The only entry draws the money balance.
    /// </summary>
    enum E_NUM_FONT : int
    {
        MONEY = 0,
        MAX,
    };

    /// <summary>
    /// Sprite layers of one card slot, used as the first index of m_Card. The same values index
    /// CARD_NAME and UNIT_SORTING_ORDER. BASE is the parent of every other layer in its slot and is
    /// the only layer that carries the slot's number font.
    /// </summary>
    public enum E_CARD_CTG : int
    {
        BASE = 0,
        UNIT = 1,
        WAKU = 2,
        RARE = 3,
        CTG = 4,
        LV = 5,
        LV_MAX = 6,
        TONE_DOWN = 7,
        STRING_00 = 8,
        MAX = 9,
    };

    /// <summary>
    /// Places the tutorial arrow can point at. GetTutorialArrowPos reads its position table in this
    /// order, so a new member needs a new POS entry at the same place.
    /// </summary>
    public enum TUTORIAL_ARROW_TYPE : int
    {
        NONE = -1,
        MAIN_MENU_BATTLE,                       // メインメニュー バトル
        MAIN_MENU_GACYA,                        // メインメニュー ガチャ
        MAIN_MENU_FORMATION,                    // メインメニュー 編成
        BATTLE_SELECT_N_BTL,                    // バトル選択    ノーマルバトル       
        BATTLE_SELECT_N_BTL_FLOOR_1,            // バトル選択    ノーマルバトル  エリア選択1Ｆ
        CONFIRMATION_VS,                        // 確認          対戦ボタン
        GACYA_NORMAL_GACYA,                     // ガチャ        通常ガチャ
        GACYA_RARE_GACYA,                       // ガチャ        レアガチャ
        MENU_ALL_RETURN,                        // メニュー全般  もどる
        FORMATION_MATCHING_BUTTON,              // 編成          対人戦ボタン
        MAX,
    }

    // ===========================================================
    //                     クラス
    // ===========================================================

    // ===========================================================
    //                     静的変数
    // ===========================================================
    public static MenuBehaviour I
    {
        // Returns the instance stored in Awake and cleared in OnDestroy. It is therefore null
        // before the menu scene starts and after it ends.
        get { return s_instance; }
    }

    private static MenuBehaviour s_instance;

    // ===========================================================
    //                     メンバ変数
    // ===========================================================
    public bool TapReturnButton
    {
        get; private set;
    }

    /// <summary>
    /// The state Update switches on each frame. m_NextState holds the state to enter once a fade or
    /// wait finishes; it is set before entering MENU_FADE_IN_WAIT, MENU_TOP_OUT_WAIT or MENU_EXIT.
    /// </summary>
    E_STATE m_State;//状態
    E_STATE m_NextState;

    /// <summary>
    /// Indexed by E_SPRITE and filled in Awake. OnDestroy sets it to null, after which GetSprite
    /// returns null.
    /// </summary>
    Sprite[] m_SpriteData;                      // スプライトデータ 全般
    /// <summary>
    /// Indexed as [unit id, cell]: three sprites cut from each unit's card texture in Awake.
    /// </summary>
    Sprite[,] m_UnitSpriteData;                 // ユニット専用スプライトデータ

    /// <summary>
    /// Indexed by E_UI; created hidden in Awake.
    /// </summary>
    LibSprite[] m_UI;                                       // UI
    libFontDraw[] m_Font;                                   // 汎用フォント
    SetFormation m_SetFormation;                            // 部隊編成
    /// <summary>
    /// Index into Update's TOUCH_UI array of the button pressed when the touch began; it is -1
    /// before any press.
    /// </summary>
    int m_TouchButtonNo = -1;
    Confirmation m_Confirmation;                            // 確認メニュー
    BattleSelect m_BattleSelect;                            // バトル選択メニュー
    UnitInfo m_UnitInfo;                                    // ユニット詳細
    GacyaPlay m_GacyaPlay;                                  // ガチャ
    VisualDictionary m_VisualDictionary;                    // ビジュアル一覧
    MatchingRanking m_MatchingRanking;                      // 対人戦 ランキング
    NameInput m_NameInput;                                  // 名前入力
    OthersMenu m_OtherMenu;                                 // その他メニュー
    /// <summary>
    /// Party in use by the menus. It starts from GameData's current party, is wrapped by
    /// AddNowPartyNo, is reset to 0 after the tutorial party select, and is passed to the
    /// dictionary when confirmation opens it.
    /// </summary>
    public int m_NowPartyNo;                                 // 現在の部隊
    /// <summary>
    /// Frame counter for the top-button wait states; SetMenuButtonAlpha sets it back to 0.
    /// </summary>
    int m_MoveCount;                                        // 移動カウント

    /// <summary>
    /// Touch-held flag passed by ref to GameManager.SpriteCollider2dCheck. Update compares it with
    /// its value from before the call to tell a press from a release.
    /// </summary>
    bool m_bTouchStart;
    /// <summary>
    /// Reset to 0 each time a top-button press begins.
    /// </summary>
    int m_LongTouchCount;

    /// <summary>
    /// Indexed as [E_CARD_CTG layer, slot]: the card sprites shared with other menu code. Every
    /// non-base layer is a child of the base of the same slot.
    /// </summary>
    LibSprite[,] m_Card;                                    // カード
    /// <summary>
    /// One number font per card slot. AllCardSetParent and CardSetParent attach it to that slot's
    /// base.
    /// </summary>
    libFontDraw[] m_CardNumFont;                            // カード Noフォント
    libFontDraw[] m_NumFont;

    /// <summary>
    /// Bobbing state of the tutorial arrow: the frame count within the current half swing, which
    /// half is running (0 moves out, 1 moves back), and the base x that the swing offset is added
    /// to.
    /// </summary>
    int m_TutorialArrowMoveCnt;
    int m_TutorialArrowState;
    float m_TutorialArrowPosX;

    /// <summary>
    /// Optional vertical motion set by SetTutorialArrowDragMove. While it is on, the arrow stays at
    /// its base x and its y runs from the start value to the end value over the max count, then
    /// starts again from the start value.
    /// </summary>
    bool m_bTutorialArrowDragMove;
    int m_TutorialArrowDragMoveCnt;
    int m_TutorialArrowDragMaxCnt;
    float m_TutorialArrowDragStartY;
    float m_TutorialArrowDragEndY;

    /// <summary>
    /// Builds everything the menu uses and chooses the first state. The order of steps matters:
    /// sprites must be loaded before the UI is built from them, card number fonts must exist before
    /// AllCardInitSortingLayer touches them, and fonts and UI must exist before SetMenuBase shows
    /// them. The state begins at MENU_FADE_IN with MENU_TOP next. The tutorial step chain at the
    /// end then either overrides m_NextState, so a dialog or input screen opens when the fade ends,
    /// or sets m_State to MENU_RETURN_BATTLE_SELECT (tutorial step 3 or a pending menu return
    /// position), which skips the fade.
    /// </summary>
    void Awake ()
    {
        s_instance = this;

        // Keeps the device screen from dimming while the menu is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // While the title scene's BGM is still flagged as playing, the menu BGM is neither loaded
        // here nor started further down. OnDestroy unloads it and clears the flag in either case.
        if ( !GameManager.I.m_bTitlePlayBgm )
        {
            LibResource.I.LoadFromResource( GameSound.GetBgmName( E_BGM_ID.MENU ) );
        }
        // Card textures are searched by name further down. The folder is released again in
        // OnDestroy.
        LibResource.I.LoadFolderFromResource( "card" );

        // テクスチャ読み込み
        string[] TEX_NAME = {
            "tex_common_bg",                            // 背景
            "tex_common_return_button",                 // もどるボタン
            "tex_common_title_obi",                     // タイトル帯
            "tex_common_title_hensei",                  // 編成
            "tex_common_title_battle",                  // バトル
            "tex_common_title_gacya",                   // ガチャ
            "tex_common_title_zukan",                   // 図鑑
            "tex_common_title_other",                   // その他
            "tex_common_title_ranking",                 // ランキング
            "tex_common_attr_list",                     // 属性 リスト
            "tex_common_list_window",                   // 一覧 枠
            "tex_common_list_page_l",                   // 一覧 ページめくり左
            "tex_common_list_page_r",                   // 一覧 ページめくり右
            "tex_common_list_hazusu_button",            // 一覧 外す
            "tex_common_list_sort_button",              // 一覧 ソートボタン
            "tex_common_card_waku_0",                   // カード コマ枠
            "tex_common_card_waku_1",                   // カード コマ枠
            "tex_common_card_waku_2",                   // カード コマ枠
            "tex_common_card_base_0",                   // カード コマ白背景
            "tex_common_card_base_1",                   // カード コマ白背景
            "tex_common_card_base_2",                   // カード コマ白背景
            "tex_common_card_blank",                    // カード 未所持
            "tex_common_card_blank_2",                  // カード 未所持
            "tex_common_card_rare_1",                   // カード レア度1
            "tex_common_card_rare_2",                   // カード レア度2
            "tex_common_card_rare_3",                   // カード レア度3
            "tex_common_card_rare_4",                   // カード レア度4
            "tex_common_card_rare_5",                   // カード レア度5
            "tex_common_card_rare_6",                   // カード レア度6
            "tex_common_card_unit_ctg_s",               // カード ユニット 近接
            "tex_common_card_unit_ctg_m",               // カード ユニット 中距離
            "tex_common_card_unit_ctg_l",               // カード ユニット 遠距離 
            "tex_common_card_lv",                       // カード LV
            "tex_common_card_lv_max",                   // カード LV MAX
            "tex_common_card_tonedown",                 // カード トーンダウン
            "tex_common_card_party_str",                // カード 編成中
            "tex_common_card_cost_str",                 // カード コスト
            "tex_common_money_icon",                    // お金アイコン
            "tex_common_party_num_base",                // 編成 部隊番号ベース
            "tex_common_party_cost_base",               // 編成 コストベース
            "tex_common_party_str",                     // 編成 編成タグ
            "tex_common_matching_save",                 // 部隊保存ボタン
            "tex_common_vs_button_00",                  // バトル確認 通常対戦ボタン
            "tex_common_vs_button_01",                  // バトル確認 通信対戦ボタン
            "tex_common_vs_player",                     // バトル確認 Player編成
            "tex_common_vs_enemy",                      // バトル確認 Enemy編成
            "tex_common_top_battle_button",             // トップメニュー バトルボタン
            "tex_common_top_formation_button",          // トップメニュー 編成ボタン
            "tex_common_top_gacya_button",              // トップメニュー ガチャボタン
            "tex_common_top_card_list_button",          // トップメニュー 図鑑ボタン
            "tex_common_top_others_button",             // トップメニュー その他ボタン
            "tex_common_normal_battle_button",          // バトル選択メニュー ノーマルバトルボタン
            "tex_common_matching_battle_button",        // バトル選択メニュー　対人戦ボタン
            "tex_common_ranking_button",       　       // バトル選択メニュー ランキングボタン
            "tex_common_normal_gacya_button",           // ガチャメニュー ガチャ1ボタン
            "tex_common_normal_gacya_2_button",         // ガチャメニュー ガチャ2ボタン
            "tex_common_rare_gacya_button",             // ガチャメニュー ガチャ3ボタン
            "tex_common_shop_button",                   // その他 ショップボタン
            "tex_common_technical_battle_button",       // バトル選択メニュー テクニカルバトルボタン
            "tex_common_normal_battle_icon",            // バトル選択メニュー ノーマルバトルボタンアイコン
            "tex_common_matching_battle_icon",          // バトル選択メニュー　対人戦ボタンアイコン
            "tex_common_ranking_icon",                  // バトル選択メニュー ランキングボタンアイコン
            "tex_common_normal_gacta_icon",             // ガチャメニュー ガチャ1ボタンアイコン
            "tex_common_rare_gacya_icon",               // ガチャメニュー ガチャ3ボタンアイコン
            "tex_common_shop_icon",                     // その他 ショップボタンアイコン  
            "tex_common_technical_battle_icon",          // バトル選択メニュー テクニカルバトルボタンアイコン
            "tex_common_select_button_base",            // 確認 ボタンベース
            
            "tex_menu_00_unit_info_bg",                 // 詳細 背景
            "tex_menu_00_close_button",                 // とじる
            "tex_menu_00_unit_name_base",               // 詳細 名前ベース
            "tex_menu_00_unit_no_base",                 // 詳細 No.ベース
            "tex_menu_00_unit_rare_01",                 // 詳細 レア度01
            "tex_menu_00_unit_rare_02",                 // 詳細 レア度02
            "tex_menu_00_unit_rare_03",                 // 詳細 レア度03
            "tex_menu_00_unit_rare_04",                 // 詳細 レア度04
            "tex_menu_00_unit_rare_05",                 // 詳細 レア度05
            "tex_menu_00_unit_rare_06",                 // 詳細 レア度06

            "tex_menu_00_status_base",                  // 詳細 ステータスベース
            "tex_menu_00_life",                         // 詳細 ライフ
            "tex_menu_00_atk",                          // 詳細 ATK
            "tex_menu_00_def",                          // 詳細 DEF
            "tex_menu_00_cost",                         // 詳細 コスト
            "tex_menu_00_attr",                         // 詳細 属性
            "tex_menu_00_attr_0",                       // 詳細 属性0
            "tex_menu_00_attr_1",                       // 詳細 属性1
            "tex_menu_00_attr_2",                      // 詳細 属性2
            "tex_menu_00_attack_short",                 // 詳細 攻撃タイプ-近接
            "tex_menu_00_attack_middle",                // 詳細 攻撃タイプ-中距離
            "tex_menu_00_attack_long_1",                  // 詳細 攻撃タイプ-遠距離１
            "tex_menu_00_attack_long_2",                  // 詳細 攻撃タイプ-遠距離２
            "tex_menu_00_attack_type_base",             // 詳細 攻撃タイプベース
            "tex_menu_00_skill_info_base",              // 詳細 スキル情報ベース
            "tex_menu_00_skill_lv_base",                // 詳細 スキルレベルベース
            "tex_menu_00_title_card_gousei",            // ガチャ タイトル カード合成
            "tex_menu_00_title_gacya_result",           // ガチャ タイトル ガチャ結果
            "tex_menu_00_new",                          // カード NEW!
            "tex_menu_00_card_bg",                      // ガチャ カード下背景
            "tex_menu_00_card_effect_00",               // ガチャ カード エフェクト00
            "tex_menu_00_lv_up",                        // ガチャ LvUp
            "tex_menu_00_lv_max_00",                    // ガチャ LvMax 00
            "tex_menu_00_lv_max_01",                    // ガチャ LvMax 01
            "tex_menu_00_normal_box_00",                // ガチャ ノーマルボックス 00
            "tex_menu_00_normal_box_01",                // ガチャ ノーマルボックス 01
            "tex_menu_00_rare_box_00",                  // ガチャ レアボックス 00
            "tex_menu_00_rare_box_01",                  // ガチャ レアボックス 01
            "tex_menu_00_box_effect_00",                // ガチャ ボックス発光 00
            "tex_menu_00_box_effect_01",                // ガチャ ボックス発光 01
            "tex_menu_00_box_effect_02",                // ガチャ ボックス発光 02
            "tex_menu_00_box_effect_03",                // ガチャ ボックス発光 03
            "tex_common_r_arrow",                       // 矢印
            "tex_common_next_button" ,                  // 次へボタン
            "tex_common_close_button",                  // とじるボタン
            "tex_menu_00_n_btl_window",                 // ノーマルバトル 枠
            "tex_menu_00_n_btl_area_1_icon",            // ノーマルバトル エリア1アイコン
            "tex_menu_00_n_btl_area_2_icon",            // ノーマルバトル エリア2アイコン
            "tex_menu_00_n_btl_area_3_icon",            // ノーマルバトル エリア3アイコン
            "tex_menu_00_n_btl_area_4_icon",            // ノーマルバトル エリア4アイコン
            "tex_menu_00_n_btl_area_5_icon",            // ノーマルバトル エリア5アイコン
            "tex_menu_00_n_btl_current_icon",           // ノーマルバトル 現在地アイコン
            "tex_menu_00_n_btl_black_icon",             // ノーマルバトル クリア済みアイコン
            "tex_menu_00_n_btl_boss_1_icon",            // ノーマルバトル 中ボススポット アイコン
            "tex_menu_00_n_btl_boss_2_icon",            // ノーマルバトル 最終ボススポット アイコン
            "tex_menu_00_n_btl_key_1_icon",             // ノーマルバトル かぎ1 アイコン
            "tex_menu_00_n_btl_key_2_icon",             // ノーマルバトル かぎ2 アイコン
            "tex_menu_00_n_btl_title_bg",               // ノーマルバトル タイトル背景
            "tex_raning_window",                        // ランキング 枠
            "tex_ranking_tab_button",                   // ランキング タブボタン
            "tex_ranking_myrank_str",                   // ランキング 自己ランク文字
            "tex_ranking_rank1st_str",                  // ランキング  1st文字
            "tex_ranking_page_window",                  // ランキング ページ選択 枠
            "tex_list_ctg_tab_button",                  // 一覧 カテゴリタブボタン
            "tex_list_ctg_tab_all",                     // 一覧 カテゴリタブ 全て
            "tex_list_ctg_tab_s",                       // 一覧 カテゴリタブ 近距離
            "tex_list_ctg_tab_m",                       // 一覧 カテゴリタブ 中距離
            "tex_list_ctg_tab_l",                       // 一覧 カテゴリタブ 遠距離
            "tex_list_sort_ctg_id",                     // 一覧 ソート種類 ID
            "tex_list_sort_ctg_rare",                   // 一覧 ソート種類 レア度 
            "tex_list_sort_ctg_life",                   // 一覧 ソート種類 ライフ
            "tex_list_sort_ctg_atk",                    // 一覧 ソート種類 ATK
            "tex_list_sort_ctg_def",                    // 一覧 ソート種類 DEF
            "tex_list_sort_ctg_new",                    // 一覧 ソート種類 NEW
            "tex_list_sort_ctg_attr",                   // 一覧 ソート種類 属性
            "tex_matching_save_check",                  // 対戦保存 チェック
            "tex_formation_hazusu_icon",                // 編成 外す
            "tex_formation_change_icon",                // 編成 入替
            "tex_menu_00_name_input_window",            // 名前入力 窓
            "tex_menu_00_name_input_field",             // 名前入力 入力枠
            "tex_common_decision_button",               // 決定ボタン
            "tex_menu_00_tutorial_arrow",               // チュートリアルの矢印
            "tex_menu_00_formation_under_line",         // 編成 しき
            "tex_menu_00_formation_cost_str",           // 編成 コスト文字
            "tex_menu_00_formation_unit_str",           // 編成 ユニット文字
            "tex_menu_00_no_07_10",                     // 編成 スラッシュ
            "tex_credit_00",                            // クレジット
            "tex_credit_01",                            // クレジット
            "tex_common_go_gacya_button",               // ガチャに行くボタン
            "tex_common_zukan_no",                      // 図鑑 No.
            "tex_common_zukan_unknown",                 // 図鑑 ？
            "tex_common_zukan_number_of",               // 図鑑 …体
            "tex_menu_00_zukan_window_huta",            // 図鑑 窓蓋
            "tex_menu_00_t_btl_area_icon_00",           // テクニカルバトル エリアアイコン00
            "tex_menu_00_t_btl_area_icon_01",           // テクニカルバトル エリアアイコン01
            "tex_menu_00_go_normal_battle_button",      // ノーマルバトルに行くボタン
            "tex_menu_00_go_tec_battle_button",         // テクニカルバトルに行くボタン
            "tex_common_limited_button",                // 限定ボタン
            "tex_common_to_low_cost_formation",                // 低コスト用編成に行くボタン
            "tex_common_to_normal_cost_formation",                // 通常コスト用編成に行くボタン
        };

        // One slot per E_SPRITE member. TEX_NAME[i] fills slot i, so the list needs at least MAX
        // entries, in enum order.
        m_SpriteData = new Sprite[(int)E_SPRITE.MAX];
        for ( int i = 0; i < m_SpriteData.Length; i++ )
        {
            // SearchAsset writes the sprite it finds through the out parameter.
            LibResource.I.SearchAsset<Sprite>( TEX_NAME[i], out m_SpriteData[i] );
        }
        // Drops the local table once the sprites are stored. The other setup tables below are
        // released the same way.
        TEX_NAME = null;

        // ユニットのスプライト読み込み
        int id_max = ParamManager.I.GetParamMax();
        // Three sprites per unit id, for ids 0 to GetParamMax() - 1. GetUnitSprite bounds its id
        // by the same count.
        m_UnitSpriteData = new Sprite[id_max, 3];
        for ( int i = 0; i < id_max; i++ )
        {
            Param p = ParamManager.I.GetParam( i );
            Texture2D tex;
            // Each unit's card texture is found by the name "tex_card_" followed by that unit's
            // FileName.
            LibResource.I.SearchAsset<Texture2D>( "tex_card_" + p.FileName, out tex );

            // 本来は背中 左右ユニットのスプライトを生成
            m_UnitSpriteData[i, 0] = Sprite.Create( tex, new Rect( 0, 128, 128, 128 ), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );
            // Sprite rects use Unity's bottom-left texture origin. Cells 0 and 1 are therefore the
            // two 128-pixel squares of the upper row (x 0 and 128, y 128), and cell 2 is the
            // lower-left square at (0, 0). This layout needs a texture at least 256 pixels wide
            // and tall.
            m_UnitSpriteData[i, 1] = Sprite.Create( tex, new Rect( 128, 128, 128, 128 ), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );
            
            // 仮正面ユニットのスプライトを生成
            m_UnitSpriteData[i, 2] = Sprite.Create( tex, new Rect( 0, 0, 128, 128 ), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );

        }

        // UIの生成
        MenuBehaviour.E_SPRITE[] UI_SPRITE = {
             E_SPRITE.BG,                               // 背景
             E_SPRITE.RETURN_BUTTON,                    // もどるボタン
             E_SPRITE.TITLE_OBI,                        // タイトル帯
             E_SPRITE.NONE,                             // タイトル名
             E_SPRITE.TOP_BATTLE_BUTTON,                // トップメニュー バトルボタン
             E_SPRITE.TOP_FORMATION_BUTTON,             // トップメニュー 編成ボタン
             E_SPRITE.TOP_GACYA_BUTTON,                 // トップメニュー ガチャボタン
             E_SPRITE.TOP_CARD_LIST_BUTTON,             // トップメニュー 図鑑ボタン
             E_SPRITE.TOP_OTHERS_BUTTON,                // トップメニュー その他ボタン
             E_SPRITE.MONEY_ICON,                       // マネーアイコン
             E_SPRITE.TUTORIAL_ARROW,                   // チュートリアルの矢印
        };

        // Sorting layer for each E_UI entry: only the background sits on UiBack, and every other
        // element sits on UiFore.
        string[] UI_FRONT_ORDER =
        {
            "UiBack",           // 背景
            "UiFore",           // もどるボタン
            "UiFore",           // タイトル帯
            "UiFore",           // タイトル名
            "UiFore",           // トップメニュー バトルボタン
            "UiFore",           // トップメニュー 編成ボタン
            "UiFore",           // トップメニュー ガチャボタン
            "UiFore",           // トップメニュー 図鑑ボタン
            "UiFore",           // トップメニュー その他ボタン
            "UiFore",           // マネーアイコン
            "UiFore",           // チュートリアルの矢印
        };


        // Order within the layer for each E_UI entry. The return button and title name (110) draw
        // over the title band (100), and the tutorial arrow (200) draws over all of them.
        int[] UI_SORTING_ORDER =
        {
            0,              // 背景
            110,            // もどるボタン
            100,            // タイトル帯
            110,            // タイトル名
            0,              // トップメニュー バトルボタン
            0,              // トップメニュー 編成ボタン
            0,              // トップメニュー ガチャボタン
            0,              // トップメニュー 図鑑ボタン
            0,              // トップメニュー その他ボタン
            0,              // マネーアイコン
            200,            // チュートリアルの矢印
        };

        // UI_SPRITE, UI_FRONT_ORDER and UI_SORTING_ORDER are read at index i for every i below
        // E_UI.MAX, so each array needs one entry per E_UI member, in enum order.
        m_UI = new LibSprite[(int)E_UI.MAX];
        for ( int i = 0; i < (int)E_UI.MAX; i++ )
        {
            // UIの初期座標とサイズを設定して作成
            m_UI[i] = new LibSprite( GetSprite( UI_SPRITE[i] ), gameObject, "ui" + i );
            // Every UI element starts hidden. SetMenuBase and the other show helpers turn elements
            // on as they are needed.
            m_UI[i].m_GameObject.SetActive( false );

            // 描画設定の初期化
            m_UI[i].SetSortingLayerName( UI_FRONT_ORDER[i] );
            m_UI[i].SetSortingOrder( UI_SORTING_ORDER[i] );
        }
        UI_SPRITE = null;
        UI_FRONT_ORDER = null;
        UI_SORTING_ORDER = null;

        // Setup tables indexed by E_FONT, each read at the same index in the loop below.
        string[] FONT_FRONT_ORDER =
        {
            "UiFore",       // USER_NAME
        };

        int[] FONT_ORDER_IN_LAYER =
        {
            0,              // USER_NAME
        };

        int[] FONT_TEXT_MAX =
        {
            12,             // USER_NAME
        };

        libFontDraw.E_ALIGN[] FONT_ALIGN = {
            libFontDraw.E_ALIGN.CENTER,                     // USER_NAME
        };

        libFontDraw.E_VALIGN[] FONT_VALIGN = {
            libFontDraw.E_VALIGN.MIDDLE,                    // USER_NAME
        };

        m_Font = new libFontDraw[(int)E_FONT.MAX];
        for ( int i = 0; i < m_Font.Length; i++ )
        {
            // Each text font holds up to FONT_TEXT_MAX characters (12 for the user name) drawn
            // from the FONT_32_0 dictionary.
            m_Font[i] = new libFontDraw( "font" + i, FONT_TEXT_MAX[i],
                LibFontDic.GetFontDic( LibFontDic.E_FONT_DIC_CTG.FONT_32_0 ), gameObject, true );

            // 描画設定の初期化
            m_Font[i].SetSortingLayerName( FONT_FRONT_ORDER[i] );
            m_Font[i].SetSortingOrder( FONT_ORDER_IN_LAYER[i] );

            // 文字揃えを設定
            m_Font[i].ALIGN = FONT_ALIGN[i];
            m_Font[i].VALIGN = FONT_VALIGN[i];

            // 余白をセット
            m_Font[i].SetMergin( LibFontDic.DEF_MERGIN[0] );
        }
        FONT_FRONT_ORDER = null;
        FONT_ORDER_IN_LAYER = null;
        FONT_TEXT_MAX = null;
        FONT_ALIGN = null;
        FONT_VALIGN = null;

        // カードの生成
        string[] CARD_NAME = {
            "card_base_",          // 白背景
            "card_unit_",           // ユニット画像
            "card_waku_",           // 枠
            "card_rare_",           // レア度
            "card_ctg_",            // カテゴリ
            "card_lv_",             // レベル
            "card_lvmax_",          // レベル最大
            "card_tdown_",          // トーンダウン
            "card_str_",            // 編成中、使用コスト、
        };
        // 9 layers × 24 slots = 216 sprites, all created with no picture and then hidden.
        m_Card = new LibSprite[(int)E_CARD_CTG.MAX, CARD_MAX];
        Sprite SPRITE_NUll = null;
        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            for ( int i = 0; i < CARD_MAX; i++ )
            {
                // Object names are the layer prefix plus the slot index, for example card_base_0
                // to card_base_23.
                m_Card[j, i] = new LibSprite( SPRITE_NUll, gameObject, CARD_NAME[j] + i );
                m_Card[j, i].m_GameObject.SetActive( false );
                // Every layer except BASE is parented to the base of the same slot. Moving,
                // reparenting or deactivating a base therefore carries its other layers along with
                // it.
                if ( j != (int)E_CARD_CTG.BASE )
                {

                    // base親の設定
                    m_Card[j, i].m_GameObject.transform.parent = m_Card[(int)E_CARD_CTG.BASE, i].m_GameObject.transform;
                }

            }
        }
        // One three-character number font per slot, drawn from the CMN_NO_03 dictionary and
        // left-aligned. It gets a color animation so it can fade together with its card.
        m_CardNumFont = new libFontDraw[CARD_MAX];
        for ( int i = 0; i < m_CardNumFont.Length; i++ )
        {
            m_CardNumFont[i] = new libFontDraw( "card_num_" + i, 3, LibFontDic.GetFontDic( LibFontDic.E_FONT_DIC_CTG.CMN_NO_03 ), gameObject, false );
            m_CardNumFont[i].ALIGN = libFontDraw.E_ALIGN.LEFT;
            m_CardNumFont[i].VALIGN = libFontDraw.E_VALIGN.MIDDLE;
            m_CardNumFont[i].AddColorAnim();

            // 余白をセット
            m_CardNumFont[i].SetMergin( LibFontDic.DEF_MERGIN[4] );
        }
        // Touches m_CardNumFont as well as m_Card, which is why it has to follow the loop above.
        AllCardInitSortingLayer();
        CARD_NAME = null;

        // Setup for the font dictionaries this scene registers itself. Each entry gives a
        // dictionary slot, a sprite name prefix, whether the font has an eleventh glyph, and the
        // glyph width and height.
        LibFontDic.E_FONT_DIC_CTG[] FONT_DIC_CTG = {
            LibFontDic.E_FONT_DIC_CTG.MENU_00_NO_07,         // 編成 及び 対戦確認のスラッシュフォント
        };

        string[] FONT_DIC_NAME = {
            "tex_menu_00_no_07_"           // 編成 及び 対戦確認のスラッシュの文字
        };

        bool[] FONT_DIC_CHAR = {
            false
        };

        int[] FONT_DIC_WIDHT = {
             48,                                                // 編成 及び 対戦確認のスラッシュの文字幅
        };

        int[] FONT_DIC_HEIGHT = {
             48,                                                // 編成 及び 対戦確認のスラッシュの文字高さ
        };

        // フォントアラビア文字のスプライト取得
        for(int i = 0; i < FONT_DIC_CTG.Length; i++)
        {
            // Eleven glyph sprites when FONT_DIC_CHAR is true and ten otherwise; the only entry is
            // false, so ten are loaded.
            int char_num = 11;
            if( !FONT_DIC_CHAR[i]) { char_num = 10; }
            Sprite[] spriteTemp = new Sprite[char_num]; 
            for(int j = 0; j < char_num; j++)
            {
                // Glyph names are the prefix plus a two-digit index, for example
                // tex_menu_00_no_07_00 to tex_menu_00_no_07_09. The _10 texture is not part of
                // this dictionary; TEX_NAME loads it separately as FORMATION_NUM_SLASH.
                string name = FONT_DIC_NAME[i] + string.Format("{0:D2}", j);
                LibResource.I.SearchAsset<Sprite>( name, out spriteTemp[j]);
            }

            // Builds the dictionary from the glyphs at 48 × 48 and registers it under
            // MENU_00_NO_07. OnDestroy clears that category again.
            LibFontDic dic = LibFontDic.CalcNumber( spriteTemp, FONT_DIC_WIDHT[i], FONT_DIC_HEIGHT[i] );
            LibFontDic.SetFontDic( FONT_DIC_CTG[i], dic );
        }

        // Setup tables indexed by E_NUM_FONT for the money display: the dictionary category, a
        // maximum of 20 characters, the UiFore layer and order 0.
        LibFontDic.E_FONT_DIC_CTG[] NUM_FONT_DIC_CTG = {
            LibFontDic.E_FONT_DIC_CTG.CMN_NO_04,            // お金
        };

        int[] NUM_FONT_TEXT_MAX =
        {
             20,        
        };
        
        string[] NUM_FONT_FRONT_ORDER =
        {
            "UiFore",        
        };
        
        int[] NUM_FONT_ORDER_IN_LAYER =
        {
             0,
        };

        m_NumFont = new libFontDraw[(int)E_NUM_FONT.MAX];
        for ( int i = 0; i < (int)E_NUM_FONT.MAX; i++ )
        {
            m_NumFont[i] = new libFontDraw( "num_" + i, NUM_FONT_TEXT_MAX[i], LibFontDic.GetFontDic( NUM_FONT_DIC_CTG[i] ), gameObject, false );

            m_NumFont[i].SetSortingLayerName( NUM_FONT_FRONT_ORDER[i] );
            m_NumFont[i].SetSortingOrder( NUM_FONT_ORDER_IN_LAYER[i] );
            // The margin table is indexed by the numeric value of the dictionary category.
            m_NumFont[i].SetMergin( LibFontDic.DEF_MERGIN[(int)NUM_FONT_DIC_CTG[i]] );

            // The color animation is what lets SetMoneyAlpha fade the number.
            m_NumFont[i].AddColorAnim();
        }

        // 文字揃えを設定
        m_NumFont[(int)E_NUM_FONT.MONEY].ALIGN = libFontDraw.E_ALIGN.RIGHT;
        // The money text is right-aligned and vertically centred on the position MoneyDraw gives
        // it.
        m_NumFont[(int)E_NUM_FONT.MONEY].VALIGN = libFontDraw.E_VALIGN.MIDDLE;

        NUM_FONT_DIC_CTG = null;
		NUM_FONT_TEXT_MAX = null;
		NUM_FONT_FRONT_ORDER = null;
		NUM_FONT_ORDER_IN_LAYER = null;

        // メニューのインスタンス作成
        m_SetFormation = new SetFormation();
        // Every submenu object is created here and stays alive for the whole scene. Update calls
        // each one's Update every frame.
        m_Confirmation = new Confirmation();
        m_BattleSelect = new BattleSelect();
        m_UnitInfo = new UnitInfo();
        m_GacyaPlay = new GacyaPlay();
        m_VisualDictionary = new VisualDictionary();
        m_MatchingRanking = new MatchingRanking();
        m_OtherMenu = new OthersMenu();
        // チュートリアルの名前入力のインスタンス生成
        if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) )
        {
            // Created only while the tutorial flag is set. TUTORIAL_NAME_INPUT and the per-frame
            // update check it for null, and the step 0 branch below runs only when the flag is
            // set.
            m_NameInput = new NameInput();
        }

        // 現在選択しているパーティ番号にして
        m_NowPartyNo = GameData.I.m_CurrentPartyNo;

        // フェードインへ
        m_MoveCount = 0;
        // Default start: fade in, then go to the top menu.
        m_State = E_STATE.MENU_FADE_IN;
        m_NextState = E_STATE.MENU_TOP;

        m_bTouchStart = false;
        m_TouchButtonNo = -1;
        m_LongTouchCount = 0;

        TapReturnButton = false;

        m_TutorialArrowMoveCnt = 0;
        m_TutorialArrowState = 0;
        m_TutorialArrowPosX = 0f;

        m_bTutorialArrowDragMove = false;
        m_TutorialArrowDragMoveCnt = 0;
        m_TutorialArrowDragStartY = 0f;
        m_TutorialArrowDragEndY = 0f;

        
        // バトルフラグを降ろしておく
        GameData.I.SetFlag( GameData.E_FLAG.SUSPEND_BATTLE, false );
        // All battle mode flags are cleared on every entry to the menu, so a choice from the
        // previous visit does not carry over. Update later reads MATCHING_BATTLE at battle start
        // to decide which battle state follows.
        GameData.I.SetFlag( GameData.E_FLAG.NORMAL_BATTLE, false );
        GameData.I.SetFlag( GameData.E_FLAG.MATCHING_BATTLE, false );
        GameData.I.SetFlag( GameData.E_FLAG.TECHNICAL_BATTLE, false );
		GameData.I.SetFlag( GameData.E_FLAG.COST_MATCHING_BATTLE, false );

        GameManager.I.m_bPlayerSkillForbidden = false;
        // Resets the battle options kept on GameManager: player skills are allowed again and the
        // turn limit is set to -1.
        GameManager.I.m_BattleTurnLimited = -1;

        if ( !GameManager.I.m_bTitlePlayBgm )
        {
            // BGM再生
            LibBgmPlayer.Play( GameSound.GetBgmName( E_BGM_ID.MENU ),
                              LibAudioUtility.BGM_VOLUME_RATE_MAX, true );
        }


        // メニューの背景等を表示
        SetMenuBase();

        // チュートリアル・メニュー初期化
        if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 0 )
        {
            // 初回起動時  名前入力
            m_NextState = E_STATE.TUTORIAL_NAME_INPUT;

            // メニューボタンを閉じる
            SetMenuButtonAlpha( false, true );

            // フォントを全削除
            m_Font[(int)E_FONT.USER_NAME].ReleaseText();

            // マネーを消す
            m_UI[(int)E_UI.MONEY_ICON].m_GameObject.SetActive( false );
            // Tutorial step 0 hides the top buttons at once, clears the user name and money that
            // SetMenuBase just drew, and opens name input. TUTORIAL_NAME_INPUT then waits for name
            // input to end.
            m_NumFont[(int)E_NUM_FONT.MONEY].ReleaseText();

            // 名前入力のメニューに飛ばす
            m_NameInput.InMenuTop();

        }
        else if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 1 )
        {
            // 初回起動時  パーティ選択
            m_NextState = E_STATE.TUTORIAL_PARTY_SELECT;

            // メニューボタンを閉じる
            SetMenuButtonAlpha( false, true );

            // フォントを全削除
            m_Font[(int)E_FONT.USER_NAME].ReleaseText();

            // マネーを消す
            m_UI[(int)E_UI.MONEY_ICON].m_GameObject.SetActive( false );
            // Tutorial step 1 hides the same items but opens party selection directly, passing
            // true where the path from name input passes false.
            m_NumFont[(int)E_NUM_FONT.MONEY].ReleaseText();

            // パーティ選択のメニューに飛ばす
            m_SetFormation.InPartySelect( true );
        }
        else if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 2 )
        {
            // 初バトル 説明ダイアログへ
            m_NextState = E_STATE.TUTORIAL_FIRST_BATTLE_00_DIALOG_00;
        }
        else if( GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL) && GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP) == 3)
        {
            // 戦闘終了後
            m_State = E_STATE.MENU_RETURN_BATTLE_SELECT;
        }
        
        else if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 4 )
        {
            // ガチャ 説明ダイアログへ
            m_NextState = E_STATE.TUTORIAL_GACYA_00_DIALOG_00;
        }
        else if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 5 )
        {
            // ガチャ 説明ダイアログへ
            m_NextState = E_STATE.TUTORIAL_GACYA_00_DIALOG_00;
        }
        else if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 6 )
        {
            // 編成 説明ダイアログへ
            m_NextState = E_STATE.TUTORIAL_SET_FORMATION_00_DIALOG_00;
        }
        else if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 11 )
        {
            // チュートリアル最終説明ダイアログへ
            m_NextState = E_STATE.TUTORIAL_END_DIALOG;
        }
        else if ( GameManager.I.m_MenuReturnPos != GameManager.E_MENU_RETURN_POS.NONE )
        {
            // バトル、及び図鑑の仕方を説明から戻った時
            m_State = E_STATE.MENU_RETURN_BATTLE_SELECT;
        }
        else if ( GameData.I.IsFlag(GameData.E_FLAG.NEW_VERSION_INFO_MENU ) )
        {
            // メニューへ遷移してきたとき、 未確認　バージョン情報あり
            m_NextState = E_STATE.NEW_VERSION_INFO_DIALOG;
        }
    }

    /// <summary>
    /// Releases what Awake acquired: it stops and unloads the menu BGM, drops the sprite, UI, font,
    /// card and submenu references, clears the font dictionary registered in Awake and unloads the
    /// card folder. Clearing m_bTitlePlayBgm makes the next Awake load and start the menu BGM
    /// itself.
    /// </summary>
    void OnDestroy ()
    {
        // BGM終了
        LibBgmPlayer.Stop();

        // メニューBGM
        LibResource.I.UnLoadFromResource( GameSound.GetBgmName( E_BGM_ID.MENU ) );
        GameManager.I.m_bTitlePlayBgm = false;

        // UI
        m_UI = null;

        // カード
        m_Card = null;

        // フォント
        m_Font = null;
        m_NumFont = null;

        // その他メニュー
        m_OtherMenu = null;

        // 名前入力
        m_NameInput = null;

        // 対人戦ランキング
        m_MatchingRanking = null;

        // ビジュアル辞書
        m_VisualDictionary = null;

        // ガチャ
        m_GacyaPlay = null;

        // ユニット詳細表示
        m_UnitInfo = null;

        // バトル選択メニュー
        m_BattleSelect = null;

        // 確認メニュー off
        m_Confirmation = null;

        // 編成 off
        m_SetFormation = null;
      
        // ユニットのイメージ用スプライト
        m_UnitSpriteData = null;

        // スプライト
        m_SpriteData = null;

        // フォント辞書の解放
        LibFontDic.E_FONT_DIC_CTG[] FONT_DIC_CTG = {
            LibFontDic.E_FONT_DIC_CTG.MENU_00_NO_07,                // 編成 及び 対戦確認のスラッシュフォント
        };
        // Must list the same categories Awake registered, so a newly added dictionary needs an
        // entry in both places.
        for ( int i = 0; i < FONT_DIC_CTG.Length; i++ )
        {
            LibFontDic.ClrFontDic( FONT_DIC_CTG[i] );
        }

        // カードプリセットを全解放
        LibResource.I.UnLoadFolderFromResource( "card" );
        
        // このインスタンスを解放
        s_instance = null;
    }

    /// <summary>
    /// Returns null for NONE, for any value outside 0 to MAX - 1, and after OnDestroy has dropped
    /// m_SpriteData. Awake relies on the null for NONE to build TITLE_NAME without a picture.
    /// </summary>
    public Sprite GetSprite( E_SPRITE ctg )
    {
        if ( (int)ctg <= -1 || (int)ctg >= (int)E_SPRITE.MAX || m_SpriteData == null ) { return null; }

        return m_SpriteData[(int)ctg];
    }

    /// <summary>
    /// Overload for the UI elements; NONE and any other out-of-range value give null.
    /// </summary>
    public LibSprite GetSprite( E_UI ui )
    {
        if ( (int)ui <= -1  || (int)ui >= (int)E_UI.MAX ) { return null; }

        return m_UI[(int)ui];
    }


    /// <summary>
    /// Only id is range-checked, against the same count Awake used. no picks one of the three cells
    /// cut in Awake and must be 0, 1 or 2.
    /// </summary>
    public Sprite GetUnitSprite ( int id, int no )
    {
        if ( id < 0 || id >= ParamManager.I.GetParamMax() )
        {
            return null;
        }
        else
        {
            return m_UnitSpriteData[id, no];
        }
    }


    // Update is called once per frame
    void Update ()
    {
        // One step of the menu state machine per frame. After the switch, the submenus, UI
        // sprites, cards and fonts are all updated whatever the state, so a submenu keeps
        // animating while this object waits on it.
        switch ( m_State )
        {
            // Starts a fade from opaque black to clear over MENU_FADE_IN_TIME, then waits for it
            // to end in the next state.
            case E_STATE.MENU_FADE_IN:
                FadeBehaviour.I.SetActive(true);
                FadeBehaviour.I.SetFade(new Color(0, 0, 0, 1.0f), new Color(0, 0, 0, 0), MENU_FADE_IN_TIME);
                m_State = E_STATE.MENU_FADE_IN_WAIT;
                break;
            case E_STATE.MENU_FADE_IN_WAIT:
                if ( FadeBehaviour.I.IsFadeEnd() )
                {
                    // When the fade ends, the state chosen in Awake is entered. The dialog states
                    // must have their dialog opened here, because their own case only waits for
                    // the dialog to close.
                    m_State = m_NextState;
                    FadeBehaviour.I.SetActive(false);

                    if ( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_DIALOG_00 )
                    {
                        // 最初戦闘ダイアログ
                        DialogBehaviour.I.StartDialogSimple( 63, 64, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                    }
                    else if( m_State == E_STATE.TUTORIAL_GACYA_00_DIALOG_00 )
                    {
                        // Tutorial steps 4 and 5 both arrive at TUTORIAL_GACYA_00_DIALOG_00; step
                        // 5 opens a different dialog range.
                        if(GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP) == 5 ){
                            // ガチャダイアログ2回目
                            DialogBehaviour.I.StartDialogSimple( 82, 88, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                        }else{
                             // ガチャ説明ダイアログ
                            DialogBehaviour.I.StartDialogSimple( 82, 83, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                        }
                    }
                    else if ( m_State == E_STATE.TUTORIAL_SET_FORMATION_00_DIALOG_00 )
                    {
                        // 編成ダイアログ説明
                        DialogBehaviour.I.StartDialogSimple( 89, 90, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                    }
                    else if ( m_State == E_STATE.TUTORIAL_END_DIALOG )
                    {
                        // 最終説明
                        DialogBehaviour.I.StartDialogSimple( 98, 99, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                    }
                    else if ( m_State == E_STATE.NEW_VERSION_INFO_DIALOG )
                    {
                        // バージョン情報ダイアログ
                        DialogBehaviour.I.StartDialogSimple( 208, 209, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                    }
                }
                break;
            // Top menu handling. The three tutorial MAIN states run the same code with every
            // button but one locked.
            case E_STATE.MENU_TOP:
            case E_STATE.TUTORIAL_FIRST_BATTLE_00_MAIN:
            case E_STATE.TUTORIAL_GACYA_00_MAIN:
            case E_STATE.TUTORIAL_SET_FORMATION_00_MAIN:
                {
                    bool bTouchEnd;

					// Button list for the hit test. The index that SpriteCollider2dCheck reports
					// is an index into this array, so TOUCH_UI and UI_CUR share their indexes.
					LibSprite[] TOUCH_UI = { 
						m_UI[(int)E_UI.TOP_BATTLE_BUTTON],
						m_UI[(int)E_UI.TOP_FORMATION_BUTTON],
						m_UI[(int)E_UI.TOP_GACYA_BUTTON],
						m_UI[(int)E_UI.TOP_CARD_LIST_BUTTON],
						m_UI[(int)E_UI.TOP_OTHERS_BUTTON],
					};
					// UI_CUR marks which buttons react to a release: all of them in MENU_TOP, and
					// only the battle, gacha or formation button in the matching tutorial MAIN
					// state.
					bool[] UI_CUR = new bool[TOUCH_UI.Length];
					int i;
					for ( i = 0; i < UI_CUR.Length; i++ ) { UI_CUR[i] = true; }
					if ( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_MAIN ) {
						for ( i = 0; i < UI_CUR.Length; i++ ) {
							if ( TOUCH_UI[i] != m_UI[(int)E_UI.TOP_BATTLE_BUTTON] ) { UI_CUR[i] = false; }
						}
					}
					else if ( m_State == E_STATE.TUTORIAL_GACYA_00_MAIN ) {
						for ( i = 0; i < UI_CUR.Length; i++ ) {
							if ( TOUCH_UI[i] != m_UI[(int)E_UI.TOP_GACYA_BUTTON] ) { UI_CUR[i] = false; }
						}
					}
					else if ( m_State == E_STATE.TUTORIAL_SET_FORMATION_00_MAIN ) {
						for ( i = 0; i < UI_CUR.Length; i++ ) {
							if ( TOUCH_UI[i] != m_UI[(int)E_UI.TOP_FORMATION_BUTTON] ) { UI_CUR[i] = false; }
						}
					}

					// The touch flag from before the hit test is kept so press and release can be
					// told apart: a change from false to true is a press, and a change from true
					// to false with bTouchEnd set is a release.
					bool bInTp = m_bTouchStart;
					int setTp = m_TouchButtonNo;
					// setTp starts from the stored button and receives the index the hit test
					// reports. It is copied back only on a press, so the button acted on is the
					// one touched first.
					bTouchEnd = GameManager.SpriteCollider2dCheck( GameManager.I.CameraObject, TOUCH_UI, ref m_bTouchStart, ref setTp, true );
					if ( !bInTp && m_bTouchStart ) {
						m_LongTouchCount = 0;
						m_TouchButtonNo = setTp;
					}
                    else if ( bInTp && !m_bTouchStart && bTouchEnd )
                    {
						// A release on a locked button is ignored. The break leaves the switch,
						// and the per-frame updates after it still run.
						if ( !UI_CUR[m_TouchButtonNo] ) { break; }

						if ( TOUCH_UI[m_TouchButtonNo] == m_UI[(int)E_UI.TOP_BATTLE_BUTTON] ) {
							// Battle, formation and gacha all play the OK sound, fade the five top
							// buttons out, hide the tutorial arrow and then wait
							// MENU_ALL_MOVE_TIME frames in MENU_TOP_OUT_WAIT before opening the
							// chosen submenu.
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false ); 

							m_State = E_STATE.MENU_TOP_OUT_WAIT;
							m_NextState = E_STATE.MENU_BATTLE_SELECT;
							// メインメニューのボタン 全てフェードアウト
                            SetMenuButtonAlpha( false, false );
							SetTutorialArrowActive( false, Vector3.zero );
                        } else if ( TOUCH_UI[m_TouchButtonNo] == m_UI[(int)E_UI.TOP_FORMATION_BUTTON] ) {
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false ); 
						
							m_State = E_STATE.MENU_TOP_OUT_WAIT;
							m_NextState = E_STATE.MENU_FORMATION;
							// メインメニューのボタン 全てフェードアウト
                            SetMenuButtonAlpha( false, false );
							SetTutorialArrowActive( false, Vector3.zero );
                        } else if ( TOUCH_UI[m_TouchButtonNo] == m_UI[(int)E_UI.TOP_GACYA_BUTTON] ) {
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false ); 

							m_State = E_STATE.MENU_TOP_OUT_WAIT;
							m_NextState = E_STATE.MENU_GACYA_PLAY;
							// メインメニューのボタン 全てフェードアウト
                            SetMenuButtonAlpha( false, false );
							SetTutorialArrowActive( false, Vector3.zero );
                        } else if ( TOUCH_UI[m_TouchButtonNo] == m_UI[(int)E_UI.TOP_CARD_LIST_BUTTON] ) {
							// Card list and others follow the same path but leave the tutorial
							// arrow as it is.
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false ); 

							m_State = E_STATE.MENU_TOP_OUT_WAIT;
							m_NextState = E_STATE.MENU_VISUAL_DICTIONARY;
							// メインメニューのボタン 全てフェードアウト
                            SetMenuButtonAlpha( false, false );
                        } else if ( TOUCH_UI[m_TouchButtonNo] == m_UI[(int)E_UI.TOP_OTHERS_BUTTON] ) {
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ), LibAudioUtility.SE_VOLUME_RATE_MAX, false ); 
						
							m_State = E_STATE.MENU_TOP_OUT_WAIT;
							m_NextState = E_STATE.MENU_OTHER_MENU;
							// メインメニューのボタン 全てフェードアウト
                            SetMenuButtonAlpha( false, false );
                        }
                    }
                } break;
            // Counts out the top-button fade-in started by SetMenuButtonAlpha(true). Tutorial
            // steps 4, 6 and 11 are checked before the state, so reaching the top menu at any of
            // those steps opens that step's dialog instead of the plain top menu.
            case E_STATE.MENU_TOP_IN_WAIT:
            case E_STATE.TUTORIAL_FIRST_BATTLE_00_IN:
                m_MoveCount++;
                // SetMenuButtonAlpha set m_MoveCount to 0, so with MENU_ALL_MOVE_TIME at 10 the
                // switch happens on the tenth frame, after the 6-frame alpha fade has already
                // ended.
                if ( m_MoveCount >= MENU_ALL_MOVE_TIME )
                {

                    if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 4 )
                    {
                        // ガチャ
                        m_State = E_STATE.TUTORIAL_GACYA_00_DIALOG_00;
                        DialogBehaviour.I.StartDialogSimple( 82, 83, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                    }
                    else if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 6 )
                    {
                        // 編成
                        m_State = E_STATE.TUTORIAL_SET_FORMATION_00_DIALOG_00;
                        DialogBehaviour.I.StartDialogSimple( 89, 90, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                    }
                    else if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 11 )
                    {
                        // 最終説明
                        m_State = E_STATE.TUTORIAL_END_DIALOG;
                        DialogBehaviour.I.StartDialogSimple( 98, 99, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                    }
                    else if ( m_State == E_STATE.MENU_TOP_IN_WAIT )
                    {
                        // トップメニューへ
                        m_State = E_STATE.MENU_TOP;
                    }
                    else if ( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_IN )
                    {
                        // 最初のバトル説明ダイアログへ
                        m_State = E_STATE.TUTORIAL_FIRST_BATTLE_00_DIALOG_00;
                        DialogBehaviour.I.StartDialogSimple( 63, 64, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                    }
                }
                break;
            // Counts out the top-button fade-out, then enters m_NextState and opens its submenu.
            case E_STATE.MENU_TOP_OUT_WAIT:
                m_MoveCount++;
                if ( m_MoveCount >= MENU_ALL_MOVE_TIME )
                {
                    m_State = m_NextState;
                    // 編成切り替え
                    if ( m_State == E_STATE.MENU_FORMATION )
                    {
                        // Formation, battle select and the dictionary call UnitListUpdate on the
                        // dictionary before opening; gacha opens without it.
                        m_VisualDictionary.UnitListUpdate();
                        m_SetFormation.InMenuTop( true );
                    }
                    else if ( m_State == E_STATE.MENU_BATTLE_SELECT )
                    {
                        m_VisualDictionary.UnitListUpdate();
                        m_BattleSelect.InMenuTop( true, true );
                    }
                    else if ( m_State == E_STATE.MENU_GACYA_PLAY )
                    {
                        m_GacyaPlay.InMenuTop( true );
                    }
                    else if ( m_State == E_STATE.MENU_VISUAL_DICTIONARY )
                    {
                        m_VisualDictionary.UnitListUpdate();
                        m_VisualDictionary.InTop();
                    }
                    else if( m_State == E_STATE.MENU_OTHER_MENU )
                    {
                        m_OtherMenu.InMenuTop();
                    }
                }
                break;
            // Submenu states. Each frame the active submenu is polled for a hand-off or for its
            // end. Setting bExit returns to the top menu through MENU_TOP_IN_WAIT, with the top
            // buttons fading back in.
            case E_STATE.MENU_FORMATION:
            case E_STATE.MENU_CONFIRMATION:
            case E_STATE.MENU_BATTLE_SELECT:
            case E_STATE.MENU_GACYA_PLAY:
            case E_STATE.MENU_VISUAL_DICTIONARY:
            case E_STATE.MENU_OTHER_MENU:
                bool bExit = false;
                if ( m_State == E_STATE.MENU_FORMATION )
                {
                    // Formation hands its page, unit ids, remaining cost, selected slot,
                    // remove-button flag and edited party number to the dictionary, then waits in
                    // MENU_FORMATION_2_VISUAL_DOCTIONARY. The results come back through
                    // SetFormation's own fields.
                    if ( m_SetFormation.IsVisualDictionaryStart )
                    {
                        m_VisualDictionary.InFormation( m_SetFormation.m_ZukanPageNo, 
                                                        m_SetFormation.m_FormationUnitIdList,
                                                        m_SetFormation.m_NowPartyRemainCost, 
                                                        m_SetFormation.m_FormationChangeCurrentNo,
                                                        m_SetFormation.m_bZukanHazusuButton ,
                                                        m_SetFormation.GetEditNowPartyNo() );
                        m_State = E_STATE.MENU_FORMATION_2_VISUAL_DOCTIONARY;
                    }
                    else if ( m_SetFormation.IsEnd )
                    {
                        bExit = true;
                    }
                }
                else if ( m_State == E_STATE.MENU_CONFIRMATION )
                {
                    // Battle start fades from clear to black and waits in MENU_EXIT. The
                    // MATCHING_BATTLE flag picks which battle state follows, and both lead to the
                    // battle scene.
                    if ( m_Confirmation.IsBattleStart )
                    {
                        FadeBehaviour.I.SetActive(true);
                        FadeBehaviour.I.SetFade(new Color(0, 0, 0, 0), new Color(0, 0, 0, 1.0f), MENU_FADE_IN_TIME);
                        m_State = E_STATE.MENU_EXIT;

                        if ( GameData.I.IsFlag( GameData.E_FLAG.MATCHING_BATTLE ) )
						{
							m_NextState = E_STATE.MENU_MATCHING_BATTLE;
						}
						else
						{
							m_NextState = E_STATE.MENU_NORMAL_BATTLE;
						}
                    }
                    else if ( m_Confirmation.IsVisualDictionaryStart )
                    {
                        // ２Ｐの編成、現在の部隊、相手のスコアの情報をおくって
                        m_VisualDictionary.InFormation( m_Confirmation.m_ZukanPageNo, 
                                                        m_Confirmation.m_UnitList[0],
                                                        m_Confirmation.m_NowPartyRemainCost,
                                                        m_Confirmation.m_PlayerFormationChangeCurrentNo,
                                                        m_Confirmation.m_bZukanHazusuButton ,
                                                        I.m_NowPartyNo);

                        // The dictionary receives the first unit list held by Confirmation and
                        // this object's current party number. It is then drawn from while waiting
                        // in MENU_CONFIRMATION_2_VISUAL_DICTIONARY.
                        m_State = E_STATE.MENU_CONFIRMATION_2_VISUAL_DICTIONARY;
                    }
                    else if ( m_Confirmation.IsEnd )
                    {
                        // Leaving confirmation goes back to battle select rather than the top
                        // menu. The money fades in again, battle select reopens with its second
                        // argument false, and all battle mode flags are cleared so the next choice
                        // starts fresh.
                        SetMoneyAlpha( true );
                        m_BattleSelect.InMenuTop( true, false );
                        m_State = E_STATE.MENU_BATTLE_SELECT;

                        GameData.I.SetFlag( GameData.E_FLAG.MATCHING_BATTLE, false );
                        GameData.I.SetFlag( GameData.E_FLAG.NORMAL_BATTLE, false );
                        GameData.I.SetFlag( GameData.E_FLAG.TECHNICAL_BATTLE, false );
						GameData.I.SetFlag( GameData.E_FLAG.COST_MATCHING_BATTLE, false );
                    }
                }
                else if ( m_State == E_STATE.MENU_BATTLE_SELECT )
                {
                    // Battle select can branch to confirmation, ranking or gacha without returning
                    // to the top menu. The first flag found set wins, checked in that order.
                    if ( m_BattleSelect.IsConfirmationStart )
                    {
						m_Confirmation.InMenuTop( true );
						m_State = E_STATE.MENU_CONFIRMATION;
                    }
                    else if ( m_BattleSelect.IsRankingStart )
                    {
                        m_MatchingRanking.InMenuTop();
                        m_State = E_STATE.MENU_RANKING;
                    }
                    else if ( m_BattleSelect.IsGacyaStart )
                    {
                        m_GacyaPlay.InMenuTop( false );
                        m_State = E_STATE.MENU_GACYA_PLAY;
                    }
                    else if ( m_BattleSelect.IsEnd )
                    {
                        bExit = true;
                    }
                }
                else if ( m_State == E_STATE.MENU_GACYA_PLAY )
                {
					// When gacha ends, the return target depends on m_BattleSelect.IsGacyaStart.
					// If it is still set, the unit list is refreshed and battle select reopens;
					// otherwise the menu returns to the top.
					if ( m_GacyaPlay.IsEnd ) {
						if ( m_BattleSelect.IsGacyaStart ) {
							m_VisualDictionary.UnitListUpdate();
	                        m_BattleSelect.InMenuTop( true, false );
	                        m_State = E_STATE.MENU_BATTLE_SELECT;
						}
						else {
							bExit = true;
						}
					}
                }
                else if ( m_State == E_STATE.MENU_VISUAL_DICTIONARY )
                {
                    if ( m_VisualDictionary.IsEnd )
                    {
                        bExit = true;
                    }
                }
                else if(m_State == E_STATE.MENU_OTHER_MENU)
                {
                    if (m_OtherMenu.IsEnd)
                    {
                        bExit = true;
                    }
                }

                if (bExit)
                {
                    m_State = E_STATE.MENU_TOP_IN_WAIT;
                    SetMenuButtonAlpha(true);
                }
                break;
            // Nothing to do here; MENU_EXIT has already asked for the scene change.
            case E_STATE.MENU_NORMAL_BATTLE:
            case E_STATE.MENU_MATCHING_BATTLE:
                break;

            case E_STATE.MENU_EXIT:
                {
                    // Waits for the black fade to finish, then loads the battle scene.
                    if ( FadeBehaviour.I.IsFadeEnd() )
                    {
                        m_State = m_NextState;
						if ( m_State == E_STATE.MENU_NORMAL_BATTLE || m_State == E_STATE.MENU_MATCHING_BATTLE )
						{
							// バトルのシーンへ
							GameManager.I.ChangeScene("battle");
						}
                    }
                }break;

            case E_STATE.MENU_RETURN_BATTLE_SELECT:
                {
                    // Direct entry into battle select, used when Awake finds tutorial step 3 or a
                    // menu return position. It sets the title band, the battle title and the
                    // return button to full alpha, sets the five top buttons to alpha 0, starts
                    // the title and return-button fade-ins, and opens battle select with the same
                    // arguments the top menu uses.
                    SetTitleName( E_SPRITE.TITLE_BATTLE );
                    m_UI[(int)E_UI.TITLE_OBI].m_GameObject.SetActive( true );
                    m_UI[(int)E_UI.TITLE_OBI].SetPos( new Vector3( -4.88f, 0.27f, 0 ) );
                    m_UI[(int)E_UI.TITLE_OBI].m_ColorAnim.StopAnim = true;
                    m_UI[(int)E_UI.TITLE_OBI].SetAlpha( 1f );

                    m_UI[(int)E_UI.TITLE_NAME].m_GameObject.SetActive( true );
                    m_UI[(int)E_UI.TITLE_NAME].SetPos( new Vector3( -4.88f, 0.27f, 0 ) );
                    m_UI[(int)E_UI.TITLE_NAME].m_ColorAnim.StopAnim = true;
                    m_UI[(int)E_UI.TITLE_NAME].SetAlpha( 1f );

                    m_UI[(int)E_UI.RETURN_BUTTON].m_GameObject.SetActive( true );
                    m_UI[(int)E_UI.RETURN_BUTTON].SetPos( new Vector3( -4.76f, -2.61f, 0 ) );
                    m_UI[(int)E_UI.RETURN_BUTTON].m_ColorAnim.StopAnim = true;
                    m_UI[(int)E_UI.RETURN_BUTTON].SetAlpha( 1f );

                    MenuBehaviour.E_UI[] UI_ARRY = 
                    {
                        MenuBehaviour.E_UI.TOP_BATTLE_BUTTON,                                  // トップメニュー バトルボタン
                        MenuBehaviour.E_UI.TOP_FORMATION_BUTTON,                                // トップメニュー 編成ボタン
                        MenuBehaviour.E_UI.TOP_GACYA_BUTTON,                                    // トップメニュー ガチャボタン
                        MenuBehaviour.E_UI.TOP_CARD_LIST_BUTTON,                                // トップメニュー 図鑑ボタン
                        MenuBehaviour.E_UI.TOP_OTHERS_BUTTON,                                   // トップメニュー その他ボタン
                    };

                    for ( int i = 0; i < UI_ARRY.Length; i++ )
                    {
                        m_UI[(int)UI_ARRY[i]].m_ColorAnim.StopAnim = true;
                        m_UI[(int)UI_ARRY[i]].SetAlpha( 0f );
                    }

                    SetTitleAlpha( true );
                    SetReturnButtonAlpha( true );
                    m_State = E_STATE.MENU_BATTLE_SELECT;
                    m_BattleSelect.InMenuTop( true, true );
                }
                break;

            case E_STATE.MENU_FORMATION_2_VISUAL_DOCTIONARY:
                // Back from a dictionary opened by formation. Tutorial step 6 advances to 7 here.
                // Formation reopens with false and takes the dictionary's current page, so it
                // reopens on that page next time.
                if ( m_VisualDictionary.IsEnd )
                {
                    // 編成結果はSetFormationの変数に入っているのであとは描画
                    if ( GameData.I.IsFlag( GameData.E_FLAG.TUTORIAL ) && GameData.I.GetVal( GameData.E_VAL.TUTORIAL_STEP ) == 6 )
                    {
                        GameData.I.SetVal( GameData.E_VAL.TUTORIAL_STEP, 7 );
                    }
                    m_SetFormation.InMenuTop( false );
                    m_SetFormation.m_ZukanPageNo = m_VisualDictionary.m_DicListPageNo;

                    m_State = E_STATE.MENU_FORMATION;
                }
                break;
            case E_STATE.MENU_CONFIRMATION_2_VISUAL_DICTIONARY:
                // The same return path for a dictionary opened by confirmation, without any
                // tutorial step change.
                if ( m_VisualDictionary.IsEnd )
                {
                    // 編成結果はConfirmationの変数に入っているのであとは描画
                    m_Confirmation.InMenuTop( false );
                    m_Confirmation.m_ZukanPageNo = m_VisualDictionary.m_DicListPageNo;

                    m_State = E_STATE.MENU_CONFIRMATION;
                }
                break;
            case E_STATE.MENU_RANKING:
                // Leaving ranking clears both matching flags and reopens battle select with both
                // arguments false.
                if ( m_MatchingRanking.IsEnd )
                {
                    GameData.I.SetFlag( GameData.E_FLAG.MATCHING_BATTLE, false );
                    GameData.I.SetFlag( GameData.E_FLAG.COST_MATCHING_BATTLE, false );
                    m_BattleSelect.InMenuTop( false, false );
                    m_State = E_STATE.MENU_BATTLE_SELECT;
                }
                break;

            case E_STATE.TUTORIAL_NAME_INPUT:
                // m_NameInput exists only during tutorial runs, hence the null check.
                if ( m_NameInput != null && m_NameInput.IsEnd )
                {
                    m_State = E_STATE.TUTORIAL_PARTY_SELECT;
                    m_SetFormation.InPartySelect( false );
                }
                break;
            case E_STATE.TUTORIAL_PARTY_SELECT:
                // After the first party is chosen, the menu switches to party 0, re-shows the top
                // buttons, user name and money hidden by the tutorial branch in Awake, and fades
                // the buttons in. TUTORIAL_FIRST_BATTLE_00_IN then counts MENU_ALL_MOVE_TIME
                // frames in the shared wait case.
                if ( m_SetFormation.IsEnd )
                {
                    m_NowPartyNo = 0;
                    m_State = E_STATE.TUTORIAL_FIRST_BATTLE_00_IN;
                    SetMenuBase();
                    SetMenuButtonAlpha( true );
                }
                break;
            case E_STATE.TUTORIAL_FIRST_BATTLE_00_DIALOG_00:
            case E_STATE.TUTORIAL_GACYA_00_DIALOG_00:
            case E_STATE.TUTORIAL_SET_FORMATION_00_DIALOG_00:
            case E_STATE.TUTORIAL_END_DIALOG:
                // The dialog states wait until DialogBehaviour has no open dialog. They then point
                // the tutorial arrow at the one button the matching MAIN state leaves unlocked.
                if ( !DialogBehaviour.I.IsDialog )
                {
                    if ( m_State == E_STATE.TUTORIAL_FIRST_BATTLE_00_DIALOG_00 )
                    {
                        m_State = E_STATE.TUTORIAL_FIRST_BATTLE_00_MAIN;
                        // バトルの矢印
                        SetTutorialArrowActive( true, GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.MAIN_MENU_BATTLE ) );
                    }
                    else if ( m_State == E_STATE.TUTORIAL_GACYA_00_DIALOG_00 )
                    {
                        m_State = E_STATE.TUTORIAL_GACYA_00_MAIN;
                        // ガチャの矢印
                        SetTutorialArrowActive( true, GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.MAIN_MENU_GACYA ) );
                    }
                    else if ( m_State == E_STATE.TUTORIAL_SET_FORMATION_00_DIALOG_00 )
                    {
                        m_State = E_STATE.TUTORIAL_SET_FORMATION_00_MAIN;
                        // 編成の矢印
                        SetTutorialArrowActive( true, GetTutorialArrowPos( MenuBehaviour.TUTORIAL_ARROW_TYPE.MAIN_MENU_FORMATION ) );
                    }
                    else if ( m_State == E_STATE.TUTORIAL_END_DIALOG )
                    {
                        // The final dialog ends the tutorial: the menu goes to the normal top
                        // menu, the tutorial flag is cleared and the game is saved with the
                        // cleared flag.
                        m_State = E_STATE.MENU_TOP;

                        // チュートリアルモードを終了させて、
                        GameData.I.SetFlag( GameData.E_FLAG.TUTORIAL, false );

                        GameManager.I.SaveGame();
                    }
                }
                break;
            case E_STATE.NEW_VERSION_INFO_DIALOG:
                // Once the version info dialog closes, its flag is cleared and saved, so the check
                // in Awake does not open it on the next entry.
                if ( !DialogBehaviour.I.IsDialog )
                {
                    if ( m_State == E_STATE.NEW_VERSION_INFO_DIALOG )
                    {
                        m_State = E_STATE.MENU_TOP;
                        GameData.I.SetFlag( GameData.E_FLAG.NEW_VERSION_INFO_MENU, false );
                        GameManager.I.SaveGame();
                    }
                }
                break;
            default:
                break;
        }

        // Every submenu updates every frame regardless of state; m_NameInput updates only when it
        // exists.
        m_SetFormation.Update();
        m_Confirmation.Update();
        m_BattleSelect.Update();
        m_UnitInfo.Update();
        m_GacyaPlay.Update();
        m_VisualDictionary.Update();
        m_MatchingRanking.Update();
        m_OtherMenu.Update();
        if ( m_NameInput != null )
        {
            m_NameInput.Update();
        }
        // UIの更新
        for ( int i = 0; i < (int)E_UI.MAX; i++ )
        {
            // Only the tutorial arrow gets per-frame motion here, and only while it is active in
            // the hierarchy.
            if ( i == (int)E_UI.TUTORIAL_ARROW && m_UI[i].m_GameObject.activeInHierarchy )
            {
                m_TutorialArrowMoveCnt++;
                // Example with TUTORIAL_ARROW_MOVE_TIME at 30: the count runs from 1 to 30, and on
                // the next frame it resets to 0 and flips the half. State 0 moves x from the base
                // towards base - 0.3, and state 1 moves it back.
                if ( m_TutorialArrowMoveCnt > TUTORIAL_ARROW_MOVE_TIME )
                {
                    m_TutorialArrowMoveCnt = 0;
                    if ( m_TutorialArrowState == 0 ) { m_TutorialArrowState = 1; }
                    else if ( m_TutorialArrowState == 1 ) { m_TutorialArrowState = 0; }
                }

                float work_x = 0f;
                switch ( m_TutorialArrowState )
                {
                    case 0:
                        // VelocityFloat is given the start value, the end value, the current count
                        // and the total count for this half swing.
                        work_x = libMath.VelocityFloat( 0f, TUTORIAL_ARROW_MOVE_X, m_TutorialArrowMoveCnt, TUTORIAL_ARROW_MOVE_TIME );
                        break;
                    case 1:
                        work_x = libMath.VelocityFloat( TUTORIAL_ARROW_MOVE_X, 0f, m_TutorialArrowMoveCnt, TUTORIAL_ARROW_MOVE_TIME );
                        break;
                }

                Vector3 arrowPos = m_UI[(int)E_UI.TUTORIAL_ARROW].GetPos();
                // The offset is added to the base x stored by SetTutorialArrowActive, not to the
                // current position, so offsets do not pile up from frame to frame.
                arrowPos.x = m_TutorialArrowPosX + work_x;

                // Drag mode replaces the bob. x stays at the base while y repeats the move from
                // start to end, restarting at the start once the count passes the max.
                if ( m_bTutorialArrowDragMove )
                {
                    m_TutorialArrowDragMoveCnt++;
                    if ( m_TutorialArrowDragMoveCnt > m_TutorialArrowDragMaxCnt )
                    {
                        m_TutorialArrowDragMoveCnt = 0;
                    }

                    arrowPos.x = m_TutorialArrowPosX;
                    arrowPos.y = libMath.VelocityFloat( m_TutorialArrowDragStartY, m_TutorialArrowDragEndY, m_TutorialArrowDragMoveCnt, m_TutorialArrowDragMaxCnt );
                }

                m_UI[(int)E_UI.TUTORIAL_ARROW].SetPos( arrowPos );

            }
            m_UI[i].Update();
        }

        // カードの更新
        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            // All card layers update every frame. Each slot's number font is updated once, on the
            // BASE pass.
            for ( int i = 0; i < CARD_MAX; i++ )
            {
                m_Card[j, i].Update();

                if ( j == (int)E_CARD_CTG.BASE )
                {
                    m_CardNumFont[i].Update();
                }
            }
        }

        // 数のフォントの更新
        for ( int i = 0; i < m_NumFont.Length; i++ )
        {
            m_NumFont[i].Update();
        }
    }

    /**
     * @brief   メニューの初期設定
     * @note    部隊の初期化&フォントの初期化
     */
    void SetMenuBase ()
    {
        // 画面背景
        m_UI[(int)E_UI.BG].m_GameObject.SetActive( true );
        // Shows the background and the five top buttons at fixed positions, writes the user name
        // and draws the money. Alpha is not touched, so callers either fade the buttons in or hide
        // them.
        m_UI[(int)E_UI.BG].SetPos( new Vector3( 0f, 0f, 0f ) );

        // メインメニュー
        m_UI[(int)E_UI.TOP_BATTLE_BUTTON].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.TOP_BATTLE_BUTTON].SetPos( new Vector3( -2.52f, 0.88f, 0f ) );
        m_UI[(int)E_UI.TOP_FORMATION_BUTTON].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.TOP_FORMATION_BUTTON].SetPos( new Vector3( -2.52f, -1.68f, 0f ) );
        m_UI[(int)E_UI.TOP_GACYA_BUTTON].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.TOP_GACYA_BUTTON].SetPos( new Vector3( 2.48f, 0.88f, 0f ) );
        m_UI[(int)E_UI.TOP_CARD_LIST_BUTTON].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.TOP_CARD_LIST_BUTTON].SetPos( new Vector3( 1.35f, -1.68f, 0f ) );
        m_UI[(int)E_UI.TOP_OTHERS_BUTTON].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.TOP_OTHERS_BUTTON].SetPos( new Vector3( 3.47f, -1.68f, 0f ) );

        // ユーザー名
        m_Font[(int)E_FONT.USER_NAME].SetText( GameData.I.m_UserName, new Vector2( 2.20f, 2.87f ) );

        // マネー情報
        MoneyDraw();
    }

    /**
     * @brief   全ボタンを透明度を変えて描画ON/OFFメソッド
     * @param   bIn      True：フェードイン、     False：フェードアウト
     * @param   bFast    True：状態をすぐ切り替える   False：状態を切り替えるまでの時間アニメさせる
     */
    void SetMenuButtonAlpha ( bool bIn, bool bFast = false )
    {
        // bFast stops any running fade and sets the final alpha at once. Otherwise each of the
        // five top buttons animates from the start alpha to the end alpha over MENU_ALL_ALPHA_TIME
        // frames. In both cases m_MoveCount returns to 0 for the wait state that follows.
        Color NowColor;
        Color EndColor;
        if ( bIn )
        {
            NowColor = new Color( 1f, 1f, 1f, 0f );
            EndColor = new Color( 1f, 1f, 1f, 1f );
        }
        else
        {
            NowColor = new Color( 1f, 1f, 1f, 1f );
            EndColor = new Color( 1f, 1f, 1f, 0f );
        }

        if ( bFast )
        {
            m_UI[(int)E_UI.TOP_BATTLE_BUTTON].m_ColorAnim.StopAnim = true;
            m_UI[(int)E_UI.TOP_BATTLE_BUTTON].SetAlpha( EndColor.a );
            m_UI[(int)E_UI.TOP_FORMATION_BUTTON].m_ColorAnim.StopAnim = true;
            m_UI[(int)E_UI.TOP_FORMATION_BUTTON].SetAlpha( EndColor.a );
            m_UI[(int)E_UI.TOP_GACYA_BUTTON].m_ColorAnim.StopAnim = true;
            m_UI[(int)E_UI.TOP_GACYA_BUTTON].SetAlpha( EndColor.a );
            m_UI[(int)E_UI.TOP_CARD_LIST_BUTTON].m_ColorAnim.StopAnim = true;
            m_UI[(int)E_UI.TOP_CARD_LIST_BUTTON].SetAlpha( EndColor.a );
            m_UI[(int)E_UI.TOP_OTHERS_BUTTON].m_ColorAnim.StopAnim = true;
            m_UI[(int)E_UI.TOP_OTHERS_BUTTON].SetAlpha( EndColor.a );
        }
        else
        {
            m_UI[(int)E_UI.TOP_BATTLE_BUTTON].m_ColorAnim.PlayAnim( NowColor, NowColor, EndColor, MENU_ALL_ALPHA_TIME, false );
            m_UI[(int)E_UI.TOP_FORMATION_BUTTON].m_ColorAnim.PlayAnim( NowColor, NowColor, EndColor, MENU_ALL_ALPHA_TIME, false );
            m_UI[(int)E_UI.TOP_GACYA_BUTTON].m_ColorAnim.PlayAnim( NowColor, NowColor, EndColor, MENU_ALL_ALPHA_TIME, false );
            m_UI[(int)E_UI.TOP_CARD_LIST_BUTTON].m_ColorAnim.PlayAnim( NowColor, NowColor, EndColor, MENU_ALL_ALPHA_TIME, false );
            m_UI[(int)E_UI.TOP_OTHERS_BUTTON].m_ColorAnim.PlayAnim( NowColor, NowColor, EndColor, MENU_ALL_ALPHA_TIME, false );
        }

        m_MoveCount = 0;
    }

    /**
     * @brief   タイトル名を変更するメソッド
     * @param   ctg  変更する画像の名前
     */
    public void SetTitleName ( E_SPRITE ctg )
    {
        // Changes only the picture of the TITLE_NAME element; its visibility and alpha come from
        // SetTitleAlpha.
        m_UI[(int)E_UI.TITLE_NAME].SetSprite( GetSprite( ctg ) );
    }

    /**
    * @brief        タイトルの帯を" 先にUIをON⇒" フェードアウト　又は　フェードインさせるメソッド
    * @param[in]    bIn             True：フェードイン　   Flase：フェードアウト
    */
    public void SetTitleAlpha ( bool bIn )
    {
        // Turns on the title band and title name, places both at the same point, then fades them
        // over MENU_ALL_ALPHA_TIME frames. Fading out leaves the objects active at alpha 0.
        Color NowColor;
        Color EndColor;
        if ( bIn )
        {
            NowColor = new Color( 1f, 1f, 1f, 0f );
            EndColor = new Color( 1f, 1f, 1f, 1f );
        }
        else
        {
            NowColor = new Color( 1f, 1f, 1f, 1f );
            EndColor = new Color( 1f, 1f, 1f, 0f );
        }

        m_UI[(int)E_UI.TITLE_OBI].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.TITLE_OBI].SetPos( new Vector3( -4.88f, 0.27f, 0 ) );
        m_UI[(int)E_UI.TITLE_OBI].m_ColorAnim.PlayAnim( NowColor, NowColor, EndColor, MENU_ALL_ALPHA_TIME, false );

        m_UI[(int)E_UI.TITLE_NAME].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.TITLE_NAME].SetPos( new Vector3( -4.88f, 0.27f, 0 ) );
        m_UI[(int)E_UI.TITLE_NAME].m_ColorAnim.PlayAnim( NowColor, NowColor, EndColor, MENU_ALL_ALPHA_TIME, false );
    }

    /**
    * @brief        もどるボタンを" 先にUIをON⇒" フェードアウト　又は　フェードインさせるメソッド
    * @param[in]    bIn             True：フェードイン　   Flase：フェードアウト
    */
    public void SetReturnButtonAlpha ( bool bIn )
    {
        // The same pattern for the return button at its fixed position.
        Color NowColor;
        Color EndColor;
        if ( bIn )
        {
            NowColor = new Color( 1f, 1f, 1f, 0f );
            EndColor = new Color( 1f, 1f, 1f, 1f );
        }
        else
        {
            NowColor = new Color( 1f, 1f, 1f, 1f );
            EndColor = new Color( 1f, 1f, 1f, 0f );
        }
        m_UI[(int)E_UI.RETURN_BUTTON].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.RETURN_BUTTON].SetPos( new Vector3( -4.76f, -2.61f, 0 ) );
        m_UI[(int)E_UI.RETURN_BUTTON].m_ColorAnim.PlayAnim( NowColor, NowColor, EndColor, MENU_ALL_ALPHA_TIME, false );
    }

    public void SetReturnButtonActive( bool bActive )
    {
        // Shows or hides the return button at once, without any animation.
        m_UI[(int)E_UI.RETURN_BUTTON].m_GameObject.SetActive( bActive );
    }

    public LibSprite GetUnitSprite ( E_CARD_CTG ctg, int no )
    {
        // Gives direct access to one layer of one pool slot. no is not range-checked and must be
        // between 0 and CARD_MAX - 1.
        return m_Card[(int)ctg, no];
    }

    public libFontDraw GetUnitNumFont ( int no )
    {
        // Number font of one pool slot; no must be between 0 and CARD_MAX - 1.
        return m_CardNumFont[no];
    }
    
    /// <summary>
    /// Turns every slot on or off and stops any running fade. Turning slots off also removes each
    /// layer's picture and clears the number text, which is what lets the CardAlphaAnime methods
    /// skip empty layers later. Turning slots on leaves the pictures as they are.
    /// </summary>
    public void AllCardSetActive ( bool bActive )
    {
        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            for ( int i = 0; i < CARD_MAX; i++ )
            {
                m_Card[j, i].m_ColorAnim.StopAnim = true;
                if ( !bActive )
                {
                    m_Card[j, i].SetSprite( null );
                    if ( j == (int)E_CARD_CTG.BASE )
                    {
                        m_CardNumFont[i].StopColorAnim();
                        m_CardNumFont[i].ReleaseText();
                    }
                }
                m_Card[j, i].m_GameObject.SetActive( bActive );
            }
        }
    }

    /**
     * @brief       指定範囲のカードのON/OFF
     */
    public void CardSetActive ( bool bActive, int min, int max )
    {
        // Does the same as AllCardSetActive for slots min to max - 1; for example, min 8 and max
        // 16 covers slots 8 to 15.
        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            for ( int i = min; i < max; i++ )
            {
                m_Card[j, i].m_ColorAnim.StopAnim = true;
                if ( !bActive )
                {
                    m_Card[j, i].SetSprite( null );
                    if ( j == (int)E_CARD_CTG.BASE )
                    {
                        m_CardNumFont[i].StopColorAnim();
                        m_CardNumFont[i].ReleaseText();
                    }
                }
                m_Card[j, i].m_GameObject.SetActive( bActive );
            }
        }
    }

    /// <summary>
    /// Moves every slot's base under parentObj and attaches the slot's number font to that base.
    /// The other layers follow because Awake made them children of the base.
    /// </summary>
    public void AllCardSetParent ( GameObject parentObj )
    {
        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            for ( int i = 0; i < CARD_MAX; i++ )
            {
                if ( j == (int)E_CARD_CTG.BASE )
                {
                    m_Card[j, i].m_GameObject.transform.parent = parentObj.transform;
                    m_CardNumFont[i].SetParent( m_Card[j, i].m_GameObject );
                }
            }
        }
    }

    /**
     * @brief   指定範囲のカードの親を変更
     * @param[in]   parentObj   変更先　親オブジェクト
     */
    public void CardSetParent ( GameObject parentObj, int min, int max )
    {
        // Does the same as AllCardSetParent for slots min to max - 1.
        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            for ( int i = min; i < max; i++ )
            {
                if ( j == (int)E_CARD_CTG.BASE )
                {
                    m_Card[j, i].m_GameObject.transform.parent = parentObj.transform;
                    m_CardNumFont[i].SetParent( m_Card[j, i].m_GameObject );
                }
            }
        }
    }

    /// <summary>
    /// Fades slots 0 to loopMax - 1. Layers without a picture are skipped, and slots at or past
    /// existNum keep only their BASE layer. For example, loopMax 24 and existNum 5 animate every
    /// layer of slots 0 to 4 but only the base and number of slots 5 to 23. bIn first activates
    /// each layer at alpha 0. A frame of 0 or less sets alpha 1 at once whatever bIn is; otherwise
    /// the color animation runs from nowColor through minColor to maxColor over frame frames.
    /// </summary>
    public void CardAlphaAnime ( bool bIn, int loopMax, int existNum, Color nowColor, Color minColor, Color maxColor, int frame, bool bLoop )
    {
        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            for ( int i = 0; i < loopMax; i++ )
            {

                // 画像が設定されていない場合は何もしない
                if ( m_Card[j, i].GetSprite() == null ) { continue; }
                if ( i >= existNum && j != (int)E_CARD_CTG.BASE ) { continue; }

                if ( bIn )
                {
                    m_Card[j, i].m_GameObject.SetActive( true );
                    m_Card[j, i].SetAlpha( 0f );
                    if ( j == (int)E_CARD_CTG.BASE )
                    {
                        m_CardNumFont[i].SetAlpha( 0f );
                    }
                }

                if ( frame <= 0 )
                {
                    m_Card[j, i].SetAlpha( 1f );
                    if ( j == (int)E_CARD_CTG.BASE )
                    {
                        m_CardNumFont[i].SetAlpha( 1f );
                    }
                }
                else
                {
                    m_Card[j, i].m_ColorAnim.PlayAnim( nowColor, minColor, maxColor, frame, false );
                    if ( j == (int)E_CARD_CTG.BASE )
                    {
                        m_CardNumFont[i].PlayColorAnim( nowColor, minColor, maxColor, frame, false );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works like CardAlphaAnime over slots min to max - 1, but existNum counts slots within the
    /// range that were animated, not absolute indexes. k restarts for every layer and grows only on
    /// animated slots. For example, min 8, max 16 and existNum 3, with pictures in every slot,
    /// animate the non-base layers of slots 8, 9 and 10 and the bases of slots 8 to 15.
    /// </summary>
    public void CardAlphaAnime2 ( bool bIn, int min, int max, int existNum, Color nowColor, Color minColor, Color maxColor, int frame, bool bLoop )
    {
        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            int k = 0;
            for ( int i = min; i < max; i++ )
            {
                // 画像が設定されていない場合は何もしない
                if ( m_Card[j, i].GetSprite() == null ) { continue; }
                if ( k >= existNum && j != (int)E_CARD_CTG.BASE ) { continue; }

                if ( bIn )
                {
                    m_Card[j, i].m_GameObject.SetActive( true );
                    m_Card[j, i].SetAlpha( 0f );
                    if ( j == (int)E_CARD_CTG.BASE )
                    {
                        m_CardNumFont[i].SetAlpha( 0f );
                    }
                }

                if ( frame <= 0 )
                {
                    m_Card[j, i].SetAlpha( 1f );
                    if ( j == (int)E_CARD_CTG.BASE )
                    {
                        m_CardNumFont[i].SetAlpha( 1f );
                    }
                }
                else
                {
                    m_Card[j, i].m_ColorAnim.PlayAnim( nowColor, minColor, maxColor, frame, false );
                    if ( j == (int)E_CARD_CTG.BASE )
                    {
                        m_CardNumFont[i].PlayColorAnim( nowColor, minColor, maxColor, frame, false );
                    }
                }

                k++;
            }
        }
    }

    /// <summary>
    /// Fades every layer of one slot that has a picture. frame only chooses between instant and
    /// animated: 0 or less stops the animation and sets alpha 1, while any positive value runs the
    /// animation for MENU_ALL_MOVE_TIME frames.
    /// </summary>
    public void CardAlphaAnime3 ( bool bIn, int no, Color nowColor, Color minColor, Color maxColor, int frame, bool bLoop )
    {

        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {

            // 画像が設定されていない場合は何もしない
            if ( m_Card[j, no].GetSprite() == null ) { continue; }

            if ( bIn )
            {
                m_Card[j, no].m_GameObject.SetActive( true );
                m_Card[j, no].SetAlpha( 0f );
                if ( j == (int)E_CARD_CTG.BASE )
                {
                    m_CardNumFont[no].SetAlpha( 0f );
                }
            }

            if ( frame <= 0 )
            {
                m_Card[j, no].m_ColorAnim.StopAnim = true;
                m_Card[j, no].SetAlpha( 1f );
                if ( j == (int)E_CARD_CTG.BASE )
                {
                    m_CardNumFont[no].StopColorAnim();
                    m_CardNumFont[no].SetAlpha( 1f );
                }
            }
            else
            {
                m_Card[j, no].m_ColorAnim.PlayAnim( nowColor, minColor, maxColor, MENU_ALL_MOVE_TIME, false );
                if ( j == (int)E_CARD_CTG.BASE )
                {
                    m_CardNumFont[no].PlayColorAnim( nowColor, minColor, maxColor, MENU_ALL_MOVE_TIME, false );
                }
            }
        }
    }

    /**
     * @brief   全てのカードのsortingLayerの初期値を設定
     */
    public void AllCardInitSortingLayer ()
    {
        // Order of each E_CARD_CTG layer within UiFore, from the base at 25 up to the string layer
        // at 55. The number font takes the LV value, 45.
        int[] UNIT_SORTING_ORDER =
        {
                25,       // base
                30,       // unit
                35,       // waku
                40,       // rare
                40,       // ctg
                45,       // lv
                45,       // lv_max
                50,       // tone_down
                55,       // string
        };

        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            for ( int i = 0; i < CARD_MAX; i++ )
            {
                m_Card[j, i].SetSortingLayerName( "UiFore" );
                m_Card[j, i].SetSortingOrder( UNIT_SORTING_ORDER[j] );
                if ( j == (int)E_CARD_CTG.BASE )
                {
                    m_CardNumFont[i].SetSortingLayerName( "UiFore" );
                    m_CardNumFont[i].SetSortingOrder( UNIT_SORTING_ORDER[5] );
                }
            }

        }
        UNIT_SORTING_ORDER = null;
    }

    public void SetCardSortingLayerName ( int index, string name )
    {
        // Moves all layers of one slot, and its number font, onto another sorting layer.
        for ( int i = 0; i < (int)E_CARD_CTG.MAX; i++ )
        {
            m_Card[i, index].SetSortingLayerName( name );
        }
        m_CardNumFont[index].SetSortingLayerName( name );
    }

    /**
     * @brief   一番奥のカードのsortlnglayerを手前に変えるオフセット変える
     */
    public void SetCardSortingOrderOffset ( int index, int offset )
    {
        // Raises one slot above the others by adding offset × 100 to each layer's base order.
        // Offset 2 gives the base 225, LV and the number font 245, and the string layer 255. A
        // negative index or offset is clamped to 0, and offset 0 restores the values set by
        // AllCardInitSortingLayer.
        int[] UNIT_SORTING_ORDER =
        {
                25,       // base
                30,       // unit
                35,       // waku
                40,       // rare
                40,       // ctg
                45,       // lv
                45,       // lv_max
                50,       // tone_down
                55,       // string
        };
        int layerOffset = 100;

        if ( index < 0 ) { index = 0; }
        if ( offset < 0 ) { offset = 0; }


        for ( int j = 0; j < (int)E_CARD_CTG.MAX; j++ )
        {
            m_Card[j, index].SetSortingOrder( UNIT_SORTING_ORDER[j] + offset * layerOffset );
        }
        m_CardNumFont[index].SetSortingOrder( UNIT_SORTING_ORDER[5] + offset * layerOffset );
    }

    /// <summary>
    /// Steps the current party by add and wraps it within the opened parties. With 3 open, 2 + 1
    /// gives 0 and 0 - 1 gives 2. Any result past the end becomes 0 and any negative result becomes
    /// the last party, so 0 + 5 also gives 0. bChange is never set to false, so the method returns
    /// true.
    /// </summary>
    public bool AddNowPartyNo ( int add )
    {
        bool bChange = true;
        m_NowPartyNo += add;

        if ( m_NowPartyNo < 0 )
        {
            m_NowPartyNo = GameData.I.GetPartyOpenNum() - 1;
        }
        else if ( m_NowPartyNo >= GameData.I.GetPartyOpenNum() )
        {
            m_NowPartyNo = 0;
        }
        return bChange;
    }

    public void MoneyDraw ()
    {
        // Shows the money icon at its fixed spot and writes the current balance, clamped to
        // MONEY_DRAW_MAX, into the money number font. Call it again after the balance changes so
        // the display matches.
        m_UI[(int)E_UI.MONEY_ICON].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.MONEY_ICON].SetPos( new Vector3( -3.71f, 2.87f, 0f ) );

        ulong money = GameData.I.GetMoney();
        money = libMath.Clamp<ulong>( money, 0, MONEY_DRAW_MAX );

        m_NumFont[(int)E_NUM_FONT.MONEY].SetText( Number.ConvStringULong( money, true, 10, false, new Color( 255f, 255f, 255f, 128f ) ),
                                                  new Vector2( -0.77f, 2.87f ) );
    }

    public void SetMoneyAlpha ( bool bIn )
    {
        // The icon and the number fade over different lengths: the icon over MENU_ALL_ALPHA_TIME
        // (6 frames) and the number over MENU_ALL_MOVE_TIME (10 frames). The icon is activated
        // first; the number font's active state is left as it is.
        Color NowColor, EndColor;

        if ( bIn )
        {
            NowColor = new Color( 1f, 1f, 1f, 0f );
            EndColor = new Color( 1f, 1f, 1f, 1f );
        }
        else
        {
            NowColor = new Color( 1f, 1f, 1f, 1f );
            EndColor = new Color( 1f, 1f, 1f, 0f );
        }

        m_UI[(int)E_UI.MONEY_ICON].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.MONEY_ICON].m_ColorAnim.PlayAnim( NowColor, NowColor, EndColor, MENU_ALL_ALPHA_TIME, false );
        m_NumFont[(int)E_NUM_FONT.MONEY].PlayColorAnim( NowColor, NowColor, EndColor, MENU_ALL_MOVE_TIME, false );
    }

    public void StartUnitInfo ( CallbackUnitInfo cb, int unitId, int skillLv )
    {
        // Forwards to the shared UnitInfo object; IsUnitInfoEnd reports when it has ended.
        m_UnitInfo.StartUnitInfo( cb, unitId, skillLv );
    }

    public bool IsUnitInfoEnd ()
    {
        return m_UnitInfo.IsEnd();
    }

    public void CallbackUnitInfo ( bool bIn )
    {
        // true hides the background, money, user name, title band, title name and return button
        // around the unit detail view. false turns all of them back on, regardless of which were
        // visible before the view opened.
        if ( bIn )
        {
            // メインメニューの表示設定
            m_UI[(int)E_UI.BG].m_GameObject.SetActive( false );
            m_UI[(int)E_UI.MONEY_ICON].m_GameObject.SetActive( false );
            m_NumFont[(int)E_NUM_FONT.MONEY].SetActive( false );

            m_Font[(int)E_FONT.USER_NAME].SetActive( false );

            // 上下背景帯
            m_UI[(int)E_UI.TITLE_OBI].m_GameObject.SetActive( false );
            m_UI[(int)E_UI.TITLE_NAME].m_GameObject.SetActive( false );

            m_UI[(int)E_UI.RETURN_BUTTON].m_GameObject.SetActive( false );
        }
        else
        {
            // メインメニューの表示設定
            m_UI[(int)E_UI.BG].m_GameObject.SetActive( true );
            m_UI[(int)E_UI.MONEY_ICON].m_GameObject.SetActive( true );
            m_NumFont[(int)E_NUM_FONT.MONEY].SetActive( true );

            m_Font[(int)E_FONT.USER_NAME].SetActive( true );

            // 上下背景帯
            m_UI[(int)E_UI.TITLE_OBI].m_GameObject.SetActive( true );
            m_UI[(int)E_UI.TITLE_NAME].m_GameObject.SetActive( true );

            m_UI[(int)E_UI.RETURN_BUTTON].m_GameObject.SetActive( true );
        }
    }

    public Vector3 GetTutorialArrowPos( TUTORIAL_ARROW_TYPE type )
    {
        // Values outside the enum, NONE included, give Vector3.zero.
        if( (int)type <= -1 || (int)type >= (int)TUTORIAL_ARROW_TYPE.MAX ){ return Vector3.zero; }

        // Entries follow TUTORIAL_ARROW_TYPE order and are rebuilt on each call.
        Vector3[] POS = {
            new Vector3(-4.3f,0.98f,0f),                    // TUTORIAL_ARROW_TYPE.MAIN_MENU_BATTLE,
            new Vector3(0.7f,0.98f,0f),                     // TUTORIAL_ARROW_TYPE.MAIN_MENU_GACYA
            new Vector3(-4.3f,-1.58f,0f),                   // TUTORIAL_ARROW_TYPE.MAIN_MENU_FORMATION
            new Vector3(-3.16f,1.2f,0f),                   // TUTORIAL_ARROW_TYPE.BATTLE_SELECT_N_BTL
            new Vector3(-3.12f,0.6f,0f),                   // TUTORIAL_ARROW_TYPE.BATTLE_SELECT_N_BTL_FLOOR_1
            new Vector3(-1.16f,-0.3f,0f),                   // TUTORIAL_ARROW_TYPE.CONFIRMATION_VS
            new Vector3(-3.16f,1.4599999f,0f),                   // TUTORIAL_ARROW_TYPE.GACYA_NORMAL_GACYA
            new Vector3(-3.16f,-0.94f,0f),                   // TUTORIAL_ARROW_TYPE.GACYA_RARE_GACYA
            new Vector3(-3.6f,-2.6f,0f) ,                    // TUTORIAL_ARROW_TYPE.MENU_ALL_RETURN
            new Vector3(  1.3f,1.9f,0f)                    // TUTORIAL_ARROW_TYPE.FORMATION_MATCHING_BUTTON
        };
        return POS[(int)type];
    }

    /// <summary>
    /// Shows or hides the arrow and resets both the bob and the drag motion. When shown, the arrow
    /// moves to pos, whose x becomes the base for the bob, and bReverse turns it 180 degrees about
    /// y. Because this call clears drag motion, SetTutorialArrowDragMove has to be called after it.
    /// </summary>
    public void SetTutorialArrowActive( bool bActive, Vector3 pos, bool bReverse = false )
    {
        m_UI[(int)E_UI.TUTORIAL_ARROW].m_GameObject.SetActive( bActive );
        m_TutorialArrowMoveCnt = 0;
        m_TutorialArrowState = 0;
        m_TutorialArrowPosX = 0f;

        m_bTutorialArrowDragMove = false;
        m_TutorialArrowDragMoveCnt = m_TutorialArrowDragMaxCnt = 0;
        m_TutorialArrowDragStartY = 0f;
        m_TutorialArrowDragEndY = 0f;

        if ( bActive )
        {
            m_UI[(int)E_UI.TUTORIAL_ARROW].SetPos( pos );
            m_TutorialArrowPosX = pos.x;

            if ( bReverse )
            {
                m_UI[(int)E_UI.TUTORIAL_ARROW].SetRot( new Vector3( 0f, 180f, 0f ) );
            }
            else
            {
                m_UI[(int)E_UI.TUTORIAL_ARROW].SetRot( Vector3.zero );
            }
        }
    }

    public void SetTutorialArrowDragMove( bool bDragMove, int maxTime, float stY, float glY )
    {
        // Turning drag off only clears the flag and keeps the stored values. Turning it on
        // restarts the count and stores the max count and the y range that Update moves between.
        m_bTutorialArrowDragMove = bDragMove;
        if ( m_bTutorialArrowDragMove )
        {
            m_TutorialArrowDragMoveCnt = 0;
            m_TutorialArrowDragMaxCnt = maxTime;
            m_TutorialArrowDragStartY = stY;
            m_TutorialArrowDragEndY = glY;
        }
    }

    public bool IsBattleSelect2Gacya()
    {
        // True while battle select has started gacha. Update reads the same flag to send the end
        // of gacha back to battle select.
        return m_BattleSelect.IsGacyaStart;
    }

}
