using System;
using System.Collections.Generic;
using UnityEngine;
using UnityLib;

public class BattlePartyMng
{
	/// <summary>
	/// 攻撃状態
	/// </summary>
	private enum E_ATTACK_STATE
	{
		/// <summary>
		/// States of PartyAttackExec; with NONE the switch falls to its default case and the method
		/// returns true at once.
		/// </summary>
		NONE = 0,
		ATTACK_ANIM_WAIT,
		NUM_DISP_WAIT,
		ATTACK_AFTER_HEAL_WAIT,
		ATTACK_AFTER_SLIP_WAIT,
		ATTACK_AFTER_SKILL_WAIT,
	}

	/// <summary>
	/// Phase of UseSkillExec; with NONE neither case matches, so UseSkillExec returns true without
	/// doing anything.
	/// </summary>
	private enum E_SKILL_STATE
	{
		NONE = 0,
		SKILL_START,
		SKILL_WAIT,
	}

	/// <summary>
	/// Two entries indexed by the integer value of E_UNIT_SIDE; SendDamage relies on this to treat
	/// the other index as the target party.
	/// </summary>
	public Party[] m_Party;

	private E_ATTACK_STATE m_AttackState;

	/// <summary>
	/// Entry 0 is true when the enemy party's column 0 was empty at the last PartyActionCalc; entry
	/// 1 is the same for the player party's column 0.
	/// </summary>
	public bool[] m_bFrontNotExist;

	private E_SKILL_STATE m_SkillState;

	//SEを鳴らす
	public bool m_bShortAttackSe;
	public bool m_bMiddleAttackSe;
	public bool m_bArrowAttackSe;
	public bool m_bMagicAttackSe;
	/// <summary>
	/// The damage and critical flags are cleared in PartyAttack and checked once, right after
	/// DamageCalc has run for both parties.
	/// </summary>
	public bool m_bDamageSe;
	public bool m_bCriticalSe;

	/// <summary>
	/// jsonData needs at least two entries, one per party; the constructor is private, so only
	/// Create builds it.
	/// </summary>
	private BattlePartyMng( GameObject parentObj, Dictionary<string, object>[] jsonData )
	{
		m_Party = new Party[2];

		m_bFrontNotExist = new bool[2];
		for( int i = 0 ; i < m_Party.Length ; i++ )
		{
			// The side is cast from the array index, so m_Party[(int)side] finds the party of that
			// side.
			m_Party[i] = new Party( ( E_UNIT_SIDE )i, parentObj, jsonData[i] );
			m_bFrontNotExist[i] = false;
		}

		m_AttackState = E_ATTACK_STATE.NONE;
		m_SkillState = E_SKILL_STATE.NONE;
	}

	private static BattlePartyMng s_instance = null;
	public static BattlePartyMng I { get { return s_instance; } }


	/// <summary>
	/// A second call while an instance exists keeps the old one and ignores its arguments; the
	/// result is true in both cases.
	/// </summary>
	public static bool Create( GameObject parentObj, Dictionary<string, object>[] jsonData )
	{
		if ( s_instance == null )
		{
			s_instance = new BattlePartyMng( parentObj, jsonData );
		}
		return ( s_instance != null );
	}

	public static void Delete()
	{
		if ( s_instance != null )
		{
			if ( s_instance.m_Party != null )
			{
				for ( int i = 0 ; i < s_instance.m_Party.Length ; i++ )
				{
					s_instance.m_Party[i].Destroy();
				}
			}
			s_instance.m_Party = null;
			s_instance = null;
		}
	}

	/// <summary>
	/// スキルを使用するキャラがいるかチェック
	/// </summary>
	public bool IsCheckTimingUseSkill( SkillParam.E_TIMING timing )
	{
		// Stops at the first party with a character ready to use a skill at this timing and sets
		// m_SkillState to SKILL_START, so the next UseSkillExec call fires skills. When none is
		// found, m_SkillState is left as it was and both parties' use-skill flags are cleared.
		bool bCheck = false;
		for ( int i = 0 ; i < m_Party.Length ; i++ )
		{
			if ( m_Party[i].GetUseSkillChaNo( timing ) != -1 )
			{
				bCheck = true;
				m_SkillState = E_SKILL_STATE.SKILL_START;
				break;
			}
		}

		if ( bCheck == false )
		{
			for ( int i = 0 ; i < m_Party.Length ; i++ )
			{
				m_Party[i].ClrUseSkillFlag();
			}
		}

		return bCheck;
	}

	/// <summary>
	/// スキル使用処理
	/// </summary>
	public bool UseSkillExec( SkillParam.E_TIMING timing )
	{
		// Returns false while skill work remains. SKILL_START fires UseSkill on both parties and
		// returns false; SKILL_WAIT then decides whether to finish or chain.
		bool bEnd = true;
		switch ( m_SkillState )
		{
			case E_SKILL_STATE.SKILL_START:
				for ( int i = 0 ; i < m_Party.Length ; i++ )
				{
					m_Party[i].UseSkill();
				}
				m_SkillState = E_SKILL_STATE.SKILL_WAIT;
				bEnd = false;
				break;
			case E_SKILL_STATE.SKILL_WAIT:
				bEnd = true;

				for ( int i = 0 ; i < m_Party.Length ; i++ )
				{
					// A true result from either party keeps the state in SKILL_WAIT for another
					// call.
					if ( m_Party[i].IsAllPlayMyEffect() == true )
					{
						bEnd = false;
						break;
					}
				}

				if ( bEnd == true )
				{
					BattleBehaviour.I.ClrSkillInfo( E_UNIT_SIDE.PLAYER );
					BattleBehaviour.I.ClrSkillInfo( E_UNIT_SIDE.ENEMY );

					// Rechecking the same timing lets skills chain; the loop ends only when no
					// character reports a skill for it, and only then are max-life buffs and
					// debuffs applied.
					if ( IsCheckTimingUseSkill( timing ) == true )
					{
						m_SkillState = E_SKILL_STATE.SKILL_START;
						bEnd = false;
					}
					else
					{
						m_SkillState = E_SKILL_STATE.NONE;
						bEnd = true;

						for ( int i = 0 ; i < m_Party.Length ; i++ )
						{
							m_Party[i].SetMaxLifeBuffDebuff();
							m_Party[i].ClrUseSkillFlag();
						}
					}
				}
				break;
		}

		return bEnd;
	}

	/// <summary>
	/// パーティの行動計算
	/// 攻撃できるかチェック、できなければ前進する
	/// </summary>
	public bool PartyActionCalc( ref bool bShortAhead )
	{
		// bShortAhead is in/out: each party's IsAttackPossible may set it. isFrontNotExist for a
		// party is taken from the other party's column 0.
		bool isAttackPossible = false;

		for ( int i = 0 ; i < m_Party.Length ; i++ )
		{
			// Skill flags are cleared at the start of every action.
			m_Party[i].ClrUseSkillFlag();

			bool isFrontNotExist = false;
			if ( i == 0 )
			{
				int enemyForemostNum = m_Party[1].GetColumnUnitNum( 0 );
				m_bFrontNotExist[0] = ( enemyForemostNum <= 0 );
				isFrontNotExist = m_bFrontNotExist[0];
			}
			else
			{
				int playerForemostNum = m_Party[0].GetColumnUnitNum( 0 );
				m_bFrontNotExist[1] = ( playerForemostNum <= 0 );
				isFrontNotExist = m_bFrontNotExist[1];
			}

			if ( m_Party[i].IsAttackPossible( ref bShortAhead, isFrontNotExist ) )
			{
				isAttackPossible = true;
			}
		}

		if ( isAttackPossible )
		{
			if ( bShortAhead == true )
			{
				// Short advance is dropped if either side's front column is empty. Example: enemy
				// column 0 holds 0 units, so m_bFrontNotExist[0] is true, bShortAhead becomes
				// false and PartyAttack starts instead.
				if ( m_bFrontNotExist[0] == true || m_bFrontNotExist[1] == true )
				{
					bShortAhead = false;
				}
			}

			if ( bShortAhead == true )
			{
				for ( int i = 0 ; i < m_Party.Length ; i++ )
				{
					m_Party[i].GoShortAhead();
				}
			}
			else
			{
				PartyAttack();
			}
		}
		else
		{
			// No party can attack, so both parties move forward; the false result tells the caller
			// no attack began.
			for ( int i = 0 ; i < m_Party.Length ; i++ )
			{
				m_Party[i].GoAhead();
			}
		}

		return isAttackPossible;
	}

	/// <summary>
	/// 攻撃開始
	/// </summary>
	public void PartyAttack()
	{
		// The next PartyAttackExec call then waits for all attack motions.
		m_AttackState = E_ATTACK_STATE.ATTACK_ANIM_WAIT;

		for ( int i = 0 ; i < m_Party.Length ; i++ )
		{
			m_Party[i].Attack();
		}

		if ( m_bShortAttackSe )
		{
			libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.SOWRD01 ), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
			// The same sword sound is played a second time here, with 9 as the last argument
			// instead of 0.
			libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.SOWRD01 ), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false, 9 );
		}
		if ( m_bMiddleAttackSe )
		{
			libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.SOWRD02 ), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
		}
		if ( m_bArrowAttackSe )
		{
			libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.ARROW ), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
		}
		if ( m_bMagicAttackSe )
		{
			libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.MAGIC ), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
		}

		// The flags are reset after playing, so each sound plays at most once per attack. The
		// damage and critical flags are cleared too, so values from an earlier turn cannot play in
		// PartyAttackExec.
		m_bShortAttackSe = false;
		m_bMiddleAttackSe = false;
		m_bArrowAttackSe = false;
		m_bMagicAttackSe = false;

		m_bDamageSe = false;
		m_bCriticalSe = false;
	}

	/// <summary>
	/// 味方の攻撃開始
	/// </summary>
	public bool PartyAttackExec()
	{
		// Returns true when the whole sequence is over, and false if it needs another call. On
		// completion m_AttackState is not reset to NONE; PartyAttack sets it again.
		bool bEnd = true;
		switch ( m_AttackState )
		{
			// ダメージ計算
			case E_ATTACK_STATE.ATTACK_ANIM_WAIT:
				{
					bEnd = false;

					// Moves ahead to NUM_DISP_WAIT and reverts if any party is still animating. As
					// a result DamageCalc runs exactly once, on the call where both parties'
					// motions have ended.
					m_AttackState = E_ATTACK_STATE.NUM_DISP_WAIT;

					for ( int i = 0 ; i < m_Party.Length ; i++ )
					{
						if ( m_Party[i].IsAllAttackMotionEnd() == false )
						{
							m_AttackState = E_ATTACK_STATE.ATTACK_ANIM_WAIT;
							break;
						}
					}

					// 全て終了
					if ( m_AttackState == E_ATTACK_STATE.NUM_DISP_WAIT )
					{
						for ( int i = 0 ; i < m_Party.Length ; i++ )
						{
							m_Party[i].DamageCalc();
						}

						if ( m_bDamageSe )
						{
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.DAMAGE ), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
						}
						if ( m_bCriticalSe )
						{
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.CRITICAL ), UnityLib.LibAudioUtility.SE_VOLUME_RATE_MAX, false, 0 );
						}
					}

					break;
				}

			// 攻撃終了
			case E_ATTACK_STATE.NUM_DISP_WAIT:
				{
					// ダメージ終了を確認
					bEnd = true;
					for ( int i = 0 ; i < m_Party.Length ; i++ )
					{
						if ( m_Party[i].IsAllDamageDispEnd() == false )
						{
							bEnd = false;
							break;
						}
					}

					// 全てのパーティで確認
					if ( bEnd == true )
					{
						// 回復待ちの
						for ( int i = 0 ; i < m_Party.Length ; i++ )
						{
							// The loop does not break, so both parties can start healing in the
							// same step.
							if ( m_Party[i].IsHealReceive() == true )
							{
								bEnd = false;
								m_AttackState = E_ATTACK_STATE.ATTACK_AFTER_HEAL_WAIT;
								m_Party[i].HealCalc();
							}
						}

						// Slip damage is checked here only when no heal is pending; after a heal,
						// ATTACK_AFTER_HEAL_WAIT checks it once the heal numbers finish.
						if ( bEnd == true )
						{
							// 持続ダメージ
							for ( int i = 0 ; i < m_Party.Length ; i++ )
							{
								if ( m_Party[i].IsSlipDamageReceive() == true )
								{
									bEnd = false;
									m_AttackState = E_ATTACK_STATE.ATTACK_AFTER_SLIP_WAIT;
									m_Party[i].SlipDamageCalc();
								}
							}
						}
					}

					// 全てのパーティで確認したのちまだ続くならチェック
					if ( bEnd == true )
					{
						// The side result is ignored. Because && short-circuits,
						// IsCheckTimingUseSkill, which sets m_SkillState, is not called once the
						// battle has ended.
						E_UNIT_SIDE side = E_UNIT_SIDE.MAX;
						if ( IsBattleEnd( ref side ) == false
						&& IsCheckTimingUseSkill( SkillParam.E_TIMING.TURN_END ) == true )
						{
							bEnd = false;
							m_AttackState = E_ATTACK_STATE.ATTACK_AFTER_SKILL_WAIT;
						}
					}

					break;
				}

			// 回復終了
			case E_ATTACK_STATE.ATTACK_AFTER_HEAL_WAIT:
				{
					// ダメージ終了を確認
					bEnd = true;
					for ( int i = 0 ; i < m_Party.Length ; i++ )
					{
						if ( m_Party[i].IsAllDamageDispEnd() == false )
						{
							bEnd = false;
							break;
						}
					}

					// 全てのパーティで確認
					if ( bEnd == true )
					{
						// 持続ダメージ
						for ( int i = 0 ; i < m_Party.Length ; i++ )
						{
							if ( m_Party[i].IsSlipDamageReceive() == true )
							{
								bEnd = false;
								m_AttackState = E_ATTACK_STATE.ATTACK_AFTER_SLIP_WAIT;
								m_Party[i].SlipDamageCalc();
							}
						}
					}

					// 全てのパーティで確認したのちまだ続くならチェック
					if ( bEnd == true )
					{
						E_UNIT_SIDE side = E_UNIT_SIDE.MAX;
						if ( IsBattleEnd( ref side ) == false
						&& IsCheckTimingUseSkill( SkillParam.E_TIMING.TURN_END ) == true )
						{
							bEnd = false;
							m_AttackState = E_ATTACK_STATE.ATTACK_AFTER_SKILL_WAIT;
						}
					}

					break;
				}
			// 持続ダメージ終了
			case E_ATTACK_STATE.ATTACK_AFTER_SLIP_WAIT:
				{
					// ダメージ終了を確認
					bEnd = true;
					for ( int i = 0 ; i < m_Party.Length ; i++ )
					{
						if ( m_Party[i].IsAllDamageDispEnd() == false )
						{
							bEnd = false;
							break;
						}
					}

					// 全てのパーティで確認したのちまだ続くならチェック
					if ( bEnd == true )
					{
						E_UNIT_SIDE side = E_UNIT_SIDE.MAX;
						if ( IsBattleEnd( ref side ) == false
						&& IsCheckTimingUseSkill( SkillParam.E_TIMING.TURN_END ) == true )
						{
							bEnd = false;
							m_AttackState = E_ATTACK_STATE.ATTACK_AFTER_SKILL_WAIT;
						}
					}

					break;
				}

			// ターン終了後のスキル
			case E_ATTACK_STATE.ATTACK_AFTER_SKILL_WAIT:
				// m_SkillState was already set to SKILL_START by IsCheckTimingUseSkill, so the
				// first call here fires the turn-end skills.
				if ( UseSkillExec( SkillParam.E_TIMING.TURN_END ) == false )
				{
					bEnd = false;
				}
				break;
			default:
				break;
		}

		// Every finished sequence, including the NONE default, clears both parties' use-skill
		// flags.
		if ( bEnd == true )
		{
			for ( int i = 0 ; i < m_Party.Length ; i++ )
			{
				m_Party[i].ClrUseSkillFlag();
			}
		}

		return bEnd;
	}

	/// <summary>
	/// ダメージを送る
	/// </summary>
	public void SendDamage( E_UNIT_SIDE side, int no )
	{
		// no indexes the acting unit in actParty's parallel arrays m_Unit, m_Param and m_SpStatus.
		Party actParty = m_Party[( int )side];
		Party trgParty = null;
		if( ( int )side == 0 )
		{
			trgParty = m_Party[1];
		}
		else
		{
			trgParty = m_Party[0];
		}

		int myRow = actParty.m_Unit[no].m_Row;

		int attackTgt = -1;
		bool bPiercing = false;
		bool bSearch = true;
		int provokeTgt = -1;
		// One roll from 0 to 99 serves every provoke check in this call. If PROVOKE_TGT_RATE were
		// 30, rolls 0 to 29 would try provoke, a 30% chance.
		int randm = UnityEngine.Random.Range( 0, 100 );

		// 自身のユニット中段以降で前列単体にするか、前列の渡すパラメータが違うのでif文
		if( actParty.m_Param[no].Ctg == Unit.E_UNIT_CTG.LONG )
		{
			//  遠距離の場合
			E_UNIT_FORM targetForm = E_UNIT_FORM.FRONT;
			// A long-range unit with Target 0 aims at the front and tries provoke front first,
			// then back. bSearch is cleared whenever the code switches to the back formation and
			// set again when a back-aiming unit is provoked to the front. Piercing is considered
			// only if bSearch stays true.
			if( actParty.m_Param[no].Target == 0 )
			{
				targetForm = E_UNIT_FORM.FRONT;
				if( randm < BattleSpStatus.PROVOKE_TGT_RATE )
				{
					provokeTgt = trgParty.GetProvokeChaNo( E_UNIT_FORM.FRONT );
					if( provokeTgt != -1 )
					{
						attackTgt = provokeTgt;
					}
					else
					{
						provokeTgt = trgParty.GetProvokeChaNo( E_UNIT_FORM.BACK );
						if( provokeTgt != -1 )
						{
							bSearch = false;
							attackTgt = provokeTgt;
						}
					}
				}
			}
			else
			{
				bSearch = false;
				targetForm = E_UNIT_FORM.BACK;
				if( randm < BattleSpStatus.PROVOKE_TGT_RATE )
				{
					provokeTgt = trgParty.GetProvokeChaNo( E_UNIT_FORM.BACK );
					if( provokeTgt != -1 )
					{
						attackTgt = provokeTgt;
					}
					else
					{
						provokeTgt = trgParty.GetProvokeChaNo( E_UNIT_FORM.FRONT );
						if( provokeTgt != -1 )
						{
							bSearch = true;
							attackTgt = provokeTgt;
						}
					}
				}
			}

			// Without a provoke target, the code searches the chosen formation and, if that
			// returns -1, tries the opposite formation once.
			if( provokeTgt == -1 )
			{
				// ターゲットを計算
				attackTgt = CalcAttackTarget( ref trgParty, myRow, targetForm );
				// ターゲットを探せなかった
				if( attackTgt == -1 )
				{
					// 探したターゲットの逆を探す
					if( targetForm == E_UNIT_FORM.FRONT )
					{
						bSearch = false;
						targetForm = E_UNIT_FORM.BACK;
					}
					else
					{
						targetForm = E_UNIT_FORM.FRONT;
					}

					attackTgt = CalcAttackTarget( ref trgParty, myRow, targetForm );
				}
			}
			else
			{
				LibDebugLog.Log( "ProvokeTgtNo : " + provokeTgt );
			}
		}
		else
		{
			// Short and middle units aim at the front. A middle unit switches to the back only
			// when the enemy front formation is empty. Provoke is tried only in that one
			// formation, and there is no fallback search.
			E_UNIT_FORM targetForm = E_UNIT_FORM.FRONT;

			// 中段の場合前列がいなければ後列、前列返しになるよう
			if( actParty.m_Param[no].Ctg == Unit.E_UNIT_CTG.MIDDLE )
			{
				int frontNum = trgParty.GetFormationNum( E_UNIT_FORM.FRONT );
				if( frontNum <= 0 )
				{
					bSearch = false;
					targetForm = E_UNIT_FORM.BACK;
				}
			}
			if( randm < BattleSpStatus.PROVOKE_TGT_RATE )
			{
				provokeTgt = trgParty.GetProvokeChaNo( targetForm );
				if( provokeTgt != -1 )
				{
					attackTgt = provokeTgt;
				}
			}

			if( provokeTgt == -1 )
			{
				// ターゲットを計算
				attackTgt = CalcAttackTarget( ref trgParty, myRow, targetForm );
			}
			else
			{
				LibDebugLog.Log( "ProvokeTgtNo : " + provokeTgt );
			}
		}


		// 攻撃対象をかばうユニットがいればそちらへ
		if( attackTgt != -1 && trgParty.IsExistCha( trgParty.m_SpStatus[attackTgt].GetProtectChaNo() ) )
		{
			attackTgt = trgParty.m_SpStatus[attackTgt].GetProtectChaNo();
		}

		// 貫通するかチェック
		if( true == bSearch )
		{
			if( actParty.m_SpStatus[no].IsPiercingFlag() == true )
			{
				bPiercing = true;
				// 中後列の場合、貫通を無くす
				if( actParty.m_Param[no].Ctg != Unit.E_UNIT_CTG.LONG )
				{
					if( actParty.m_Unit[no].m_Column > 0 )
					{
						bPiercing = false;
					}
				}
			}
		}

		// 攻撃対象決定
		if( attackTgt != -1 )
		{
			// The multiplier is actRate times the attack-count rate (used only for more than one
			// hit) times the distance rate. dist is the sum of both columns; for example, actor
			// column 1 and target column 0 give dist 1.
			int attackCount = actParty.m_SpStatus[no].GetAttackCount();
			float actAttackRate = 1.0f;
			if( attackCount > 1 )
			{
				actAttackRate = actParty.m_SpStatus[no].GetAttackCountRate();
			}
			float actRate = 1.0f;
			float pierceRate = 1.0f;
			actParty.m_SpStatus[no].GetPiercingRate( ref actRate, ref pierceRate );
			int dist = actParty.m_Unit[no].m_Column + trgParty.m_Unit[attackTgt].m_Column;
			float distRate = actParty.m_SpStatus[no].GetDistanceSendDamageRate( dist );
			float rate = actRate * actAttackRate * distRate;

			int damage = 0;
			bool isDead = false;
			for( int i = 0; i < attackCount; ++i )
			{
				if( i > 0 )
				{
					LibDebugLog.Log( ( i + 1 ) + "回目の攻撃" );
				}
				LibDebugLog.Log( "Attack " + side + "  No : " + no + "  Tgt : " + attackTgt + "  ActCondition : " + actParty.m_SpStatus[no].NowCondition() + "  TrgCondition : " + trgParty.m_SpStatus[attackTgt].NowCondition() );
				// BattleCalc.NowCritical and the other Now values are read right after each
				// DamageCalc, before the next hit.
				damage = BattleCalc.DamageCalc( ref actParty.m_Param[no], ref trgParty.m_Param[attackTgt], rate, ref actParty.m_SpStatus[no], ref trgParty.m_SpStatus[attackTgt] );
				actParty.m_NowTurnSendDamage[no] += damage;
				if( true == BattleCalc.NowCritical )
				{
					actParty.m_NowturnCriticalDamage[no] += damage;
				}
				isDead = trgParty.DamageReceive( attackTgt, damage, BattleCalc.NowCritical, BattleCalc.NowDamageReduction, BattleCalc.NowWeak, BattleCalc.NowResist );
				actParty.AddAttackTarget( no, trgParty.m_Side, attackTgt );

				if( true == isDead )
				{
					actParty.m_NowTurnDeadNum[no] += 1;
				}

				// 攻撃対象のキャラの持っているダメージ減少スキルを消す
				trgParty.m_SpStatus[attackTgt].ClrDamageReduction( true );

				if( actParty.m_Param[no].Ctg == Unit.E_UNIT_CTG.LONG )
				{
					// Projectile start frames are staggered per hit: hit 0 starts at frame 5, hit
					// 1 at 41, hit 2 at 77.
					int frame = 5 + i * 36;
					actParty.m_Unit[no].StartLongAttackObjMove( trgParty.m_Unit[attackTgt].m_UnitSprite.GetPos(), side, frame );
				}
			}

			// 貫通対象探し
			if( true == bPiercing )
			{
				// The piercing target is the back-formation unit in the row of the primary target,
				// after any protect redirect. It takes the same hit count but uses pierceRate
				// instead of actRate; if no such unit exists (-1), there is no second strike.
				attackTgt = trgParty.GetRowFormationUnitNo( trgParty.m_Unit[attackTgt].m_Row, E_UNIT_FORM.BACK );
				if( attackTgt != -1 )
				{
					dist = actParty.m_Unit[no].m_Column + trgParty.m_Unit[attackTgt].m_Column;
					distRate = actParty.m_SpStatus[no].GetDistanceSendDamageRate( dist );
					rate = pierceRate * actAttackRate * distRate;

					for( int i = 0; i < attackCount; ++i )
					{
						if( i > 0 )
						{
							LibDebugLog.Log( ( i + 1 ) + "回目の攻撃" );
						}
						LibDebugLog.Log( "貫通:Attack " + side + "  No : " + no + "  Tgt : " + attackTgt + "  ActCondition : " + actParty.m_SpStatus[no].NowCondition() + "  TrgCondition : " + trgParty.m_SpStatus[attackTgt].NowCondition() );
						damage = BattleCalc.DamageCalc( ref actParty.m_Param[no], ref trgParty.m_Param[attackTgt], rate, ref actParty.m_SpStatus[no], ref trgParty.m_SpStatus[attackTgt] );
						actParty.m_NowTurnSendDamage[no] += damage;
						if( true == BattleCalc.NowCritical )
						{
							actParty.m_NowturnCriticalDamage[no] += damage;
						}
						isDead = trgParty.DamageReceive( attackTgt, damage, BattleCalc.NowCritical, BattleCalc.NowDamageReduction, BattleCalc.NowWeak, BattleCalc.NowResist );
						actParty.AddAttackTarget( no, trgParty.m_Side, attackTgt );

						if( true == isDead )
						{
							actParty.m_NowTurnDeadNum[no] += 1;
						}

						// 攻撃対象のキャラの持っているダメージ減少スキルを消す
						trgParty.m_SpStatus[attackTgt].ClrDamageReduction( true );

						if( actParty.m_Param[no].Ctg == Unit.E_UNIT_CTG.LONG )
						{
							int frame = 5 + i * 36;
							actParty.m_Unit[no].StartLongAttackObjMove( trgParty.m_Unit[attackTgt].m_UnitSprite.GetPos(), side, frame );
						}
					}
				}
			}
		}
		else
		{
			LibDebugLog.Log( "SendDamage Choice Miss " + side + "  No " + no );
		}
	}

	/// <summary>
	/// 攻撃対象を探す
	/// </summary>
	private int CalcAttackTarget( ref Party enemyParty, int myRow, E_UNIT_FORM checkForm )
	{
		// Candidates are existing, non-stealth units in checkForm. A unit in the attacker's row
		// wins, and if several share that row, the last index wins. Otherwise one candidate is
		// picked uniformly at random, and the result is -1 when there are none.
		int[] trgUnit = new int[enemyParty.m_Unit.Length];

		int trgCount = 0;

		int attackTgt = -1;
		int targetUnitIndex = -1;
		for( int i = 0; i < enemyParty.m_Unit.Length; ++i )
		{
			if( false == enemyParty.IsExistCha( i ) )
			{
				continue;
			}
			if( true == enemyParty.m_SpStatus[i].IsStealth() )
			{
				continue;
			}

			// ユニットの位置と指定したフォーマットが同じなら後に使用するリストに格納
			if( enemyParty.m_Unit[i].m_UnitForm == checkForm )
			{
				// 自分と同じ列の敵がいた場合はそっちを優先する
				if( myRow == enemyParty.m_Unit[i].m_Row )
				{
					targetUnitIndex = i;
				}
				trgUnit[trgCount++] = i;
			}
		}

		if( trgCount > 0 )
		{
			// 同じ列にターゲットがいたならそっちを攻撃
			if( targetUnitIndex != -1 )
			{
				attackTgt = targetUnitIndex;
			}
			// いなかった場合はランダムターゲット
			else
			{
				int randm = UnityEngine.Random.Range( 0, trgCount );
				attackTgt = trgUnit[randm];
			}
		}

		return attackTgt;
	}

	/// <summary>
	/// バトル終了したかチェック
	/// </summary>
	public bool IsBattleEnd( ref E_UNIT_SIDE side )
	{
		// side receives the winner: if party 0 is empty, the winner is ENEMY. Party 0 is checked
		// first, so if both are empty the result is ENEMY.
		bool bEnd = false;

		for ( int i = 0 ; i < m_Party.Length ; i++ )
		{
			int existCount = 0;
			for ( int j = 0 ; j < m_Party[i].m_Param.Length ; j++ )
			{
				if ( m_Party[i].IsExistCha( j ) )
				{
					existCount++;
				}
			}

			if ( existCount <= 0 )
			{
				bEnd = true;
				if ( i == 0 )
				{
					side = E_UNIT_SIDE.ENEMY;
				}
				else
				{
					side = E_UNIT_SIDE.PLAYER;
				}

				break;
			}
		}

		if( false == bEnd )
		{
			// A limit of 0 or less turns the check off. Example: with a limit of 30, TURN 30 ends
			// the battle. side is not written on this path.
			if( GameManager.I.m_BattleTurnLimited > 0 
			 && BattleBehaviour.I.TURN >= GameManager.I.m_BattleTurnLimited )
			{
				bEnd = true;
				LibDebugLog.Log( "ターン数制限オーバーで負け" );
			}
		}

		return bEnd;
	}

	/// <summary>
	/// 前列がいないかチェック
	/// </summary>
	public bool IsFrontNotExist()
	{
		// True as soon as either party reports that its front is missing.
		bool bRet = false;

		for ( int i = 0 ; i < m_Party.Length ; i++ )
		{
			if ( m_Party[i].IsFrontNotExist() == true )
			{
				bRet = true;
				break;
			}
		}

		return bRet;
	}

	/// <summary>
	/// 前列がいない場合は後列を前に持ってくる
	/// </summary>
	public void FrontNotExistGoAhead()
	{
		for ( int i = 0 ; i < m_Party.Length ; i++ )
		{

			// nowColumn ends as the column of the last existing non-front unit by index, or -1 if
			// there is none.
			int nowColumn = -1;

			int frontCount = 0;

			for ( int j = 0 ; j < m_Party[i].m_Param.Length ; j++ )
			{
				if ( m_Party[i].IsExistCha( j ) )
				{
					if ( m_Party[i].m_Unit[j].m_UnitForm == E_UNIT_FORM.FRONT )
					{
						frontCount++;
					}
					else
					{
						nowColumn = m_Party[i].m_Unit[j].m_Column;
					}
				}
			}

			// Back units move up only when no front unit exists and that column is at most 1.
			// Example: front 0 and a back unit at column 1 means it is promoted; at column 2 it
			// stays. With no back units the second loop finds nothing.
			if ( frontCount <= 0 && nowColumn <= 1 )
			{
				for ( int j = 0 ; j < m_Party[i].m_Param.Length ; j++ )
				{
					if ( m_Party[i].IsExistCha( j ) )
					{
						if ( m_Party[i].m_Unit[j].m_UnitForm == E_UNIT_FORM.BACK )
						{
							m_Party[i].m_Unit[j].m_UnitForm = E_UNIT_FORM.FRONT;
							m_Party[i].m_Unit[j].GoAhead();
						}
					}
				}
			}

		}
	}

	public void CalcBattleSuspendPartyInfo( ref Dictionary<string, object> jsonData )
	{
		// Dictionary.Add throws on a duplicate key, so jsonData must not already hold "player" or
		// "enemy".
		for ( int i = 0 ; i < m_Party.Length ; i++ )
		{
			List<object> partyInfoJsonData = m_Party[i].CalcBattleSuspendPartyInfo();
			if ( i == 0 )
			{
				jsonData.Add( "player", partyInfoJsonData );
			}
			else
			{
				jsonData.Add( "enemy", partyInfoJsonData );
			}
		}
	}
}
