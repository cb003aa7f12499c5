/*
 * Holds one side of a battle: per-unit parameters, status effects, sprites and damage-number
 * queues kept in parallel arrays indexed by unit number. The constructor builds units from JSON,
 * or from suspend data when a suspended battle resumes, and CalcBattleSuspendPartyInfo writes the
 * same keys back out. Each turn the battle manager drives it through movement, attack, damage,
 * heal, slip-damage and skill phases; each phase has an Is...End or Is...Receive query used to
 * wait or skip. Damage, heal and death results are queued per unit and shown one at a time by
 * EffectUpdate. Skill targets can lie in either party, reached through BattlePartyMng.I.m_Party.
 */
using UnityEngine;
using UnityLib;
using System.Collections.Generic;

/// <summary>
/// バトルのパーティ（片側）
/// </summary>
public class Party
{
	/// <summary>
	/// Cap on unit numbers used to pack side and unit number into one attack-target code (side * 8
	/// + number).
	/// </summary>
	public static readonly int PARTY_UNIT_MAX = 8;

	/// <summary>開始時の列（前列は後列の一つ前に並ぶ）</summary>
	private static readonly int[] START_COLUMN = { 3, 4 };
	/// <summary>攻撃が届く距離（自分の列＋相手の列）：近距離、中距離、遠距離</summary>
	private static readonly int[] ATTACK_RANGE = { 0, 1, 2 };
	/// <summary>ダメージ・回復数字の表示時間</summary>
	private static readonly int NUM_DISP_TIME = 30;
	private static readonly Vector2 NUM_DISP_OFFSET = new Vector2( 0f, 0.55f );
	private static readonly Color HEAL_COLOR = new Color( 0.5f, 1f, 0.5f, 1f );

	/// <summary>
	/// Per-unit skill check state for the current timing; reset by ClrUseSkillFlag.
	/// </summary>
	private enum E_SKILL_STATE
	{
		NONE,		// 未判定
		INVOKE,		// 発動する
		USED,		// 判定済み
	}

	/// <summary>ダメージ・回復の表示待ち</summary>
	private class NumDisp
	{
		/// <summary>
		/// Damage or heal amount shown as the number.
		/// </summary>
		public int val;
		public bool bHeal;
		/// <summary>
		/// When set, the unit plays its death animation and sound once the number is shown.
		/// </summary>
		public bool bDead;
		/// <summary>
		/// Selects the guard hit effect instead of the normal one.
		/// </summary>
		public bool bGuard;
		/// <summary>
		/// Extra label (critical, weak, resist) shown with the number, or NONE.
		/// </summary>
		public BattleBehaviour.E_BATTLE_SPRITE mark;
	}

	/// <summary>スキル判定中のタイミング（両パーティ共通）</summary>
	private static SkillParam.E_TIMING s_SkillTiming;

	/// <summary>
	/// Its int value also indexes BattlePartyMng.I.m_Party for this party.
	/// </summary>
	public E_UNIT_SIDE		m_Side;
	public Unit[]			m_Unit;
	public Param[]			m_Param;
	public BattleSpStatus[]	m_SpStatus;
	/// <summary>
	/// Damage sent this turn per unit; reset in Attack and read as a before/after difference in
	/// DamageCalc.
	/// </summary>
	public int[]			m_NowTurnSendDamage;
	public int[]			m_NowturnCriticalDamage;
	/// <summary>
	/// Kills this turn per unit; multiplies ENEMY_DEAD_BUFF_00 skills.
	/// </summary>
	public int[]			m_NowTurnDeadNum;

	private SkillParam[]		m_Skill;
	private E_SKILL_STATE[]		m_SkillState;
	/// <summary>
	/// Set once a FORE_FRONT_TURN_START skill has been checked, so it is checked only once per
	/// battle; saved on suspend.
	/// </summary>
	private bool[]				m_bForeFrontSkill;
	/// <summary>
	/// Which units were judged able to attack in the latest Attack call; DamageCalc only processes
	/// these.
	/// </summary>
	private bool[]				m_bAttack;
	/// <summary>
	/// Max life before life buffs; SetMaxLifeBuffDebuff always recomputes from it.
	/// </summary>
	private int[]				m_BaseMaxLife;
	/// <summary>
	/// Heal earned by attacking, added up in DamageCalc and paid out and cleared in HealCalc.
	/// </summary>
	private int[]				m_AttackHeal;
	/// <summary>
	/// Packed codes of the units each attacker hit this turn, used by the ATTACK_TGT skill range.
	/// </summary>
	private List<int>[]			m_AttackTarget;
	private LibSprite[]			m_InvokeEff;
	private LibSprite[]			m_StatusEff;
	private LibSprite[]			m_HitEff;
	private libFontDraw[]		m_NumFont;
	private List<NumDisp>[]		m_NumList;
	/// <summary>
	/// Frames left for the number currently shown; 0 means nothing is shown.
	/// </summary>
	private int[]				m_NumCnt;

	public Party( E_UNIT_SIDE side, GameObject parentObj, Dictionary<string, object> jsonData )
	{
		m_Side = side;

		// 中断バトルの再開なら中断時の情報から作る
		bool bResume = GameData.I.IsFlag( GameData.E_FLAG.SUSPEND_BATTLE ) && GameData.I.m_SuspendBattleInfo != null;
		List<object> list;
		if( bResume )
		{
			var info = (Dictionary<string, object>)MiniJSON.Json.Deserialize( GameData.I.m_SuspendBattleInfo );
			// Suspend data holds both sides, under "player" and "enemy".
			list = (List<object>)info[( side == E_UNIT_SIDE.PLAYER ) ? "player" : "enemy"];
		}
		else
		{
			list = (List<object>)jsonData["list"];
		}
		int num = list.Count;

		m_Unit = new Unit[num];
		m_Param = new Param[num];
		m_SpStatus = new BattleSpStatus[num];
		m_NowTurnSendDamage = new int[num];
		m_NowturnCriticalDamage = new int[num];
		m_NowTurnDeadNum = new int[num];
		m_Skill = new SkillParam[num];
		m_SkillState = new E_SKILL_STATE[num];
		m_bForeFrontSkill = new bool[num];
		m_bAttack = new bool[num];
		m_BaseMaxLife = new int[num];
		m_AttackHeal = new int[num];
		m_AttackTarget = new List<int>[num];
		m_InvokeEff = new LibSprite[num];
		m_StatusEff = new LibSprite[num];
		m_HitEff = new LibSprite[num];
		m_NumFont = new libFontDraw[num];
		m_NumList = new List<NumDisp>[num];
		m_NumCnt = new int[num];

		// Each entry needs "form", "id" and "row"; "column" and "skillLv" are optional with
		// defaults.
		for( int i = 0 ; i < num ; i++ )
		{
			Dictionary<string, object> dic = (Dictionary<string, object>)list[i];
			E_UNIT_FORM form = (E_UNIT_FORM)int.Parse( dic["form"].ToString() );
			m_Param[i] = new Param( int.Parse( dic["id"].ToString() ) );
			// Taken before any resume override, so the base is the parameter's own max life.
			m_BaseMaxLife[i] = m_Param[i].MaxLife;
			m_SpStatus[i] = new BattleSpStatus();

			string name = "unit_" + (int)side + "_" + i;
			Unit unit = new Unit( side, form, m_Param[i].FileName, parentObj, name, int.Parse( dic["row"].ToString() ) );
			unit.m_Column = ToInt( dic, "column", START_COLUMN[(int)form] );
			unit.m_UnitSprite.SetPos( Unit.CalcGetUnitPos( side, unit.m_Column, unit.m_Row ) );
			unit.SetLongAttackObj( m_Param[i].LongAtkObj, parentObj, name + "_atk" );
			unit.PlayAnim( E_UNIT_ANIM.WAIT, true );
			m_Unit[i] = unit;

			if( m_Param[i].SkillId >= 0 )
			{
				m_Skill[i] = ParamManager.I.GetSkillParam( m_Param[i].SkillId );
			}
			int skillLv = ToInt( dic, "skillLv", 1 );
			// Clamped to 1..MaxSkillLv only when the unit has a skill; e.g. a saved level 7 with
			// MaxSkillLv 5 becomes 5.
			unit.m_SkillLv = ( m_Skill[i] != null ) ? libMath.Clamp( skillLv, 1, m_Skill[i].MaxSkillLv ) : skillLv;

			// Resume data overrides life, max life, the fore-front flag and status effects;
			// "foreFront" and "sp" are required here.
			if( bResume )
			{
				// Max life is restored first so a missing "life" defaults to the restored max.
				m_Param[i].MaxLife = ToInt( dic, "maxLife", m_Param[i].MaxLife );
				m_Param[i].NowLife = ToInt( dic, "life", m_Param[i].MaxLife );
				m_bForeFrontSkill[i] = bool.Parse( dic["foreFront"].ToString() );
				m_SpStatus[i].SetBattleSpStatusInfo( (Dictionary<string, object>)dic["sp"] );
				// Units already at 0 life are hidden as they were when suspended.
				unit.m_UnitSprite.m_GameObject.SetActive( IsExistCha( i ) );
			}

			m_AttackTarget[i] = new List<int>();
			m_InvokeEff[i] = CreateEffect( unit, name + "_invoke" );
			m_StatusEff[i] = CreateEffect( unit, name + "_status" );
			m_HitEff[i] = CreateEffect( unit, name + "_hit" );
			LibFontDic.E_FONT_DIC_CTG fontCtg = LibFontDic.E_FONT_DIC_CTG.CMN_NO_00;
			m_NumFont[i] = new libFontDraw( name + "_num", 5, LibFontDic.GetFontDic( fontCtg ), parentObj, false );
			m_NumFont[i].SetSortingLayerName( "EffectFore" );
			m_NumFont[i].SetSortingOrder( 10 );
			m_NumFont[i].SetMergin( LibFontDic.DEF_MERGIN[(int)fontCtg] );
			m_NumFont[i].ALIGN = libFontDraw.E_ALIGN.CENTER;
			m_NumFont[i].VALIGN = libFontDraw.E_VALIGN.MIDDLE;
			m_NumList[i] = new List<NumDisp>();
		}
	}

	private static int ToInt( Dictionary<string, object> dic, string key, int def )
	{
		// Throws if the value is present but not an integer string.
		return dic.ContainsKey( key ) ? int.Parse( dic[key].ToString() ) : def;
	}

	private static LibSprite CreateEffect( Unit unit, string name )
	{
		// Attached under the unit's sprite object so the effect follows the unit; starts hidden
		// until PlayEffect.
		LibSprite sprite = new LibSprite( "", unit.m_UnitSprite.m_GameObject, name );
		sprite.SetSortingLayerName( "EffectFore" );
		sprite.m_GameObject.SetActive( false );
		return sprite;
	}

	private static void PlayEffect( LibSprite sprite, BattleBehaviour.E_ANIM_CLIP clip )
	{
		// The clip plays once, non-looping; EffectUpdate hides the sprite when it ends.
		sprite.m_SpriteAnim.SetAnimClip( BattleBehaviour.I.GetAnimClip( clip ), false );
		sprite.m_GameObject.SetActive( true );
	}

	public void Destroy()
	{
		// Releases each unit's number text and unit resources; arrays are left in place.
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			m_NumFont[i].ReleaseText();
			m_Unit[i].Destory( m_Param[i].FileName );
		}
	}

	//==================================================
	// 中断
	//==================================================
	/// <summary>中断用の情報（ユニット毎）</summary>
	public List<object> CalcBattleSuspendPartyInfo()
	{
		// One dictionary per unit with the same keys the constructor reads on resume, so the data
		// can be fed back unchanged.
		List<object> list = new List<object>();
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			info.Add( "id", m_Param[i].Id );
			info.Add( "row", m_Unit[i].m_Row );
			info.Add( "form", (int)m_Unit[i].m_UnitForm );
			info.Add( "column", m_Unit[i].m_Column );
			info.Add( "skillLv", m_Unit[i].m_SkillLv );
			info.Add( "life", m_Param[i].NowLife );
			info.Add( "maxLife", m_Param[i].MaxLife );
			info.Add( "foreFront", m_bForeFrontSkill[i] );
			info.Add( "sp", m_SpStatus[i].CalcBattleSpStatusInfo() );
			list.Add( info );
		}
		return list;
	}

	//==================================================
	// 状態
	//==================================================
	public bool IsExistCha( int unitNo )
	{
		// Out-of-range numbers count as absent, so callers can pass -1 or stale indices without a
		// bounds check.
		return unitNo >= 0 && unitNo < m_Param.Length && m_Param[unitNo].NowLife > 0;
	}

	/// <summary>
	/// Counts only living units in the given column.
	/// </summary>
	public int GetColumnUnitNum( int column )
	{
		int num = 0;
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( IsExistCha( i ) && m_Unit[i].m_Column == column )
			{
				num++;
			}
		}
		return num;
	}

	public int GetFormationNum( E_UNIT_FORM form )
	{
		int num = 0;
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( IsExistCha( i ) && m_Unit[i].m_UnitForm == form )
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// First living unit in that row and formation, or -1.
	/// </summary>
	public int GetRowFormationUnitNo( int row, E_UNIT_FORM form )
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( IsExistCha( i ) && m_Unit[i].m_Row == row && m_Unit[i].m_UnitForm == form )
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>挑発中のユニット</summary>
	public int GetProvokeChaNo( E_UNIT_FORM form )
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			// A stealthed provoker is skipped, so it cannot draw attacks while hidden.
			if( IsExistCha( i ) && m_Unit[i].m_UnitForm == form && m_SpStatus[i].Provoke && !m_SpStatus[i].IsStealth() )
			{
				return i;
			}
		}
		return -1;
	}

	public bool IsFrontNotExist()
	{
		// True when no living unit is in the front formation.
		return GetFormationNum( E_UNIT_FORM.FRONT ) <= 0;
	}

	//==================================================
	// 移動
	//==================================================
	public void GoAhead()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( IsExistCha( i ) )
			{
				m_Unit[i].GoAhead();
			}
		}
	}

	/// <summary>
	/// Only living units move; dead ones stay where they fell.
	/// </summary>
	public void GoShortAhead()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( IsExistCha( i ) )
			{
				m_Unit[i].ShortMove( true );
			}
		}
	}

	public void GoShortBack()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( IsExistCha( i ) )
			{
				m_Unit[i].ShortMove( false );
			}
		}
	}

	/// <summary>
	/// Checks every unit, alive or not, for an unfinished move.
	/// </summary>
	public bool IsAllMoveEnd()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( m_Unit[i].m_bMove )
			{
				return false;
			}
		}
		return true;
	}

	//==================================================
	// 攻撃
	//==================================================
	private Party GetEnemyParty()
	{
		// Index 1 for the player side, 0 otherwise.
		return BattlePartyMng.I.m_Party[( m_Side == E_UNIT_SIDE.PLAYER ) ? 1 : 0];
	}

	/// <summary>攻撃できるユニットか（近距離は最前列同士、他は列の和が届く距離の敵がいれば）</summary>
	private bool IsAttackUnit( int no, bool bFrontNotExist )
	{
		// Dead units and units under an attack-forbidden status never attack.
		if( !IsExistCha( no ) || m_SpStatus[no].IsAttackForbidden() )
		{
			return false;
		}
		if( m_Param[no].Ctg == Unit.E_UNIT_CTG.SHORT )
		{
			// Short-range units attack only from column 0 and only while the flag passed in is
			// false.
			return !bFrontNotExist && m_Unit[no].m_Column == 0;
		}

		Party enemy = GetEnemyParty();
		for( int j = 0 ; j < enemy.m_Unit.Length ; j++ )
		{
			// Stealthed enemies cannot be reached. Example: a unit in column 1 against an enemy in
			// column 1 needs a range value of 2 or more.
			if( enemy.IsExistCha( j ) && !enemy.m_SpStatus[j].IsStealth()
			 && m_Unit[no].m_Column + enemy.m_Unit[j].m_Column <= ATTACK_RANGE[(int)m_Param[no].Ctg] )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// bShortAhead is only ever set to true here, never cleared, so the caller must start it false.
	/// </summary>
	public bool IsAttackPossible( ref bool bShortAhead, bool bFrontNotExist )
	{
		bool bPossible = false;
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( IsAttackUnit( i, bFrontNotExist ) )
			{
				bPossible = true;
				if( m_Param[i].Ctg == Unit.E_UNIT_CTG.SHORT )
				{
					bShortAhead = true;
				}
			}
		}
		return bPossible;
	}

	public void Attack()
	{
		BattlePartyMng mng = BattlePartyMng.I;
		// The front-missing flag comes from the manager for this side, not from this party's own
		// state.
		bool bFrontNotExist = mng.m_bFrontNotExist[(int)m_Side];
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			// Per-turn counters and attack targets are reset for every unit, including those that
			// will not attack.
			m_NowTurnSendDamage[i] = 0;
			m_NowturnCriticalDamage[i] = 0;
			m_NowTurnDeadNum[i] = 0;
			m_AttackTarget[i].Clear();
			m_bAttack[i] = IsAttackUnit( i, bFrontNotExist );
			if( !m_bAttack[i] )
			{
				continue;
			}

			// Attack count is clamped to 1..4; e.g. a count of 3 plays the animation two steps
			// after ATTACK_LONG in enum order.
			int count = libMath.Clamp( m_SpStatus[i].GetAttackCount(), 1, 4 );
			if( m_Param[i].Ctg == Unit.E_UNIT_CTG.LONG )
			{
				m_Unit[i].PlayAnim( E_UNIT_ANIM.ATTACK_LONG + ( count - 1 ), false );
				Unit.E_LONG_ATK_OBJ obj = m_Param[i].LongAtkObj;
				// Arrows and guns share one sound flag; every other long-range object uses the
				// magic sound flag.
				if( obj == Unit.E_LONG_ATK_OBJ.ARROW_00 || obj == Unit.E_LONG_ATK_OBJ.GUN_00 )
				{
					mng.m_bArrowAttackSe = true;
				}
				else
				{
					mng.m_bMagicAttackSe = true;
				}
			}
			else
			{
				// Short and middle units have only a single and a multi-hit animation.
				m_Unit[i].PlayAnim( ( count > 1 ) ? E_UNIT_ANIM.ATTACK_SHORT_2 : E_UNIT_ANIM.ATTACK_SHORT, false );
				if( m_Param[i].Ctg == Unit.E_UNIT_CTG.MIDDLE )
				{
					mng.m_bMiddleAttackSe = true;
				}
				else
				{
					mng.m_bShortAttackSe = true;
				}
			}
		}
	}

	public bool IsAllAttackMotionEnd()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			E_UNIT_ANIM anim = m_Unit[i].GetNowAnim();
			// A unit counts as done once it is back in WAIT, dying, or has no animation.
			if( anim != E_UNIT_ANIM.WAIT && anim != E_UNIT_ANIM.DEAD && anim != E_UNIT_ANIM.NONE )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>攻撃するユニットのダメージを送る（攻撃時回復も）</summary>
	public void DamageCalc()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( !m_bAttack[i] )
			{
				continue;
			}
			// Values before the send; the differences after SendDamage are what this unit added in
			// this call.
			int sent = m_NowTurnSendDamage[i];
			int critical = m_NowturnCriticalDamage[i];
			BattlePartyMng.I.SendDamage( m_Side, i );
			// Heal earned from total damage sent, e.g. 120 before and 300 after gives 180 as the
			// base.
			m_AttackHeal[i] += m_SpStatus[i].GetAddAttackHeal( SkillParam.E_VAL.NONE, m_NowTurnSendDamage[i] - sent );
			if( m_NowturnCriticalDamage[i] > critical )
			{
				// クリティカルで与えたダメージからの回復
				m_AttackHeal[i] += m_SpStatus[i].GetAddAttackHeal( SkillParam.E_VAL.CRITICAL_DAMAGE, m_NowturnCriticalDamage[i] - critical );
			}
		}
	}

	public void AddAttackTarget( int unitNo, E_UNIT_SIDE targetSide, int targetNo )
	{
		// E.g. side value 1, unit 3 gives 11; duplicates are ignored so each target is listed
		// once.
		int code = (int)targetSide * PARTY_UNIT_MAX + targetNo;
		if( !m_AttackTarget[unitNo].Contains( code ) )
		{
			m_AttackTarget[unitNo].Add( code );
		}
	}

	/// <summary>ダメージを受ける。このダメージで倒れたらtrue</summary>
	public bool DamageReceive( int targetNo, int damage, bool bCritical, bool bDamageReduction, bool bWeak, bool bResist )
	{
		NumDisp disp = new NumDisp();
		disp.val = damage;
		disp.bGuard = bDamageReduction;
		// Only one mark is shown: critical wins over weak, weak over resist.
		disp.mark = bCritical ? BattleBehaviour.E_BATTLE_SPRITE.UI_CRITICAL
				  : bWeak ? BattleBehaviour.E_BATTLE_SPRITE.UI_WEAK
				  : bResist ? BattleBehaviour.E_BATTLE_SPRITE.UI_RESIST : BattleBehaviour.E_BATTLE_SPRITE.NONE;
		// The number is queued even when the target was already dead; LifeDown then returns false
		// and no death is shown.
		disp.bDead = LifeDown( targetNo, damage );
		m_NumList[targetNo].Add( disp );
		// The entry is already in the queue, so clearing bDead here changes the queued entry; a
		// revived unit shows its damage, then its heal, and no death.
		if( disp.bDead && Rebirth( targetNo ) )
		{
			disp.bDead = false;
		}

		BattlePartyMng.I.m_bDamageSe = true;
		if( bCritical )
		{
			BattlePartyMng.I.m_bCriticalSe = true;
		}
		return disp.bDead;
	}

	private bool LifeDown( int no, int damage )
	{
		// Already-dead units take no damage and do not count as newly killed.
		if( !IsExistCha( no ) )
		{
			return false;
		}
		// Life never goes below 0.
		m_Param[no].NowLife = System.Math.Max( 0, m_Param[no].NowLife - damage );
		// True only when this damage brought life from above 0 to 0.
		return !IsExistCha( no );
	}

	/// <summary>倒れたユニットが復活の値（最大ライフの％）で立ち上がる。回数制なら1回減り、復活時のバフ・デバフが付く</summary>
	private bool Rebirth( int no )
	{
		BattleSpStatus sp = m_SpStatus[no];
		int rebirth = sp.GetRebirthValue();
		// A value of 0 or less means no rebirth is held.
		if( rebirth <= 0 )
		{
			return false;
		}
		bool bBuff = false;
		BattleSpStatus.E_PARTS parts = BattleSpStatus.E_PARTS.MAX;
		int buffVal = 0;
		if( sp.GetRebirthBuffDebuff( ref bBuff, ref parts, ref buffVal ) )
		{
			// Opposite effects on that part are cleared first so the rebirth buff or debuff is not
			// cancelled out.
			sp.ClrBuffDebuff( !bBuff, parts );
			sp.AddBuffDebuff( bBuff, parts, true, buffVal, BattleSpStatus.EVER_TURN, SkillParam.E_VAL.NONE );
		}
		sp.SubRebirth( true );
		// Rounded to nearest: max life 255 at 30% gives 76.5 + 0.5, so 77 life. Heal runs after
		// life hit 0, so the unit counts as alive again.
		Heal( no, (int)( m_Param[no].MaxLife * rebirth / 100f + 0.5f ) );
		return true;
	}

	private void Heal( int no, int val )
	{
		// Life is capped at max life, but the queued number shows the full amount, even the part
		// that was capped.
		m_Param[no].NowLife = System.Math.Min( m_Param[no].MaxLife, m_Param[no].NowLife + val );
		NumDisp disp = new NumDisp();
		disp.val = val;
		disp.bHeal = true;
		disp.mark = BattleBehaviour.E_BATTLE_SPRITE.NONE;
		m_NumList[no].Add( disp );
	}

	public bool IsAllDamageDispEnd()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			// Waits while any number is still queued or shown.
			if( m_NumList[i].Count > 0 )
			{
				return false;
			}
			// Also waits until a dying unit's sprite is hidden by Update.
			if( m_Unit[i].GetNowAnim() == E_UNIT_ANIM.DEAD && m_Unit[i].m_UnitSprite.m_GameObject.activeSelf )
			{
				return false;
			}
		}
		return true;
	}

	private int GetHealValue( int no )
	{
		// Dead units get no heal, and their earned attack heal is dropped in HealCalc.
		return IsExistCha( no ) ? m_AttackHeal[no] + m_SpStatus[no].GetTotalHealValue() : 0;
	}

	public bool IsHealReceive()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( GetHealValue( i ) > 0 )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>攻撃時回復と毎ターン回復</summary>
	public void HealCalc()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			int heal = GetHealValue( i );
			// Cleared for every unit each call, whether or not the heal is paid.
			m_AttackHeal[i] = 0;
			if( heal > 0 )
			{
				// The heal-support bonus is added only when there is a heal to pay.
				Heal( i, heal + m_SpStatus[i].GetHealSupportVal() );
			}
		}
	}

	public bool IsSlipDamageReceive()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( IsExistCha( i ) && m_SpStatus[i].GetTotalSlipDamageValue() > 0 )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>持続ダメージ</summary>
	public void SlipDamageCalc()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			// Like DamageReceive, but no mark, guard effect or sound flags.
			int damage = IsExistCha( i ) ? m_SpStatus[i].GetTotalSlipDamageValue() : 0;
			if( damage <= 0 )
			{
				continue;
			}
			NumDisp disp = new NumDisp();
			disp.val = damage;
			disp.mark = BattleBehaviour.E_BATTLE_SPRITE.NONE;
			disp.bDead = LifeDown( i, damage );
			m_NumList[i].Add( disp );
			// A unit holding rebirth stands up from slip damage too.
			if( disp.bDead && Rebirth( i ) )
			{
				disp.bDead = false;
			}
		}
	}

	//==================================================
	// スキル
	//==================================================
	private bool IsSkillTiming( int no, SkillParam.E_TIMING timing )
	{
		SkillParam skill = m_Skill[no];
		if( skill == null )
		{
			return false;
		}
		// Odd and even checks use the current turn; e.g. turn 3 passes ODD_TURN_START.
		int turn = BattleBehaviour.I.TURN;
		switch( timing )
		{
		case SkillParam.E_TIMING.TURN_START:
			switch( skill.Timing )
			{
			case SkillParam.E_TIMING.TURN_START:			return true;
			case SkillParam.E_TIMING.ODD_TURN_START:		return ( turn % 2 ) == 1;
			case SkillParam.E_TIMING.EVEN_TURN_START:		return ( turn % 2 ) == 0;
			case SkillParam.E_TIMING.APPOINT_TURN_START:	return turn == skill.TimingOpt;
			// Checked at turn start only while in column 0 and not yet checked this battle.
			case SkillParam.E_TIMING.FORE_FRONT_TURN_START:	return m_Unit[no].m_Column == 0 && !m_bForeFrontSkill[no];
			}
			return false;
		// Turn-end calls accept both plain and turn-specific turn-end skills; any other timing
		// must match exactly.
		case SkillParam.E_TIMING.TURN_END:
			return skill.Timing == SkillParam.E_TIMING.TURN_END
				|| ( skill.Timing == SkillParam.E_TIMING.APPOINT_TURN_END && turn == skill.TimingOpt );
		}
		return skill.Timing == timing;
	}

	/// <summary>スキル発動率（スキルレベルで上がる）</summary>
	private int GetSkillRate( int no )
	{
		// E.g. rate 20, increase 5, level 3 gives 30; compared with a random 0..99, so 30 means a
		// 30% chance.
		return m_Skill[no].SkillRate + m_Skill[no].SkillRateUp * ( m_Unit[no].m_SkillLv - 1 );
	}

	/// <summary>そのタイミングでまだ判定していないスキルを判定し、発動するユニットを返す（なければ-1）</summary>
	public int GetUseSkillChaNo( SkillParam.E_TIMING timing )
	{
		// Kept in a static shared by both parties so UseSkill can repeat the last requested
		// timing.
		s_SkillTiming = timing;
		if( m_Side == E_UNIT_SIDE.PLAYER && GameManager.I.m_bPlayerSkillForbidden )
		{
			return -1;
		}

		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			// A unit that already won its roll is returned again until UseSkill marks it USED.
			if( m_SkillState[i] == E_SKILL_STATE.INVOKE )
			{
				return i;
			}
			if( m_SkillState[i] != E_SKILL_STATE.NONE || !IsExistCha( i ) || !IsSkillTiming( i, timing ) )
			{
				continue;
			}

			// Marked USED before rolling so a failed roll is not retried at the same timing.
			m_SkillState[i] = E_SKILL_STATE.USED;
			if( m_Skill[i].Timing == SkillParam.E_TIMING.FORE_FRONT_TURN_START )
			{
				m_bForeFrontSkill[i] = true;
			}
			// Stops at the first unit that succeeds; later units are checked on the next call.
			if( UnityEngine.Random.Range( 0, 100 ) < GetSkillRate( i ) )
			{
				m_SkillState[i] = E_SKILL_STATE.INVOKE;
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Must be called between timings so skills can be judged again.
	/// </summary>
	public void ClrUseSkillFlag()
	{
		for( int i = 0 ; i < m_SkillState.Length ; i++ )
		{
			m_SkillState[i] = E_SKILL_STATE.NONE;
		}
	}

	/// <summary>発動するスキルを一つ使う</summary>
	public void UseSkill()
	{
		// Returns the pending INVOKE unit when there is one; otherwise it rolls for the next
		// unchecked unit at the stored timing.
		int no = GetUseSkillChaNo( s_SkillTiming );
		if( no == -1 )
		{
			return;
		}
		m_SkillState[no] = E_SKILL_STATE.USED;

		SkillParam skill = m_Skill[no];
		PlayEffect( m_InvokeEff[no], BattleBehaviour.E_ANIM_CLIP.SKILL_INVOKE_00 );
		BattleBehaviour.I.SetSkillInfo( m_Side, ref skill );
		libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.SKILL ), LibAudioUtility.SE_VOLUME_RATE_MAX );

		Party[] parties = BattlePartyMng.I.m_Party;
		// Enemy-targeting skills show the down effect; all others show the up effect.
		bool bDown = ( skill.Tgt == SkillParam.E_TGT.ENEMY_PARTY );
		foreach( int[] tgt in CalcSkillTarget( no, skill ) )
		{
			Party party = parties[tgt[0]];
			party.SkillEffect( tgt[1], skill, m_Unit[no].m_SkillLv, no );
			PlayEffect( party.m_StatusEff[tgt[1]], bDown ? BattleBehaviour.E_ANIM_CLIP.DOWN_EFFECT : BattleBehaviour.E_ANIM_CLIP.UP_EFFECT );
			// The string index is added to the life-up label; down versions sit 4 labels later,
			// after life, attack, defense and critical.
			int stringEffectNo = GetStringEffectNo( skill );
			if( stringEffectNo >= 0 )
			{
				party.m_Unit[tgt[1]].SetStringEffect( BattleBehaviour.E_BATTLE_SPRITE.UI_EFF_LIFE_UP + stringEffectNo + ( bDown ? 4 : 0 ), 60, 60 );
			}
		}
	}

	/// <summary>効果を受けるユニット（[0]:サイド [1]:番号）</summary>
	private List<int[]> CalcSkillTarget( int no, SkillParam skill )
	{
		List<int[]> list = new List<int[]>();
		SkillParam.E_RANGE range = skill.Range;
		// Self, square and no-range skills affect only the user.
		if( skill.Tgt == SkillParam.E_TGT.SELF || skill.Tgt == SkillParam.E_TGT.SQUARE || range == SkillParam.E_RANGE.NONE )
		{
			list.Add( new int[] { (int)m_Side, no } );
			return list;
		}

		Party[] parties = BattlePartyMng.I.m_Party;
		for( int side = 0 ; side < parties.Length ; side++ )
		{
			bool bMy = ( side == (int)m_Side );
			// My-party skills skip the other side, enemy-party skills skip this side; other
			// targets include both sides.
			if( ( skill.Tgt == SkillParam.E_TGT.MY_PARTY && !bMy ) || ( skill.Tgt == SkillParam.E_TGT.ENEMY_PARTY && bMy ) )
			{
				continue;
			}
			for( int j = 0 ; j < parties[side].m_Unit.Length ; j++ )
			{
				if( parties[side].IsExistCha( j ) && IsRangeUnit( no, parties[side], j, range ) )
				{
					list.Add( new int[] { side, j } );
				}
			}
		}

		// Ranges at or after RANDOM in the enum choose one matching unit at random.
		if( list.Count > 1 && range >= SkillParam.E_RANGE.RANDOM )
		{
			// ランダムで一体
			int[] tgt = list[UnityEngine.Random.Range( 0, list.Count )];
			list.Clear();
			list.Add( tgt );
		}
		else if( list.Count > 1 && range == SkillParam.E_RANGE.MY_FRONT )
		{
			// 正面の一番近いユニット
			int[] near = list[0];
			// Picks the lowest column; ties keep the earlier unit in the list.
			foreach( int[] tgt in list )
			{
				if( parties[tgt[0]].m_Unit[tgt[1]].m_Column < parties[near[0]].m_Unit[near[1]].m_Column )
				{
					near = tgt;
				}
			}
			list.Clear();
			list.Add( near );
		}
		return list;
	}

	private bool IsRangeUnit( int no, Party party, int j, SkillParam.E_RANGE range )
	{
		Unit me = m_Unit[no];
		Param myParam = m_Param[no];
		Unit unit = party.m_Unit[j];
		Param param = party.m_Param[j];
		switch( range )
		{
		// Same party and formation, rows within 1; the user itself is included.
		case SkillParam.E_RANGE.ADJOIN_LR:			return party == this && unit.m_UnitForm == me.m_UnitForm && System.Math.Abs( unit.m_Row - me.m_Row ) <= 1;
		case SkillParam.E_RANGE.ADJOIN_FB:			return party == this && unit.m_Row == me.m_Row;
		case SkillParam.E_RANGE.ALL:
		case SkillParam.E_RANGE.RANDOM:				return true;
		case SkillParam.E_RANGE.NEAR_UNIT:
		case SkillParam.E_RANGE.NEAR_UNIT_RANDOM:	return param.Ctg == Unit.E_UNIT_CTG.SHORT;
		case SkillParam.E_RANGE.MIDDLE_UNIT:
		case SkillParam.E_RANGE.MIDDLE_UNIT_RANDOM:	return param.Ctg == Unit.E_UNIT_CTG.MIDDLE;
		case SkillParam.E_RANGE.LONG_UNIT:
		case SkillParam.E_RANGE.LONG_UNIT_RANDOM:	return param.Ctg == Unit.E_UNIT_CTG.LONG;
		case SkillParam.E_RANGE.NEAR_OTHER_RANDOM:	return param.Ctg != Unit.E_UNIT_CTG.SHORT;
		case SkillParam.E_RANGE.MIDDLE_OTHER_RANDOM:return param.Ctg != Unit.E_UNIT_CTG.MIDDLE;
		case SkillParam.E_RANGE.LONG_OTHER_RANDOM:	return param.Ctg != Unit.E_UNIT_CTG.LONG;
		case SkillParam.E_RANGE.MY_FRONT:
		case SkillParam.E_RANGE.MY_STRAIGHT_LINE:	return unit.m_Row == me.m_Row;
		case SkillParam.E_RANGE.MY_EQUAL_LINE:		return unit.m_UnitForm == me.m_UnitForm;
		case SkillParam.E_RANGE.MY_OTHER_LINE:		return unit.m_UnitForm != me.m_UnitForm;
		case SkillParam.E_RANGE.FRONT_LINE:			return unit.m_UnitForm == E_UNIT_FORM.FRONT;
		case SkillParam.E_RANGE.BACK_LINE:			return unit.m_UnitForm == E_UNIT_FORM.BACK;
		// Looks up the packed code stored by AddAttackTarget for this user.
		case SkillParam.E_RANGE.ATTACK_TGT:			return m_AttackTarget[no].Contains( (int)party.m_Side * PARTY_UNIT_MAX + j );
		case SkillParam.E_RANGE.MY_EQUAL_UNIT_CTG:	return param.Ctg == myParam.Ctg;
		case SkillParam.E_RANGE.MY_OTHER_UNIT_CTG:	return param.Ctg != myParam.Ctg;
		case SkillParam.E_RANGE.MY_EQUAL_RARE:		return param.Rarity == myParam.Rarity;
		case SkillParam.E_RANGE.MY_UP_RARE:			return param.Rarity > myParam.Rarity;
		case SkillParam.E_RANGE.MY_DOWN_RARE:		return param.Rarity < myParam.Rarity;
		case SkillParam.E_RANGE.ATTR_0:
		case SkillParam.E_RANGE.ATTR_1:
		// The three attribute ranges map in order onto attribute values 0, 1 and 2.
		case SkillParam.E_RANGE.ATTR_2:				return param.Attr == (Param.E_ATTR)( range - SkillParam.E_RANGE.ATTR_0 );
		case SkillParam.E_RANGE.TARGET_FRONT_UNIT:	return param.Ctg != Unit.E_UNIT_CTG.LONG || param.Target == 0;
		case SkillParam.E_RANGE.TARGET_BACK_UNIT:	return param.Ctg == Unit.E_UNIT_CTG.LONG && param.Target != 0;
		}
		return false;
	}

	/// <summary>E_VALのパーツ指定をパーツに</summary>
	private static BattleSpStatus.E_PARTS ToParts( int val )
	{
		switch( (SkillParam.E_VAL)val )
		{
		case SkillParam.E_VAL.LIFE:					return BattleSpStatus.E_PARTS.LIFE;
		case SkillParam.E_VAL.ATK:					return BattleSpStatus.E_PARTS.ATK;
		case SkillParam.E_VAL.DEF:					return BattleSpStatus.E_PARTS.DEF;
		case SkillParam.E_VAL.CRITICAL_RATE:		return BattleSpStatus.E_PARTS.CRITICAL_RATE;
		case SkillParam.E_VAL.CRITICAL_DAMAGE_RATE:	return BattleSpStatus.E_PARTS.CRITICAL_DAMAGE;
		case SkillParam.E_VAL.RECEIVE_DAMAGE:		return BattleSpStatus.E_PARTS.RECEIVE_DAMAGE;
		case SkillParam.E_VAL.SEND_DAMAGE:			return BattleSpStatus.E_PARTS.SEND_DAMAGE;
		}
		// MAX means the value names no supported part.
		return BattleSpStatus.E_PARTS.MAX;
	}

	/// <summary>ステータス変化の文字（LIFE,ATK,DEF,CRITICAL の順、なければ-1）</summary>
	private static int GetStringEffectNo( SkillParam skill )
	{
		int partsVal;
		switch( skill.EffBaseId )
		{
		case SkillParam.E_EFF_BASE_ID.BUFF_00:
		case SkillParam.E_EFF_BASE_ID.DEBUFF_00:
		case SkillParam.E_EFF_BASE_ID.CRITICAL_BUFF_00:
		case SkillParam.E_EFF_BASE_ID.CRITICAL_DEBUFF_00:
		case SkillParam.E_EFF_BASE_ID.LIFE_BUFF_00:
		case SkillParam.E_EFF_BASE_ID.LIFE_DEBUFF_00:
		case SkillParam.E_EFF_BASE_ID.TURN_BUFF_00:	partsVal = skill.GetVal( 0 ); break;
		case SkillParam.E_EFF_BASE_ID.ADD_ATTR_00:	partsVal = skill.GetVal( 1 ); break;
		case SkillParam.E_EFF_BASE_ID.HEAL_00:		partsVal = (int)SkillParam.E_VAL.LIFE; break;
		default:									return -1;
		}
		BattleSpStatus.E_PARTS parts = ToParts( partsVal );
		// Critical damage shares the critical label.
		if( parts == BattleSpStatus.E_PARTS.CRITICAL_DAMAGE )
		{
			parts = BattleSpStatus.E_PARTS.CRITICAL_RATE;
		}
		// Only life, attack, defense and critical rate get a label; any later part gives -1.
		return ( parts <= BattleSpStatus.E_PARTS.CRITICAL_RATE ) ? (int)parts : -1;
	}

	/// <summary>スキルの効果を自分のユニットに付ける（val_1..6 の意味は eff_base_id 毎、actNo は使ったユニット）</summary>
	private void SkillEffect( int no, SkillParam skill, int lv, int actNo )
	{
		BattleSpStatus sp = m_SpStatus[no];
		// Skill values; their meaning depends on the effect id.
		int[] v = new int[SkillParam.SKILL_VAL_MAX];
		for( int i = 0 ; i < v.Length ; i++ )
		{
			v[i] = skill.GetVal( i );
		}
		// Values scale linearly: base + increase * (level - 1).
		int lvUp = lv - 1;
		int remain = skill.ValidityTime;
		// Permanent and fore-front durations use special turn values in place of the skill's
		// validity time.
		if( skill.TimeCtg == SkillParam.E_TIME_CTG.EVER )
		{
			remain = BattleSpStatus.EVER_TURN;
		}
		else if( skill.TimeCtg == SkillParam.E_TIME_CTG.FORE_FRONT )
		{
			remain = BattleSpStatus.FORE_FRONT_TURN;
		}
		// Second value marks whether the amount is a percentage.
		bool bRate = ( v[1] == (int)SkillParam.E_VAL.RATE );

		switch( skill.EffBaseId )
		{
		case SkillParam.E_EFF_BASE_ID.BUFF_00:
		case SkillParam.E_EFF_BASE_ID.CRITICAL_BUFF_00:
		case SkillParam.E_EFF_BASE_ID.DEBUFF_00:
		case SkillParam.E_EFF_BASE_ID.CRITICAL_DEBUFF_00:
			bool bBuff = ( skill.EffBaseId == SkillParam.E_EFF_BASE_ID.BUFF_00 || skill.EffBaseId == SkillParam.E_EFF_BASE_ID.CRITICAL_BUFF_00 );
			// E.g. base 10, increase 2, level 4 gives an amount of 16.
			sp.AddBuffDebuff( bBuff, ToParts( v[0] ), bRate, v[2] + v[3] * lvUp, remain, (SkillParam.E_VAL)v[4] );
			break;
		case SkillParam.E_EFF_BASE_ID.DAMAGE_REDUCTION_00:
			BattleSpStatus.E_REDUCTION_CTG ctg = ( skill.TimeCtg == SkillParam.E_TIME_CTG.EVER ) ? BattleSpStatus.E_REDUCTION_CTG.EVER : BattleSpStatus.E_REDUCTION_CTG.NUM_TURN;
			sp.AddDamageReduction( ctg, v[0] + v[1] * lvUp, v[2] == (int)SkillParam.E_VAL.ONECE, remain, (SkillParam.E_VAL)v[3], v[4] );
			break;
		case SkillParam.E_EFF_BASE_ID.LIFE_BUFF_00:
		case SkillParam.E_EFF_BASE_ID.LIFE_DEBUFF_00:
			sp.AddLifeCondiBuffDebuff( skill.EffBaseId == SkillParam.E_EFF_BASE_ID.LIFE_BUFF_00, ToParts( v[0] ), bRate, v[2] + v[3] * lvUp, (SkillParam.E_VAL)v[4], v[5], remain );
			break;
		case SkillParam.E_EFF_BASE_ID.DEF_BREAK_00:
			sp.AddDefBreak( v[0] + v[1] * lvUp, remain );
			break;
		case SkillParam.E_EFF_BASE_ID.HEAL_00:
			int heal = v[2] + v[3] * lvUp;
			if( bRate )
			{
				// Percentage heal rounded to nearest: max life 800 at 15% gives 120.
				heal = (int)( m_Param[no].MaxLife * heal / 100f + 0.5f );
			}
			Heal( no, heal + sp.GetHealSupportVal() );
			break;
		case SkillParam.E_EFF_BASE_ID.ADD_HEAL_00:
			sp.AddHeal( v[0] + v[1] * lvUp, remain );
			break;
		case SkillParam.E_EFF_BASE_ID.CONDITION_00:
			sp.AddCondition( v[0] == (int)SkillParam.E_VAL.UP, v[1] );
			break;
		case SkillParam.E_EFF_BASE_ID.ADD_ATTACK_HEAL_00:
			sp.AddAttackHeal( v[0] + v[1] * lvUp, (SkillParam.E_VAL)v[3], (SkillParam.E_VAL)v[2], remain );
			break;
		case SkillParam.E_EFF_BASE_ID.PIERCING_UP_00:
			sp.SetPiercingFlag( true );
			// Both rates are given in percent and passed as fractions.
			sp.SetPiercingRate( v[0] / 100f, ( v[1] + v[2] * lvUp ) / 100f );
			break;
		case SkillParam.E_EFF_BASE_ID.TURN_BUFF_00:
			sp.AddTurnBuff( ToParts( v[0] ), bRate, v[2] + v[5] * lvUp, v[3], v[4] );
			break;
		case SkillParam.E_EFF_BASE_ID.ADD_DEATH_00:
			sp.AddDeath( (SkillParam.E_VAL)v[0], (SkillParam.E_VAL)v[1], (SkillParam.E_VAL)v[2], v[3], remain );
			break;
		case SkillParam.E_EFF_BASE_ID.ADD_ATTR_00:
			// The attribute is counted from ATTR_0 in the value enum.
			sp.AddAttr( (Param.E_ATTR)( v[0] - (int)SkillParam.E_VAL.ATTR_0 ), ToParts( v[1] ), ( v[2] + v[3] * lvUp ) / 100f, remain );
			break;
		case SkillParam.E_EFF_BASE_ID.ATTACK_COUNT_00:
			sp.SetAttackCount( v[0], ( v[1] + v[2] * lvUp ) / 100f, remain );
			break;
		case SkillParam.E_EFF_BASE_ID.PROVOKE_00:
			sp.Provoke = true;
			break;
		case SkillParam.E_EFF_BASE_ID.ADD_SLIP_DAMAGE_00:
			sp.AddSlipDamage( v[0] + v[1] * lvUp, remain );
			break;
		case SkillParam.E_EFF_BASE_ID.ADD_REBIRTH_00:
			// val_1:NUM_COUNT(回数)/NUM_TURN(ターン) val_2:回数 val_3,4:復活ライフ％ val_5,6:復活時バフのパーツと％
			bool bCount = ( v[0] == (int)SkillParam.E_VAL.NUM_COUNT );
			// Count-based rebirth uses the second value as its count; turn-based uses the
			// duration.
			sp.AddRebirth( bCount, v[2] + v[3] * lvUp, bCount ? v[1] : remain, true, ToParts( v[4] ), v[5] );
			break;
		case SkillParam.E_EFF_BASE_ID.TGT_PROTECT_00:
			// Protection points at the unit that used the skill, in the user's party.
			sp.SetProtectChaNo( actNo, remain );
			break;
		case SkillParam.E_EFF_BASE_ID.HEAL_SUPPORT_00:
			sp.SetHealSupport( v[0] + v[1] * lvUp, remain );
			break;
		case SkillParam.E_EFF_BASE_ID.ADD_STEALTH_00:
			sp.SetStealth( true, remain );
			break;
		case SkillParam.E_EFF_BASE_ID.ADD_ATTACK_FORBIDDEN_00:
			// val_1:パーティがこの数以下になったら解除（0:解除なし）
			sp.AddForbiddenAttack( v[0], remain );
			break;
		case SkillParam.E_EFF_BASE_ID.ATTACK_FREQUENCY:
			sp.SetAttackFrequency( v[0], remain );
			break;
		case SkillParam.E_EFF_BASE_ID.FIX_CONDITION_00:
			// The condition is computed as CONDITION_NORMAL minus the given value.
			sp.SetConditionFix( (BattleSpStatus.E_CONDITION)( (int)SkillParam.E_VAL.CONDITION_NORMAL - v[0] ) );
			break;
		case SkillParam.E_EFF_BASE_ID.DISTANCE_SEND_DAMAGE:
			sp.SetDistanceSendDamageRate( v[0] + v[1] * lvUp );
			break;
		case SkillParam.E_EFF_BASE_ID.DAMAGE_REDUCTION_DELAY_DEBUFF:
			// 効果中は被ダメ軽減、切れたらデバフ（val_3:パーツ val_4:RATE/IMMEDIATE_DATA val_5:量）
			sp.AddDamageReduction( BattleSpStatus.E_REDUCTION_CTG.NUM_TURN, v[0] + v[1] * lvUp, false, remain, SkillParam.E_VAL.NONE, 0 );
			sp.AddDelayBuffDebuff( false, ToParts( v[2] ), v[3] == (int)SkillParam.E_VAL.RATE, v[4], remain, SkillParam.E_VAL.NONE );
			break;
		case SkillParam.E_EFF_BASE_ID.ENEMY_DEAD_BUFF_00:
			// このターンに倒した敵の数だけバフ
			sp.AddBuffDebuff( true, ToParts( v[0] ), bRate, ( v[2] + v[3] * lvUp ) * m_NowTurnDeadNum[no], remain, (SkillParam.E_VAL)v[4] );
			break;
		default:
			LibDebugLog.Log( "SkillEffect not supported : " + skill.EffBaseId );
			break;
		}
	}

	/// <summary>スキル演出中か</summary>
	public bool IsAllPlayMyEffect()
	{
		// True while any invoke or status effect is visible or any number is queued.
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( m_InvokeEff[i].m_GameObject.activeSelf || m_StatusEff[i].m_GameObject.activeSelf || m_NumList[i].Count > 0 )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>最大ライフのバフ・デバフを反映</summary>
	public void SetMaxLifeBuffDebuff()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( !IsExistCha( i ) )
			{
				continue;
			}
			BattleSpStatus sp = m_SpStatus[i];
			// Flat and percent life changes, each from buffs plus turn buffs.
			int add = sp.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.LIFE, false, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE )
					+ sp.GetTotalTurnBuff( BattleSpStatus.E_PARTS.LIFE, false );
			int per = sp.GetTotalBuffDebuff( BattleSpStatus.E_PARTS.LIFE, true, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE, SkillParam.E_VAL.NONE )
					+ sp.GetTotalTurnBuff( BattleSpStatus.E_PARTS.LIFE, true );
			// E.g. base 1000, flat +200, +10% gives 1320; never below 1.
			int max = System.Math.Max( 1, (int)( ( m_BaseMaxLife[i] + add ) * ( 1f + per / 100f ) ) );
			// When max life rises, current life rises by the same amount; a drop only caps it.
			if( max > m_Param[i].MaxLife )
			{
				m_Param[i].NowLife += max - m_Param[i].MaxLife;
			}
			m_Param[i].MaxLife = max;
			// Clamped to at least 1 so a lower max life cannot kill a living unit.
			m_Param[i].NowLife = libMath.Clamp( m_Param[i].NowLife, 1, max );
		}
	}

	//==================================================
	// 更新
	//==================================================
	public void Update()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			Unit unit = m_Unit[i];
			unit.Update();
			// Nothing changes until the current animation ends.
			if( !unit.m_UnitSprite.m_SpriteAnim.IsEndAnim )
			{
				continue;
			}
			// A finished death hides the unit, which IsAllDamageDispEnd waits for.
			if( unit.GetNowAnim() == E_UNIT_ANIM.DEAD )
			{
				unit.m_UnitSprite.m_GameObject.SetActive( false );
			}
			else if( unit.GetNowAnim() != E_UNIT_ANIM.WAIT )
			{
				unit.PlayAnim( E_UNIT_ANIM.WAIT, true );
			}
		}
	}

	/// <summary>エフェクトとダメージ数字</summary>
	public void EffectUpdate()
	{
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			// Each visible effect is advanced and hidden when its clip ends.
			foreach( LibSprite eff in new LibSprite[] { m_InvokeEff[i], m_StatusEff[i], m_HitEff[i] } )
			{
				if( !eff.m_GameObject.activeSelf )
				{
					continue;
				}
				eff.Update();
				if( eff.m_SpriteAnim.IsEndAnim )
				{
					eff.m_GameObject.SetActive( false );
				}
			}

			// While a number shows, count down; at 0 release it and drop it from the queue,
			// leaving one call with nothing shown before the next entry.
			if( m_NumCnt[i] > 0 )
			{
				if( --m_NumCnt[i] <= 0 )
				{
					m_NumFont[i].ReleaseText();
					m_NumList[i].RemoveAt( 0 );
				}
			}
			else if( m_NumList[i].Count > 0 )
			{
				NumDisp disp = m_NumList[i][0];
				Vector3 pos = m_Unit[i].m_UnitSprite.GetPos();
				// Shown above the unit; heals are green, damage white.
				m_NumFont[i].SetText( Number.ConvString( disp.val, false, 4, false, Color.white ), new Vector2( pos.x + NUM_DISP_OFFSET.x, pos.y + NUM_DISP_OFFSET.y ),
									  disp.bHeal ? HEAL_COLOR : Color.white, new Vector2( 1f, 1f ) );
				m_NumCnt[i] = NUM_DISP_TIME;
				if( !disp.bHeal )
				{
					// Damage numbers start a hit or guard effect; heals do not.
					PlayEffect( m_HitEff[i], disp.bGuard ? BattleBehaviour.E_ANIM_CLIP.GUARD : BattleBehaviour.E_ANIM_CLIP.HIT_00 );
				}
				if( disp.mark != BattleBehaviour.E_BATTLE_SPRITE.NONE )
				{
					m_Unit[i].SetStringEffect( disp.mark, NUM_DISP_TIME, 0 );
				}
				// Death animation and sound start only when this entry reaches the front of the
				// queue.
				if( disp.bDead )
				{
					m_Unit[i].PlayAnim( E_UNIT_ANIM.DEAD, false );
					libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.DEATH ), LibAudioUtility.SE_VOLUME_RATE_MAX );
				}
			}
		}
	}

	/// <summary>ターン終了時の特殊ステータス更新（最前列にいるか）</summary>
	public void TurnEndUpdate()
	{
		// Living units in either formation, used to lift attack-forbidden effects when the party
		// shrinks.
		int existNum = GetFormationNum( E_UNIT_FORM.FRONT ) + GetFormationNum( E_UNIT_FORM.BACK );
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			if( !IsExistCha( i ) )
			{
				continue;
			}
			BattleSpStatus sp = m_SpStatus[i];
			// Status timers advance, told whether the unit is in column 0.
			sp.Update( m_Unit[i].m_Column == 0 );
			// 貫通はそのターンだけ
			sp.SetPiercingFlag( false );
			sp.SetDefaultPiercingRate();
			sp.ClearAddForbiddenAttack( existNum );
		}
		// Max life is refreshed after statuses advance so expired life buffs take effect.
		SetMaxLifeBuffDebuff();
	}

	//==================================================
	// リザルト
	//==================================================
	/// <summary>倒したパーティのレアリティ毎のコイン</summary>
	public int GetResultCoin()
	{
		int coin = 0;
		// Counts every unit, dead or alive, using the rarity-indexed table.
		for( int i = 0 ; i < m_Param.Length ; i++ )
		{
			coin += Param.UNIT_RESULT_COIN[m_Param[i].Rarity];
		}
		return coin;
	}

	/// <summary>生き残ったユニットの戦闘結果時スキルのボーナス％</summary>
	public int GetResultCoinBonus()
	{
		int bonus = 0;
		// Players under the skill ban get no bonus.
		if( m_Side == E_UNIT_SIDE.PLAYER && GameManager.I.m_bPlayerSkillForbidden )
		{
			return 0;
		}
		for( int i = 0 ; i < m_Unit.Length ; i++ )
		{
			SkillParam skill = m_Skill[i];
			if( !IsExistCha( i ) || skill == null || skill.Timing != SkillParam.E_TIMING.RESULT
			 || skill.EffBaseId != SkillParam.E_EFF_BASE_ID.RESULT_MONEY_UP )
			{
				continue;
			}
			// Each qualifying living unit rolls once; successes add base plus increase * (level -
			// 1) percent.
			if( UnityEngine.Random.Range( 0, 100 ) < GetSkillRate( i ) )
			{
				bonus += skill.GetVal( 0 ) + skill.GetVal( 1 ) * ( m_Unit[i].m_SkillLv - 1 );
			}
		}
		return bonus;
	}
}
