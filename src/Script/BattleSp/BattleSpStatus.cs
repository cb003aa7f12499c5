/*
 * Tracks one combatant's temporary battle effects and hands their combined values to the damage,
 * heal and targeting code. Most effects are lists that stack: buffs, delayed buffs, flat damage
 * reductions, life-conditioned buffs, defense ignore, heal and slip-damage amounts, on-attack
 * heals, per-turn growing buffs, instant-death triggers, attribute modifiers and attack bans.
 * Others hold a single slot that a new Set call overwrites: revival, condition, attack frequency
 * and count, stealth, protect target and heal support. Add and Set methods record effects, Get and
 * Is methods add them up, and Update(bForeFront) runs once per turn to count down remain values
 * and drop expired entries. CalcBattleSpStatusInfo flattens the whole state into nested
 * dictionaries, and SetBattleSpStatusInfo rebuilds it from one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 戦闘中特殊ステータス情報
/// </summary>
public class BattleSpStatus
{
	/// <summary>
	/// Because -1 is neither positive nor FORE_FRONT_TURN, every countdown in Update skips it, so
	/// the entry stays until a Clr or Set call removes it. It is also the starting remain for
	/// attack frequency and attack count, and the remain given to delayed buffs when they become
	/// active.
	/// </summary>
	public static readonly int EVER_TURN = -1;				// ずっと継続
	// ★素早さ依存バフデバフ用
	public static readonly int FORE_FRONT_TURN = -999;			// 先攻時のみ継続
	//------------------------------
	// 計算関係
	//------------------------------
	/** 貫通率デフォルト */
	private static readonly float[] BASE_PIERCING_RATE = {
															0.7f,			// 前衛
															0.3f			// 後衛
															};

	// 挑発値
	public static readonly int PROVOKE_TGT_RATE = 100;

	/** 攻撃対象変更挑発フラグ */
	public bool Provoke { get; set; }

	/// <summary>
	/// The values run in order from MORE_BAD (-2) to PERFECT (2). AddCondition moves one step along
	/// this order per iteration and stops at either end.
	/// </summary>
	public enum E_CONDITION
	{
		PERFECT = 2,
		FINE = 1,
		NORMAL = 0,
		BAD = -1,
		MORE_BAD = -2
	};

	//=========================================================
	// 共通パーツ・ダメージ軽減用
	//=========================================================
	public enum E_PARTS
	{
		LIFE,
		ATK,
		DEF,
		CRITICAL_RATE,
		CRITICAL_DAMAGE,
		SEND_DAMAGE,
		RECEIVE_DAMAGE,

		/// <summary>
		/// Also serves as the "no part" marker for the revival buff: GetRebirthBuffDebuff reports
		/// nothing while the stored part is MAX, and SubRebirth writes MAX back when the revival
		/// ends.
		/// </summary>
		MAX
	}

	/// <summary>
	/// 攻撃時固定ダメージ減算タイプ
	/// </summary>
	public enum E_REDUCTION_CTG
	{
		/** 戦闘開始時 */
		BATTLE_START = 0,
		/** 攻撃まで */
		TURN_INSTANT = 1,
		/** ターン数 */
		NUM_TURN = 2,
		/** ずっと */
		EVER = 3
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BattleSpStatus()
	{
		// The field initializers have already built the lists by the time this body runs, so these
		// Clear calls and assignments leave every effect at its empty default: no revival, NORMAL
		// condition, one attack at rate 1.0, no protect target, and a distance rate of 100, which
		// turns distance scaling off.
		m_BuffDebuffList.Clear();
		m_DelayBuffDebuffList.Clear();
		m_DamageReduction.Clear();
		m_LifeCondiList.Clear();
		m_DefBreakList.Clear();
		m_AddHealList.Clear();
		m_AddSlipDamageList.Clear();
		m_RebirthType = E_REBIRTH.MAX;
		m_RebirthVal = 0;
		m_RebirthRemain = 0;
		m_bRebirthBuff = false;
		m_RebirthBuffParts = E_PARTS.MAX;
		m_RebirthBuffVal = 0;
		m_Condition = E_CONDITION.NORMAL;
		m_AddAttackHealList.Clear();
		m_bPiercing = false;
		// Fills both piercing slots from BASE_PIERCING_RATE. m_PiercingRate itself is allocated by
		// its field initializer, which runs before this body.
		SetDefaultPiercingRate();
		m_TurnBuffList.Clear();
		m_AddDeathList.Clear();
		m_AddAttrList.Clear();
		m_AttackFrequency = 0;
		m_AttackFrequencyMax = 0;
		// Starting at EVER_TURN means a frequency set later with remain -1 never expires. Because
		// m_AttackFrequencyMax is 0, the frequency has no effect until SetAttackFrequency is
		// called.
		m_AttackFrequencyRemain = EVER_TURN;
		m_AttackCount = 1;
		m_AttackCountRate = 1.0f;
		m_AttackCountRemain = EVER_TURN;
		m_bConditionFix = false;
		m_bStealth = false;
		m_StealthRemain = 0;
		m_DistanceSendDamageRate = 100;
		Provoke = false;
		// -1 is the "no protect target" value that ProtectUpdate also writes back when a protect
		// expires.
		m_ProtectChaNo = -1;
		m_ProtectRemain = 0;
		m_HealSupportVal = 0;
		m_HealSupportRemain = 0;
		m_ForbiddenAttackList.Clear();
	}

	/// <summary>
	/// ターン毎の更新
	/// </summary>
	public void Update(bool bForeFront)
	{
		// Runs once per turn. Each list-based step walks its list backwards so that removing an
		// entry does not shift the indexes still to be visited.
		AddBuffDebuffUpdate(bForeFront);
		// Runs after the main buff countdown. A delayed buff that activates now is appended with
		// EVER_TURN, so it is not counted down in this same call.
		AddDelayBuffDebuffUpdate(bForeFront);
		// This step ignores bForeFront: it only counts down NUM_TURN reductions.
		SubDamageReduction();
		AddLifeCondiBuffDebuffUpdate(bForeFront);
		DefBreakUpdate(bForeFront);
		AddHealUpdate(bForeFront);
		AddSlipDamageUpdate(bForeFront);
		// Passing false counts down only revival in turn mode. Revival in count mode is counted
		// down only by SubRebirth(true) calls made from outside Update.
		SubRebirth(false);
		AddAttackHealUpdate(bForeFront);
		// Turn buffs have no remain. They grow or shrink by addVal on every Update, whatever the
		// value of bForeFront.
		AddTurnBuffUpdate();
		AddDeathUpdate(bForeFront);
		AddAttrUpdate(bForeFront);
		// Steps the attack-frequency cycle on every turn, then counts down how long the frequency
		// setting lasts.
		AttackFrequencyUpdate(bForeFront);
		AttackCountUpdate(bForeFront);
		StealthUpdate(bForeFront);
		ProtectUpdate(bForeFront);
		HealSupportUpdate(bForeFront);
		AddForbiddenAttackUpdate(bForeFront);
	}

	/// <summary>
	/// バフ・デバフ情報
	/// </summary>
	private class BuffDebuffParam
	{
		public bool bBuff;				// true:バフ/false:デバフ
		public E_PARTS parts;			// パーツ
		public bool bRate;				// true:倍率での計算/false:固定値加算での計算
		public int val;					// 効果量
		public int remain;				// 効果残りターン数
		/// <summary>
		/// With NONE the entry counts for every GetTotalBuffDebuff query. With any other value it
		/// counts only when one of that query's three options equals it.
		/// </summary>
		public SkillParam.E_VAL opt;	// オプション
	}

	/// <summary>
	/// Active buffs and debuffs. AddBuffDebuff always appends and GetTotalBuffDebuff sums every
	/// match, so identical effects stack rather than replace each other.
	/// </summary>
	private List<BuffDebuffParam> m_BuffDebuffList = new List<BuffDebuffParam>();

	/// <summary>
	/// バフ・デバフ効果付与
	/// </summary>
	public void AddBuffDebuff(bool bBuff, E_PARTS parts, bool bRate, int val, int remain, SkillParam.E_VAL opt)
	{
		// remain follows the shared convention: a positive N ends on the Nth Update,
		// FORE_FRONT_TURN ends on the first Update with bForeFront true, and EVER_TURN, 0 or any
		// other value lasts until ClrBuffDebuff removes it.
		BuffDebuffParam param = new BuffDebuffParam();
		param.bBuff = bBuff;
		param.parts = parts;
		param.bRate = bRate;
		param.val = val;
		param.remain = remain;
		param.opt = opt;

		m_BuffDebuffList.Add(param);
	}

	/// <summary>
	/// バフ・デバフ効果更新
	/// </summary>
	private void AddBuffDebuffUpdate(bool bForeFront)
	{
		// Example: an entry added with remain 2 becomes 1 after the first Update and is removed on
		// the second. An entry with remain 1 lasts until the next Update only.
		for (int i = m_BuffDebuffList.Count - 1; i >= 0; i--)
		{
			bool bDel = false;
			if (m_BuffDebuffList[i].remain > 0) {
				m_BuffDebuffList[i].remain--;
				if (m_BuffDebuffList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if(m_BuffDebuffList[i].remain == FORE_FRONT_TURN)
			{
				if(bForeFront)
				{
					bDel = true;
				}
			}

			if (bDel) {
				m_BuffDebuffList[i].remain = 0;
				// Remove finds this exact object by reference, since each entry is a separate
				// instance, so the element at index i is the one removed.
				m_BuffDebuffList.Remove(m_BuffDebuffList[i]);
			}
		}
	}

	/// <summary>
	/// バフ・デバフ取得
	/// </summary>
	public int GetTotalBuffDebuff(E_PARTS parts, bool bRate, SkillParam.E_VAL opt, SkillParam.E_VAL opt2, SkillParam.E_VAL opt3)
	{
		// Adds up buff values and debuff values separately among entries whose part and bRate both
		// match, and returns buffs minus debuffs. Flat and rate effects are never mixed, so a
		// caller asks once per mode.
		int up = 0;
		int down = 0;

		for (int i = 0; i < m_BuffDebuffList.Count; i++)
		{
			if(m_BuffDebuffList[i].parts == parts && m_BuffDebuffList[i].bRate == bRate)
			{
				// An entry counts if its opt is NONE or equals opt, opt2 or opt3. Passing NONE as
				// a query option matches only the NONE entries, which count anyway.
				if(m_BuffDebuffList[i].opt == SkillParam.E_VAL.NONE || m_BuffDebuffList[i].opt == opt || m_BuffDebuffList[i].opt == opt2 || m_BuffDebuffList[i].opt == opt3)
				{
					if (m_BuffDebuffList[i].bBuff)
					{
						up += m_BuffDebuffList[i].val;
					}
					else
					{
						down += m_BuffDebuffList[i].val;
					}
				}
			}
		}

		// Example: an ATK rate buff of 20 with opt NONE and an ATK rate debuff of 5 whose opt
		// equals opt2 give 20 - 5 = 15. Debuff values are subtracted, so they are stored as
		// positive amounts.
		return up - down;
	}

	/// <summary>
	/// バフ・デバフ解除
	/// </summary>
	public void ClrBuffDebuff(bool bBuff, E_PARTS parts)
	{
		// Removes every active entry with the given polarity and part, whatever its bRate, opt or
		// remain. Pending delayed buffs in m_DelayBuffDebuffList are left alone.
		for (int i = m_BuffDebuffList.Count - 1; i >= 0; i--)
		{
			if (m_BuffDebuffList[i].bBuff == bBuff && m_BuffDebuffList[i].parts == parts)
			{
				m_BuffDebuffList.Remove(m_BuffDebuffList[i]);
			}
		}
	}

	//------------------------------
	// 発動ターン遅延付バフ・デバフ
	//------------------------------
	private List<BuffDebuffParam> m_DelayBuffDebuffList = new List<BuffDebuffParam>();

	/// <summary>
	/// Queues an effect whose remain is a delay, not a lifetime. When the delay runs out,
	/// AddDelayBuffDebuffUpdate moves it into the active list as a permanent (EVER_TURN) effect.
	/// </summary>
	public void AddDelayBuffDebuff(bool bBuff, E_PARTS parts, bool bRate, int val, int remain, SkillParam.E_VAL opt)
	{
		BuffDebuffParam param = new BuffDebuffParam();
		param.bBuff = bBuff;
		param.parts = parts;
		param.bRate = bRate;
		param.val = val;
		param.remain = remain;
		param.opt = opt;
		
		m_DelayBuffDebuffList.Add(param);
	}

	/// <summary>
	/// Example: remain 2 becomes 1 on the first Update, and on the second it reaches 0 and the
	/// effect is activated. An entry with remain EVER_TURN or 0 is never activated by this loop.
	/// </summary>
	private void AddDelayBuffDebuffUpdate(bool bForeFront)
	{
		for(int i = m_DelayBuffDebuffList.Count - 1;i >= 0;i--)
		{
			bool bDel = false;
			if(m_DelayBuffDebuffList[i].remain > 0)
			{
				m_DelayBuffDebuffList[i].remain--;
				if(m_DelayBuffDebuffList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if(m_DelayBuffDebuffList[i].remain == FORE_FRONT_TURN)
			{
				if(bForeFront)
				{
					bDel = true;
				}
			}
			
			if(bDel)
			{
				// The bBuff, parts, bRate, val and opt values are copied into a new active entry
				// before this queued object is removed. The original remain is not kept: the
				// active copy gets EVER_TURN.
				m_DelayBuffDebuffList[i].remain = 0;

				// バフ・デバフ効果を付与
				AddBuffDebuff(m_DelayBuffDebuffList[i].bBuff, 
							  m_DelayBuffDebuffList[i].parts, 
							  m_DelayBuffDebuffList[i].bRate, 
							  m_DelayBuffDebuffList[i].val, 
							  EVER_TURN, 
							  m_DelayBuffDebuffList[i].opt);

				m_DelayBuffDebuffList.Remove(m_DelayBuffDebuffList[i]);
			}
		}
	}

	//-------------------------------
	// 固定ダメージ減算
	//-------------------------------
	/// <summary>
	/// 固定ダメージ減算情報
	/// </summary>
	class DamageReductionParam
	{
		/// <summary>
		/// The category decides which code removes the entry: NUM_TURN is counted down by
		/// SubDamageReduction, BATTLE_START and TURN_INSTANT are removed by
		/// ClrDamageReduction(bool), and ClrDamageReduction(ctg) removes any category, including
		/// EVER.
		/// </summary>
		public E_REDUCTION_CTG ctg;		// 減算タイプ
		public int reduction;			// 減算値
		/// <summary>
		/// Only ClrDamageReduction(true) reads this flag. There, only entries with bOne set are
		/// removed.
		/// </summary>
		public bool bOne;				// true:一度しか使えない/false:使い回し可能
		public int remain;				// 効果残りターン数
		public SkillParam.E_VAL val;	// 条件
		/// <summary>
		/// A value of 0 or below means no limit. A positive value turns the entry off for any hit
		/// whose damage is above it.
		/// </summary>
		public int threshold_value;		//被ダメ軽減で適応される閾値
	}

	/// <summary>
	/// Flat damage reductions. Entries do not add up: GetDamageReduction uses only the largest
	/// reduction that applies.
	/// </summary>
	private List<DamageReductionParam> m_DamageReduction = new List<DamageReductionParam>();

	public void AddDamageReduction(E_REDUCTION_CTG ctg, int reduction, bool bOne, int remain, SkillParam.E_VAL val, int threshold_value)
	{
		DamageReductionParam reductionParam = new DamageReductionParam();

		reductionParam.ctg = ctg;
		reductionParam.reduction = reduction;
		reductionParam.bOne = bOne;
		reductionParam.remain = remain;
		reductionParam.val = val;
		reductionParam.threshold_value = threshold_value;

		m_DamageReduction.Add(reductionParam);
	}

	/// <summary>
	/// Returns the largest reduction among the entries whose condition matches the attacker's unit
	/// category or attribute and whose threshold allows this damage, or 0 if none applies.
	/// </summary>
	public int GetDamageReduction(Unit.E_UNIT_CTG unitCtg, int damage, SkillParam.E_VAL unitAttr)
	{
		int outReduction = 0;
		for (int i = 0; i < m_DamageReduction.Count; i++)
		{
			// An entry whose condition is NONE always applies. An entry with any other condition
			// applies only when that condition is one of the unit-category or attribute values
			// checked below and it matches unitCtg or unitAttr. Any other condition value leaves
			// able false.
			bool able = false;
			// 条件
			if (m_DamageReduction[i].val != SkillParam.E_VAL.NONE)
			{
				if (m_DamageReduction[i].val == SkillParam.E_VAL.NEAR_UNIT && unitCtg == Unit.E_UNIT_CTG.SHORT)
				{
					able = true;
				}
				if (m_DamageReduction[i].val == SkillParam.E_VAL.MIDDLE_UNIT && unitCtg == Unit.E_UNIT_CTG.MIDDLE)
				{
					able = true;
				}
				if (m_DamageReduction[i].val == SkillParam.E_VAL.LONG_UNIT && unitCtg == Unit.E_UNIT_CTG.LONG)
				{
					able = true;
				}

				// 属性条件
				if (m_DamageReduction[i].val == SkillParam.E_VAL.ATTR_0 && unitAttr == SkillParam.E_VAL.ATTR_0)
				{
					able = true;
				}

				if (m_DamageReduction[i].val == SkillParam.E_VAL.ATTR_1 && unitAttr == SkillParam.E_VAL.ATTR_1)
				{
					able = true;
				}

				if (m_DamageReduction[i].val == SkillParam.E_VAL.ATTR_2 && unitAttr == SkillParam.E_VAL.ATTR_2)
				{
					able = true;
				}
			}
			else
			{
				able = true;
			}

			// Example: with threshold 500, a hit of 600 skips the entry, while a hit of 500 or 400
			// may use it.
			if(able && m_DamageReduction[i].threshold_value > 0 && m_DamageReduction[i].threshold_value < damage)
			{
				able = false;
			}

			// Keeps the maximum, not a sum. Since outReduction starts at 0, a negative reduction
			// is never returned.
			if (able && outReduction < m_DamageReduction[i].reduction)
			{
				outReduction = m_DamageReduction[i].reduction;
			}
		}

		return outReduction;
	}

	/// <summary>
	/// Only NUM_TURN entries are touched, and bForeFront is not used. An entry added with remain 0
	/// or below is removed on the next Update, because the decrement takes it below zero.
	/// </summary>
	private void SubDamageReduction()
	{
		for (int i = m_DamageReduction.Count - 1; i >= 0; i--)
		{
			if (m_DamageReduction[i].ctg == E_REDUCTION_CTG.NUM_TURN)
			{
				m_DamageReduction[i].remain--;
				if (m_DamageReduction[i].remain <= 0)
				{
					m_DamageReduction[i].remain = 0;
					m_DamageReduction[i].reduction = 0;
					m_DamageReduction.Remove(m_DamageReduction[i]);
				}
			}
		}
	}

	/// <summary>
	/// Affects only BATTLE_START and TURN_INSTANT entries; NUM_TURN and EVER entries are always
	/// kept here. With bOne true it removes only the single-use entries of those two categories;
	/// with false it removes all of them.
	/// </summary>
	public void ClrDamageReduction(bool bOne)
	{
		for (int i = m_DamageReduction.Count - 1; i >= 0; i--)
		{
			if (m_DamageReduction[i].ctg != E_REDUCTION_CTG.NUM_TURN && m_DamageReduction[i].ctg != E_REDUCTION_CTG.EVER)
			{
				bool bDel = false;
				if (bOne)
				{
					if (m_DamageReduction[i].bOne)
					{
						bDel = true;
					}
				}
				else
				{
					bDel = true;
				}

				if (bDel)
				{
					m_DamageReduction[i].reduction = 0;
					m_DamageReduction.Remove(m_DamageReduction[i]);
				}
			}
		}
	}

	/// <summary>
	/// Removes every entry of the given category, EVER included. It is the only method here that
	/// can remove EVER reductions.
	/// </summary>
	public void ClrDamageReduction(E_REDUCTION_CTG ctg)
	{
		for (int i = m_DamageReduction.Count - 1; i >= 0; i--)
		{
			if (m_DamageReduction[i].ctg == ctg)
			{
				bool bDel = true;

				if (bDel)
				{
					m_DamageReduction[i].reduction = 0;
					m_DamageReduction.Remove(m_DamageReduction[i]);
				}
			}
		}
	}

	//----------------------------------------
	// ライフ条件バフ・デバフ
	//----------------------------------------
	/// <summary>
	/// ライフ条件バフ・デバフ用
	/// </summary>
	class LifeConditionBuffDebuff
	{
		public bool bBuff;			// true:バフ/false:デバフ
		public E_PARTS parts;		// パーツ
		public bool	bRate;			// true:倍率での計算/false:固定値加算での計算
		public int val;				// 効果量
		public SkillParam.E_VAL condition;	// 条件
		/// <summary>
		/// A life percentage that is compared against the nowLifePer passed to
		/// GetTotalLifeConditionBuffDebuff, according to the condition.
		/// </summary>
		public int lifePer;			// 条件に指定する値
		public int remain;			// 効果残りターン数
	}

	// ライフ条件バフ・デバフリスト
	private List<LifeConditionBuffDebuff> m_LifeCondiList = new List<LifeConditionBuffDebuff>();

	/// <summary>
	/// ライフ条件バフ・デバフ
	/// </summary>
	public void AddLifeCondiBuffDebuff(bool bBuff, E_PARTS parts, bool bRate, int val, SkillParam.E_VAL condition, int lifePer, int remain)
	{
		LifeConditionBuffDebuff param = new LifeConditionBuffDebuff();
		param.bBuff = bBuff;
		param.parts = parts;
		param.bRate = bRate;
		param.val = val;
		param.condition = condition;
		param.lifePer = lifePer;
		param.remain = remain;

		m_LifeCondiList.Add(param);
	}

	/// <summary>
	/// Works like GetTotalBuffDebuff (buffs minus debuffs, among entries with a matching part and
	/// bRate), but an entry counts only while the current life percentage meets its condition.
	/// </summary>
	public int GetTotalLifeConditionBuffDebuff(E_PARTS parts, bool bRate, int nowLifePer)
	{
		int up = 0;
		int down = 0;

		for (int i = 0; i < m_LifeCondiList.Count; i++)
		{
			if (m_LifeCondiList[i].parts == parts && m_LifeCondiList[i].bRate == bRate)
			{
				bool bValid = false;
				// SELF_LIFE_EQUAL needs an exact match, SELF_LIFE_DOWN needs nowLifePer at or
				// below lifePer, and SELF_LIFE_UP needs it at or above. Any other condition never
				// counts. Example: lifePer 50 with SELF_LIFE_DOWN counts at 30 and at 50, but not
				// at 51.
				switch (m_LifeCondiList[i].condition)
				{
					case SkillParam.E_VAL.SELF_LIFE_EQUAL:
						if(m_LifeCondiList[i].lifePer == nowLifePer)
						{
							bValid = true;
						}
						break;
					case SkillParam.E_VAL.SELF_LIFE_DOWN:
						if(m_LifeCondiList[i].lifePer >= nowLifePer)
						{
							bValid = true;
						}
						break;
					case SkillParam.E_VAL.SELF_LIFE_UP:
						if(m_LifeCondiList[i].lifePer <= nowLifePer)
						{
							bValid = true;
						}
						break;
				}

				if(bValid)
				{
					if (m_LifeCondiList[i].bBuff)
					{
						up += m_LifeCondiList[i].val;
					}
					else
					{
						down += m_LifeCondiList[i].val;
					}
				}
			}
		}

		return up - down;
	}

	/// <summary>
	/// Uses the same countdown rules as the main buff list. Entries with EVER_TURN or 0 are never
	/// removed, since this class has no clear method for this list.
	/// </summary>
	private void AddLifeCondiBuffDebuffUpdate(bool bForeFront)
	{
		for (int i = m_LifeCondiList.Count - 1; i >= 0; i--)
		{
			bool bDel = false;
			if (m_LifeCondiList[i].remain > 0) {
				m_LifeCondiList[i].remain--;
				if (m_LifeCondiList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if(m_LifeCondiList[i].remain == FORE_FRONT_TURN)
			{
				if(bForeFront)
				{
					bDel = true;
				}
			}
			
			if (bDel) {
				m_LifeCondiList.Remove(m_LifeCondiList[i]);
			}
		}
	}

	//---------------------------------
	// 防御無視
	//---------------------------------
	/// <summary>
	/// 防御無視
	/// </summary>
	class DefBreakParam
	{
		public int val;				// 防御無視割合(%)
		public int remain;			// 防御無視ターン
	}

	// 防御無視リスト
	private List<DefBreakParam> m_DefBreakList = new List<DefBreakParam>();

	/// <summary>
	/// Entries stack: GetTotalDefBreak adds up the val of every active entry. remain follows the
	/// shared countdown convention.
	/// </summary>
	public void AddDefBreak(int val, int remain)
	{
		DefBreakParam param = new DefBreakParam();
		param.val = val;
		param.remain = remain;

		m_DefBreakList.Add(param);
	}

	/// <summary>
	/// 防御無視更新
	/// </summary>
	private void DefBreakUpdate(bool bForeFront)
	{
		for (int i = m_DefBreakList.Count - 1; i >= 0; i--)
		{
			bool bDel = false;

			if (m_DefBreakList[i].remain > 0) {
				m_DefBreakList[i].remain--;
				if (m_DefBreakList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if(m_DefBreakList[i].remain == FORE_FRONT_TURN)
			{
				if(bForeFront)
				{
					bDel = true;
				}
			}
			
			if (bDel)
			{
				m_DefBreakList.Remove(m_DefBreakList[i]);
			}
		}
	}

	/// <summary>
	/// 戦闘中にプレイヤーが持つ防御無視率を取得
	/// </summary>
	public int GetTotalDefBreak()
	{
		// Adds up every active defense-ignore percentage, then clamps the total to 0..100.
		// Example: 60 + 70 = 130 becomes 100; a negative total becomes 0.
		int total = 0;

		for (int i = 0; i < m_DefBreakList.Count; i++)
		{
			total += m_DefBreakList[i].val;
		}

		total = UnityLib.libMath.Clamp(total, 0, 100);

		return total;
	}

	//---------------------------------
	// HP回復量加算
	//---------------------------------
	/// <summary>
	/// HP回復量 / スリップダメージ処理用
	/// </summary>
	private class AddHealSlipParam
	{
		public int val;			// HP回復値
		public int remain;		// 回復量加算ターン
	}

	// HP回復量加算リスト
	private List<AddHealSlipParam> m_AddHealList = new List<AddHealSlipParam>();

	/// <summary>
	/// 戦闘中にプレイヤーが持つスリップダメージリスト
	/// </summary>
	private List<AddHealSlipParam> m_AddSlipDamageList = new List<AddHealSlipParam>();

	/// <summary>
	/// HP回復量加算追加
	/// </summary>
	public void AddHeal(int val, int remain)
	{
		// Heal bonuses stack. GetTotalHealValue adds them all with no cap, and AddHealUpdate
		// expires them under the shared countdown convention.
		AddHealSlipParam param = new AddHealSlipParam();
		param.val = val;
		param.remain = remain;

		m_AddHealList.Add(param);
	}

	/// <summary>
	/// HP回復量加算更新
	/// </summary>
	private void AddHealUpdate(bool bForeFront)
	{
		for (int i = m_AddHealList.Count - 1; i >= 0; i--)
		{
			bool bDel = false;

			if (m_AddHealList[i].remain > 0) {
				m_AddHealList[i].remain--;
				if (m_AddHealList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if(m_AddHealList[i].remain == FORE_FRONT_TURN)
			{
				if(bForeFront)
				{
					bDel = true;
				}
			}
			
			if (bDel)
			{
				m_AddHealList.Remove(m_AddHealList[i]);
			}
		}
	}

	/// <summary>
	/// 戦闘中にプレイヤーが持つHP回復量加算値を取得
	/// </summary>
	public int GetTotalHealValue()
	{
		// Returns 0 when the list is empty. Otherwise it returns the plain sum of every active
		// val, with no clamp.
		int total = 0;

		for (int i = 0; i < m_AddHealList.Count; i++)
		{
			total += m_AddHealList[i].val;
		}

		return total;
	}

	/// <summary>
	/// スリップダメージ加算
	/// </summary>
	public void AddSlipDamage(int val, int remain)
	{
		// Stored in its own list, but uses the same entry type and countdown rules as the heal
		// bonuses.
		AddHealSlipParam param = new AddHealSlipParam();
		param.val = val;
		param.remain = remain;
		
		m_AddSlipDamageList.Add(param);
	}

	private void AddSlipDamageUpdate(bool bForeFront)
	{
		for (int i = m_AddSlipDamageList.Count - 1; i >= 0; i--)
		{
			bool bDel = false;
			
			if (m_AddSlipDamageList[i].remain > 0) {
				m_AddSlipDamageList[i].remain--;
				if (m_AddSlipDamageList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if(m_AddSlipDamageList[i].remain == FORE_FRONT_TURN)
			{
				if(bForeFront)
				{
					bDel = true;
				}
			}
			
			if (bDel)
			{
				m_AddSlipDamageList.Remove(m_AddSlipDamageList[i]);
			}
		}
	}
	
	/// <summary>
	/// 戦闘中にプレイヤーが持つスリップダメージ値を取得
	/// </summary>
	public int GetTotalSlipDamageValue()
	{
		// Returns the plain sum of every active slip-damage val, or 0 when the list is empty.
		int total = 0;
		
		for (int i = 0; i < m_AddSlipDamageList.Count; i++)
		{
			total += m_AddSlipDamageList[i].val;
		}
		
		return total;
	}
	//--------------------------------------------
	// 復活
	//--------------------------------------------
	/// <summary>
	/// 復活に関するクライテリア情報
	/// </summary>
	private enum E_REBIRTH
	{
		NUM_COUNT,						// 回数有効
		NUM_TURN,						// ターン数有効

		MAX
	}

	/// <summary>
	/// A single revival slot: AddRebirth overwrites it, and MAX here means no revival is set.
	/// </summary>
	private E_REBIRTH m_RebirthType = E_REBIRTH.MAX;
	private int m_RebirthVal 		= 0;
	private int m_RebirthRemain		= 0;
	private bool m_bRebirthBuff		= false;
	private E_PARTS m_RebirthBuffParts	= E_PARTS.MAX;
	private int m_RebirthBuffVal		= 0;

	/// <summary>
	/// bCount picks the mode: count mode is counted down only by SubRebirth(true), and turn mode
	/// only by SubRebirth(false), which Update calls every turn. Any previous revival and its buff
	/// are replaced.
	/// </summary>
	public void AddRebirth(bool bCount, int val, int remain, bool bBuff, E_PARTS parts, int buffVal)
	{
		m_RebirthType = bCount? E_REBIRTH.NUM_COUNT : E_REBIRTH.NUM_TURN;
		m_RebirthVal = val;
		m_RebirthRemain = remain;
		m_bRebirthBuff = bBuff;
		m_RebirthBuffParts = parts;
		m_RebirthBuffVal = buffVal;
	}

	/// <summary>
	/// Counts down the revival if the call matches its mode. When remain reaches 0 or below, the
	/// whole slot is cleared, buff included. Example: turn mode with remain 2 is cleared on the
	/// second Update; remain 0 is cleared on the first matching call.
	/// </summary>
	public void SubRebirth(bool bCount)
	{
		if (m_RebirthType != E_REBIRTH.MAX)
		{
			bool bReset = false;
			switch (m_RebirthType)
			{
			case E_REBIRTH.NUM_COUNT:
				if(bCount)
				{
					m_RebirthRemain--;
					if (m_RebirthRemain <= 0)
					{
						bReset = true;
					}
				}
				break;
			case E_REBIRTH.NUM_TURN:
				if(!bCount)
				{
					m_RebirthRemain--;
					if (m_RebirthRemain <= 0)
					{
						bReset = true;
					}
				}
				break;
			}

			if (bReset)
			{
				m_RebirthType = E_REBIRTH.MAX;
				m_RebirthVal = 0;
				m_RebirthRemain = 0;
				m_bRebirthBuff = false;
				m_RebirthBuffParts = E_PARTS.MAX;
				m_RebirthBuffVal = 0;
			}
		}
	}

	/// <summary>
	/// Returns the stored revival value while a revival is set, and 0 once it has been cleared or
	/// was never set.
	/// </summary>
	public int GetRebirthValue()
	{
		int value = 0;

		if (m_RebirthType != E_REBIRTH.MAX)
		{
			value += m_RebirthVal;
		}

		return value;
	}

	/// <summary>
	/// Fills the three ref outputs and returns true only when a buff part other than MAX and a
	/// positive buff value are stored. Otherwise it returns false and leaves the outputs unchanged,
	/// so callers should set defaults first.
	/// </summary>
	public bool GetRebirthBuffDebuff(ref bool bBuff, ref E_PARTS parts, ref int buffVal)
	{
		bool bRet = false;
		
		if (m_RebirthBuffParts != E_PARTS.MAX && m_RebirthBuffVal > 0)
		{
			bRet = true;
			bBuff = m_bRebirthBuff;
			parts = m_RebirthBuffParts;
			buffVal = m_RebirthBuffVal;
		}
		
		return bRet;
	}

	/// <summary>
	/// コンディション
	/// </summary>
	private E_CONDITION m_Condition = E_CONDITION.NORMAL;

	// コンディション操作
	public void AddCondition( bool bUp, int val ) 
	{
		// コンディション固定
		if(m_bConditionFix) {
			// While the condition is fixed, every change request is dropped, including those with
			// val 0 or below.
			LibDebugLog.Log("ConditionFix!!");
			return;
		}

		// Moves one step per iteration for val iterations, so a val of 0 or below changes nothing.
		// Example: from NORMAL, raising by 3 goes to FINE, then PERFECT, then stops at the PERFECT
		// check.
		for( int i=0; i<val; i++ ) {

			// 変更不可チェック
			// 上げる
			if( bUp == true && m_Condition == E_CONDITION.PERFECT ) {
				// Reaching the end stops the loop, so any steps left over are discarded rather
				// than carried over.
				break;
			}
			// 下げる
			else if( bUp == false && m_Condition == E_CONDITION.MORE_BAD ) {
				break;
			}
			
			// コンディション変更
			switch( m_Condition ) {
			// The end states appear again in the switch; only the direction that moves away from
			// them changes anything.
			case E_CONDITION.PERFECT:
				if( bUp == false ) {			// 下げる
					m_Condition = E_CONDITION.FINE;
				}
				break;
			case E_CONDITION.FINE:
				if( bUp == true ) {				// 上げる
					m_Condition = E_CONDITION.PERFECT;
				}
				else {							// 下げる
					m_Condition = E_CONDITION.NORMAL;
				}
				break;
			case E_CONDITION.NORMAL:
				if( bUp == true ) {				// 上げる
					m_Condition = E_CONDITION.FINE;
				}
				else {							// 下げる
					m_Condition = E_CONDITION.BAD;
				}
				break;


			case E_CONDITION.BAD:
				if( bUp == true ) {				// 上げる
					m_Condition = E_CONDITION.NORMAL;
				}
				else {							// 下げる
					m_Condition = E_CONDITION.MORE_BAD;
				}
				break;

			case E_CONDITION.MORE_BAD:
				if( bUp == true ) {				// 上げる
					m_Condition = E_CONDITION.BAD;
				}
				break;
			}
		}
	}

	// コンディションチェック
	public E_CONDITION NowCondition() {
		// Returns the current step. SetConditionFix and SetBattleSpStatusInfo can set it directly
		// without stepping.
		return m_Condition;
	}

	//------------------------
	// 攻撃時HP回復
	//------------------------
	private class AddAttackHealParam
	{
		public int val;				// HP増加値
		public SkillParam.E_VAL condition;
		/// <summary>
		/// DAMAGE_RATE makes val a percentage of the damage dealt. Any other value makes val a flat
		/// heal amount.
		/// </summary>
		public SkillParam.E_VAL rateVal;	// 与ダメ参照するか
		public int remain;		// 残りターン数
	}

	private List<AddAttackHealParam> m_AddAttackHealList = new List<AddAttackHealParam>();

	public void AddAttackHeal(int val, SkillParam.E_VAL condition, SkillParam.E_VAL rateVal, int remain)
	{
		AddAttackHealParam param = new AddAttackHealParam();

		param.val = val;
		param.condition = condition;
		param.rateVal = rateVal;
		param.remain = remain;

		m_AddAttackHealList.Add(param);
	}

	private void AddAttackHealUpdate(bool bForeFront)
	{
		for (int i = m_AddAttackHealList.Count - 1; i >= 0; i--)
		{
			bool bDel = false;

			if (m_AddAttackHealList[i].remain > 0)
			{
				m_AddAttackHealList[i].remain--;
				if (m_AddAttackHealList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if (m_AddAttackHealList[i].remain == FORE_FRONT_TURN)
			{
				if (bForeFront)
				{
					bDel = true;
				}
			}

			if (bDel)
			{
				m_AddAttackHealList.Remove(m_AddAttackHealList[i]);
			}
		}
	}

	/// <summary>
	/// Adds up every entry whose condition equals the one asked for. Flat entries add val;
	/// DAMAGE_RATE entries add val percent of sendDamage, rounded by adding 0.5 and truncating.
	/// </summary>
	public int GetAddAttackHeal(SkillParam.E_VAL condition, int sendDamage)
	{
		int value = 0;

		for (int i = 0; i < m_AddAttackHealList.Count; i++)
		{
			if (m_AddAttackHealList[i].condition == condition)
			{
				if (m_AddAttackHealList[i].rateVal == SkillParam.E_VAL.DAMAGE_RATE)
				{
					float rate = m_AddAttackHealList[i].val / 100.0f;
					// Example: val 15 with sendDamage 333 gives 333 * 0.15 = 49.95, then 50.45,
					// then 50.
					int damage = (int)(sendDamage * rate + 0.5f);
					value += damage;
				}
				else
				{
					value += m_AddAttackHealList[i].val;
				}
			}
		}

		return value;
	}

	//--------------------
	// 貫通攻撃
	//--------------------
	/// <summary>
	/// 貫通攻撃フラグ
	/// </summary>
	private bool m_bPiercing = false;

	/// <summary>
	/// Turning piercing on or off leaves the stored front and back rates unchanged.
	/// </summary>
	public void SetPiercingFlag(bool bOn)
	{
		m_bPiercing = bOn;
	}

	public bool IsPiercingFlag()
	{
		return m_bPiercing;
	}

	/// <summary>
	/// 貫通ダメージ率
	/// </summary>
	private float[] m_PiercingRate = new float[2];

	/// <summary>
	/// 貫通ダメージ率をセット
	/// </summary>
	public void SetPiercingRate(float frontRate, float backRate)
	{
		// Overwrites both rates. SetDefaultPiercingRate puts the base table values back.
		m_PiercingRate[0] = frontRate;
		m_PiercingRate[1] = backRate;
	}

	/// <summary>
	/// Copies the base rates into every slot of m_PiercingRate. The constructor calls it, so a new
	/// instance starts with the base rates.
	/// </summary>
	public void SetDefaultPiercingRate()
	{
		for (int i = 0; i < m_PiercingRate.Length; i++)
		{
			m_PiercingRate[i] = BASE_PIERCING_RATE[i];
		}
	}

	/// <summary>
	/// 貫通ダメージ率をゲット
	/// </summary>
	public void GetPiercingRate(ref float frontRate, ref float backRate)
	{
		// Returns the two rates through ref parameters; index 0 is the front rate and index 1 the
		// back rate.
		frontRate = m_PiercingRate[0];
		backRate = m_PiercingRate[1];
	}

	//------------------------------------
	// ターン毎の上昇減少バフ
	//------------------------------------
	class TurnBuffParam
	{
		public E_PARTS parts;			// パーツ
		public bool bRate;				// true:倍率での計算/false:固定値加算での計算
		public int val;					// 効果量
		public int addVal;				// 更新時増減値
		/// <summary>
		/// -1 turns the cap off. A cap is applied only during an update, so a starting val above
		/// maxVal stays until the next Update.
		/// </summary>
		public int maxVal;				// 最大値(値が0より下回ったら消滅)
	}

	private List<TurnBuffParam> m_TurnBuffList = new List<TurnBuffParam>();
	
	/// <summary>
	/// Turn buffs never expire by time. They disappear only when repeated addVal changes bring val
	/// to 0 or below.
	/// </summary>
	public void AddTurnBuff(E_PARTS parts, bool bRate, int val, int addVal, int maxVal)
	{
		TurnBuffParam param = new TurnBuffParam();
		param.parts = parts;
		param.bRate = bRate;
		param.val = val;
		param.addVal = addVal;
		param.maxVal = maxVal;
		
		m_TurnBuffList.Add(param);
	}
	
	/// <summary>
	/// Example: val 10, addVal 5, maxVal 20 gives 15, then 20, then stays at 20. With addVal -5 it
	/// gives 5, then 0, and the entry is removed.
	/// </summary>
	private void AddTurnBuffUpdate()
	{
		for (int i = m_TurnBuffList.Count - 1; i >= 0; i--)
		{
			m_TurnBuffList[i].val += m_TurnBuffList[i].addVal;
			// The removal check comes before the cap, so a falling buff is removed as soon as it
			// reaches 0 or below, whatever its cap.
			if (m_TurnBuffList[i].val <= 0)
			{
				m_TurnBuffList[i].val = 0;
				m_TurnBuffList.Remove(m_TurnBuffList[i]);
			}
			// 最大値
			else if (m_TurnBuffList[i].maxVal != -1 && m_TurnBuffList[i].maxVal < m_TurnBuffList[i].val)
			{
				m_TurnBuffList[i].val = m_TurnBuffList[i].maxVal;
			}
		}
	}
	
	/// <summary>
	/// Adds up the val of entries whose part and bRate match. Turn buffs are always added as gains;
	/// down stays 0.
	/// </summary>
	public int GetTotalTurnBuff(E_PARTS parts, bool bRate)
	{
		int up = 0;
		int down = 0;
		
		for (int i = 0; i < m_TurnBuffList.Count; i++)
		{
			if(m_TurnBuffList[i].parts == parts && m_TurnBuffList[i].bRate == bRate)
			{
				up += m_TurnBuffList[i].val;
			}
		}
		
		return up - down;
	}

	//-----------------------
	// 即死付与
	//-----------------------
	private class AddDeathParam
	{
		/// <summary>
		/// The trigger type. AttackDeathSuccess only acts on SEND_DAMAGE_LIFE_PERCENT,
		/// TRUE_DAMAGE_CRITICAL, RARE_COST_UNIT and DOWN_COST_UNIT; an entry with any other value
		/// never triggers.
		/// </summary>
		public SkillParam.E_VAL condition_1;
		public SkillParam.E_VAL condition_2;
		public SkillParam.E_VAL condition_3;
		/// <summary>
		/// A target life percentage, compared with tgtLifePer using the comparison that condition_3
		/// selects.
		/// </summary>
		public int condition_4;
		public int remain;
	}

	// 即死付与リスト
	private List<AddDeathParam> m_AddDeathList = new List<AddDeathParam>();

	/// <summary>
	/// remain follows the shared countdown convention in AddDeathUpdate. AttackDeathSuccess itself
	/// does not look at remain.
	/// </summary>
	public void AddDeath(SkillParam.E_VAL condition_1, SkillParam.E_VAL condition_2, SkillParam.E_VAL condition_3, int condition_4, int remain)
	{
		AddDeathParam param = new AddDeathParam();
		param.condition_1 = condition_1;
		param.condition_2 = condition_2;
		param.condition_3 = condition_3;
		param.condition_4 = condition_4;
		param.remain = remain;

		m_AddDeathList.Add(param);
	}

	/// <summary>
	/// 即死付与更新
	/// </summary>
	private void AddDeathUpdate(bool bForeFront)
	{
		for (int i = m_AddDeathList.Count - 1; i >= 0; i--)
		{
			bool bDel = false;
			
			if (m_AddDeathList[i].remain > 0) {
				m_AddDeathList[i].remain--;
				if (m_AddDeathList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if(m_AddDeathList[i].remain == FORE_FRONT_TURN)
			{
				if(bForeFront)
				{
					bDel = true;
				}
			}
			
			if (bDel)
			{
				m_AddDeathList[i].remain = 0;
				m_AddDeathList.Remove(m_AddDeathList[i]);
			}
		}
	}

	/// <summary>
	/// 攻撃時に即死が成立するか判定
	/// </summary>
	public bool AttackDeathSuccess(int tgtLifePer, bool bCritical, SkillParam.E_VAL rareVal)
	{
		// Returns true if any single entry's trigger is met. There is no roll here, so a caller
		// wanting a chance has to apply it separately.
		bool bDeath = false;
		
		for( int i=0; i<m_AddDeathList.Count; i++ ) {
			
			// Example: SEND_DAMAGE_LIFE_PERCENT with DAMAGE_CONDITION_LIFE, DOWN and condition_4
			// 30 triggers at a target life of 25 or 30, but not at 31.
			switch(m_AddDeathList[i].condition_1)
			{
			case SkillParam.E_VAL.SEND_DAMAGE_LIFE_PERCENT:
				if(m_AddDeathList[i].condition_2 == SkillParam.E_VAL.DAMAGE_CONDITION_LIFE)
				{
					if(m_AddDeathList[i].condition_3 == SkillParam.E_VAL.EQUAL)
					{
						if(m_AddDeathList[i].condition_4 == tgtLifePer)
						{
							bDeath = true;
						}
					}
					else if(m_AddDeathList[i].condition_3 == SkillParam.E_VAL.UP)
					{
						if(m_AddDeathList[i].condition_4 <= tgtLifePer)
						{
							bDeath = true;
						}
					}
					else if(m_AddDeathList[i].condition_3 == SkillParam.E_VAL.DOWN)
					{
						if(m_AddDeathList[i].condition_4 >= tgtLifePer)
						{
							bDeath = true;
						}
					}
				}
				else
				{
					// If condition_2 is anything other than DAMAGE_CONDITION_LIFE, a
					// SEND_DAMAGE_LIFE_PERCENT entry triggers on every check, without comparing
					// life.
					bDeath = true;
				}
				break;
					
			case SkillParam.E_VAL.TRUE_DAMAGE_CRITICAL:
				if(bCritical)
				{
					bDeath = true;
				}
				break;
					
			case SkillParam.E_VAL.RARE_COST_UNIT:
				if(rareVal == SkillParam.E_VAL.MY_UP_RARE)
				{
					bDeath = true;
				}
				break;
			case SkillParam.E_VAL.DOWN_COST_UNIT:
				if(rareVal == SkillParam.E_VAL.MY_DOWN_RARE)
				{
					bDeath = true;
				}
				break;
			}
		}

		return bDeath;
	}

	//------------------------
	// パーツ強化 / デバフ
	//------------------------
	private class AddAttrParam
	{
		public Param.E_ATTR attr;		// 強化属性
		public E_PARTS parts;			// 強化パーツ
		public float val;				// 増加量	
		public int remain;				// 効果残りターン数
	}

	private List<AddAttrParam> m_AddAttrList = new List<AddAttrParam>();

	/// <summary>
	/// val is a float, and GetTotalAddAttr sums it for entries whose attr and part both match.
	/// remain follows the shared countdown convention.
	/// </summary>
	public void AddAttr(Param.E_ATTR attr, E_PARTS parts, float val, int remain)
	{
		AddAttrParam param = new AddAttrParam();
		param.attr = attr;
		param.parts = parts;
		param.val = val;
		param.remain = remain;

		m_AddAttrList.Add(param);
	}

	private void AddAttrUpdate(bool bForeFront)
	{
		for (int i = m_AddAttrList.Count - 1; i >= 0; i--)
		{
			bool bDel = false;

			if (m_AddAttrList[i].remain > 0)
			{
				m_AddAttrList[i].remain--;
				if (m_AddAttrList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if (m_AddAttrList[i].remain == FORE_FRONT_TURN)
			{
				if (bForeFront)
				{
					bDel = true;
				}
			}

			if (bDel)
			{
				m_AddAttrList[i].remain = 0;
				m_AddAttrList.Remove(m_AddAttrList[i]);
			}
		}
	}

	/// <summary>
	/// Returns 0.0 when nothing matches. Otherwise it returns the plain sum, with no clamp and no
	/// split into buffs and debuffs.
	/// </summary>
	public float GetTotalAddAttr(Param.E_ATTR attr, E_PARTS parts)
	{
		float val = 0.0f;

		for (int i = 0; i < m_AddAttrList.Count; i++)
		{
			if (m_AddAttrList[i].attr == attr && m_AddAttrList[i].parts == parts)
			{
				val += m_AddAttrList[i].val;
			}
		}

		return val;
	}

	//---------------------
	// 攻撃頻度変化
	//---------------------
	/// <summary>
	/// 現在行動ターン
	/// </summary>
	private int m_AttackFrequency;

	/// <summary>
	/// 指定行動ターン
	/// </summary>
	private int m_AttackFrequencyMax;

	/// <summary>
	/// 残りターン
	/// </summary>
	private int m_AttackFrequencyRemain = EVER_TURN;

	/// <summary>
	/// Sets both the counter and the cycle length to frequency, so the unit starts out unable to
	/// attack. A frequency of 0 or below turns the mechanism off. remain decides when
	/// SetAttackFrequency(0, 0) is called to clear it.
	/// </summary>
	public void SetAttackFrequency(int frequency, int remain)
	{
		m_AttackFrequency = m_AttackFrequencyMax = frequency;
		m_AttackFrequencyRemain = remain;
	}

	/// <summary>
	/// Example with frequency 2: the counter goes 2 when set, then 1 and 0 on the next two updates,
	/// then reset to 2. IsAttackForbidden is false only at 0, so the unit can attack on one update
	/// in every three.
	/// </summary>
	private void AttackFrequencyUpdate(bool bForeFront)
	{
		if (m_AttackFrequencyMax > 0)
		{
			m_AttackFrequency--;
			if (m_AttackFrequency < 0)
			{
				m_AttackFrequency = m_AttackFrequencyMax;
			}
		}

		// The counter steps before the lifetime is checked. On the update where the lifetime runs
		// out, everything is cleared to 0, which allows attacks again.
		if (m_AttackFrequencyRemain > 0)
		{
			m_AttackFrequencyRemain--;
			if (m_AttackFrequencyRemain <= 0)
			{
				SetAttackFrequency(0, 0);
			}
		}
		else if (m_AttackFrequencyRemain == FORE_FRONT_TURN)
		{
			if (bForeFront)
			{
				SetAttackFrequency(0, 0);
			}
		}
	}

	//--------------------------
	// 攻撃回数 / 回復回数変化
	//--------------------------
	/// <summary>
	/// 攻撃回数
	/// </summary>
	private int m_AttackCount = 1;
	
	/// <summary>
	/// 攻撃回数倍率
	/// </summary>
	private float m_AttackCountRate = 1.0f;
	
	/// <summary>
	/// 残りターン
	/// </summary>
	private int m_AttackCountRemain = EVER_TURN;
	
	/// <summary>
	/// 攻撃回数設定
	/// </summary>
	public void SetAttackCount(int count, float rate, int remain)
	{
		// A single slot, overwritten by each call. When remain runs out, AttackCountUpdate resets
		// it to one attack at rate 1.0.
		m_AttackCount = count;
		m_AttackCountRate = rate;
		m_AttackCountRemain = remain;
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	private void AttackCountUpdate(bool bForeFront)
	{
		// Follows the shared countdown convention. A count set with remain EVER_TURN or 0 stays
		// until SetAttackCount is called again.
		if (m_AttackCountRemain > 0)
		{
			m_AttackCountRemain--;
			if (m_AttackCountRemain <= 0)
			{
				SetAttackCount(1, 1.0f, 0);
			}
		}
		else if (m_AttackCountRemain == FORE_FRONT_TURN)
		{
			if (bForeFront)
			{
				SetAttackCount(1, 1.0f, 0);
			}
		}
	}
	
	/// <summary>
	/// 攻撃回数取得
	/// </summary>
	public int GetAttackCount()
	{
		return m_AttackCount;
	}

	/// <summary>
	/// 攻撃回数倍率取得
	/// </summary>
	public float GetAttackCountRate()
	{
		return m_AttackCountRate;
	}

	/// <summary>
	/// 攻撃行動不可能か
	/// </summary>
	public bool IsAttackForbidden()
	{
		bool bForbid = false;

		// Any attack-ban entry blocks attacking, whatever its unit-count value. Otherwise
		// attacking is blocked while an attack-frequency cycle is running and its counter is above
		// 0.
		if (m_ForbiddenAttackList.Count > 0)
		{
			bForbid = true;
		}
		else if (m_AttackFrequencyMax > 0 && m_AttackFrequency > 0)
		{
			bForbid = true;
		}

		return bForbid;
	}

	//-------------------------------
	// コンディション変更不可
	//-------------------------------
	/// <summary>
	/// コンディション固定中か
	/// </summary>
	private bool m_bConditionFix = false;
	
	/// <summary>
	/// コンディション固定
	/// </summary>
	public void SetConditionFix(E_CONDITION condition)
	{
		// Also forces the condition to the given value. Within this class only the constructor and
		// SetBattleSpStatusInfo clear the flag, so later AddCondition calls are dropped.
		m_bConditionFix = true;
		m_Condition = condition;
	}

	/// <summary>
	/// 隠密
	/// </summary>
	private bool m_bStealth = false;

	/// <summary>
	/// 隠密中残り時間
	/// </summary>
	private int m_StealthRemain = 0;

	/// <summary>
	/// 隠密中にする
	/// </summary>
	public void SetStealth(bool bStealth, int remain)
	{
		// remain follows the shared countdown convention. When it runs out, StealthUpdate calls
		// SetStealth(false, 0), and a remain of 0 or EVER_TURN keeps the given flag until the next
		// SetStealth call.
		m_bStealth = bStealth;
		m_StealthRemain = remain;
	}

	/// <summary>
	/// 継続リミット計測
	/// </summary>
	private void StealthUpdate(bool bForeFront)
	{
		// Uses the same expiry rules as attack count, protect and heal support.
		if (m_StealthRemain > 0)
		{
			m_StealthRemain--;
			if (m_StealthRemain <= 0)
			{
				SetStealth(false, 0);
			}
		}
		else if (m_StealthRemain == FORE_FRONT_TURN)
		{
			if (bForeFront)
			{
				SetStealth(false, 0);
			}
		}
	}

	/// <summary>
	/// 隠密中か
	/// </summary>
	public bool IsStealth()
	{
		return m_bStealth;
	}

	//--------------------------
	// 対象までの距離がNマス以上と離れているほど与えるダメージが増加
	//--------------------------
	// 距離による増減割合
	private int m_DistanceSendDamageRate = 100;

	/// <summary>
	/// 与ダメジ増減振り幅を設定
	/// </summary>
	public void SetDistanceSendDamageRate( int rate )
	{
		// Only values above 100 turn distance scaling on; 100 or below makes
		// GetDistanceSendDamageRate return 1.0 whatever the distance.
		m_DistanceSendDamageRate = rate;
	}

	/// <summary>
	/// 距離で与ダメ増減
	/// </summary>
	public float GetDistanceSendDamageRate( int dist )
	{
		//補正が100以下であれば距離による増減を行わない
		if(m_DistanceSendDamageRate <= 100) {
			return 1.0f;
		}


		float rateVal = 1.0f;
		int maxDist = 8;
		// The distance is measured against a fixed divisor of 8, and nothing caps it, so distances
		// beyond 8 keep raising the multiplier.
		float rateDist = dist / (float)maxDist;

		if( rateDist <= 0.0f ) {
			// 補正なし
			rateVal = 1.0f;
		}
		else {
			// Example: rate 150 at distance 4 gives 1 + 1.5 * 0.5 = 1.75. At distance 16 with rate
			// 200 it gives 1 + 2 * 2 = 5. A distance of 0 or below takes the branch above and
			// stays at 1.0.
			rateVal = 1.0f + ( m_DistanceSendDamageRate / 100.0f ) * rateDist;
		}

		return rateVal;
	}

	/// <summary>
	/// 攻撃対象を変更 (カバー)
	/// </summary>
	private int m_ProtectChaNo = -1;
	/// <summary>
	/// Counts down under the shared countdown convention. When it runs out, ProtectUpdate sets the
	/// target back to -1.
	/// </summary>
	private int m_ProtectRemain = 0;

	/// <summary>
	/// A single slot: a new call replaces the previous target and its remain.
	/// </summary>
	public void SetProtectChaNo(int chaNo, int remain)
	{
		m_ProtectChaNo = chaNo;
		m_ProtectRemain = remain;
	}

	/// <summary>
	/// 継続リミット計測
	/// </summary>
	private void ProtectUpdate(bool bForeFront)
	{
		// Uses the same expiry rules as stealth, with -1 as the cleared target.
		if (m_ProtectRemain > 0)
		{
			m_ProtectRemain--;
			if (m_ProtectRemain <= 0)
			{
				SetProtectChaNo(-1, 0);
			}
		}
		else if (m_ProtectRemain == FORE_FRONT_TURN)
		{
			if (bForeFront)
			{
				SetProtectChaNo(-1, 0);
			}
		}
	}

	/// <summary>
	/// 攻撃対象を変更チェック
	/// </summary>
	public int GetProtectChaNo()
	{
		return m_ProtectChaNo;
	}

	//---------------------------
	// 献身
	//---------------------------
	private int m_HealSupportVal = 0;
	/// <summary>
	/// When it runs out, HealSupportUpdate resets both the value and the remain to 0.
	/// </summary>
	private int m_HealSupportRemain = 0;

	/// <summary>
	/// Overwrites any previous value. HealSupportUpdate clears it back to 0 when remain runs out.
	/// </summary>
	public void SetHealSupport(int val, int remain)
	{
		m_HealSupportVal = val;
		m_HealSupportRemain = remain;
	}

	private void HealSupportUpdate(bool bForeFront)
	{
		if (m_HealSupportRemain > 0)
		{
			m_HealSupportRemain--;
			if (m_HealSupportRemain <= 0)
			{
				SetHealSupport(0, 0);
			}
		}
		else if (m_HealSupportRemain == FORE_FRONT_TURN)
		{
			if (bForeFront)
			{
				SetHealSupport(0, 0);
			}
		}
	}

	public int GetHealSupportVal()
	{
		// Returns 0 when no heal support is active.
		return m_HealSupportVal;
	}

	//---------------------------
	// 攻撃禁止
	//---------------------------
	/// <summary>
	/// 攻撃禁止情報
	/// </summary>
	class ForbiddenAttackParam
	{
		/// <summary>
		/// A value above 0 lets ClearAddForbiddenAttack end the ban early. Entries with 0 or below
		/// end only through the countdown.
		/// </summary>
		public int unitExistNum;		// ユニット数条件
		public int remain;				// 効果残りターン数
	}

	private List<ForbiddenAttackParam> m_ForbiddenAttackList = new List<ForbiddenAttackParam>();
	/// <summary>
	/// 攻撃禁止状態付与
	/// </summary>
	public void AddForbiddenAttack(int existNum, int remain)
	{
		// Each call adds a separate ban. IsAttackForbidden stays true until every ban is removed.
		ForbiddenAttackParam param = new ForbiddenAttackParam();
		param.unitExistNum = existNum;
		param.remain = remain;
		
		m_ForbiddenAttackList.Add(param);
	}
	/// <summary>
	/// 攻撃禁止状態付与更新
	/// </summary>
	private void AddForbiddenAttackUpdate(bool bForeFront)
	{
		// Uses the shared countdown convention. An entry with EVER_TURN or 0 is removed only by
		// ClearAddForbiddenAttack, and only if its unit count is positive.
		for (int i = m_ForbiddenAttackList.Count - 1; i >= 0; i--)
		{
			bool bDel = false;

			if (m_ForbiddenAttackList[i].remain > 0) {
				m_ForbiddenAttackList[i].remain--;
				if (m_ForbiddenAttackList[i].remain <= 0)
				{
					bDel = true;
				}
			}
			else if(m_ForbiddenAttackList[i].remain == FORE_FRONT_TURN)
			{
				if(bForeFront)
				{
					bDel = true;
				}
			}
			
			if (bDel)
			{
				m_ForbiddenAttackList.Remove(m_ForbiddenAttackList[i]);
			}
		}
	}

	/// <summary>
	/// 攻撃禁止状態解除
	/// </summary>
	public void ClearAddForbiddenAttack(int existNum)
	{
		// Removes each ban whose positive unit count is at or above existNum. Example: a ban with
		// unitExistNum 3 is removed when existNum is 2 or 3, and kept when existNum is 4.
		for (int i = m_ForbiddenAttackList.Count - 1; i >= 0; i--)
		{
			bool bClear = false;

			//ユニット数条件が指定されている場合
			if (m_ForbiddenAttackList[i].unitExistNum > 0)
			{
				//配置されているユニット数が規定満たしている場合
				if (m_ForbiddenAttackList[i].unitExistNum >= existNum)
				{
					bClear = true;
				}
			}

			if (bClear)
			{
				m_ForbiddenAttackList.Remove(m_ForbiddenAttackList[i]);
			}
		}
	}

	/// <summary>
	/// Builds a dictionary whose keys match the field names. Each list becomes a List&lt;object&gt;
	/// of per-entry dictionaries, with enums stored as int and the two piercing rates under
	/// separate keys. SetBattleSpStatusInfo reads back exactly these keys.
	/// </summary>
	public Dictionary<string, object> CalcBattleSpStatusInfo()
	{
		Dictionary<string, object> battleSpStatusInfoObject = new Dictionary<string, object>();

		//シリアライズ処理
		List<object> m_BuffDebuffList_Dic = new List<object>();
		for (int j = 0; j < this.m_BuffDebuffList.Count; j++)
		{
			Dictionary<string, object> m_BuffDebuffList_Object = new Dictionary<string, object>();

			m_BuffDebuffList_Object.Add("bBuff", this.m_BuffDebuffList[j].bBuff);
			// Enums are written as their int value, and the loader casts that int back to the
			// enum.
			m_BuffDebuffList_Object.Add("parts", (int)this.m_BuffDebuffList[j].parts);
			m_BuffDebuffList_Object.Add("bRate", this.m_BuffDebuffList[j].bRate);
			m_BuffDebuffList_Object.Add("val", this.m_BuffDebuffList[j].val);
			m_BuffDebuffList_Object.Add("remain", this.m_BuffDebuffList[j].remain);
			m_BuffDebuffList_Object.Add("opt", (int)this.m_BuffDebuffList[j].opt);

			m_BuffDebuffList_Dic.Add(m_BuffDebuffList_Object);
		}
		battleSpStatusInfoObject.Add("m_BuffDebuffList", m_BuffDebuffList_Dic);

		List<object> m_DelayBuffDebuffList_Dic = new List<object>();
		for (int j = 0; j < this.m_DelayBuffDebuffList.Count; j++)
		{
			Dictionary<string, object> m_DelayBuffDebuffList_Object = new Dictionary<string, object>();

			m_DelayBuffDebuffList_Object.Add("bBuff", this.m_DelayBuffDebuffList[j].bBuff);
			m_DelayBuffDebuffList_Object.Add("parts", (int)this.m_DelayBuffDebuffList[j].parts);
			m_DelayBuffDebuffList_Object.Add("bRate", this.m_DelayBuffDebuffList[j].bRate);
			m_DelayBuffDebuffList_Object.Add("val", this.m_DelayBuffDebuffList[j].val);
			m_DelayBuffDebuffList_Object.Add("remain", this.m_DelayBuffDebuffList[j].remain);
			m_DelayBuffDebuffList_Object.Add("opt", (int)this.m_DelayBuffDebuffList[j].opt);

			m_DelayBuffDebuffList_Dic.Add(m_DelayBuffDebuffList_Object);
		}
		battleSpStatusInfoObject.Add("m_DelayBuffDebuffList", m_DelayBuffDebuffList_Dic);

		List<object> m_DamageReduction_Dic = new List<object>();
		for (int j = 0; j < this.m_DamageReduction.Count; j++)
		{
			Dictionary<string, object> m_DamageReduction_Object = new Dictionary<string, object>();

			m_DamageReduction_Object.Add("ctg", (int)this.m_DamageReduction[j].ctg);
			m_DamageReduction_Object.Add("reduction", this.m_DamageReduction[j].reduction);
			m_DamageReduction_Object.Add("bOne", this.m_DamageReduction[j].bOne);
			m_DamageReduction_Object.Add("remain", this.m_DamageReduction[j].remain);
			m_DamageReduction_Object.Add("val", (int)this.m_DamageReduction[j].val);
			m_DamageReduction_Object.Add("threshold_value", this.m_DamageReduction[j].threshold_value);

			m_DamageReduction_Dic.Add(m_DamageReduction_Object);
		}
		battleSpStatusInfoObject.Add("m_DamageReduction", m_DamageReduction_Dic);

		List<object> m_LifeCondiList_Dic = new List<object>();
		for (int j = 0; j < this.m_LifeCondiList.Count; j++)
		{
			Dictionary<string, object> m_LifeCondiList_Object = new Dictionary<string, object>();

			m_LifeCondiList_Object.Add("bBuff", this.m_LifeCondiList[j].bBuff);
			m_LifeCondiList_Object.Add("parts", (int)this.m_LifeCondiList[j].parts);
			m_LifeCondiList_Object.Add("bRate", this.m_LifeCondiList[j].bRate);
			m_LifeCondiList_Object.Add("val", this.m_LifeCondiList[j].val);
			m_LifeCondiList_Object.Add("condition", (int)this.m_LifeCondiList[j].condition);
			m_LifeCondiList_Object.Add("lifePer", this.m_LifeCondiList[j].lifePer);
			m_LifeCondiList_Object.Add("remain", this.m_LifeCondiList[j].remain);

			m_LifeCondiList_Dic.Add(m_LifeCondiList_Object);
		}
		battleSpStatusInfoObject.Add("m_LifeCondiList", m_LifeCondiList_Dic);

		List<object> m_DefBreakList_Dic = new List<object>();
		for (int j = 0; j < this.m_DefBreakList.Count; j++)
		{
			Dictionary<string, object> m_DefBreakList_Object = new Dictionary<string, object>();

			m_DefBreakList_Object.Add("val", this.m_DefBreakList[j].val);
			m_DefBreakList_Object.Add("remain", this.m_DefBreakList[j].remain);

			m_DefBreakList_Dic.Add(m_DefBreakList_Object);
		}
		battleSpStatusInfoObject.Add("m_DefBreakList", m_DefBreakList_Dic);

		List<object> m_AddHealList_Dic = new List<object>();
		for (int j = 0; j < this.m_AddHealList.Count; j++)
		{
			Dictionary<string, object> m_AddHealList_Object = new Dictionary<string, object>();

			m_AddHealList_Object.Add("val", this.m_AddHealList[j].val);
			m_AddHealList_Object.Add("remain", this.m_AddHealList[j].remain);

			m_AddHealList_Dic.Add(m_AddHealList_Object);
		}
		battleSpStatusInfoObject.Add("m_AddHealList", m_AddHealList_Dic);

		List<object> m_AddSlipDamageList_Dic = new List<object>();
		for (int j = 0; j < this.m_AddSlipDamageList.Count; j++)
		{
			Dictionary<string, object> m_AddSlipDamageList_Object = new Dictionary<string, object>();

			m_AddSlipDamageList_Object.Add("val", this.m_AddSlipDamageList[j].val);
			m_AddSlipDamageList_Object.Add("remain", this.m_AddSlipDamageList[j].remain);

			m_AddSlipDamageList_Dic.Add(m_AddSlipDamageList_Object);
		}
		battleSpStatusInfoObject.Add("m_AddSlipDamageList", m_AddSlipDamageList_Dic);

		// Revival, condition and the other single-slot states are written as top-level keys
		// instead of lists.
		battleSpStatusInfoObject.Add("m_RebirthType", (int)this.m_RebirthType);
		battleSpStatusInfoObject.Add("m_RebirthVal", this.m_RebirthVal);
		battleSpStatusInfoObject.Add("m_RebirthRemain", this.m_RebirthRemain);
		battleSpStatusInfoObject.Add("m_bRebirthBuff", this.m_bRebirthBuff);
		battleSpStatusInfoObject.Add("m_RebirthBuffParts", (int)this.m_RebirthBuffParts);
		battleSpStatusInfoObject.Add("m_RebirthBuffVal", this.m_RebirthBuffVal);
		battleSpStatusInfoObject.Add("m_Condition", (int)this.m_Condition);

		List<object> m_AddAttackHealList_Dic = new List<object>();
		for (int j = 0; j < this.m_AddAttackHealList.Count; j++)
		{
			Dictionary<string, object> m_AddAttackHealList_Object = new Dictionary<string, object>();

			m_AddAttackHealList_Object.Add("val", this.m_AddAttackHealList[j].val);
			m_AddAttackHealList_Object.Add("condition", (int)this.m_AddAttackHealList[j].condition);
			m_AddAttackHealList_Object.Add("rateVal", (int)this.m_AddAttackHealList[j].rateVal);
			m_AddAttackHealList_Object.Add("remain", this.m_AddAttackHealList[j].remain);

			m_AddAttackHealList_Dic.Add(m_AddAttackHealList_Object);
		}
		battleSpStatusInfoObject.Add("m_AddAttackHealList", m_AddAttackHealList_Dic);

		battleSpStatusInfoObject.Add("m_bPiercing", this.m_bPiercing);
		// The two piercing slots are split into their own front and back keys, not stored as an
		// array.
		battleSpStatusInfoObject.Add("m_PiercingRate_front", this.m_PiercingRate[0]);
		battleSpStatusInfoObject.Add("m_PiercingRate_back", this.m_PiercingRate[1]);

		List<object> m_TurnBuffList_Dic = new List<object>();
		for (int j = 0; j < this.m_TurnBuffList.Count; j++)
		{
			Dictionary<string, object> m_TurnBuffList_Object = new Dictionary<string, object>();

			m_TurnBuffList_Object.Add("parts", (int)this.m_TurnBuffList[j].parts);
			m_TurnBuffList_Object.Add("bRate", this.m_TurnBuffList[j].bRate);
			m_TurnBuffList_Object.Add("val", this.m_TurnBuffList[j].val);
			m_TurnBuffList_Object.Add("addVal", this.m_TurnBuffList[j].addVal);
			m_TurnBuffList_Object.Add("maxVal", this.m_TurnBuffList[j].maxVal);

			m_TurnBuffList_Dic.Add(m_TurnBuffList_Object);
		}
		battleSpStatusInfoObject.Add("m_TurnBuffList", m_TurnBuffList_Dic);

		List<object> m_AddDeathList_Dic = new List<object>();
		for (int j = 0; j < this.m_AddDeathList.Count; j++)
		{
			Dictionary<string, object> m_AddDeathList_Object = new Dictionary<string, object>();

			m_AddDeathList_Object.Add("condition_1", (int)this.m_AddDeathList[j].condition_1);
			m_AddDeathList_Object.Add("condition_2", (int)this.m_AddDeathList[j].condition_2);
			m_AddDeathList_Object.Add("condition_3", (int)this.m_AddDeathList[j].condition_3);
			m_AddDeathList_Object.Add("condition_4", this.m_AddDeathList[j].condition_4);
			m_AddDeathList_Object.Add("remain", this.m_AddDeathList[j].remain);

			m_AddDeathList_Dic.Add(m_AddDeathList_Object);
		}
		battleSpStatusInfoObject.Add("m_AddDeathList", m_AddDeathList_Dic);

		List<object> m_AddAttrList_Dic = new List<object>();
		for (int j = 0; j < this.m_AddAttrList.Count; j++)
		{
			Dictionary<string, object> m_AddAttrList_Object = new Dictionary<string, object>();

			m_AddAttrList_Object.Add("attr", (int)this.m_AddAttrList[j].attr);
			m_AddAttrList_Object.Add("parts", (int)this.m_AddAttrList[j].parts);
			m_AddAttrList_Object.Add("val", this.m_AddAttrList[j].val);
			m_AddAttrList_Object.Add("remain", this.m_AddAttrList[j].remain);

			m_AddAttrList_Dic.Add(m_AddAttrList_Object);
		}
		battleSpStatusInfoObject.Add("m_AddAttrList", m_AddAttrList_Dic);

		// Both the frequency counter and its cycle length are saved, so a restored unit continues
		// from the same point in its attack cycle.
		battleSpStatusInfoObject.Add("m_AttackFrequency", this.m_AttackFrequency);
		battleSpStatusInfoObject.Add("m_AttackFrequencyMax", this.m_AttackFrequencyMax);
		battleSpStatusInfoObject.Add("m_AttackFrequencyRemain", this.m_AttackFrequencyRemain);
		battleSpStatusInfoObject.Add("m_AttackCount", this.m_AttackCount);
		battleSpStatusInfoObject.Add("m_AttackCountRate", this.m_AttackCountRate);
		battleSpStatusInfoObject.Add("m_AttackCountRemain", this.m_AttackCountRemain);
		battleSpStatusInfoObject.Add("m_bConditionFix", this.m_bConditionFix);
		battleSpStatusInfoObject.Add("m_bStealth", this.m_bStealth);
		battleSpStatusInfoObject.Add("m_StealthRemain", this.m_StealthRemain);
		battleSpStatusInfoObject.Add("m_DistanceSendDamageRate", this.m_DistanceSendDamageRate);
		battleSpStatusInfoObject.Add("Provoke", this.Provoke);
		battleSpStatusInfoObject.Add("m_ProtectChaNo", this.m_ProtectChaNo);
		battleSpStatusInfoObject.Add("m_ProtectRemain", this.m_ProtectRemain);
		battleSpStatusInfoObject.Add("m_HealSupportVal", this.m_HealSupportVal);
		battleSpStatusInfoObject.Add("m_HealSupportRemain", this.m_HealSupportRemain);

		List<object> m_ForbiddenAttackList_Dic = new List<object>();
		for (int j = 0; j < this.m_ForbiddenAttackList.Count; j++)
		{
			Dictionary<string, object> m_ForbiddenAttackList_Object = new Dictionary<string, object>();

			m_ForbiddenAttackList_Object.Add("unitExistNum", this.m_ForbiddenAttackList[j].unitExistNum);
			m_ForbiddenAttackList_Object.Add("remain", this.m_ForbiddenAttackList[j].remain);

			m_ForbiddenAttackList_Dic.Add(m_ForbiddenAttackList_Object);
		}
		battleSpStatusInfoObject.Add("m_ForbiddenAttackList", m_ForbiddenAttackList_Dic);

		return battleSpStatusInfoObject;
	}

	/// <summary>
	/// Reads back what CalcBattleSpStatusInfo produced. List entries are appended through the Add
	/// methods without clearing first, so a freshly constructed instance ends up with the saved
	/// state. A missing key throws KeyNotFoundException, and a value of the wrong container type
	/// throws InvalidCastException.
	/// </summary>
	public void SetBattleSpStatusInfo(Dictionary<string, object> spObj)
	{
		// Each list must be stored as List<object> whose items are Dictionary<string, object>, the
		// shapes CalcBattleSpStatusInfo creates.
		List<object> m_BuffDebuffList_Dic = (List<object>)spObj["m_BuffDebuffList"];
		for (int j = 0; j < m_BuffDebuffList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_BuffDebuffList_Dic[j];

			// Each value is converted with ToString and then parsed, so both the original boxed
			// values and string forms of them load the same way.
			bool P_bBuff = (bool.Parse(dic["bBuff"].ToString()));
			BattleSpStatus.E_PARTS P_parts = (BattleSpStatus.E_PARTS)(int.Parse(dic["parts"].ToString()));
			bool P_bRate = (bool.Parse(dic["bRate"].ToString()));
			int P_val = int.Parse(dic["val"].ToString());
			int P_remain = int.Parse(dic["remain"].ToString());
			SkillParam.E_VAL P_opt = (SkillParam.E_VAL)(int.Parse(dic["opt"].ToString()));

			this.AddBuffDebuff(P_bBuff, P_parts, P_bRate, P_val, P_remain, P_opt);

			LibDebugLog.Log("\tAddBuffDebuff(" + P_bBuff + ", " + P_parts + ", " + P_bRate + ", " + P_val + ", " + P_remain + ", " + P_opt + ")");
		}

		List<object> m_DelayBuffDebuffList_Dic = (List<object>)spObj["m_DelayBuffDebuffList"];
		for (int j = 0; j < m_DelayBuffDebuffList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_DelayBuffDebuffList_Dic[j];

			bool D_bBuff = (bool.Parse(dic["bBuff"].ToString()));
			BattleSpStatus.E_PARTS D_parts = (BattleSpStatus.E_PARTS)(int.Parse(dic["parts"].ToString()));
			bool D_bRate = (bool.Parse(dic["bRate"].ToString()));
			int D_val = int.Parse(dic["val"].ToString());
			int D_remain = int.Parse(dic["remain"].ToString());
			SkillParam.E_VAL D_opt = (SkillParam.E_VAL)(int.Parse(dic["opt"].ToString()));

			this.AddDelayBuffDebuff(D_bBuff, D_parts, D_bRate, D_val, D_remain, D_opt);

			LibDebugLog.Log("\tAddDelayBuffDebuff(" + D_bBuff + ", " + D_parts + ", " + D_bRate + ", " + D_val + ", " + D_remain + ", " + D_opt + ")");
		}

		List<object> m_DamageReduction_Dic = (List<object>)spObj["m_DamageReduction"];
		for (int j = 0; j < m_DamageReduction_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_DamageReduction_Dic[j];
			
			E_REDUCTION_CTG DR_ctg = (E_REDUCTION_CTG)(int.Parse(dic["ctg"].ToString()));
			int DR_reduction = int.Parse(dic["reduction"].ToString());
			bool DR_bOne = (bool.Parse(dic["bOne"].ToString()));
			int DR_remain = int.Parse(dic["remain"].ToString());
			SkillParam.E_VAL DR_val = (SkillParam.E_VAL)(int.Parse(dic["val"].ToString()));
			int DR_threshold_value = int.Parse(dic["threshold_value"].ToString());

			this.AddDamageReduction(DR_ctg, DR_reduction, DR_bOne, DR_remain, DR_val, DR_threshold_value);
		}

		List<object> m_LifeCondiList_Dic = (List<object>)spObj["m_LifeCondiList"];
		for (int j = 0; j < m_LifeCondiList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_LifeCondiList_Dic[j];
			
			bool LC_bBuff = (bool.Parse(dic["bBuff"].ToString()));
			E_PARTS LC_parts = (E_PARTS)(int.Parse(dic["parts"].ToString()));
			bool LC_bRate = (bool.Parse(dic["bRate"].ToString()));
			int LC_val = int.Parse(dic["val"].ToString());
			SkillParam.E_VAL LC_condition = (SkillParam.E_VAL)(int.Parse(dic["condition"].ToString()));
			int LC_lifePer = int.Parse(dic["lifePer"].ToString());
			int LC_remain = int.Parse(dic["remain"].ToString());
			
			this.AddLifeCondiBuffDebuff(LC_bBuff, LC_parts, LC_bRate, LC_val, LC_condition, LC_lifePer, LC_remain);
		}

		List<object> m_DefBreakList_Dic = (List<object>)spObj["m_DefBreakList"];
		for (int j = 0; j < m_DefBreakList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_DefBreakList_Dic[j];

			int DB_val = int.Parse(dic["val"].ToString());
			int DB_remain = int.Parse(dic["remain"].ToString());

			this.AddDefBreak(DB_val, DB_remain);
		}

		List<object> m_AddHealList_Dic = (List<object>)spObj["m_AddHealList"];
		for (int j = 0; j < m_AddHealList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_AddHealList_Dic[j];

			int AH_val = int.Parse(dic["val"].ToString());
			int AH_remain = int.Parse(dic["remain"].ToString());
			this.AddHeal(AH_val, AH_remain);

		}

		List<object> m_AddSlipDamageList_Dic = (List<object>)spObj["m_AddSlipDamageList"];
		for (int j = 0; j < m_AddSlipDamageList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_AddSlipDamageList_Dic[j];

			int ASD_val = int.Parse(dic["val"].ToString());
			int ASD_remain = int.Parse(dic["remain"].ToString());

			this.AddSlipDamage(ASD_val, ASD_remain);
		}

		// Single-slot states are assigned directly, not through their Set methods, so values such
		// as a partly used revival remain are restored unchanged.
		m_RebirthType = (BattleSpStatus.E_REBIRTH)(int.Parse(spObj["m_RebirthType"].ToString()));
		m_RebirthVal = int.Parse(spObj["m_RebirthVal"].ToString());
		m_RebirthRemain = int.Parse(spObj["m_RebirthRemain"].ToString());
		m_bRebirthBuff = (bool.Parse(spObj["m_bRebirthBuff"].ToString()));
		m_RebirthBuffParts = (BattleSpStatus.E_PARTS)(int.Parse(spObj["m_RebirthBuffParts"].ToString()));
		m_RebirthBuffVal = int.Parse(spObj["m_RebirthBuffVal"].ToString());
		m_Condition = (BattleSpStatus.E_CONDITION)(int.Parse(spObj["m_Condition"].ToString()));

		List<object> m_AddAttackHealList_Dic = (List<object>)spObj["m_AddAttackHealList"];
		for (int j = 0; j < m_AddAttackHealList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_AddAttackHealList_Dic[j];

			int AAH_val = int.Parse(dic["val"].ToString());
			SkillParam.E_VAL AAH_condition = (SkillParam.E_VAL)(int.Parse(dic["condition"].ToString()));
			SkillParam.E_VAL AAH_rateVal = (SkillParam.E_VAL)(int.Parse(dic["rateVal"].ToString()));
			int AAH_remain = int.Parse(dic["remain"].ToString());
			
			this.AddAttackHeal(AAH_val, AAH_condition, AAH_rateVal, AAH_remain);
		}

		m_bPiercing = (bool.Parse(spObj["m_bPiercing"].ToString()));
		// Restores any custom rates in place of the defaults that the constructor set.
		m_PiercingRate[0] = float.Parse(spObj["m_PiercingRate_front"].ToString());
		m_PiercingRate[1] = float.Parse(spObj["m_PiercingRate_back"].ToString());

		List<object> m_TurnBuffList_Dic = (List<object>)spObj["m_TurnBuffList"];
		for (int j = 0; j < m_TurnBuffList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_TurnBuffList_Dic[j];
			
			E_PARTS TB_parts = (E_PARTS)(int.Parse(dic["parts"].ToString()));
			bool TB_bRate = (bool.Parse(dic["bRate"].ToString()));
			int TB_val = int.Parse(dic["val"].ToString());
			int TB_addVal = int.Parse(dic["addVal"].ToString());
			int TB_maxVal = int.Parse(dic["maxVal"].ToString());
			
			this.AddTurnBuff(TB_parts, TB_bRate, TB_val, TB_addVal, TB_maxVal);
		}

		List<object> m_AddDeathList_Dic = (List<object>)spObj["m_AddDeathList"];
		for (int j = 0; j < m_AddDeathList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_AddDeathList_Dic[j];
			
			SkillParam.E_VAL AD_condition_1 = (SkillParam.E_VAL)(int.Parse(dic["condition_1"].ToString()));
			SkillParam.E_VAL AD_condition_2 = (SkillParam.E_VAL)(int.Parse(dic["condition_2"].ToString()));
			SkillParam.E_VAL AD_condition_3 = (SkillParam.E_VAL)(int.Parse(dic["condition_3"].ToString()));
			int AD_condition_4 = int.Parse(dic["condition_4"].ToString());
			int AD_remain = int.Parse(dic["remain"].ToString());
			
			this.AddDeath(AD_condition_1, AD_condition_2, AD_condition_3, AD_condition_4, AD_remain);
		}

		List<object> m_AddAttrList_Dic = (List<object>)spObj["m_AddAttrList"];
		for (int j = 0; j < m_AddAttrList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_AddAttrList_Dic[j];
			
			Param.E_ATTR AA_attr = (Param.E_ATTR)(int.Parse(dic["attr"].ToString()));
			E_PARTS AA_parts = (E_PARTS)(int.Parse(dic["parts"].ToString()));
			float AA_val = float.Parse(dic["val"].ToString());
			int AA_remain = int.Parse(dic["remain"].ToString());
			
			this.AddAttr(AA_attr, AA_parts, AA_val, AA_remain);
		}

		// The counter and the cycle length are assigned separately; going through
		// SetAttackFrequency would reset the counter to the start of the cycle.
		m_AttackFrequency = int.Parse(spObj["m_AttackFrequency"].ToString());
		m_AttackFrequencyMax = int.Parse(spObj["m_AttackFrequencyMax"].ToString());
		m_AttackFrequencyRemain = int.Parse(spObj["m_AttackFrequencyRemain"].ToString());
		m_AttackCount = int.Parse(spObj["m_AttackCount"].ToString());
		m_AttackCountRate = float.Parse(spObj["m_AttackCountRate"].ToString());
		m_AttackCountRemain = int.Parse(spObj["m_AttackCountRemain"].ToString());
		m_bConditionFix = (bool.Parse(spObj["m_bConditionFix"].ToString()));
		m_bStealth = (bool.Parse(spObj["m_bStealth"].ToString()));
		m_StealthRemain = int.Parse(spObj["m_StealthRemain"].ToString());
		m_DistanceSendDamageRate = int.Parse(spObj["m_DistanceSendDamageRate"].ToString());
		Provoke = (bool.Parse(spObj["Provoke"].ToString()));
		m_ProtectChaNo = int.Parse(spObj["m_ProtectChaNo"].ToString());
		m_ProtectRemain = int.Parse(spObj["m_ProtectRemain"].ToString());
		m_HealSupportVal = int.Parse(spObj["m_HealSupportVal"].ToString());
		m_HealSupportRemain = int.Parse(spObj["m_HealSupportRemain"].ToString());

		// Attack bans are loaded last. Each one adds a separate entry, as AddForbiddenAttack does.
		List<object> m_ForbiddenAttackList_Dic = (List<object>)spObj["m_ForbiddenAttackList"];
		for (int j = 0; j < m_ForbiddenAttackList_Dic.Count; j++)
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)m_ForbiddenAttackList_Dic[j];
			
			int FA_unitExistNum = int.Parse(dic["unitExistNum"].ToString());
			int FA_remain = int.Parse(dic["remain"].ToString());
			
			this.AddForbiddenAttack(FA_unitExistNum, FA_remain);
		}
	}
}
