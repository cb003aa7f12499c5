/*
 * Holds one skill definition, built either from one JSON record of the skill table or by copying
 * an entry already loaded into ParamManager. Besides the stored fields and six numeric values, it
 * declares the code tables for target, range, timing, duration, effect kind and value kind.
 * CalcSkillTgtString turns the target and range codes into display text by indexing two string
 * arrays with those codes.
 */
using System.Collections.Generic;

public class SkillParam
{
	/// <summary>
	/// Display prefixes indexed by E_TGT, so the order must follow that enum: SELF is 0 through
	/// SQUARE at 4.
	/// </summary>
	public readonly static string[] SKILL_TGT_STR = {
		"自身",
		"味方パーティ：",
		"敵パーティ：",
		"全体：",
		"マス"
	};
	
	/// <summary>
	/// Display texts indexed by E_RANGE, 33 entries for NONE (0) through LONG_OTHER_RANDOM (32).
	/// NONE, MAN, WOMAN and ATTACK_TGT map to empty strings, so those ranges add no text to the
	/// target prefix. Adding a range member means adding a string at the same position.
	/// </summary>
	public readonly static string[] SKILL_RANGE_STR = {
		"",
		"自身とその左右のユニット",
		"自身とその前後のユニット",
		"全員",
		"近距離ユニット",
		"中距離ユニット",
		"遠距離ユニット",
		"自身の正面に存在する敵ユニット",
		"自身の直線上に存在する敵ユニット",
		"",
		"",
		"前列のユニット",
		"後列のユニット",
		"自身と同じ列のユニット",
		"自身と異なる列のユニット",
		"",
		"自身と同じ攻撃タイプのユニット",
		"自身と異なる攻撃タイプのユニット",
		"自身と同じレアリティのユニット",
		"自身よりも高いレアリティのユニット",
		"自身よりも低いレアリティのユニット",
		"赤属性のユニット",
		"緑属性のユニット",
		"青属性のユニット",
		"前列攻撃型のユニット",
		"後列攻撃型のユニット",
		"ランダムで選出",
		"近距離ユニットからランダムで選出",
		"中距離ユニットからランダムで選出",
		"遠距離ユニットからランダムで選出",
		"近距離ユニット以外からランダムで選出",
		"中距離ユニット以外からランダムで選出",
		"遠距離ユニット以外からランダムで選出"
	};

	/// <summary>
	/// Number of per-skill values; the JSON keys val_1 to val_6 fill slots 0 to 5.
	/// </summary>
	public readonly static int SKILL_VAL_MAX = 6;

	/// <summary>
	/// The numeric values come straight from the "range" field and also index SKILL_RANGE_STR.
	/// </summary>
	public enum E_RANGE
	{
		NONE 						=	0		,/*	指定なし					*/
		ADJOIN_LR					,			/*	左右隣接					*/
		ADJOIN_FB					,			/*	前後隣接					*/
		ALL							,			/*	全体									*/
		NEAR_UNIT					,			/*	近距離ユニット				*/
		MIDDLE_UNIT					,			/*	中距離ユニット				*/
		LONG_UNIT					,			/*	遠距離ユニット				*/
		MY_FRONT					,			/*	自身の正面					*/
		MY_STRAIGHT_LINE			,			/*	自身の直線					*/
		MAN							,			/*	男性						*/
		WOMAN						,			/*	女性						*/
		FRONT_LINE					,			/*	前列						*/
		BACK_LINE					,			/*	後列						*/
		MY_EQUAL_LINE				,			/*	自身と同じ列				*/
		MY_OTHER_LINE				,			/*	同じ立ち位置でないユニット	*/
		ATTACK_TGT					,			/*	攻撃局所タイプ				*/
		MY_EQUAL_UNIT_CTG			,			/*	自身と同じ攻撃タイプユニット											*/
		MY_OTHER_UNIT_CTG			,			/*	自身と攻撃タイプが異なるタイプユニット									*/
		MY_EQUAL_RARE				,			/*	自身と同じレアリティユニット											*/
		MY_UP_RARE					,			/*	自身のレアリティよりも高いレアリティユニット							*/
		MY_DOWN_RARE				,			/*	自身のレアリティよりも低いレアリティユニット							*/
		ATTR_0						,			/*	赤属性																	*/
		ATTR_1						,			/*	緑属性																	*/
		ATTR_2						,			/*	青属性																	*/
		TARGET_FRONT_UNIT			,			/*	前列																	*/
		TARGET_BACK_UNIT			,			/*	後列																	*/
		RANDOM						,			/*	ランダム																*/
		NEAR_UNIT_RANDOM			,			/*	近距離からランダム														*/
		MIDDLE_UNIT_RANDOM			,			/*	中距離からランダム														*/
		LONG_UNIT_RANDOM			,			/*	遠距離からランダム														*/
		NEAR_OTHER_RANDOM			,			/*	近距離以外からランダム													*/
		MIDDLE_OTHER_RANDOM			,			/*	中距離以外からランダム													*/
		LONG_OTHER_RANDOM			,			/*	遠距離以外からランダム													*/
		MAX							,
	}

	/// <summary>
	/// ALL covers both parties; the numeric values come from the "tgt" field and index
	/// SKILL_TGT_STR.
	/// </summary>
	public enum E_TGT
	{
		SELF		=	0,	/*	自身								*/
		MY_PARTY,			/*	味方パーティ						*/
		ENEMY_PARTY,		/*	敵パーティ							*/
		ALL,				/*	全て（味方パーティ＋敵パーティ）	*/
		SQUARE,				/*	マス								*/
		MAX,
	}

	public enum E_TIME_CTG
	{
		NUM_TURN		=	0,	/*	継続ターン数	*/
		EVER,					/*	効果永続		*/
		FORE_FRONT,				/*	直前立ち位置	*/
	}
	
	/// <summary>
	/// Read from the "timing" field; TimingOpt is stored alongside it as a separate integer.
	/// </summary>
	public enum E_TIMING
	{
		BATTLE_START	=	0,	/*	戦闘開始時		*/
		TURN_END,				/*	ターン終了時					*/
		TURN_START,				/*	ターン開始時					*/
		ODD_TURN_START,			/*	奇数Ｔターン開始時				*/
		EVEN_TURN_START,		/*	偶数Ｔターン開始時				*/
		APPOINT_TURN_START,		/*	指定Ｔターン開始時				*/
		APPOINT_TURN_END,		/*	指定Ｔターン終了時				*/
		FORE_FRONT_TURN_START,	/*	直前立ち位置になったターン開始時	*/
		FAST_BATTLE_START,		/*	戦闘開始時（先制時）				*/
		RESULT,					/*	戦闘結果時							*/
		MAX,
	}
	
	// 登録済みスキルからコピー
	public SkillParam(int id)
	{
		SkillParam src = ParamManager.I.GetSkillParam(id);
		if(src != null){
			Id = src.Id;
			Name = src.Name;
			Info = src.Info;
			EffBaseId = src.EffBaseId;
			Timing = src.Timing;
			TimingOpt = src.TimingOpt;
			Tgt = src.Tgt;
			Range = src.Range;
			TimeCtg = src.TimeCtg;
			ValidityTime = src.ValidityTime;
			// Val was already allocated by its field initializer, so the values are copied into
			// this instance's own array and not shared with the source.
			for(int i=0;i<SKILL_VAL_MAX;i++){
				Val[i] = src.GetVal(i);
			}
			BaseSkillLv = src.BaseSkillLv;
			MaxSkillLv = src.MaxSkillLv;
			SkillRate = src.SkillRate;
			SkillRateUp = src.SkillRateUp;
		}
	}
	
	// JSONデータから作成
	public SkillParam(Dictionary<string,object> dic)
	{
		// Each number goes through ToString and int.Parse, so it is read the same way whether the
		// JSON held it as a number or as a string. A missing key throws KeyNotFoundException, and
		// text that is not an integer, such as "1.5", throws FormatException.
		Id = int.Parse(dic["id"].ToString());
		Name = (string)dic["name"];
		Info = (string)dic["info_1"];
		// The enum casts do not check that the integer names a defined member, so an unlisted code
		// is stored as is.
		EffBaseId = (E_EFF_BASE_ID)int.Parse(dic["eff_base_id"].ToString());
		Timing = (E_TIMING)int.Parse(dic["timing"].ToString());
		TimingOpt = int.Parse(dic["timing_opt"].ToString());
		Tgt = (E_TGT)int.Parse(dic["tgt"].ToString());
		Range = (E_RANGE)int.Parse(dic["range"].ToString());
		TimeCtg = (E_TIME_CTG)int.Parse(dic["time_ctg"].ToString());
		ValidityTime = int.Parse(dic["time"].ToString());
		for(int i=0;i<SKILL_VAL_MAX;i++){
			// Slot i reads key "val_" + (i+1); for example, slot 0 reads val_1 and slot 5 reads
			// val_6.
			Val[i] = int.Parse(dic["val_" + (i+1)].ToString());
		}
		BaseSkillLv = int.Parse(dic["skill_lv"].ToString());
		MaxSkillLv = int.Parse(dic["max_skill_lv"].ToString());
		SkillRate = int.Parse(dic["skill_rate"].ToString());
		SkillRateUp = int.Parse(dic["skill_rate_up"].ToString());
	}
	
	public int Id
	{
		get;
		private set;
	}
	
	public string Name
	{
		get;
		private set;
	}
	
	public string Info
	{
		get;
		private set;
	}
	
	public E_EFF_BASE_ID EffBaseId
	{
		get;
		private set;
	}
	
	public E_TIMING Timing
	{
		get;
		private set;
	}
	
	public int TimingOpt
	{
		get;
		private set;
	}
	
	public E_TGT Tgt
	{
		get;
		private set;
	}
	
	public E_RANGE Range
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Exposed only through GetVal, which bounds-checks the index.
	/// </summary>
	private int[] Val = new int[SKILL_VAL_MAX];
	
	public int GetVal(int no)
	{
		// Any index outside 0..5 returns -1 instead of throwing.
		if(no < 0 || no >= SKILL_VAL_MAX){
			return -1;
		}else return Val[no];
	}
	
	public E_TIME_CTG TimeCtg
	{
		get;
		private set;
	}
	
	public int ValidityTime
	{
		get;
		private set;
	}
	
	public int BaseSkillLv
	{
		get;
		private set;
	}
	
	public int MaxSkillLv
	{
		get;
		private set;
	}
	
	public int SkillRate
	{
		get;
		private set;
	}
	
	public int SkillRateUp
	{
		get;
		private set;
	}
	
	// 対象の表示文字列を作成
	public string CalcSkillTgtString()
	{
		string tgtStr;
		// A self-target shows only its prefix, because SKILL_TGT_STR[0] is complete on its own.
		if(Tgt == E_TGT.SELF){
			tgtStr = SKILL_TGT_STR[(int)Tgt];
		}else{
			// Other targets join the prefix and the range text. For example, Tgt MY_PARTY (1) with
			// Range ALL (3) gives SKILL_TGT_STR[1] + SKILL_RANGE_STR[3], while Range NONE leaves
			// only the prefix. A code outside either array throws IndexOutOfRangeException.
			tgtStr = SKILL_TGT_STR[(int)Tgt] + SKILL_RANGE_STR[(int)Range];
		}
		return tgtStr;
	}
	
	/// <summary>
	/// Numbered implicitly from BUFF_00 = 0 in declaration order and cast from the "eff_base_id"
	/// field, so reordering members changes which effect each stored number means.
	/// </summary>
	public enum E_EFF_BASE_ID
	{
		BUFF_00						,
		DEBUFF_00					,
		BUFF_DEBUFF_00				,
		CRITICAL_BUFF_00			,
		CRITICAL_DEBUFF_00			,
		DAMAGE_REDUCTION_00			,
		BUFF_01						,
		DEBUFF_01					,
		LIFE_BUFF_00				,
		LIFE_DEBUFF_00				,
		DEF_BREAK_00				,
		SELF_DEBUFF_PARTY_BUFF		,
		HEAL_00						,
		ADD_HEAL_00					,
		ADD_REBIRTH_00				,
		CONDITION_00				,
		CONDITION_BUFF_00			,
		CONDITION_DEBUFF_00			,
		UNIT_NUM_BUFF_00			,
		ENEMY_DEAD_BUFF_00			,
		PARTY_DEAD_BUFF_00			,
		ADD_ATTACK_HEAL_00			,
		PIERCING_UP_00				,
		TURN_BUFF_00				,
		ADD_DEATH_00				,
		ADD_ATTR_00					,
		RECEIVE_DAMAGE_BUFF_00		,
		ATTACK_FREQUENCY			,
		ATTACK_COUNT_00				,
		BUFF_OR_DEBUFF_00			,
		FORBIDDEN_SKILL_00			,
		FULFILL_BUFF_00				,
		FIX_CONDITION_00			,
		ADD_STEALTH_00				,
		DISTANCE_SEND_DAMAGE		,
		TGT_BUFF_00					,
		TGT_DEBUFF_00				,
		DAMAGE_REDUCTION_DELAY_DEBUFF		,
		PROVOKE_00							,
		TGT_PROTECT_00						,
		HEAL_SUPPORT_00						,
		ADD_SLIP_DAMAGE_00					,
		ADD_ATTACK_FORBIDDEN_00				,
		RESULT_MONEY_UP						,
		BUFF_TGT_DEBUFF_00					,
		CONDITION_FULFILL_00				,
		RANDOM_BUFF_00						,
		RANDOM_DEBUFF_00					,
		RANDOM_SKILL_00						,
		BUFF_02						,
		DEBUFF_02					,
		FULFILL_REDUCTION_00		,
		FULFILL_HEAL_00				,
		FULFILL_ADD_HEAL_00			,
		FULFILL_DEF_BREAK_00		,
		FULFILL_ADD_ATTACK_HEAL_00	,
		FULFILL_TGT_PROTECT_00		,
		FULFILL_DEBUFF_00			,
		MAX,
	}
	
	/// <summary>
	/// NONE is -1 and LIFE starts the explicit numbering at 0; each later member counts up by one
	/// in declaration order, so inserting a member shifts every value after it.
	/// </summary>
	public enum E_VAL
	{
		NONE					= -1,	/*	値なし			*/
		LIFE					= 0,	/*	ライフ			*/
		ATK,							/*	攻撃力			*/
		DEF,							/*	防御力			*/
		IMMEDIATE_DATA,					/*	即値			*/
		RATE,
		ONECE,							/*	一度のみ										*/
		TRUN,							/*	ターン間									*/
		NUM_TURN,						/*	num_turn所属ターン								*/
		EQUAL,							/*	値同じ											*/
		UP,								/*	値のアップ										*/
		DOWN,							/*	値のダウン										*/
		EVER,							/*	効果永続										*/
		NUM_COUNT,						/*	指定回数中１回									*/
		CONDITION_PERFECT,				/*	状態がPERFECT									*/
		CONDITION_FINE,					/*	状態がFINE										*/
		CONDITION_NORMAL,				/*	状態がNORMAL									*/
		CONDITION_BAD,					/*	状態がBAD										*/
		CONDITION_MORE_BAD,				/*	状態がMORE_BAD									*/
		NEAR_UNIT,						/*	近距離の場合									*/
		MIDDLE_UNIT,					/*	中距離の場合									*/
		LONG_UNIT,						/*	遠距離の場合									*/
		EVERY_ONE,						/*	相性ステ									*/
		UNIFORMLY,						/*	均一ステ									*/
		DAMAGE_RATE,					/*	ダメージ倍率									*/
		CRITICAL_DAMAGE,				/*	クリティカルダメージ							*/
		ENEMY_DEATH,					/*	敵ユニットの死亡数								*/
		ENEMY_DAMAGE,					/*	敵ユニットが受けたダメージ						*/
		NOT_PIERCING,					/*	貫通が発生しないもの							*/
		ATTR_0,							/*	0属性											*/
		ATTR_1,							/*	1属性											*/
		ATTR_2,							/*	2属性											*/
		WIN_ATTR,						/*	勝ち属性										*/
		LOSE_ATTR,						/*	負け属性										*/
		ALL_ATTR,						/*	全属性											*/
		CRITICAL_RATE,					/*	クリティカル発生率								*/
		CRITICAL_DAMAGE_RATE,			/*	クリティカルダメージ[％]						*/
		FRONT,							/*	前列											*/
		BACK,							/*	後列											*/
		RECEIVE_DAMAGE,					/*	受けたダメージ									*/
		SEND_DAMAGE,					/*	与えたダメージ									*/
		BACK_EXIST_UNIT,				/*	自身の後列にユニットが存在する					*/
		THREE_KINGDOMS,					/*	三国志レア										*/
		JOURNEY_TO_THE_WEST,			/*	西遊記レア										*/
		EQUAL_LINE_NOT_EXIST,			/*	自身と同じ列にユニットが存在しない				*/
		LINE_THREE_ATTR,				/*	自身の列に存在する仲間が３属性					*/
		ALL_EQUAL_ATTR,					/*	全ての仲間が同じ属性							*/
		EQUAL_SKILL_EXIST,				/*	同じ効果指定のスキルが存在する					*/
		LIFE_1_DIGIT_7,					/*	ライフの1桁目が7								*/
		SEND_FIRST_ATTACK,				/*	先制攻撃を行った場合							*/
		RECEIVE_FIRST_ATTACK,			/*	先制攻撃を受けた場合							*/
		NOT_RECEIVE_DAMAGE,				/*	ダメージを受けなかった場合						*/
		MY_UP_RARE,						/*	自身のレア度よりも高い							*/
		MY_DOWN_RARE,					/*	自身のレア度よりも低い							*/
		TO_SURVIVE,						/*	生存した場合									*/
		NINJA_PARTY,					/*	忍者系統パーティ								*/
		THIEF_PARTY,					/*	盗賊系統パーティ								*/
		FROG_PARTY,						/*	蛙系統パーティ									*/
		ONE_PARTY,						/*	ルフィ系統パーティ								*/
		THREE_PARTY,					/*	三国系統パーティ								*/
		MY_LIFE_90_PER_DOWN,			/*	自身のライフが9割以下							*/
		MY_LIFE_80_PER_DOWN,			/*	自身のライフが8割以下							*/
		MY_LIFE_70_PER_DOWN,			/*	自身のライフが7割以下							*/
		MY_LIFE_60_PER_DOWN,			/*	自身のライフが6割以下							*/
		MY_LIFE_50_PER_DOWN,			/*	自身のライフが5割以下							*/
		MY_LIFE_40_PER_DOWN,			/*	自身のライフが4割以下							*/
		MY_LIFE_30_PER_DOWN,			/*	自身のライフが3割以下							*/
		MY_LIFE_20_PER_DOWN,			/*	自身のライフが2割以下							*/
		MY_LIFE_10_PER_DOWN,			/*	自身のライフが1割以下							*/
		DEVIL_HUNTER,					/*	悪魔ハンター									*/
		SENTAI_PARTY,					/*	戦隊パーティ									*/
		MAGIC_GIRL_PARTY,				/*	魔法少女パーティ								*/
		SANTA_PARTY,					/*	サンタパーティ									*/
		AGENT_PARTY,					/*	エージェントパーティ							*/
		PLAYER_CATTLE_UNIT_EXIST,		/*	プレイヤーの牛属性のキャラが						*/
		ENEMY_CATTLE_UNIT_EXIST,		/*	エネミーの牛属性のキャラが							*/
		SELF_LIFE_EQUAL,				/*	自身のライフ割合が値と同じ						*/
		SELF_LIFE_DOWN,					/*	自身のライフ割合が値以下						*/
		SELF_LIFE_UP,					/*	自身のライフ割合が値以上						*/
		SEND_DAMAGE_LIFE_PERCENT,		/*	与ダメージが相手ライフの割合					*/
		DAMAGE_CONDITION_LIFE,			/*	ダメージ条件：ライフ							*/
		TRUE_DAMAGE_CRITICAL,			/*	クリティカル時の確定ダメージ					*/
		RARE_COST_UNIT,					/*	自身よりレア度(コスト)が高いユニット			*/
		DOWN_COST_UNIT,					/*	自身よりレア度(コスト)が低いユニット			*/
	}
}
