/*
 * Runs one battle scene as a frame-driven state machine. Awake loads effect sprites, builds
 * sprite-animation clips, picks a background map, creates both parties through BattlePartyMng,
 * builds the UI sprites and fonts, restores a suspended battle's turn, BGM and random seed when
 * one is flagged, and starts the fade-in. Update then moves m_State through ready, skill, action,
 * movement and result phases, handing combat decisions to BattlePartyMng, and afterwards ticks
 * both parties and the skill-name banner. On battle end it grants coins, advances or rolls back
 * stage progress, adjusts matching result counters and saves; matching battles then send those
 * counters over HTTP before fading out to the menu scene. At each turn end a new seed is applied
 * and a JSON snapshot is stored in GameData for resuming.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityLib;
using MiniJSON;

/// <summary>バトルビヘイビア</summary>
public class BattleBehaviour : MonoBehaviour {
    // 定数------------------------------------------------------
    /// <summary>画像リソース名・種別</summary>
    public enum E_BATTLE_SPRITE : int {
        /// <summary>
        /// The members from LIFE_UP onward are consecutive integers used directly as indices into
        /// m_BattleSpriteData, so their order must match the resource name list in Awake entry for
        /// entry. Awake also builds animation frames with arithmetic such as HIT_00_00 + cnt, which
        /// relies on each frame group staying contiguous. NONE and MAX are sentinels that GetSprite
        /// answers with null.
        /// </summary>
        NONE = -1,          //!< 未使用
        LIFE_UP,            //!< 上昇エフェクト(LIFE)
        ATK_UP,             //!< 上昇エフェクト(ATK)
        DEF_UP,             //!< 上昇エフェクト(DEF)
        CRITICAL_UP,        //!< 上昇エフェクト(CRITICAL)
        LIFE_DOWN,          //!< 減少エフェクト(LIFE)
        ATK_DOWN,           //!< 減少エフェクト(ATK)
        DEF_DOWN,           //!< 減少エフェクト(DEF)
        CRITICAL_DOWN,      //!< 減少エフェクト(CRITICAL)
        ARROW_00,           //!< 弓アニメーション
        MAGIC_00,           //!< 魔法アニメーション
        FIRE_00,            //!< 炎アニメーション
        GUN_00,             //!< 銃アニメーション
        MAGIC_2,            //!< 追加魔法アニメーション1
        MAGIC_3,            //!< 追加魔法アニメーション2
        UNIT_DEAD_00,       //!< ユニット死亡モーション_1コマ目
        UNIT_DEAD_01,       //!< ユニット死亡モーション_2コマ目
        HIT_00_00,          //!< 命中アニメーション(ヒット0)_1
        HIT_00_01,          //!< 命中アニメーション(ヒット0)_2
        HIT_00_02,          //!< 命中アニメーション(ヒット0)_3
        HIT_00_03,          //!< 命中アニメーション(ヒット0)_4
        HIT_00_04,          //!< 命中アニメーション(ヒット0)_5
        HIT_00_05,          //!< 命中アニメーション(ヒット0)_6
        HIT_01_00,          //!< 命中アニメーション(ヒット1)_1
        HIT_01_01,          //!< 命中アニメーション(ヒット1)_2
        HIT_01_02,          //!< 命中アニメーション(ヒット1)_3
        HIT_01_03,          //!< 命中アニメーション(ヒット1)_4
        HIT_01_04,          //!< 命中アニメーション(ヒット1)_5
        HIT_01_05,          //!< 命中アニメーション(ヒット1)_6
        SKILL_INVOKE_00_00, //!< スキル発動アニメーション_1
        SKILL_INVOKE_00_01, //!< スキル発動アニメーション_2
        SKILL_INVOKE_00_02, //!< スキル発動アニメーション_3
        SKILL_INVOKE_00_03, //!< スキル発動アニメーション_4
        UP_00,              //!< 上昇アニメーション_1
        UP_01,              //!< 上昇アニメーション_2
        UP_02,              //!< 上昇アニメーション_3
        UP_03,              //!< 上昇アニメーション_4
        UP_04,              //!< 上昇アニメーション_5
        UP_05,              //!< 上昇アニメーション_6
        UP_06,              //!< 上昇アニメーション_7
        UP_07,              //!< 上昇アニメーション_8
        DOWN_00,            //!< 減少アニメーション_1
        DOWN_01,            //!< 減少アニメーション_2
        DOWN_02,            //!< 減少アニメーション_3
        DOWN_03,            //!< 減少アニメーション_4
        DOWN_04,            //!< 減少アニメーション_5
        DOWN_05,            //!< 減少アニメーション_6
        DOWN_06,            //!< 減少アニメーション_7
        DOWN_07,            //!< 減少アニメーション_8
        GUARD_00,           //!< 防御アニメーション_1
        GUARD_01,           //!< 防御アニメーション_2
        GUARD_02,           //!< 防御アニメーション_3
        GUARD_03,           //!< 防御アニメーション_4
        GUARD_04,           //!< 防御アニメーション_5
        GUARD_05,           //!< 防御アニメーション_6
        GUARD_06,           //!< 防御アニメーション_7
        GUARD_07,           //!< 防御アニメーション_8
        UI_EFF_LIFE_UP,     //!< LIFE上昇エフェクト
        UI_EFF_ATK_UP,      //!< ATK上昇エフェクト
        UI_EFF_DEF_UP,      //!< DEF上昇エフェクト
        UI_EFF_CRITICAL_UP, //!< CRITICAL上昇エフェクト
        UI_EFF_LIFE_DOWN,   //!< LIFE減少エフェクト
        UI_EFF_ATK_DOWN,    //!< ATK減少エフェクト
        UI_EFF_DEF_DOWN,    //!< DEF減少エフェクト
        UI_EFF_CRITICAL_DOWN,//!< CRITICAL減少エフェクト
        UI_WEAK,            //!< 苦手エフェクト
        UI_RESIST,          //!< 得意エフェクト
        UI_CRITICAL,        //!< 会心（こんどは本気で斬る）エフェクト
        /// <summary>
        /// MAX is the element count that sizes m_BattleSpriteData, so a new sprite needs a member
        /// inserted before MAX and a name at the same position in the Awake list.
        /// </summary>
        MAX,                //!< 要素数
    }
    /// <summary>アニメクリップ</summary>
    public enum E_ANIM_CLIP : int {
        /// <summary>
        /// GetAnimClip does not reject NONE or out-of-range values; it falls back to clip index 0,
        /// which is the HIT_00 clip.
        /// </summary>
        NONE = -1,          //!< なし
        HIT_00,             //!< 命中(00)
        HIT_01,             //!< 命中(01)
        SKILL_INVOKE_00,    //!< スキル発動(00)
        SKILL_INVOKE_01,    //!< スキル発動(01)
        UP_EFFECT,          //!< 強化エフェクト（上昇）
        DOWN_EFFECT,        //!< 強化エフェクト（下降）
        UP_DOWN_EFFECT,     //!< 強化エフェクト
        GUARD_INVOKE,       //!< ガード発動エフェクト
        GUARD,              //!< ガードエフェクト
        /// <summary>
        /// MAX sizes m_EffectAnimClip. Awake's switch has a case for every member from HIT_00 to
        /// GUARD, so a new member needs a new case there or its slot stays null.
        /// </summary>
        MAX,                //!< 要素数
    }
    /// <summary>
    /// Phases of Update's state machine. FADE_IN_WAIT leads to READY (or the tutorial ready dialog)
    /// on a fresh battle and straight to skills or action calculation on a resumed one; the
    /// ACTION_* states loop through each turn; WIN_PLAYER and WIN_ENEMY lead to the result window,
    /// the matching send loop or FADE_OUT_WAIT, which loads the menu scene. The current value is
    /// also written into the suspend JSON as an int.
    /// </summary>
    private enum E_STATE {
        FADE_IN_WAIT=0,
        READY,
        BATTLE_START_FAST_USE_SKILL,
        BATTLE_START_USE_SKILL,
        ACTION_CALC,
        ACTION_ATTACK,
        ACTION_ATTACK_INTERVAK,
        ACTION_MOVE,
        ACTION_SHORT_AHEAD,
        ACTION_SHORT_BACK,
        TURN_START_USE_SKILL,
        WIN_PLAYER,
        WIN_ENEMY,
        FADE_OUT_WAIT,
        RESULT_IN,
        RESULT_MAIN,
        MATCHING_RESULT_CONNECT_WAIT,
        MATCHING_RESULT_ERROR_DIALOG,
        TUTORIAL_FIRST_BATTLE_00_READY_DIALOG,      //!< ダイアログ号令
        TUTORIAL_FIRST_BATTLE_00_RESULT_DIALOG,     //!< ダイアログ結果
    }
    /// <summary>
    /// Sub-state of MATCHING_RESULT_CONNECT_WAIT: HTTP_START picks the next pending result counter
    /// and sends it, WAIT polls the connection, END fades out once no counter is above zero.
    /// </summary>
    private enum E_MATCHING_RESULT_STATE {
        HTTP_START=0,
        WAIT,
        END,
    }
    /// <summary>
    /// Indices into m_NumFont. Awake's parallel arrays for font category, glyph capacity, sorting
    /// layer and sorting order are listed in this same order, and MAX sizes them.
    /// </summary>
    private enum E_NUM_FONT {
        TURN=0,
        FLOOR,
        RESULT_GET_COIN,
        RESULT_SKILL_BOUNUS,
        RESULT_TOTAL_COIN,
        MAX,
    }
    /// <summary>
    /// Indices into m_Font. Both entries are created in Awake, but the skill banner code here draws
    /// only with SKILL_INFO_FONT_00.
    /// </summary>
    private enum E_FONT {
        SKILL_INFO_FONT_00=0,
        SKILL_INFO_FONT_01,
        MAX,
    }
    /// <summary>
    /// Indices into m_UI. Awake's resource name, sorting layer and sorting order arrays must list
    /// their entries in exactly this order; TONE_DOWN is built differently from the others, as a
    /// scaled fade chip.
    /// </summary>
    private enum E_UI {
        TURN=0,
        FLOOR,
        EMBLEM,
        SKILL_INFO_WINDOW,
        RESULT_WINDOW,
        RESULT_CLOSE_BUTTON,
        TONE_DOWN,
        READY_00,
        WIN_00,
        LOSE_00,
        MOVIE_REC,
        NEXT,
        MAX,
    }
    /// <summary>
    /// Frame count passed to FadeBehaviour for both the opening fade from black in BattleReady and
    /// the closing fade to black in BattleEndStart.
    /// </summary>
    private static readonly int BATTLE_FADE_IN_TIME          = 30;
    /// <summary>
    /// Upper clamp for the displayed turn: six digits, matching the 6-glyph capacity of the TURN
    /// number font and the width 6 used in BattleCommonUIUpdate.
    /// </summary>
    private static readonly int TURN_DISP_MAX                = 999999;
    /// <summary>
    /// Upper clamp for the displayed floor, matching the width 2 used in BattleCommonUIUpdate.
    /// </summary>
    private static readonly int FLOOR_DISP_MAX               = 99;
    /// <summary>
    /// Volume factor for every walk sound effect: the SE max rate times 0.5.
    /// </summary>
    private static readonly float WALK_SE_K                  = 0.5f; 
    /// <summary>
    /// Background folder names indexed by m_UseBattleMapNo (0 to 8). Awake loads the folder and
    /// OnDestroy unloads it, both through the same index.
    /// </summary>
    private static readonly string[] MAP_NAME = {
        "map/tex_map_010",
        "map/tex_map_010",
        "map/tex_map_010",
        "map/tex_map_011",
        "map/tex_map_011",
        "map/tex_map_011",
        "map/tex_map_012",
        "map/tex_map_012",
        "map/tex_map_012",
    };
    /// <summary>
    /// Sprite number inside the MAP_NAME folder at the same index; Awake appends it as two digits,
    /// so index 4 gives "map/tex_map_011_01". Both arrays must stay the same length.
    /// </summary>
    private static readonly int[] MAP_SPRITE_ID = {
        0,
        1,
        2,
        0,
        1,
        2,
        0,
        1,
        2,
    };
    /// <summary>
    /// Frames to wait in ACTION_ATTACK_INTERVAK before both parties walk ahead. At 0 the first
    /// decrement already reaches 0 or below, so the walk starts on the next frame; the short-back
    /// path uses INTERVAL/3, which integer division also makes 0.
    /// </summary>
    private static readonly int INTERVAL                    = 0;
    /// <summary>
    /// Candidate battle tracks. m_PlayBgmNo indexes this list and is stored in the suspend JSON, so
    /// a resumed battle gets the same track only while this order is unchanged. The first two
    /// entries are played with a separate intro clip.
    /// </summary>
    private static readonly E_BGM_ID[] BATTLE_BGM_LIST = {
        E_BGM_ID.NORMAL_BATTLE_ZENHAN,
        E_BGM_ID.NORMAL_BATTLE_KOUHAN,
        E_BGM_ID.MATTING_BATTLE,
    };

    // メンバ変数------------------------------------------------
    /// <summary>インスタンス</summary>
    private static BattleBehaviour s_instance;
    /// <summary>状態</summary>
    private E_STATE m_State;
    /// <summary>画像リソース(画像のサイズと同じ方が良い？)</summary>
    private Sprite[] m_BattleSpriteData;
    /// <summary>エフェクトアニメ</summary>
    private LibSetSpriteAnimClip[] m_EffectAnimClip;
    /// <summary>マップスプライト</summary>
    private LibSprite m_MapSprite;
    /// <summary>ターン</summary>
    private int m_Turn = 1;
    /// <summary>インターバル</summary>
    private int m_Interval;
    /// <summary>帰還予約フラグ</summary>
    private bool m_bShortBackRsv;
    /// <summary>スキル発動管理</summary>
    private int[] m_SkillInfoCnt;
    /// <summary>スキル発動瞬間表示フラグ</summary>
    private int[] m_SkillInfoState;
    /// <summary>バトルUIスプライト</summary>
    private LibSprite[] m_UI;
    /// <summary>数字フォント</summary>
    private libFontDraw[] m_NumFont;
    /// <summary>フォント</summary>
    private libFontDraw[] m_Font;
    /// <summary>再生バトルBGMナンバー</summary>
    private int m_PlayBgmNo;
    /// <summary>バトルスピード調整フラグ</summary>
    public bool m_BattleSpeed2 = false;
    /// <summary>使用バトルマップ番号(背景画像)</summary>
    private int m_UseBattleMapNo;
    /// <summary>中断バトル可否</summary>
    private bool m_bSuspendBtlEnable = true;
    /// <summary>
    /// Starts true in Awake and is set false in ACTION_ATTACK as soon as either side wins; nothing
    /// in this class sets it back to true.
    /// </summary>
    public bool IsSuspendBtlEnable { get { return m_bSuspendBtlEnable; } }
    /// <summary>リザルト獲得コイン</summary>
    private ulong m_ResultGetCoin;
    /// <summary>リザルトスキルボーナスコイン</summary>
    private ulong m_ResultSkillBonus;
    /// <summary>タッチ開始フラグ</summary>
    private bool m_bTouchStart;
    /// <summary>タッチボタン番号</summary>
    private int m_TouchButtonNo = -1;
    /// <summary>マッチングリザルト状態</summary>
    private E_MATCHING_RESULT_STATE m_MatchingResultState;

    // プロパティ------------------------------------------------
    /// <summary>インスタンス取得プロパティ</summary>
	public static BattleBehaviour I {
        get { return s_instance; }
    }
    /// <summary>ターン</summary>
    public int TURN { get { return m_Turn; } }
    
    // Public Method --------------------------------------------
    /// <summary>画像の取得</summary>
    /// <param name="ctg">画像種別</param>
    /// <returns>画像</returns>
    public Sprite GetSprite( E_BATTLE_SPRITE ctg ) {
        // Sentinels and out-of-range categories yield null instead of an index exception.
        if( ctg <= E_BATTLE_SPRITE.NONE || ctg >= E_BATTLE_SPRITE.MAX ) {
            return null;
        }
        // The enum value is the array index, so this depends on the Awake name list matching
        // E_BATTLE_SPRITE order.
        return m_BattleSpriteData[(int)ctg];
    }
    /// <summary>アニメクリップ取得</summary>
    /// <param name="clip">クリップ種別</param>
    /// <returns>クリップ</returns>
    public LibSetSpriteAnimClip GetAnimClip( E_ANIM_CLIP clip ) {
        // Unlike GetSprite, an invalid clip does not give null: it gives slot 0, the HIT_00 clip,
        // so callers get a clip object once Awake has run.
        if( clip <= E_ANIM_CLIP.NONE || clip >= E_ANIM_CLIP.MAX ) {
            return m_EffectAnimClip[0];
        }
        return m_EffectAnimClip[(int)clip];
    }

    // Private Method -------------------------------------------
    /// <summary>アウェイク</summary>
    void Awake(){
        // Set first, so any code reached later in Awake through PartySetup or BattleReady can
        // already find this instance via I.
        s_instance = this;
        // Keeps the screen on during the battle; the battle-end branch of ACTION_ATTACK,
        // OnApplicationPause and OnDestroy hand control back to the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        m_BattleSpeed2 = false;

        // Resets per-battle result and touch state; the result states of Update read these fields
        // again.
        m_bSuspendBtlEnable = true;
        m_ResultGetCoin = 0;
        m_ResultSkillBonus = 0;
        m_bTouchStart = false;
        m_TouchButtonNo = -1;

        // バトル・エフェクト画像ロード　ここから-------------------------------------
        string[] spriteResourceName = {
            "tex_btl_main_skill_eff_life_up",           //!< 上昇LIFE
            "tex_btl_main_skill_eff_atk_up",            //!< 上昇ATK
            "tex_btl_main_skill_eff_def_up",            //!< 上昇DEF
            "tex_btl_main_skill_eff_critical_up",       //!< 上昇CRITICAL
            "tex_btl_main_skill_eff_life_down",         //!< 減少LIFE
            "tex_btl_main_skill_eff_atk_down",          //!< 減少ATK
            "tex_btl_main_skill_eff_def_down",          //!< 減少DEF
            "tex_btl_main_skill_eff_critical_down",     //!< 減少CRITICAL
            "tex_btl_main_arrow_eft",                   //!< 弓アニメーション
            "tex_btl_main_magic_eft",                   //!< 魔法アニメーション
            "tex_btl_main_fire_eft",                    //!< 炎アニメーション
            "tex_btl_main_gun_eft",                     //!< 銃アニメーション
            "tex_btl_main_magic_2_eft",                 //!< 連続切りアニメーション
            "tex_btl_main_magic_3_eft",                 //!< 剣リアニメーション
            "tex_unit_999_0",                           //!< ユニット死亡モーション_1コマ目
            "tex_unit_999_1",                           //!< ユニット死亡モーション_2コマ目
            "tex_eff_main_hit_00_00",                   //!< 命中_00_1
            "tex_eff_main_hit_00_01",                   //!< 命中_00_2
            "tex_eff_main_hit_00_02",                   //!< 命中_00_3
            "tex_eff_main_hit_00_03",                   //!< 命中_00_4
            "tex_eff_main_hit_00_04",                   //!< 命中_00_5
            "tex_eff_main_hit_00_05",                   //!< 命中_00_6
            "tex_eff_main_hit_01_00",                   //!< 命中_01_1
            "tex_eff_main_hit_01_01",                   //!< 命中_01_2
            "tex_eff_main_hit_01_02",                   //!< 命中_01_3
            "tex_eff_main_hit_01_03",                   //!< 命中_01_4
            "tex_eff_main_hit_01_04",                   //!< 命中_01_5
            "tex_eff_main_hit_01_05",                   //!< 命中_01_6
            "tex_eff_main_skill_invoke_00",             //!< スキル発動_00_1
            "tex_eff_main_skill_invoke_01",             //!< スキル発動_00_2
            "tex_eff_main_skill_invoke_02",             //!< スキル発動_00_3
            "tex_eff_main_skill_invoke_03",             //!< スキル発動_00_4
            "tex_eff_main_up_00",                       //!< 上昇エフェクト(1)
            "tex_eff_main_up_01",                       //!< 上昇エフェクト(2)
            "tex_eff_main_up_02",                       //!< 上昇エフェクト(3)
            "tex_eff_main_up_03",                       //!< 上昇エフェクト(4)
            "tex_eff_main_up_04",                       //!< 上昇エフェクト(5)
            "tex_eff_main_up_05",                       //!< 上昇エフェクト(6)
            "tex_eff_main_up_06",                       //!< 上昇エフェクト(7)
            "tex_eff_main_up_07",                       //!< 上昇エフェクト(8)
            "tex_eff_main_down_00",                     //!< 減少エフェクト(1)
            "tex_eff_main_down_01",                     //!< 減少エフェクト(2)
            "tex_eff_main_down_02",                     //!< 減少エフェクト(3)
            "tex_eff_main_down_03",                     //!< 減少エフェクト(4)
            "tex_eff_main_down_04",                     //!< 減少エフェクト(5)
            "tex_eff_main_down_05",                     //!< 減少エフェクト(6)
            "tex_eff_main_down_06",                     //!< 減少エフェクト(7)
            "tex_eff_main_down_07",                     //!< 減少エフェクト(8)
            "tex_eff_main_guard_00",                    //!< 防御アニメーション(1)
            "tex_eff_main_guard_01",                    //!< 防御アニメーション(2)
            "tex_eff_main_guard_02",                    //!< 防御アニメーション(3)
            "tex_eff_main_guard_03",                    //!< 防御アニメーション(4)
            "tex_eff_main_guard_04",                    //!< 防御アニメーション(5)
            "tex_eff_main_guard_05",                    //!< 防御アニメーション(6)
            "tex_eff_main_guard_06",                    //!< 防御アニメーション(7)
            "tex_eff_main_guard_07",                    //!< 防御アニメーション(8)
            "tex_btl_main_skill_eff_life_up",           //!< ステータスアップ表示LIFE
            "tex_btl_main_skill_eff_atk_up",            //!< ステータスアップ表示ATK
            "tex_btl_main_skill_eff_def_up",            //!< ステータスアップ表示DEF
            "tex_btl_main_skill_eff_critical_up",       //!< ステータスアップ表示CRITICAL
            "tex_btl_main_skill_eff_life_down",         //!< ステータスダウン表示LIFE
            "tex_btl_main_skill_eff_atk_down",          //!< ステータスダウン表示ATK
            "tex_btl_main_skill_eff_def_down",          //!< ステータスダウン表示DEF
            "tex_btl_main_skill_eff_critical_down",     //!< ステータスダウン表示CRITICAL
            "tex_btl_weak",                             //!< 苦手表示
            "tex_btl_resist",                           //!< 得意表示
            "tex_btl_critical"                          //!< 会心（こんどは本気で斬る）表示
        };
        // One slot per E_BATTLE_SPRITE member. The loop reads spriteResourceName[i] for every
        // slot, so the name list must have at least MAX entries in enum order. The sprites have to
        // be loaded here, before the clip loop below reads them through GetSprite.
        m_BattleSpriteData = new Sprite[(int)E_BATTLE_SPRITE.MAX];
        for (int i = 0; i < m_BattleSpriteData.Length; ++i) {
            LibResource.I.SearchAsset( spriteResourceName[i], out m_BattleSpriteData[i] );
        }
        spriteResourceName = null;
        // バトル・エフェクト画像ロード　ここまで-------------------------------------


        // バトル・エフェクトアニメクリップ作成　ここから-----------------------------
        m_EffectAnimClip = new LibSetSpriteAnimClip[(int)E_ANIM_CLIP.MAX];
        // Builds one clip per E_ANIM_CLIP value. Each LibSetSpriteAnimData pairs a sprite with a
        // frame count; entries with a null sprite appear as a 60-frame lead before the up, down
        // and guard-invoke effects and as a 120-frame tail after the skill invoke effects.
        for( int ctg = 0 ; ctg < m_EffectAnimClip.Length ; ++ctg ) {
            switch( ctg ) {
            case (int)E_ANIM_CLIP.HIT_00:
            case (int)E_ANIM_CLIP.HIT_01:
                // animSpriteCnt and animSprites are declared in this case and reassigned by the
                // later cases, since all switch sections share one scope. Hit clips use six
                // sprites, the third held for 3 frames and the others for 1, 8 frames in all;
                // HIT_00 and HIT_01 differ only in whether the HIT_00_xx or HIT_01_xx group is
                // read.
                int animSpriteCnt = 6;
                Sprite[] animSprites = new Sprite[animSpriteCnt];
                for( int cnt = 0 ; cnt < animSprites.Length ; ++cnt ) {
                    if( ctg == (int)E_ANIM_CLIP.HIT_00 ) {
                        animSprites[cnt] = GetSprite( E_BATTLE_SPRITE.HIT_00_00 + cnt );
                    } else {
                        animSprites[cnt] = GetSprite( E_BATTLE_SPRITE.HIT_01_00 + cnt );
                    }
                }
                LibSetSpriteAnimData[] animData0 = new LibSetSpriteAnimData[] {
                    new LibSetSpriteAnimData( animSprites[0], 1 ),
                    new LibSetSpriteAnimData( animSprites[1], 1 ),
                    new LibSetSpriteAnimData( animSprites[2], 3 ),
                    new LibSetSpriteAnimData( animSprites[3], 1 ),
                    new LibSetSpriteAnimData( animSprites[4], 1 ),
                    new LibSetSpriteAnimData( animSprites[5], 1 ),
                };
                m_EffectAnimClip[ctg] = new LibSetSpriteAnimClip( animData0 );
                break;

            // SKILL_INVOKE_00 and SKILL_INVOKE_01 use the same four sprites and, as written,
            // identical sequences: three passes of 4 sprites at 4 frames each (48 frames), then a
            // 120-frame null entry, 168 frames in all.
            case (int)E_ANIM_CLIP.SKILL_INVOKE_00:
            case (int)E_ANIM_CLIP.SKILL_INVOKE_01:
                animSpriteCnt = 4;
                animSprites = new Sprite[animSpriteCnt];
                for( int cnt = 0 ; cnt < animSprites.Length ; ++cnt ) {
                    animSprites[cnt] = GetSprite( E_BATTLE_SPRITE.SKILL_INVOKE_00_00 + cnt );
                }
                LibSetSpriteAnimData[] animData1;
                if( ctg == (int)E_ANIM_CLIP.SKILL_INVOKE_00 ) {
                    animData1 = new LibSetSpriteAnimData[] {
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( null, 120 ),
                    };
                } else {
                    animData1 = new LibSetSpriteAnimData[] {
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( null, 120 ),
                    };
                }
                m_EffectAnimClip[ctg] = new LibSetSpriteAnimClip( animData1 );
                break;

            // Up effect: 60-frame null lead, then the eight UP sprites twice at 4 frames each, 60
            // + 64 = 124 frames.
            case (int)E_ANIM_CLIP.UP_EFFECT:
                animSpriteCnt = 8;
                animSprites = new Sprite[animSpriteCnt];
                for( int cnt = 0 ; cnt < animSprites.Length ; ++cnt ) {
                    animSprites[cnt] = GetSprite( E_BATTLE_SPRITE.UP_00 + cnt );
                }
                LibSetSpriteAnimData[] animData2 = new LibSetSpriteAnimData[] {
                        new LibSetSpriteAnimData( null, 60 ),
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[4], 4 ),
                        new LibSetSpriteAnimData( animSprites[5], 4 ),
                        new LibSetSpriteAnimData( animSprites[6], 4 ),
                        new LibSetSpriteAnimData( animSprites[7], 4 ),
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[4], 4 ),
                        new LibSetSpriteAnimData( animSprites[5], 4 ),
                        new LibSetSpriteAnimData( animSprites[6], 4 ),
                        new LibSetSpriteAnimData( animSprites[7], 4 ),
                    };
                m_EffectAnimClip[ctg] = new LibSetSpriteAnimClip( animData2 );
                break;

            // Same timing as the up effect, using the eight DOWN sprites: 60 + 64 = 124 frames.
            case (int)E_ANIM_CLIP.DOWN_EFFECT:
                animSpriteCnt = 8;
                animSprites = new Sprite[animSpriteCnt];
                for( int cnt = 0 ; cnt < animSprites.Length ; ++cnt ) {
                    animSprites[cnt] = GetSprite( E_BATTLE_SPRITE.DOWN_00 + cnt );
                }
                LibSetSpriteAnimData[] animData3 = new LibSetSpriteAnimData[] {
                        new LibSetSpriteAnimData( null, 60 ),
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[4], 4 ),
                        new LibSetSpriteAnimData( animSprites[5], 4 ),
                        new LibSetSpriteAnimData( animSprites[6], 4 ),
                        new LibSetSpriteAnimData( animSprites[7], 4 ),
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[4], 4 ),
                        new LibSetSpriteAnimData( animSprites[5], 4 ),
                        new LibSetSpriteAnimData( animSprites[6], 4 ),
                        new LibSetSpriteAnimData( animSprites[7], 4 ),
                    };
                m_EffectAnimClip[ctg] = new LibSetSpriteAnimClip( animData3 );
                break;

            // Combined effect: spriteCnt runs 0 to 15 across both loops, filling the eight UP
            // frames and then the eight DOWN frames, played once after the 60-frame lead: 60 + 16
            // × 4 = 124 frames.
            case (int)E_ANIM_CLIP.UP_DOWN_EFFECT:
                int upAnimSpriteCnt = 8;
                int downAnimSpriteCnt = 8;
                Sprite[] updownAnimSprites = new Sprite[upAnimSpriteCnt+downAnimSpriteCnt];
                int spriteCnt = 0;
                for( int cnt = 0 ; cnt < upAnimSpriteCnt ; ++cnt ) {
                    updownAnimSprites[spriteCnt++] = GetSprite( E_BATTLE_SPRITE.UP_00 + cnt );
                }
                for( int cnt = 0 ; cnt < downAnimSpriteCnt ; ++cnt ) {
                    updownAnimSprites[spriteCnt++] = GetSprite( E_BATTLE_SPRITE.DOWN_00 + cnt );
                }
                LibSetSpriteAnimData[] animData4 = new LibSetSpriteAnimData[] {
                        new LibSetSpriteAnimData( null, 60 ),
                        new LibSetSpriteAnimData( updownAnimSprites[0], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[1], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[2], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[3], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[4], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[5], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[6], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[7], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[8], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[9], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[10], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[11], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[12], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[13], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[14], 4 ),
                        new LibSetSpriteAnimData( updownAnimSprites[15], 4 ),
                    };
                m_EffectAnimClip[ctg] = new LibSetSpriteAnimClip( animData4 );
                break;

            // GUARD_INVOKE plays a 60-frame lead and then the eight guard sprites at 4 frames each
            // (92 frames); GUARD plays the same eight sprites without the lead (32 frames).
            case (int)E_ANIM_CLIP.GUARD_INVOKE:
            case (int)E_ANIM_CLIP.GUARD:
                animSpriteCnt = 8;
                animSprites = new Sprite[animSpriteCnt];
                for( int cnt = 0 ; cnt < animSprites.Length ; ++cnt ) {
                    animSprites[cnt] = GetSprite( E_BATTLE_SPRITE.GUARD_00 + cnt );
                }
                LibSetSpriteAnimData[] animData5;
                if( ctg == (int)E_ANIM_CLIP.GUARD_INVOKE ) {
                    animData5 = new LibSetSpriteAnimData[] {
                        new LibSetSpriteAnimData( null, 60 ),
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[4], 4 ),
                        new LibSetSpriteAnimData( animSprites[5], 4 ),
                        new LibSetSpriteAnimData( animSprites[6], 4 ),
                        new LibSetSpriteAnimData( animSprites[7], 4 ),
                    };
                } else {
                    animData5 = new LibSetSpriteAnimData[] {
                        new LibSetSpriteAnimData( animSprites[0], 4 ),
                        new LibSetSpriteAnimData( animSprites[1], 4 ),
                        new LibSetSpriteAnimData( animSprites[2], 4 ),
                        new LibSetSpriteAnimData( animSprites[3], 4 ),
                        new LibSetSpriteAnimData( animSprites[4], 4 ),
                        new LibSetSpriteAnimData( animSprites[5], 4 ),
                        new LibSetSpriteAnimData( animSprites[6], 4 ),
                        new LibSetSpriteAnimData( animSprites[7], 4 ),
                    };
                }
                m_EffectAnimClip[ctg] = new LibSetSpriteAnimClip( animData5 );
                break;
            }
        }
        // バトル・エフェクトアニメクリップ作成　ここまで-----------------------------
        

        // バトルマップ背景画像をロードする　ここから--------------------------------
        m_UseBattleMapNo = 0;
        // A resumed battle reuses the map number stored in its suspend JSON, so the background
        // matches; otherwise the battle kind decides. Going through ToString lets int.Parse take
        // the number whichever numeric type the deserializer produced.
        if( GameData.I.IsFlag( GameData.E_FLAG.SUSPEND_BATTLE ) ) {
            var jsonInfo = (Dictionary<string,object>)Json.Deserialize( GameData.I.m_SuspendBattleInfo );
            m_UseBattleMapNo = int.Parse( jsonInfo["mapNo"].ToString() );
        } else if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE ) ) {
            // Normal battles map stage ranges to maps: 1–10 → 0, 11–20 → 1, 21–30 → 2, 31–40 → 3,
            // exactly 50 → 5, and anything else (41–49 or above 50) → 4. Stage 35 gives map 3,
            // which is "map/tex_map_011" with sprite 00.
            if( GameManager.I.m_StageNo <= 10 ) {
                m_UseBattleMapNo = 0;
            } else if ( GameManager.I.m_StageNo <= 20 ) {
                m_UseBattleMapNo = 1;
            } else if ( GameManager.I.m_StageNo <= 30 ) {
                m_UseBattleMapNo = 2;
            } else if ( GameManager.I.m_StageNo <= 40 ) {
                m_UseBattleMapNo = 3;
            } else if ( GameManager.I.m_StageNo == 50 ) { // エリア４のみ専用背景マップです
                m_UseBattleMapNo = 5;
            } else {
                m_UseBattleMapNo = 4;
            }
        } else if( GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE ) ) {
            // Technical battles pick one of maps 6 to 8: the int overload of Random.Range excludes
            // its upper bound, so 0 to 2 is added to 6.
            m_UseBattleMapNo = 6 + Random.Range( 0, 3 );
        } else {
            // Other battle kinds pick map 0 to 4. These draws come from UnityEngine.Random before
            // the battle seed is applied further down, so they do not shift the seeded sequence.
            m_UseBattleMapNo = Random.Range( 0, 5 );
        }
        
        // The folder is loaded before the LibSprite is created from a file inside it. For map 5
        // the file name is "map/tex_map_011" + "_" + "02".
        LibResource.I.LoadFolderFromResource( MAP_NAME[m_UseBattleMapNo] );
        string mapFileName = MAP_NAME[m_UseBattleMapNo] + "_" + string.Format( "{0:D2}", MAP_SPRITE_ID[m_UseBattleMapNo] );
        m_MapSprite = new LibSprite( mapFileName, gameObject, "map" );
        m_MapSprite.SetPos( Vector3.zero );
        m_MapSprite.SetSortingLayerName( "BgBack" );
        m_MapSprite.m_GameObject.SetActive( true );
        // バトルマップ背景画像をロードする　ここまで--------------------------------


        // パーティ生成
        PartySetup();
        

        // バトルUI画像ロード　ここから-------------------------------------
        string[] uiResourceName = {
            "tex_btl_main_turn",                        //!< ターン
            "tex_btl_main_floor",                       //!< フロア
            "tex_btl_main_emblem",                      //!< エンブレム
            "tex_btl_main_skill_info_window",           //!< スキル名情報ウィンドウ
            "tex_btl_result_window",                    //!< バトルリザルトウィンドウ
            "tex_common_close_button",                  //!< クローズボタン
            "tex_dot",                                  //!< 黒フェード画像
            "tex_btl_ready",                            //!< REDY画像
            "tex_btl_win",                              //!< WIN画像
            "tex_btl_lose",                             //!< LOSE画像
            "tex_common_movie_rec",                     //!< 動画録画中マーク画像
            "tex_common_next_button",                   //!< ネクストボタン画像
        };

        // Parallel to uiResourceName and E_UI. Header items and the skill window use UiBack;
        // result and overlay images use UiFore, where order 40 (READY, WIN, LOSE) is below 50 (dim
        // overlay), which is below 100 (result window, buttons, recording mark). The dim overlay
        // therefore covers the win and lose banners but not the result window.
        string[] sortingLayerName = {
            "UiBack",   //!< ターン
            "UiBack",   //!< フロア
            "UiBack",   //!< エンブレム
            "UiBack",   //!< スキル名情報ウィンドウ
            "UiFore",   //!< バトルリザルトウィンドウ
            "UiFore",   //!< クローズボタン
            "UiFore",   //!< 黒フェード画像
            "UiFore",   //!< REDY画像
            "UiFore",   //!< WIN画像
            "UiFore",   //!< LOSE画像
            "UiFore",   //!< 動画録画中マーク画像
            "UiFore",   //!< ネクストボタン画像
        };
        int[] sortingOrder = {
            0,      //!< ターン
            0,      //!< フロア
            0,      //!< エンブレム
            0,      //!< スキル名情報ウィンドウ
            100,    //!< バトルリザルトウィンドウ
            100,    //!< クローズボタン
            50,     //!< 黒フェード画像
            40,     //!< REDY画像
            40,     //!< WIN画像
            40,     //!< LOSE画像
            100,    //!< 動画録画中マーク画像
            100,    //!< ネクストボタン画像
        };

        // Every UI sprite starts inactive with its layer and order set; individual states activate
        // and position them when needed.
        m_UI = new LibSprite[(int)E_UI.MAX];
        for (int i = 0; i < (int)E_UI.MAX; ++i) {
            // The dim overlay is cut from a fixed rect of the dot texture with a center pivot and
            // scaled by FadeBehaviour's chip scale, so it uses the explicit-rect constructor
            // instead of the plain one.
            if (i == (int)E_UI.TONE_DOWN) {
                Rect baseRect = new Rect(0, 0, FadeBehaviour.FADE_CHIP_BASE_SIZE.x, FadeBehaviour.FADE_CHIP_BASE_SIZE.y);
                m_UI[i] = new LibSprite( uiResourceName[i], baseRect, LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS, gameObject, "ui" + i );
                m_UI[i].SetScale( FadeBehaviour.FADE_CHIP_BASE_SCALE );
            } else {
                m_UI[i] = new LibSprite( uiResourceName[i], gameObject, "ui" + i );
            }
            m_UI[i].m_GameObject.SetActive( false );
            m_UI[i].SetSortingLayerName( sortingLayerName[i] );
            m_UI[i].SetSortingOrder( sortingOrder[i] );
        }
        uiResourceName = null;
        sortingLayerName = null;
        sortingOrder = null;
        // バトルUI画像ロード　ここまで-------------------------------------


        // 数字画像フォント生成 ここから------------------------------------
        LibFontDic.E_FONT_DIC_CTG[] fontDataNum = {
            LibFontDic.E_FONT_DIC_CTG.CMN_NO_01,    // ターン
            LibFontDic.E_FONT_DIC_CTG.CMN_NO_01,    // フロア
            LibFontDic.E_FONT_DIC_CTG.CMN_NO_04,    // リザルトする予定獲得コイン
            LibFontDic.E_FONT_DIC_CTG.CMN_NO_04,    // リザルトする予定スキルボーナスコイン
            LibFontDic.E_FONT_DIC_CTG.CMN_NO_05,    // リザルトする予定合計コイン数
        };
        // Glyph capacity per number font in E_NUM_FONT order: 6 for the turn (up to 999999), 4 for
        // the floor and 10 for each coin value, matching the width 10 used in SetBattleResultUI.
        int[] fontMaxNum = {
            6,  //!< ターン
            4,  //!< フロア
            10, //!< リザルトする予定獲得コイン
            10, //!< リザルトする予定スキルボーナスコイン
            10, //!< リザルトする予定合計コイン数
        };

        string[] sortLayerNum = {
            "UiBack",   //!< ターン
            "UiBack",   //!< フロア
            "UiFore",   //!< リザルトする予定獲得コイン
            "UiFore",   //!< リザルトする予定スキルボーナスコイン
            "UiFore",   //!< リザルトする予定合計コイン数
        };
        // Result numbers use order 110 in UiFore, above the result window at 100.
        int[] sortOrderNum = {
            0,  //!< ターン
            0,  //!< フロア
            110,//!< リザルトする予定獲得コイン
            110,//!< リザルトする予定スキルボーナスコイン
            110,//!< リザルトする予定合計コイン数
        };
        // One libFontDraw per E_NUM_FONT entry, named "num_0" to "num_4"; all four parallel arrays
        // above are read with the same i.
        m_NumFont = new libFontDraw[(int)E_NUM_FONT.MAX]; 
        for (int i = 0; i < (int)E_NUM_FONT.MAX; ++i) {
            m_NumFont[i] = new libFontDraw( "num_"+i, fontMaxNum[i], LibFontDic.GetFontDic(fontDataNum[i]), gameObject, false );
            m_NumFont[i].SetSortingLayerName( sortLayerNum[i] );
            m_NumFont[i].SetSortingOrder( sortOrderNum[i] );
            m_NumFont[i].SetMergin( LibFontDic.DEF_MERGIN[(int)fontDataNum[i]] );
            // Turn and floor are right-aligned and vertically centered against the anchors passed
            // in BattleCommonUIUpdate; the coin fonts get their alignment later, in
            // SetBattleResultUI.
            if( i == (int)E_NUM_FONT.TURN ||
                i == (int)E_NUM_FONT.FLOOR ) {
                // 右寄せ、上下中央寄せに変更
                m_NumFont[i].ALIGN = libFontDraw.E_ALIGN.RIGHT;
                m_NumFont[i].VALIGN = libFontDraw.E_VALIGN.MIDDLE;
            }
        }
        fontDataNum = null;
        fontMaxNum = null;
        sortLayerNum = null;
        sortOrderNum = null;
        // 数字画像フォント生成 ここまで------------------------------------
        
        
        // フォント生成　ここから----------------------------------------------
        m_Font = new libFontDraw[(int)E_FONT.MAX]; 
        for (int i = 0; i < m_Font.Length; ++i) {
            // Each text font holds up to 48 glyphs and is centered on its anchor; SetSkillInfo
            // writes the skill name into entry 0.
            m_Font[i] = new libFontDraw("font_"+i, 48, LibFontDic.GetFontDic(LibFontDic.E_FONT_DIC_CTG.FONT_32_0), gameObject, false);
            m_Font[i].SetSortingLayerName( "UiBack" );
            m_Font[i].ALIGN = libFontDraw.E_ALIGN.CENTER;
            m_Font[i].VALIGN = libFontDraw.E_VALIGN.MIDDLE;
            m_Font[i].SetMergin( LibFontDic.DEF_MERGIN[0] );
        }
        // フォント生成　ここまで----------------------------------------------
        
        
        m_SkillInfoCnt   = new int[2];
        // One counter and one state per side, two sides. State -1 means idle, 0 means waiting
        // before the fade-in and 1 means fading in; the banner block at the end of Update drives
        // them.
        m_SkillInfoState = new int[2];
        for( int ctg = 0 ; ctg < m_SkillInfoCnt.Length ; ++ctg ){
            m_SkillInfoCnt[ctg] = 0;
            m_SkillInfoState[ctg] = -1;
        }
        // BattleReady sets m_Turn to 1 and starts the fade-in, so it must run before the suspend
        // restore below, which overwrites m_Turn with the saved turn.
        BattleReady();


        // バトルBGMロード
        int randomSeed = 0;
        // Resume path: restore the BGM index, turn and seed that CalcSuspendInfo stored, redraw
        // the turn counter, then clear the suspend flag and JSON and save, so the same snapshot is
        // not restored again. A restored turn above 1 also makes FADE_IN_WAIT skip the ready
        // sequence.
        if ( GameData.I.IsFlag( GameData.E_FLAG.SUSPEND_BATTLE ) ) {
            var jsonInfo = (Dictionary<string,object>)Json.Deserialize( GameData.I.m_SuspendBattleInfo );
            m_PlayBgmNo = int.Parse( jsonInfo["bgmNo"].ToString() );
            m_Turn = int.Parse( jsonInfo["turn"].ToString() );
            randomSeed = int.Parse( jsonInfo["seed"].ToString() );
            BattleCommonUIUpdate();
            // 中断時のバトルフラグはここで消してしまう
            GameData.I.SetFlag( GameData.E_FLAG.SUSPEND_BATTLE, false );
            GameData.I.m_SuspendBattleInfo = null;
            GameManager.I.SaveGame();
            LibDebugLog.Log( "SuspendLoad" );
        } else {
            // Fresh battle: the track is drawn from UnityEngine.Random and the seed from a new
            // System.Random, which is a generator separate from UnityEngine.Random.
            m_PlayBgmNo = UnityEngine.Random.Range(0,BATTLE_BGM_LIST.Length);		
            System.Random rd = new System.Random();
            randomSeed = rd.Next();
        }
        LibDebugLog.Log("BgmNo : "+m_PlayBgmNo);
        LibResource.I.LoadFromResource( GameSound.GetBgmName(BATTLE_BGM_LIST[m_PlayBgmNo]) );
        // The two normal-battle tracks have a separate intro clip: both clips are loaded, and
        // PlayIntroCore receives the intro name and the main name. Other tracks are started
        // directly with Play. OnDestroy unloads the same pair.
        if ( BATTLE_BGM_LIST[m_PlayBgmNo] == E_BGM_ID.NORMAL_BATTLE_ZENHAN ) {
            LibResource.I.LoadFromResource( GameSound.GetBgmName(E_BGM_ID.NORMAL_BATTLE_ZENHAN_INTRO_ONLY) );
            LibBgmPlayer.I.PlayIntroCore( GameSound.GetBgmName(E_BGM_ID.NORMAL_BATTLE_ZENHAN_INTRO_ONLY), GameSound.GetBgmName(BATTLE_BGM_LIST[m_PlayBgmNo]), LibAudioUtility.BGM_VOLUME_RATE_MAX, true );
        } else if ( BATTLE_BGM_LIST[m_PlayBgmNo] == E_BGM_ID.NORMAL_BATTLE_KOUHAN ) {
            LibResource.I.LoadFromResource( GameSound.GetBgmName(E_BGM_ID.NORMAL_BATTLE_KOUHAN_INTRO_ONLY) );
            LibBgmPlayer.I.PlayIntroCore( GameSound.GetBgmName(E_BGM_ID.NORMAL_BATTLE_KOUHAN_INTRO_ONLY), GameSound.GetBgmName(BATTLE_BGM_LIST[m_PlayBgmNo]), LibAudioUtility.BGM_VOLUME_RATE_MAX, true );
        } else {
            LibBgmPlayer.Play( GameSound.GetBgmName(BATTLE_BGM_LIST[m_PlayBgmNo]), LibAudioUtility.BGM_VOLUME_RATE_MAX, true );
        }

        // ランダムシードの初期化
        UnityEngine.Random.seed = randomSeed;
        LibDebugLog.Log("seed : "+UnityEngine.Random.seed);
        CalcSuspendInfo();
    }
    
    /// <summary>デストロイ</summary>
    void OnDestroy() {
        // Leaving the scene discards any suspend snapshot and resets two GameManager battle
        // settings: the skill-forbidden flag to false and the turn limit to -1.
        GameData.I.SetFlag( GameData.E_FLAG.SUSPEND_BATTLE, false );
        GameData.I.m_SuspendBattleInfo = null;
        GameManager.I.m_bPlayerSkillForbidden = false;
        GameManager.I.m_BattleTurnLimited = -1;

        LibBgmPlayer.Stop();
        // The track, its intro clip and the map folder are unloaded by looking them up again
        // through m_PlayBgmNo and m_UseBattleMapNo, which keep the values Awake set.
        LibResource.I.UnLoadFromResource( GameSound.GetBgmName(BATTLE_BGM_LIST[m_PlayBgmNo]) );
        if ( BATTLE_BGM_LIST[m_PlayBgmNo] == E_BGM_ID.NORMAL_BATTLE_ZENHAN ) {
            LibResource.I.UnLoadFromResource( GameSound.GetBgmName(E_BGM_ID.NORMAL_BATTLE_ZENHAN_INTRO_ONLY) );
        } else if ( BATTLE_BGM_LIST[m_PlayBgmNo] == E_BGM_ID.NORMAL_BATTLE_KOUHAN ) {
            LibResource.I.UnLoadFromResource( GameSound.GetBgmName(E_BGM_ID.NORMAL_BATTLE_KOUHAN_INTRO_ONLY) );
        }
		LibResource.I.UnLoadFolderFromResource( MAP_NAME[m_UseBattleMapNo] );
        PartyDelete();
        m_SkillInfoCnt = null;
        m_SkillInfoState = null;
        m_BattleSpriteData = null;
        m_EffectAnimClip = null;

        s_instance = null;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }
    
    /// <summary>アプリバックグラウンド、フォアグラウンド時</summary>
    void OnApplicationPause( bool pauseStatus ) {
        // While the app is in the background the device may sleep as usual; sleep is blocked again
        // when the app returns.
        if( pauseStatus ) {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        } else {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    /// <summary>
    /// Builds the resume snapshot: turn, current Unity seed, state as an int, BGM and map numbers,
    /// plus whatever BattlePartyMng adds through the ref dictionary, serialized with MiniJSON into
    /// GameData.m_SuspendBattleInfo. Awake reads back mapNo, bgmNo, turn and seed. It runs at the
    /// end of Awake and at every turn end, after the new seed is applied.
    /// </summary>
    private void CalcSuspendInfo() {
        Dictionary<string,object> suspendInfos = new Dictionary<string,object>();
        suspendInfos.Add( "turn", m_Turn );
        suspendInfos.Add( "seed", UnityEngine.Random.seed );
        suspendInfos.Add( "state", (int)m_State );
        suspendInfos.Add( "bgmNo", m_PlayBgmNo );
        suspendInfos.Add( "mapNo", m_UseBattleMapNo );
        BattlePartyMng.I.CalcBattleSuspendPartyInfo( ref suspendInfos );
        GameData.I.m_SuspendBattleInfo = MiniJSON.Json.Serialize(suspendInfos);
    }
    
    /// <summary>パーティセットアップ</summary>
    private void PartySetup() {
        // Any previous parties are deleted first, so creation starts from none. partyInfo[0] is
        // requested with true and partyInfo[1] with false, and BattlePartyMng.Create receives
        // both.
        PartyDelete();
        var partyInfo = new Dictionary<string, object>[2];
        for( int side = 0 ; side < partyInfo.Length ; ++side ) {
            partyInfo[side] = GameManager.I.GetPartyJsonData( ( side == 0 ) );
        }
        BattlePartyMng.Create( gameObject, partyInfo );
    }
    /// <summary>パーティデリート</summary>
    private void PartyDelete() {
        BattlePartyMng.Delete();
    }
    
    /// <summary>バトルレディ</summary>
    private void BattleReady() {
        // Resets the turn loop: state FADE_IN_WAIT, a fade from opaque black to clear over
        // BATTLE_FADE_IN_TIME, turn 1, interval 0, no pending step back, and the header UI shown.
        m_State = E_STATE.FADE_IN_WAIT;
        FadeBehaviour.I.SetActive( true );
        FadeBehaviour.I.SetFade( new Color(0,0,0,1), new Color(0,0,0,0), BATTLE_FADE_IN_TIME );
        m_Turn = 1;
        m_Interval = 0;
        m_bShortBackRsv = false;
        SetBattleCommonUI( true );
    }
    /// <summary>アップデート処理</summary>
    void Update() {
        // Frame step for counters: 2 when m_BattleSpeed2 is set, else 1. READY,
        // ACTION_ATTACK_INTERVAK and the skill banner use it; RESULT_IN counts by 1 regardless.
        int speed = (m_BattleSpeed2) ? 2 : 1;
        switch( m_State ) {
        case E_STATE.FADE_IN_WAIT:
            if( FadeBehaviour.I.IsFadeEnd() ) {
                // BattleReady set the turn to 1 and this state is not entered again, so a turn
                // above 1 here means a restored suspend; such a battle goes straight to turn-start
                // skills or action calculation.
                if( m_Turn > 1 ) {
                    if( BattlePartyMng.I.IsCheckTimingUseSkill( SkillParam.E_TIMING.TURN_START ) ) {
                        m_State = E_STATE.TURN_START_USE_SKILL;
                    } else {
                        m_State = E_STATE.ACTION_CALC;
                    }
                } else {
                    // The first tutorial battle (step 2) shows a five-page continue dialog, built
                    // from title and info ids, before READY.
                    if(GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL)
                        && GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP)==2 ){
                        DialogBehaviour.ContinueDialogParam[] dParam = new DialogBehaviour.ContinueDialogParam[5];
                        dParam[0] = new DialogBehaviour.ContinueDialogParam();
                        dParam[0].titleId = 67;
                        dParam[0].infoId = 68;
                        dParam[1] = new DialogBehaviour.ContinueDialogParam();
                        dParam[1].titleId = 69;
                        dParam[1].infoId = 70;
                        dParam[2] = new DialogBehaviour.ContinueDialogParam();
                        dParam[2].titleId = 161;
                        dParam[2].infoId = 162;
                        dParam[3] = new DialogBehaviour.ContinueDialogParam();
                        dParam[3].titleId = 163;
                        dParam[3].infoId = 164;
                        dParam[4] = new DialogBehaviour.ContinueDialogParam();
                        dParam[4].titleId = 71;
                        dParam[4].infoId = 72;
                        DialogBehaviour.I.StartContinueDialog( dParam, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                        m_State = E_STATE.TUTORIAL_FIRST_BATTLE_00_READY_DIALOG;
                    }else{
                        m_State = E_STATE.READY;
                    }
                }
            }
            break;
        case E_STATE.READY:
            // At speed 1 the READY image appears when the counter equals 45 and is removed at 105,
            // 60 frames later. The first timing that applies is then chosen: fast battle-start
            // skills, else battle-start skills, else action calculation.
            m_Interval += speed;
            if( m_Interval == 45 ) {
                m_UI[(int)E_UI.READY_00].m_GameObject.SetActive( true );
                m_UI[(int)E_UI.READY_00].SetPos( new Vector3( 0, 0.3f, 0 ) );
            } else if( m_Interval >= 105 ) {
                m_UI[(int)E_UI.READY_00].m_GameObject.SetActive( false );
                if( BattlePartyMng.I.IsCheckTimingUseSkill( SkillParam.E_TIMING.FAST_BATTLE_START ) ) {
                    m_State = E_STATE.BATTLE_START_FAST_USE_SKILL;
                } else if( BattlePartyMng.I.IsCheckTimingUseSkill( SkillParam.E_TIMING.BATTLE_START ) ) {
                    m_State = E_STATE.BATTLE_START_USE_SKILL;
                } else {
                    m_State = E_STATE.ACTION_CALC;
                }
            }
            break;
        case E_STATE.BATTLE_START_FAST_USE_SKILL:
            // UseSkillExec is polled every frame and the state advances once it returns true;
            // after the fast skills, normal battle-start skills still run if any apply.
            if( BattlePartyMng.I.UseSkillExec( SkillParam.E_TIMING.FAST_BATTLE_START ) ) {
                if( BattlePartyMng.I.IsCheckTimingUseSkill( SkillParam.E_TIMING.BATTLE_START ) ) {
                    m_State = E_STATE.BATTLE_START_USE_SKILL;
                } else {
                    m_State = E_STATE.ACTION_CALC;
                }
            }
            break;
        case E_STATE.BATTLE_START_USE_SKILL:
            // Advances to action calculation once UseSkillExec reports the battle-start timing
            // finished.
            if( BattlePartyMng.I.UseSkillExec( SkillParam.E_TIMING.BATTLE_START ) ) {
                m_State = E_STATE.ACTION_CALC;
            }
            break;
        case E_STATE.TURN_START_USE_SKILL:
            // Turn-start skills are polled the same way before the turn's first action.
            if( BattlePartyMng.I.UseSkillExec( SkillParam.E_TIMING.TURN_START ) ) {
                m_State = E_STATE.ACTION_CALC;
            }
            break;

        case E_STATE.ACTION_CALC:
            // Clears the pending step back, then asks BattlePartyMng for the next action. On
            // success with bShortAhead, units step forward first (ACTION_SHORT_AHEAD) and a step
            // back is reserved for after the attack; on success without it they attack at once. On
            // failure a side with an empty front is pushed forward and ACTION_MOVE waits for
            // movement to finish and ends the turn.
            m_bShortBackRsv = false;
            bool bSuccessCalc = false;
            bool bShortAhead = false;
            bSuccessCalc = BattlePartyMng.I.PartyActionCalc( ref bShortAhead );
            if( bSuccessCalc ) {
                if( bShortAhead ) {
                    m_bShortBackRsv = true;
                    m_State = E_STATE.ACTION_SHORT_AHEAD;
                    libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.WALK), LibAudioUtility.SE_VOLUME_RATE_MAX*WALK_SE_K );
                } else {
                    m_State = E_STATE.ACTION_ATTACK;
                }
            } else {
                if( BattlePartyMng.I.IsFrontNotExist() ) {
                    BattlePartyMng.I.FrontNotExistGoAhead();
                }
                m_State = E_STATE.ACTION_MOVE;
                libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.WALK), LibAudioUtility.SE_VOLUME_RATE_MAX*WALK_SE_K );
            }
            break;
        case E_STATE.ACTION_ATTACK:
            bool bAtkExec = true;
            // PartyAttackExec is polled every frame; nothing else happens in this state until it
            // returns true, and then the battle-end check runs before any step back or interval.
            bAtkExec = BattlePartyMng.I.PartyAttackExec();
            if( bAtkExec ) {
                E_UNIT_SIDE winSide = E_UNIT_SIDE.MAX;
                // Battle end: reset touch and coin state, let the screen sleep and stop the BGM.
                // In matching battles the lose counter is decremented first; the win branch then
                // increments the win counter and the lose branch increments the lose counter
                // again, so a win nets lose −1 and win +1 while a loss leaves the lose counter
                // unchanged.
                if(BattlePartyMng.I.IsBattleEnd( ref winSide )){
                    m_bTouchStart = false;
                    m_TouchButtonNo = -1;
                    m_ResultGetCoin = 0;
                    m_ResultSkillBonus = 0;
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                    LibBgmPlayer.Stop();
                    // マッチングリザルト_送信分
                    if( GameData.I.IsFlag( GameData.E_FLAG.MATCHING_BATTLE ) ) {
                        int resultCnt = GameData.I.GetVal( GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT );
                        GameData.I.SetVal( GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT, resultCnt - 1 );
                    } else if( GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_BATTLE ) ) {
                        int resultCnt = GameData.I.GetVal( GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT );
                        GameData.I.SetVal( GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT, resultCnt - 1 );
                    }
                    
                    if( winSide == E_UNIT_SIDE.PLAYER ) {
                        m_bSuspendBtlEnable = false;
                        m_State = E_STATE.WIN_PLAYER;
                        m_UI[(int)E_UI.WIN_00].m_GameObject.SetActive(true);
                        m_UI[(int)E_UI.WIN_00].SetPos( new Vector3( 0, 0.3f, 0 ) );
                        E_BGM_ID outroBgm = E_BGM_ID.WIN_JINGLE;
                        // Coins come from the enemy party (index 1) and the bonus percentage from
                        // the player party (index 0).
                        m_ResultGetCoin = (ulong)BattlePartyMng.I.m_Party[1].GetResultCoin();
                        m_ResultSkillBonus = 0;
                        int skillBonus = BattlePartyMng.I.m_Party[0].GetResultCoinBonus();
                        // The bonus is the rounded difference after scaling by (100 + bonus)%.
                        // With 200 coins and a bonus of 15 the rate is 1.15, newCoin = (int)(200 ×
                        // 1.15 + 0.5) = 230, since the +0.5 absorbs a float product just under
                        // 230, so m_ResultSkillBonus is 30. A bonus of 0 or less leaves it 0.
                        if( 0 < skillBonus ){
                            float rate = (100+skillBonus)/100.0f;
                            int oldCoin = (int)m_ResultGetCoin;
                            int newCoin = (int)(oldCoin*rate+0.5f);
                            m_ResultSkillBonus = (ulong)(newCoin-(int)m_ResultGetCoin);
                        }

                        // コインゲット
                        GameData.I.AddMoney( m_ResultGetCoin + m_ResultSkillBonus, true );
                        // 通常バトル進ませる
                        if ( GameData.I.IsFlag(GameData.E_FLAG.NORMAL_BATTLE) ) {
                            // Progress moves only when the stage won is the current frontier
                            // stage; replaying an earlier stage changes nothing. Stage 50 plays
                            // the all-clear jingle, sets the all-clear flag, raises the technical
                            // floor to at least 1 and calls SetStageOpenFlag(1, true, false). Any
                            // other frontier stage advances m_CurrentNormalBattleStage and
                            // m_StageNo together and opens it, so winning frontier stage 12 makes
                            // 13 current.
                            if ( GameManager.I.m_StageNo == GameData.I.m_CurrentNormalBattleStage ) {
                                if ( GameManager.I.m_StageNo == 50 ) {
                                    outroBgm = E_BGM_ID.ALL_CLEAR_JINGLE;
                                    GameData.I.SetFlag(GameData.E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR,true);
                                    if( GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR) <= 1 ){
                                        GameData.I.SetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR,1);
                                    }
                                    GameData.I.SetStageOpenFlag( 1, true, false );
                                } else {
                                    GameData.I.m_CurrentNormalBattleStage++;
                                    GameManager.I.m_StageNo = GameData.I.m_CurrentNormalBattleStage;
                                    GameData.I.SetStageOpenFlag( GameData.I.m_CurrentNormalBattleStage, true, true);
                                }
                            }
                        } else if ( GameData.I.IsFlag(GameData.E_FLAG.TECHNICAL_BATTLE) ) {
                            // The floor advances only when the floor just fought equals the stored
                            // current floor: winning floor 7 at current 7 stores 8, selects 8 and
                            // opens it.
                            int currentFloor = GameData.I.GetVal(GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR);
                            if ( GameManager.I.m_TechnicalStageNo == currentFloor ) {
                                int nowFloor = currentFloor + 1;
                                GameData.I.SetVal( GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR, nowFloor );
                                GameManager.I.m_TechnicalStageNo = nowFloor;
                                GameData.I.SetStageOpenFlag( nowFloor , true, false );
                            }
                        } else if( GameData.I.IsFlag( GameData.E_FLAG.MATCHING_BATTLE ) ) {
                            int resultCnt = GameData.I.GetVal( GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT );
                            GameData.I.SetVal( GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT, resultCnt + 1 );
                        } else if( GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_BATTLE ) ) {
                            int resultCnt = GameData.I.GetVal( GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT );
                            GameData.I.SetVal( GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT, resultCnt + 1 );
                        }

                        // The first tutorial battle skips saving here; it saves when the result
                        // window is closed and the tutorial step becomes 3.
                        if(GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL)
                            && GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP)==2 ){
                            // セーブしない
                        }else{
                            GameManager.I.SaveGame();
                        }
                        // The jingle plays once (loop false): the all-clear jingle after stage 50,
                        // the win jingle otherwise.
                        LibBgmPlayer.Play( GameSound.GetBgmName(outroBgm), LibAudioUtility.BGM_VOLUME_RATE_MAX, false );
                    } else {
                        m_bSuspendBtlEnable = false;
                        m_State = E_STATE.WIN_ENEMY;
                        m_UI[(int)E_UI.LOSE_00].m_GameObject.SetActive(true);
                        m_UI[(int)E_UI.LOSE_00].SetPos( new Vector3( 0, 0.3f, 0 ) );
                        LibBgmPlayer.Play( GameSound.GetBgmName(E_BGM_ID.LOSE_JINGLE), LibAudioUtility.BGM_VOLUME_RATE_MAX, false );
                        // 負けた場合の処理----------------------
                        
                        // エリアバトル巻き戻し
                        if ( GameData.I.IsFlag(GameData.E_FLAG.NORMAL_BATTLE) ) {
                            // Losing a normal battle at the frontier drops the frontier back to
                            // the first stage of its block of ten (1, 11, 21, 31 or 41). Stages 1,
                            // 11, 21, 31 and 41 themselves never roll back, and stage 50 rolls
                            // back only while the all-clear flag is unset. Losing at frontier 27
                            // sets the current and selected stage to 21; losing at 50 before
                            // clearing it sets 41.
                            bool bDownInfo = false;
                            if ( GameManager.I.m_StageNo == GameData.I.m_CurrentNormalBattleStage ) {
                                if ( GameManager.I.m_StageNo == 50 ) {
                                    if ( !GameData.I.IsFlag(GameData.E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR) ) {
                                        bDownInfo = true;
                                    }
                                } else if( GameManager.I.m_StageNo != 1 &&
                                           GameManager.I.m_StageNo != 11 &&
                                           GameManager.I.m_StageNo != 21 &&
                                           GameManager.I.m_StageNo != 31 &&
                                           GameManager.I.m_StageNo != 41 ) {
                                    bDownInfo = true;
                                }
                            }
                            if( bDownInfo ) {
                                if( GameData.I.m_CurrentNormalBattleStage >= 41 ) {
                                    GameData.I.m_CurrentNormalBattleStage = 41;
                                } else if( GameData.I.m_CurrentNormalBattleStage >= 31 ) {
                                    GameData.I.m_CurrentNormalBattleStage = 31;
                                } else if( GameData.I.m_CurrentNormalBattleStage >= 21 ) {
                                    GameData.I.m_CurrentNormalBattleStage = 21;
                                } else if( GameData.I.m_CurrentNormalBattleStage >= 11 ) {
                                    GameData.I.m_CurrentNormalBattleStage = 11;
                                } else {
                                    GameData.I.m_CurrentNormalBattleStage = 1;
                                }
                                GameManager.I.m_StageNo = GameData.I.m_CurrentNormalBattleStage;
                                
                                // エリアダウンポップアップ表示処理
                                if( !GameData.I.IsFlag( GameData.E_FLAG.ALREADY_N_BTL_DOWN_INFO ) ) {
                                    GameData.I.SetFlag( GameData.E_FLAG.NOW_N_BTL_DOWN_INFO, true );
                                    GameData.I.SetFlag( GameData.E_FLAG.ALREADY_N_BTL_DOWN_INFO, true );
                                }
                            }
                        } else if( GameData.I.IsFlag( GameData.E_FLAG.MATCHING_BATTLE ) ) {
                            int resultCnt = GameData.I.GetVal( GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT );
                            GameData.I.SetVal( GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT, resultCnt + 1 );
                        } else if( GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_BATTLE ) ) {
                            int resultCnt = GameData.I.GetVal( GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT );
                            GameData.I.SetVal( GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT, resultCnt + 1 );
                        }

                        // Unlike the win branch, a loss is saved even in the tutorial.
                        GameManager.I.SaveGame();
                        // ---------------------------------------------
                    }
                } else if( m_bShortBackRsv ) {
                    // The attack finished without a winner. After a step forward every party steps
                    // back (ACTION_SHORT_BACK); otherwise the state waits INTERVAL frames before
                    // walking ahead. In both paths a side with an empty front is pushed forward.
                    m_State = E_STATE.ACTION_SHORT_BACK;
                    for( int line = 0 ; line < BattlePartyMng.I.m_Party.Length ; ++line ) {
                        BattlePartyMng.I.m_Party[line].GoShortBack();
                    }
                    if( BattlePartyMng.I.IsFrontNotExist() ) {
                        BattlePartyMng.I.FrontNotExistGoAhead();
                    }
                    libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.WALK), LibAudioUtility.SE_VOLUME_RATE_MAX*WALK_SE_K );
                } else {
                    m_State = E_STATE.ACTION_ATTACK_INTERVAK;
                    m_Interval = INTERVAL;
                    if( BattlePartyMng.I.IsFrontNotExist() ) {
                        BattlePartyMng.I.FrontNotExistGoAhead();
                        libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.WALK), LibAudioUtility.SE_VOLUME_RATE_MAX*WALK_SE_K );
                    }
                }
            }
            break;
        case E_STATE.ACTION_MOVE:
            // The turn ends when IsAllMoveEnd is true for every party: turn +1 and header redraw,
            // turn-end processing per party, a new seed from System.Random, and a fresh snapshot,
            // so a resume restarts at this turn boundary with this seed. Then come turn-start
            // skills if any apply, else the next action.
            bool bAllGoAheadEnd = true;
            for( int line = 0 ; line < BattlePartyMng.I.m_Party.Length ; ++line ) {
                if( BattlePartyMng.I.m_Party[line].IsAllMoveEnd() == false ) {
                    bAllGoAheadEnd = false;
                    break;
                }
            }
            if( bAllGoAheadEnd ) {
                m_Turn++;
                BattleCommonUIUpdate();
                // ターンエンド時の処理
                for ( int line = 0 ; line < BattlePartyMng.I.m_Party.Length ; ++line ) {
                    BattlePartyMng.I.m_Party[line].TurnEndUpdate();
                }

                // ランダムシードの初期化
                System.Random rd = new System.Random();
                UnityEngine.Random.seed = rd.Next();
                LibDebugLog.Log("seed : " + UnityEngine.Random.seed);
                CalcSuspendInfo();

                if(BattlePartyMng.I.IsCheckTimingUseSkill(SkillParam.E_TIMING.TURN_START)){
                    m_State = E_STATE.TURN_START_USE_SKILL;
                }else{
                    m_State = E_STATE.ACTION_CALC;
                }
            }
            break;
        case E_STATE.ACTION_ATTACK_INTERVAK:
            // With INTERVAL 0 and speed 1 the counter reaches −1 on the first frame, so every
            // party gets GoAhead at once and ACTION_MOVE waits for the walk to end.
            m_Interval -= speed;
            if (m_Interval <= 0) {
                m_State = E_STATE.ACTION_MOVE;
                for( int line = 0 ; line < BattlePartyMng.I.m_Party.Length ; ++line ) {
                    BattlePartyMng.I.m_Party[line].GoAhead();
                }
                libSEPlayer.Play( GameSound.GetSeName(E_SE_ID.WALK), LibAudioUtility.SE_VOLUME_RATE_MAX*WALK_SE_K );
            }
            break;
        case E_STATE.ACTION_SHORT_AHEAD:
            bool bAllMoveEnd = true;
            for( int line = 0 ; line < BattlePartyMng.I.m_Party.Length ; ++line ) {
                if( BattlePartyMng.I.m_Party[line].IsAllMoveEnd() == false ) {
                    bAllMoveEnd = false;
                    break;
                }
            }
            // After the step forward completes, PartyAttack starts the attack and ACTION_ATTACK
            // polls PartyAttackExec until it reports done.
            if (bAllMoveEnd) {
                m_State = E_STATE.ACTION_ATTACK;
                BattlePartyMng.I.PartyAttack();
            }
            break;
        case E_STATE.ACTION_SHORT_BACK:
            bool bAllMoved = true;
            for( int line = 0 ; line < BattlePartyMng.I.m_Party.Length ; ++line ) {
                if( BattlePartyMng.I.m_Party[line].IsAllMoveEnd() == false ) {
                    bAllMoved = false;
                    break;
                }
            }
            // After the step back, the state passes through the interval, zero frames here, before
            // walking ahead.
            if (bAllMoved) {
                m_State = E_STATE.ACTION_ATTACK_INTERVAK;
                m_Interval = INTERVAL/3;
            }
            break;
        case E_STATE.WIN_PLAYER:
        case E_STATE.WIN_ENEMY:
            // Dismissing needs a full tap: a touch start sets m_bTouchStart, and a later touch end
            // while it is set moves on. m_bTouchStart was cleared when the battle ended. A win
            // opens the result window, a loss in a matching battle starts the send loop, and any
            // other loss fades out to the menu.
            bool bPrevTouchStart = m_bTouchStart;
            if( !bPrevTouchStart && LibInput.I.IsTouchStart ) {
                m_bTouchStart = true;
            } else if( bPrevTouchStart && m_bTouchStart && LibInput.I.IstouchEnd ) {
                if( m_State == E_STATE.WIN_PLAYER ) {
                    m_State = E_STATE.RESULT_IN;
                    m_Interval = 0;
                    SetBattleResultUI();
                } else if( GameData.I.IsFlag( GameData.E_FLAG.MATCHING_BATTLE ) ||
                            GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_BATTLE ) ) {
                    // マッチングリザルト
                    MatchingResultConnectStart();
                } else {
                    BattleEndStart();
                }
            }
            break;
        case E_STATE.FADE_OUT_WAIT:
            // The scene change waits until the fade to black started by BattleEndStart is
            // complete.
            if( FadeBehaviour.I.IsFadeEnd() ) {
                GameManager.I.ChangeScene( "menu" );
            }
            break;

        case E_STATE.RESULT_IN:
            // Fades in the result window, close button and coin numbers over 10 frames, with the
            // dim overlay reaching only half alpha. m_Interval starts at 0 from the win branch, so
            // frames 1–9 use VelocityFloat and frame 10 sets alpha 1 and moves on, resetting touch
            // state for the close button; the first tutorial battle opens a two-page result dialog
            // first.
            m_Interval++;
            float alpha = 1;
            if( m_Interval >= 10 ) {
                m_State = E_STATE.RESULT_MAIN;
                m_bTouchStart = false;
                m_TouchButtonNo = -1;
                
                if(GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL)
                    && GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP)==2 ){
                    DialogBehaviour.ContinueDialogParam[] dParam = new DialogBehaviour.ContinueDialogParam[2];
                    dParam[0] = new DialogBehaviour.ContinueDialogParam();
                    dParam[0].titleId = 73;
                    dParam[0].infoId = 74;
                    dParam[1] = new DialogBehaviour.ContinueDialogParam();
                    dParam[1].titleId = 73;
                    dParam[1].infoId = 75;
                    DialogBehaviour.I.StartContinueDialog( dParam, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
                    m_State = E_STATE.TUTORIAL_FIRST_BATTLE_00_RESULT_DIALOG;
                }
            }else{
                alpha = libMath.VelocityFloat( 0, 1, m_Interval, 10 );
            }
            E_UI[] resultUI = new E_UI[] { E_UI.RESULT_WINDOW, E_UI.RESULT_CLOSE_BUTTON, E_UI.TONE_DOWN }; 
            for( int i = 0 ; i < resultUI.Length ; ++i ) {
                if( resultUI[i] == E_UI.TONE_DOWN ) {
                    m_UI[(int)resultUI[i]].SetAlpha( alpha / 2 );
                } else {
                    m_UI[(int)resultUI[i]].SetAlpha( alpha );
                }
            }
            m_NumFont[(int)E_NUM_FONT.RESULT_GET_COIN].SetAlpha( alpha );
            m_NumFont[(int)E_NUM_FONT.RESULT_SKILL_BOUNUS].SetAlpha( alpha );
            m_NumFont[(int)E_NUM_FONT.RESULT_TOTAL_COIN].SetAlpha( alpha );
            break;
        case E_STATE.RESULT_MAIN:
            // Only the close button is hit-tested. The button number is recorded when a touch
            // starts, and the close runs when the touch is released while SpriteCollider2dCheck
            // reports a hit.
            LibSprite[] colliders = new LibSprite[] {
                m_UI[(int)E_UI.RESULT_CLOSE_BUTTON]
            };
            bool bPrevResultTouchStart = m_bTouchStart;
            int currentTouchButtonNo = m_TouchButtonNo;
            bool hit = GameManager.SpriteCollider2dCheck( GameManager.I.CameraObject, colliders, ref m_bTouchStart, ref currentTouchButtonNo, true );
            if( !bPrevResultTouchStart && m_bTouchStart ) {
                m_TouchButtonNo = currentTouchButtonNo;
            } else if( bPrevResultTouchStart && !m_bTouchStart && hit ) {
                //  クローズボタン完了処理
                if( colliders[m_TouchButtonNo] == m_UI[(int)E_UI.RESULT_CLOSE_BUTTON] ) {
                    libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.CANCEL ), LibAudioUtility.SE_VOLUME_RATE_MAX );
                    // Matching battles send their pending results first; others fade out, and the
                    // first tutorial battle also moves its step to 3 and saves here.
                    if( GameData.I.IsFlag( GameData.E_FLAG.MATCHING_BATTLE ) ||
                        GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_BATTLE ) ) {
                            // マッチングリザルト
                            MatchingResultConnectStart();
                        } else {
                            BattleEndStart();
                            if(GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL)
                                && GameData.I.GetVal(GameData.E_VAL.TUTORIAL_STEP)==2 ){
                                GameData.I.SetVal(GameData.E_VAL.TUTORIAL_STEP,3);
                                GameManager.I.SaveGame();
                            }
                        }
                }
            }
            break;
        case E_STATE.MATCHING_RESULT_CONNECT_WAIT:
            switch( m_MatchingResultState ) {
            // Sends one pending result per request in a fixed priority: matching win, matching
            // lose, cost-matching win, cost-matching lose. When all four counters are 0 or less it
            // goes to END.
            case E_MATCHING_RESULT_STATE.HTTP_START:
                if( GameData.I.GetVal( GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT ) > 0 ) {
                    GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.WIN, null, 0, 0 );
                    m_MatchingResultState = E_MATCHING_RESULT_STATE.WAIT;
                } else if( GameData.I.GetVal( GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT ) > 0 ) {
                    GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.LOSE, null, 0, 0 );
                    m_MatchingResultState = E_MATCHING_RESULT_STATE.WAIT;
                } else if( GameData.I.GetVal( GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT ) > 0 ) {
                    GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.COST_MATCH_WIN, null, 0, 0 );
                    m_MatchingResultState = E_MATCHING_RESULT_STATE.WAIT;
                } else if( GameData.I.GetVal( GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT ) > 0 ) {
                    GameHttp.I.HttpAPI( GameHttp.E_HTTP_API.COST_MATCH_LOSE, null, 0, 0 );
                    m_MatchingResultState = E_MATCHING_RESULT_STATE.WAIT;
                } else {
                    m_MatchingResultState = E_MATCHING_RESULT_STATE.END;
                }
                break;
            case E_MATCHING_RESULT_STATE.WAIT:
                // Nothing happens while the request is in flight. On success the first counter
                // above zero, in the same priority order, is decremented and saved, and HTTP_START
                // picks the next, so win 1 and lose 2 take three round trips. On failure the
                // loading indicator is hidden and an error dialog opens, with the remaining counts
                // left as stored.
                if( !WWWWrapper.I.IsConnecting ){
                    if( WWWWrapper.I.IsWWWSuccess ){
                        // 通信成功
                        if( GameData.I.GetVal( GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT ) > 0 ) {
                            int resultCnt = GameData.I.GetVal( GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT );
                            GameData.I.SetVal( GameData.E_VAL.MATCHING_WIN_SEND_RSV_COUNT, resultCnt - 1 );
                        } else if( GameData.I.GetVal( GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT ) > 0 ) {
                            int resultCnt = GameData.I.GetVal( GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT );
                            GameData.I.SetVal( GameData.E_VAL.MATCHING_LOSE_SEND_RSV_COUNT, resultCnt - 1 );
                        } else if( GameData.I.GetVal( GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT ) > 0 ) {
                            int resultCnt = GameData.I.GetVal( GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT );
                            GameData.I.SetVal( GameData.E_VAL.COST_MATCHING_WIN_SEND_RSV_COUNT, resultCnt - 1 );
                        } else if( GameData.I.GetVal( GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT ) > 0 ) {
                            int resultCnt = GameData.I.GetVal( GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT );
                            GameData.I.SetVal( GameData.E_VAL.COST_MATCHING_LOSE_SEND_RSV_COUNT, resultCnt - 1 );
                        }
                        GameManager.I.SaveGame();
                        m_MatchingResultState = E_MATCHING_RESULT_STATE.HTTP_START;
                    } else {
                        // 通信失敗
                        NowLoadingBehaviour.I.Off();
                        DialogBehaviour.I.WWWErrorDialog();
                        m_State = E_STATE.MATCHING_RESULT_ERROR_DIALOG;
                    }
                }
                break;
            case E_MATCHING_RESULT_STATE.END:
                // BattleEndStart switches m_State to FADE_OUT_WAIT, so this branch is not run
                // again.
                NowLoadingBehaviour.I.Off();
                BattleEndStart();
                break;
            }
            break;
        case E_STATE.MATCHING_RESULT_ERROR_DIALOG:
            // Once the error dialog closes, the battle ends with the unsent counts still stored.
            if( !DialogBehaviour.I.IsDialog ){
                BattleEndStart();
            }
            break;
        
        // チュートリアル
        case E_STATE.TUTORIAL_FIRST_BATTLE_00_READY_DIALOG:
            // Tutorial dialogs hold the state machine until closed; the ready dialog then
            // continues to READY and the result dialog to RESULT_MAIN.
            if(!DialogBehaviour.I.IsDialog){
                m_State = E_STATE.READY;
            }
            break;
        case E_STATE.TUTORIAL_FIRST_BATTLE_00_RESULT_DIALOG:
            if(!DialogBehaviour.I.IsDialog){
                m_State = E_STATE.RESULT_MAIN;
            }
            break;
        }
        
        // Party updates run after the state machine on every frame and in every state, so movement
        // and effects progress while states only poll for completion; Update runs for all parties
        // before EffectUpdate.
        for( int line = 0 ; line < BattlePartyMng.I.m_Party.Length ; ++line ) {
            BattlePartyMng.I.m_Party[line].Update();
        }
        for( int line = 0 ; line < BattlePartyMng.I.m_Party.Length ; ++line ) {
            BattlePartyMng.I.m_Party[line].EffectUpdate();
        }
        // Skill-name banner timing per side: state 0 counts to 60 (30 frames at double speed) at
        // alpha 0, then state 1 fades the window and text in over 10 counts with SlowdownFloat,
        // ending at alpha 1 and state -1. Both sides drive the same window and the same font
        // entry.
        for( int ctg = 0 ; ctg < m_SkillInfoCnt.Length ; ++ctg ){
            if ( m_SkillInfoState[ctg] != -1 ) {
                switch( m_SkillInfoState[ctg] ) {
                case 0: // 表示まち
                    m_SkillInfoCnt[ctg] += speed;
                    if ( m_SkillInfoCnt[ctg] >= 60 ) {
                        m_SkillInfoState[ctg] = 1;
                        m_SkillInfoCnt[ctg] = 0;
                    }
                    break;
                case 1:
                    float alpha = 0;
                    m_SkillInfoCnt[ctg] += speed;
                    if ( m_SkillInfoCnt[ctg] >= 10 ) {
                        m_SkillInfoState[ctg] = -1;
                        alpha = 1;
                    } else {
                        alpha = libMath.SlowdownFloat( 0, 1, m_SkillInfoCnt[ctg], 10 );
                    }
                    m_UI[(int)E_UI.SKILL_INFO_WINDOW].SetAlpha( alpha );
                    m_Font[(int)E_FONT.SKILL_INFO_FONT_00].SetAlpha( alpha );
                    break;
                }
            }
        }
    }
    /// <summary>バトルUI表示切替</summary>
    private void SetBattleCommonUI( bool bEnable ) {
        // Header items: turn, floor and emblem at fixed positions. The floor label is hidden in
        // matching battles, which also get no floor number because BattleCommonUIUpdate draws it
        // only for normal and technical battles.
        E_UI[] uiType = { E_UI.TURN, E_UI.FLOOR, E_UI.EMBLEM };
        if( bEnable ) {
            Vector3[] uiPos = { new Vector3( 2.88f, 2.83f, 0 ), new Vector3( -0.84f, 2.83f, 0 ), new Vector3( 0.0f, 2.87f, 0 ) };
            for( int cnt = 0 ; cnt < uiType.Length ; ++cnt ) {
                if( uiType[cnt] == E_UI.FLOOR 
                    && ( GameData.I.IsFlag( GameData.E_FLAG.MATCHING_BATTLE )
                          || GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_BATTLE ) ) ) {
                    m_UI[(int)uiType[cnt]].m_GameObject.SetActive( false );
                } else {
                    m_UI[(int)uiType[cnt]].m_GameObject.SetActive( true );
                    m_UI[(int)uiType[cnt]].SetPos( uiPos[cnt] );
                }
            }
            // The old number text is released before BattleCommonUIUpdate draws it again.
            m_NumFont[(int)E_NUM_FONT.TURN].ReleaseText();
            m_NumFont[(int)E_NUM_FONT.FLOOR].ReleaseText();
            BattleCommonUIUpdate();
        } else {
            for( int cnt = 0 ; cnt < uiType.Length ; ++cnt ) {
                m_UI[(int)uiType[cnt]].m_GameObject.SetActive( false );
            }
            m_NumFont[(int)E_NUM_FONT.TURN].ReleaseText();
            m_NumFont[(int)E_NUM_FONT.FLOOR].ReleaseText();
        }
    }
    /// <summary>バトル共通UI更新</summary>
    private void BattleCommonUIUpdate() {
        // The turn is clamped to 0–999999 and passed to Number.ConvString with width 6; the floor
        // is clamped to 0–99 with width 2, so stage 123 would show 99. The floor comes from
        // m_StageNo in normal battles and from m_TechnicalStageNo in technical ones.
        int dispTurn = m_Turn;
        dispTurn = libMath.Clamp( dispTurn, 0, TURN_DISP_MAX );
        m_NumFont[(int)E_NUM_FONT.TURN].SetText( Number.ConvString(dispTurn,false,6,true,new Color( 255f, 255f, 255f, 128f )),
                                                                new Vector2( +2.07f, 2.88f ), LibSprite.CalcColByteToFloat( 255, 255, 255, 255 ),
                                                                new Vector2( 1.0f, 1.0f ) );
        int dispFloor = -1;
        if( GameData.I.IsFlag( GameData.E_FLAG.NORMAL_BATTLE ) ) {
            dispFloor = GameManager.I.m_StageNo;
        } else if( GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE ) ) {
            dispFloor = GameManager.I.m_TechnicalStageNo;
        }
        if ( dispFloor != -1 ) {
            dispFloor = libMath.Clamp( dispFloor, 0, FLOOR_DISP_MAX );
            m_NumFont[(int)E_NUM_FONT.FLOOR].SetText( Number.ConvString(dispFloor,false,2,true,new Color( 255f, 255f, 255f, 128f )),
                                                           new Vector2( -1.65f, 2.88f ), LibSprite.CalcColByteToFloat( 255, 255, 255, 255 ),
                                                           new Vector2( 1.0f, 1.0f ) );
        }
    }

    /// <summary>バトル結果UI更新</summary>
    private void SetBattleResultUI() {
        // Activates the result window, close button and dim overlay at alpha 0, giving the overlay
        // a black color; RESULT_IN fades them in.
        E_UI[] resultUI = new E_UI[] { E_UI.RESULT_WINDOW, E_UI.RESULT_CLOSE_BUTTON, E_UI.TONE_DOWN };
        Vector3[] resultPos = { new Vector3( 0.0f, 0.0f, 0.0f ), new Vector3( 0.0f, -2.61f, 0.0f ), new Vector3( 0.0f, 0.0f, 0.0f ) };
        for( int cnt = 0 ; cnt < resultUI.Length ; ++cnt ) {
            m_UI[((int)resultUI[cnt])].m_GameObject.SetActive( true );
            m_UI[((int)resultUI[cnt])].SetAlpha( 0 );
            m_UI[((int)resultUI[cnt])].SetPos( resultPos[cnt] );
            if( resultUI[cnt] == E_UI.TONE_DOWN ) {
                m_UI[((int)resultUI[cnt])].SetColor( LibSprite.CalcColByteToFloat( 0, 0, 0, 0 ) );
            }
        }
        // Coin values are right-aligned near x 1.63 and start with color alpha 0 so RESULT_IN can
        // fade them in. The total is m_ResultGetCoin + m_ResultSkillBonus, the same sum added to
        // the money in ACTION_ATTACK.
        m_NumFont[(int)E_NUM_FONT.RESULT_GET_COIN].ALIGN = libFontDraw.E_ALIGN.RIGHT;
        m_NumFont[(int)E_NUM_FONT.RESULT_GET_COIN].SetText( Number.ConvStringULong( m_ResultGetCoin, true, 10, false, new Color( 255f, 255f, 255f, 128f ) ),
                                                                new Vector2( +1.63f, 0.22f ), LibSprite.CalcColByteToFloat(255,255,255,0)   ,
                                                                new Vector2( 1.0f, 1.0f ) );
        m_NumFont[(int)E_NUM_FONT.RESULT_SKILL_BOUNUS].ALIGN = libFontDraw.E_ALIGN.RIGHT;
        m_NumFont[(int)E_NUM_FONT.RESULT_SKILL_BOUNUS].SetText( Number.ConvStringULong( m_ResultSkillBonus, true, 10, false, new Color( 255f, 255f, 255f, 128f ) ),
                                                                new Vector2( +1.63f, -0.1f ), LibSprite.CalcColByteToFloat(255,255,255,0),
                                                                new Vector2( 1.0f, 1.0f ) );
        m_NumFont[(int)E_NUM_FONT.RESULT_TOTAL_COIN].ALIGN = libFontDraw.E_ALIGN.RIGHT;
        m_NumFont[(int)E_NUM_FONT.RESULT_TOTAL_COIN].SetText( Number.ConvStringULong( m_ResultGetCoin+m_ResultSkillBonus, true, 10, false, new Color( 255f, 255f, 255f, 128f ) ),
                                                                new Vector2( +1.64f, -0.65f ), LibSprite.CalcColByteToFloat(255,255,255,0),
                                                                new Vector2( 1.0f, 1.0f ) );
    }
    
    /// <summary>スキル発動時表示</summary>
    public void SetSkillInfo( E_UNIT_SIDE side, ref SkillParam skillParam ) {
		// A null skill shows nothing. side must cast to 0 or 1, the length of the banner arrays.
		// Setting state 0 restarts the banner delay even if one is running, and the window and
		// text start at alpha 0 until Update's banner block fades them in.
		if( skillParam == null ){
            return;
        }
		string skillName = skillParam.Name;
        m_SkillInfoCnt[(int)side] = 0;
        m_SkillInfoState[(int)side] = 0;
        m_UI[(int)E_UI.SKILL_INFO_WINDOW].SetPos( new Vector3( 0.0f, -2.58f, 0.0f ) );
        m_UI[(int)E_UI.SKILL_INFO_WINDOW].m_GameObject.SetActive( true );
        m_UI[(int)E_UI.SKILL_INFO_WINDOW].SetAlpha(0f);
        m_Font[(int)E_FONT.SKILL_INFO_FONT_00].SetText( skillName, new Vector2( 0.0f, -2.58f ) );
        m_Font[(int)E_FONT.SKILL_INFO_FONT_00].SetSortingOrder( 1 );
        m_Font[(int)E_FONT.SKILL_INFO_FONT_00].SetAlpha( 0f );
    }
    /// <summary>スキル発動表示クリア</summary>
    public void ClrSkillInfo( E_UNIT_SIDE side ) {
        // side is not used: the shared window is hidden and the text released whichever side is
        // passed. A banner timer still running keeps setting alpha on the hidden window.
        m_UI[(int)E_UI.SKILL_INFO_WINDOW].m_GameObject.SetActive( false );
        m_Font[(int)E_FONT.SKILL_INFO_FONT_00].ReleaseText();
    }
    
    /// <summary>バトル終了開始</summary>
    private void BattleEndStart() {
        // Fades from clear to black over the same 30 frames as the opening fade; FADE_OUT_WAIT
        // then changes to the menu scene.
        m_State = E_STATE.FADE_OUT_WAIT;
        FadeBehaviour.I.SetActive( true );
        FadeBehaviour.I.SetFade( new Color(0,0,0,0), new Color(0,0,0,1), BATTLE_FADE_IN_TIME );
    }
    
    /// <summary>マッチングリザルト通信開始</summary>
    private void MatchingResultConnectStart() {
        // Enters the send loop, hides the close button so it cannot be pressed again and shows the
        // connecting indicator; HTTP_START sends the first pending result on the next Update.
        m_State = E_STATE.MATCHING_RESULT_CONNECT_WAIT;
        m_MatchingResultState = E_MATCHING_RESULT_STATE.HTTP_START;
        m_UI[((int)E_UI.RESULT_CLOSE_BUTTON)].m_GameObject.SetActive( false );
        NowLoadingBehaviour.I.SetMode( NowLoadingBehaviour.E_MODE.CONNECTIONG );
    }
}
