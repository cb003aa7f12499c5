using UnityEngine;
using UnityLib;
using System.Collections.Generic;

/// <summary>
/// バトルのパーティ（片側）
/// </summary>
public class Party
{
	public static readonly int PARTY_UNIT_MAX = 8;

	public E_UNIT_SIDE		m_Side;
	public Unit[]			m_Unit;
	public Param[]			m_Param;
	public BattleSpStatus[]	m_SpStatus;
	public int[]			m_NowTurnSendDamage;
	public int[]			m_NowturnCriticalDamage;
	public int[]			m_NowTurnDeadNum;

	public Party(E_UNIT_SIDE side, GameObject parentObj, Dictionary<string, object> jsonData) { m_Side = side; }
	public void AddAttackTarget(int unitNo, E_UNIT_SIDE targetSide, int targetNo) { }
	public void Attack() { }
	public List<object> CalcBattleSuspendPartyInfo() { return new List<object>(); }
	public void ClrUseSkillFlag() { }
	public void DamageCalc() { }
	public bool DamageReceive(int targetNo, int damage, bool bCritical, bool bDamageReduction, bool bWeak, bool bResist) { return false; }
	public void Destroy() { }
	public void EffectUpdate() { }
	public int GetColumnUnitNum(int column) { return 0; }
	public int GetFormationNum(E_UNIT_FORM form) { return 0; }
	public int GetProvokeChaNo(E_UNIT_FORM form) { return -1; }
	public int GetResultCoin() { return 0; }
	public int GetResultCoinBonus() { return 0; }
	public int GetRowFormationUnitNo(int row, E_UNIT_FORM form) { return -1; }
	public int GetUseSkillChaNo(SkillParam.E_TIMING timing) { return -1; }
	public void GoAhead() { }
	public void GoShortAhead() { }
	public void GoShortBack() { }
	public void HealCalc() { }
	public bool IsAllAttackMotionEnd() { return true; }
	public bool IsAllDamageDispEnd() { return true; }
	public bool IsAllMoveEnd() { return true; }
	public bool IsAllPlayMyEffect() { return true; }
	public bool IsAttackPossible(ref bool bShortAhead, bool bFrontNotExist) { return false; }
	public bool IsExistCha(int unitNo) { return false; }
	public bool IsFrontNotExist() { return false; }
	public bool IsHealReceive() { return false; }
	public bool IsSlipDamageReceive() { return false; }
	public void SetMaxLifeBuffDebuff() { }
	public void SlipDamageCalc() { }
	public void TurnEndUpdate() { }
	public void Update() { }
	public void UseSkill() { }
}
