/*
 * Works out the damage of one attack from the attacker's and target's Param and BattleSpStatus,
 * and leaves static flags that describe that hit. DamageCalc builds lookup keys for each side
 * (category, rarity relation, attribute) and sums flat and percent buffs with them. It turns
 * attack and defence into a base value, then multiplies in attribute, random, condition, critical
 * and damage-rate factors. After clamping, it applies an instant-death check or a damage
 * reduction. It also changes the attacker's and target's condition as a side effect.
 */
using UnityEngine;

public class BattleCalc
{
	/// <summary>
	/// These flags are cleared at the start of every DamageCalc call, so they describe only the
	/// most recent hit.
	/// </summary>
	public static bool NowCritical { set; get; }
	public static bool NowDamageReduction { set; get; }
	public static bool NowWeak { set; get; }
	public static bool NowResist { set; get; }

	/// <summary>
	/// Used both as the critical multiplier and as the marker tested for a critical hit in
	/// DamageCalc.
	/// </summary>
	private static readonly float CRITICAL_VAL = 1.25f;
	/// <summary>
	/// Upper bound for any hit, and the damage dealt on a successful instant death.
	/// </summary>
	public static readonly int DAMAGE_MAX = 9999;

	//------------------------------------------
	private static float CalcDamageRandom()
	{
		// Range with int arguments excludes the upper bound, so val is 0 to 10 and the factor runs
		// from 1.00 to 1.10.
		int val = UnityEngine.Random.Range(0, 11);
		return 	(val + 100f) /100f;
	}

	//------------------------------------------
	private static float CalcDamageCritical( int critical )
	{
		// critical is a percent chance. Range(0, 100) yields 0 to 99, so with critical 30 exactly
		// 30 of the 100 values hit.
		if( critical <= 0 )
		{
			return 1f;
		}
		else if( critical >= 100 )
		{
			return CRITICAL_VAL;
		}
		else
		{
			int val = UnityEngine.Random.Range(0, 100);
			if( val < critical )
			{
				return CRITICAL_VAL;
			}
			else
			{
				return 1f;
			}
		}
	}
	
	//------------------------------------------
	private static float CalcAttr(	Param.E_ATTR actAttr,
									Param.E_ATTR trgAttr )
	{
		// The attributes form a cycle: ATTR_0 beats ATTR_1, ATTR_1 beats ATTR_2, ATTR_2 beats
		// ATTR_0, giving 1.2 for the winner and 0.8 for the reverse. Any other attacker attribute,
		// including NONE and ALL, takes the last branch.
		float rate = 1f;
		
		if( actAttr == Param.E_ATTR.ATTR_0 )
		{
			if( trgAttr == Param.E_ATTR.ATTR_1 )		rate = 1.2f;
			else if( trgAttr == Param.E_ATTR.ATTR_2 )	rate = 0.8f;
		}
		else if( actAttr == Param.E_ATTR.ATTR_1 )
		{
			if( trgAttr == Param.E_ATTR.ATTR_2 )		rate = 1.2f;
			else if( trgAttr == Param.E_ATTR.ATTR_0 )	rate = 0.8f;
		}
		else
		{
			if( trgAttr == Param.E_ATTR.ATTR_0 )		rate = 1.2f;
			else if( trgAttr == Param.E_ATTR.ATTR_1 )	rate = 0.8f;
		}
		
		return rate;
	}
	
	//------------------------------------------
	public static int DamageCalc(	ref Param				actParam,
									ref Param				trgParam,
									float					damageK,
									ref BattleSpStatus		actSpParam,
									ref BattleSpStatus		trgSpParam )
	{
		int damage = 0;
		NowCritical = false;
		NowWeak = false;
		NowResist = false;
		NowDamageReduction = false;

		// ライフ割合を取る
		int act_life = (int)actParam.NowLifePercent();
		// Life percentages are truncated to whole numbers before they are used for the
		// life-condition buffs.
		int trg_life = (int)trgParam.NowLifePercent();

		// Row 0 describes the target and keys the attacker's buffs, while row 1 describes the
		// attacker and keys the target's buffs. The columns are category, rarity relation and
		// attribute.
		SkillParam.E_VAL[,] side = new SkillParam.E_VAL[2,3];
		if( trgParam.Ctg == Unit.E_UNIT_CTG.SHORT ){	side[0,0] = SkillParam.E_VAL.NEAR_UNIT;		}
		else if(	trgParam.Ctg == Unit.E_UNIT_CTG.MIDDLE ){	side[0,0] = SkillParam.E_VAL.MIDDLE_UNIT;	}
		else if(	trgParam.Ctg == Unit.E_UNIT_CTG.LONG ){		side[0,0] = SkillParam.E_VAL.LONG_UNIT;		}
		else{ side[0,0] = SkillParam.E_VAL.NONE; }
		if( actParam.Ctg == Unit.E_UNIT_CTG.SHORT ) {	side[1,0] = SkillParam.E_VAL.NEAR_UNIT;		}
		else if( actParam.Ctg == Unit.E_UNIT_CTG.MIDDLE ){		side[1,0] = SkillParam.E_VAL.MIDDLE_UNIT;	}
		else if( actParam.Ctg == Unit.E_UNIT_CTG.LONG ){		side[1,0] = SkillParam.E_VAL.LONG_UNIT;		}
		else{ side[1,0] = SkillParam.E_VAL.NONE; }

		// The rarity keys are mirrored between the rows, so each side sees the relation from its
		// own point of view.
		if( actParam.Rarity < trgParam.Rarity ){	side[0,1] = SkillParam.E_VAL.MY_UP_RARE;	}
		else if( actParam.Rarity > trgParam.Rarity ){		side[0,1] = SkillParam.E_VAL.MY_DOWN_RARE;	}
		else { side[0,1] = SkillParam.E_VAL.NONE; }
		if( actParam.Rarity < trgParam.Rarity ){	side[1,1] = SkillParam.E_VAL.MY_DOWN_RARE;	}
		else if( actParam.Rarity > trgParam.Rarity ){		side[1,1] = SkillParam.E_VAL.MY_UP_RARE;	}
		else { side[1,1] = SkillParam.E_VAL.NONE; }


		// These chains have no else, so NONE or ALL leaves the cell at the array's default value.
		if( trgParam.Attr == Param.E_ATTR.ATTR_0 ){	side[0,2] = SkillParam.E_VAL.ATTR_0;	}
		else if( trgParam.Attr == Param.E_ATTR.ATTR_1 ){		side[0,2] = SkillParam.E_VAL.ATTR_1;	}
		else if( trgParam.Attr == Param.E_ATTR.ATTR_2 ){		side[0,2] = SkillParam.E_VAL.ATTR_2;	}
		if( actParam.Attr == Param.E_ATTR.ATTR_0 ) {	side[1,2] = SkillParam.E_VAL.ATTR_0;	}
		else if( actParam.Attr == Param.E_ATTR.ATTR_1 ){		side[1,2] = SkillParam.E_VAL.ATTR_1;	}
		else if( actParam.Attr == Param.E_ATTR.ATTR_2 ){		side[1,2] = SkillParam.E_VAL.ATTR_2;	}
		
		LibDebugLog.Log( side[0,0].ToString() + "  " + side[0,1].ToString() + "  " +side[1,0].ToString() + "  " + side[1,1].ToString() );
		// The false argument selects flat additions, summed over side-keyed, life-condition and
		// turn buffs.
		int act_atk_sp_add = actSpParam.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.ATK, false, side[0,0], side[0,1], side[0,2] ) +
							actSpParam.GetTotalLifeConditionBuffDebuff( BattleSpStatus.E_PARTS.ATK, false, act_life ) +
							actSpParam.GetTotalTurnBuff( BattleSpStatus.E_PARTS.ATK, false );
		
		int trg_def_sp_add = trgSpParam.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.DEF, false, side[1,0], side[1,1], side[1,2] ) +
							trgSpParam.GetTotalLifeConditionBuffDebuff( BattleSpStatus.E_PARTS.DEF, false, trg_life ) +
							trgSpParam.GetTotalTurnBuff( BattleSpStatus.E_PARTS.DEF, false );

		// The same three sources with true give percent modifiers.
		int act_atk_sp_per = actSpParam.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.ATK, true, side[0,0], side[0,1], side[0,2] ) +
							actSpParam.GetTotalLifeConditionBuffDebuff( BattleSpStatus.E_PARTS.ATK, true, act_life ) +
							actSpParam.GetTotalTurnBuff( BattleSpStatus.E_PARTS.ATK, true );
		
		int trg_def_sp_per = trgSpParam.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.DEF, true, side[1,0], side[1,1], side[1,2] ) +
							trgSpParam.GetTotalLifeConditionBuffDebuff( BattleSpStatus.E_PARTS.DEF, true, trg_life ) +
							trgSpParam.GetTotalTurnBuff( BattleSpStatus.E_PARTS.DEF, true );

		// Example: Atk 100, flat +20, percent +10 gives 120 * 1.1 = 132.
		float atk = (actParam.Atk + act_atk_sp_add) * ( 1f + (act_atk_sp_per/100f) );
		float def = (trgParam.Def + trg_def_sp_add) * ( 1f + (trg_def_sp_per/100f) );

		{
			// A def break of 30 scales def by 0.7. A break above 100 would make def negative, so
			// it is held at 0.
			float def_break_val = 1 - (actSpParam.GetTotalDefBreak()/100f);
			if( def_break_val != 1f )
			{
				def *= def_break_val;
				if( def < 0f ){ def = 0f; }
			}
		}

		// The base can be zero or negative when def is high. The clamp below still makes the hit
		// at least 1.
		float sa = (atk*2) - def;

		float attr_rate = CalcAttr(actParam.Attr, trgParam.Attr);
		
		float atk_attr_sp = actSpParam.GetTotalAddAttr( trgParam.Attr, BattleSpStatus.E_PARTS.ATK);
		float def_attr_sp = trgSpParam.GetTotalAddAttr( actParam.Attr, BattleSpStatus.E_PARTS.DEF);
		// The weak and resist flags follow the final rate after attribute buffs, not just the base
		// cycle.
		attr_rate += atk_attr_sp - def_attr_sp;
		
		if( attr_rate > 1f )
		{
			NowWeak = true;
		}
		else if( attr_rate < 1f )
		{
			NowResist = true;
		}

		float random = CalcDamageRandom();
		int atk_critical = actParam.Critical;
		
		atk_critical += actSpParam.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.CRITICAL_RATE, true, side[0,0], side[0,1], side[0,2] );
		atk_critical += actSpParam.GetTotalLifeConditionBuffDebuff( BattleSpStatus.E_PARTS.CRITICAL_RATE, true, act_life );

		BattleSpStatus.E_CONDITION condition =actSpParam.NowCondition();
		float cond_rate = 1f;
		// Condition adjusts both the multiplier and the critical chance. FINE and BAD shift the
		// chance by a random 1 to 3.
		switch( condition )
		{
		case BattleSpStatus.E_CONDITION.PERFECT:
			cond_rate = 1.1f;
			atk_critical += 5;
			break;
		
		case BattleSpStatus.E_CONDITION.FINE:
			cond_rate = 1.05f;
			atk_critical += UnityEngine.Random.Range(1, 4);
			break;

		case BattleSpStatus.E_CONDITION.NORMAL:
			cond_rate = 1f;
			break;
		
		case BattleSpStatus.E_CONDITION.BAD:
			cond_rate = 0.95f;
			atk_critical -= UnityEngine.Random.Range(1, 4);
			break;

		case BattleSpStatus.E_CONDITION.MORE_BAD:
			cond_rate = 0.9f;
			atk_critical -= 5;
			break;
		}

		float critical = CalcDamageCritical(atk_critical);
		// On a critical, a positive CRITICAL_DAMAGE buff replaces 1.25 with 1 + buff/100 (50 gives
		// 1.5), and a negative one cancels the critical.
		if( critical == CRITICAL_VAL )
		{
			int critical_damage = actSpParam.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.CRITICAL_DAMAGE, true, side[0,0], side[0,1], side[0,2] );

			if( critical_damage < 0 )
			{
				critical = 1f;
			}
			else if( critical_damage != 0 )
			{
				critical = 1f + ( critical_damage / 100f );
			}
		}

		float send_damagge_rate = 1f + (actSpParam.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.SEND_DAMAGE, true, side[0,0], side[0,1], side[0,2] )/ 100f);
		// The receive value is negated, so a RECEIVE_DAMAGE of 20 gives a rate of 0.8.
		float receive_damagge_rate = 1f + (trgSpParam.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.RECEIVE_DAMAGE, true, side[1,0], side[1,1], side[1,2] ) * -1/ 100f);
		
		// Adding 0.5 before the cast rounds positive results to the nearest integer.
		damage = (int)((sa * critical * attr_rate * random * cond_rate * damageK * send_damagge_rate * receive_damagge_rate) + 0.5f);
		
		damage = UnityLib.libMath.Clamp<int>(damage, 1, DAMAGE_MAX);

		// On success the damage is set to the maximum and critical is forced to CRITICAL_VAL. This
		// path skips damage reduction, so it always counts as critical below.
		if( actSpParam.AttackDeathSuccess( (int)trgParam.NowLifePercent(), (critical > 1f), side[0,1] ) )
		{
			damage = DAMAGE_MAX;
			critical = CRITICAL_VAL;
		}
		else
		{
			// Reduction is a percent held to 0 to 100. For example, 40 on 500 damage leaves 300,
			// and 100 can bring the damage down to 0.
			int damage_reduction = trgSpParam.GetDamageReduction( actParam.Ctg, damage, side[1,2] );
			float damage_rate = 1f;
			if( damage_reduction > 0 )
			{		// 被ダメージ軽減があったら
				damage_rate = damage_reduction / 100f;
				if( damage_rate < 0f ){ damage_rate = 0f; }
				else if( damage_rate > 1f ){ damage_rate = 1f; }

				int org_damage = damage;
				damage = org_damage - (int)(org_damage * damage_rate);
				damage = UnityLib.libMath.Clamp<int>(damage, 0, DAMAGE_MAX);
				NowDamageReduction = true;
			}

		}
		
		// コンディション上昇処理
		if( actSpParam.NowCondition() == BattleSpStatus.E_CONDITION.PERFECT ||
			actSpParam.NowCondition() == BattleSpStatus.E_CONDITION.FINE )
		{
			actSpParam.AddCondition( false, 1 );
		}
		else if(	actSpParam.NowCondition() == BattleSpStatus.E_CONDITION.BAD ||
					actSpParam.NowCondition() == BattleSpStatus.E_CONDITION.MORE_BAD )
		{
			actSpParam.AddCondition( true, 1 );
		}
		
		
		// A hit reduced by damage reduction is never reported as critical and changes no
		// condition. The target's condition changes only when the rate also favours the attacker.
		if( critical > 1f && !NowDamageReduction )
		{
			NowCritical = true;
			actSpParam.AddCondition( true, 1 );

			if( attr_rate > 1f )
			{
				trgSpParam.AddCondition( false, 1 );
				LibDebugLog.Log("\tActConditionUp!!  TrgConditionDown!!");
			}
			else
			{
				LibDebugLog.Log("\tActConditionUp!!");
			}
		}
		
		return damage;
	}

}
