using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public sealed class ParamManager 
{
	// インスタンス.
	static ParamManager s_instance = null;
	
	/// <summary>
	/// Unit records in JSON list order; GetParam scans front to back, so if ids repeat the first
	/// record wins.
	/// </summary>
	Param[]				m_Param;
	
	/// <summary>
	/// Slot r-1 holds the ids of every unit with rarity r, in load order; there are
	/// Param.UNIT_RARE_MAX slots.
	/// </summary>
	List<int>[]	m_ParamRareUnitIdList;
	
	SkillParam[]		m_SkillParam;
	
	private ParamManager(){
		
		// キャラクターデータ
		Dictionary<string,object> jsonResult;
		TextAsset text;
		
		// The asset's root must be a JSON object whose "list" is an array of objects, or the casts
		// below throw.
		UnityLib.LibResource.I.SearchAsset<TextAsset>("param_list",out text);
		jsonResult = (Dictionary<string,object>)Json.Deserialize(text.text);
		List<object>jsonList = (List<object>)jsonResult["list"];
		LibDebugLog.Log("ParamManager  ParamNum : " + jsonList.Count);
		
		// Every rarity list is created before the unit loop so the Add calls never hit a null
		// slot.
		m_ParamRareUnitIdList = new List<int>[Param.UNIT_RARE_MAX];
		for(int i=0;i<m_ParamRareUnitIdList.Length;i++){
			m_ParamRareUnitIdList[i] = new List<int>();
		}
		
		m_Param = new Param[jsonList.Count];
		for(int i=0;i<jsonList.Count;i++){
			Dictionary<string,object>jsonData = (Dictionary<string,object>)jsonList[i];
			Param param = new Param(jsonData);
			m_Param[i] = param;
			
			// Rarity is 1-based: a unit of rarity 3 goes into slot 2, and a rarity outside
			// 1..UNIT_RARE_MAX throws here and aborts construction.
			m_ParamRareUnitIdList[m_Param[i].Rarity-1].Add(m_Param[i].Id);
		}
		
		// スキルパラメータ
		UnityLib.LibResource.I.SearchAsset<TextAsset>("skill_param",out text);
		jsonResult = (Dictionary<string,object>)Json.Deserialize(text.text);
		jsonList = (List<object>)jsonResult["list"];
		LibDebugLog.Log("ParamManager  SkillNum : " + jsonList.Count);
		
		m_SkillParam = new SkillParam[jsonList.Count];
		for(int i=0;i<jsonList.Count;i++){
			Dictionary<string,object>jsonData = (Dictionary<string,object>)jsonList[i];
			SkillParam param = new SkillParam(jsonData);
			m_SkillParam[i] = param;
		}
	}
	
	public static ParamManager I{
		get{ 
			return s_instance; 
		}
	}
	
	//---------------------------------------------------------------------------
	/**
	* インスタンス作成.
	* @return				インスタンスが作成されたかどうか
	*/
	//---------------------------------------------------------------------------
	public static bool Create(){
		if( s_instance == null ){
			s_instance = new ParamManager();
		}
		// Calling this again keeps the existing instance and does not reload the assets.
		return(s_instance != null);
	}
	
	public static void Delete(){
		// Only drops the reference; the next Create reads both assets again.
		s_instance = null;
	}
	
	/// <summary>
	/// Linear search over the load order; returns null when no unit has the id.
	/// </summary>
	public Param GetParam(int id)
	{
		for(int i = 0; i < m_Param.Length; i ++){
			if(m_Param[i].Id == id)
				return m_Param[i];
		}
		
		return null;
	}
	
	// キャラ数を取得.
	public int GetParamMax(){
		return m_Param.Length;
	}
	
	public SkillParam GetSkillParam(int id)
	{
		for(int i = 0; i < m_SkillParam.Length; i ++){
			if(m_SkillParam[i].Id == id)
				return m_SkillParam[i];
		}
		
		return null;
	}
		
	// 指定レアリティのユニットIDをランダムでゲット
	public int GetRandomUnitId(int rarity)
	{
		// An out-of-range rarity returns 0 in place of a unit id.
		if(rarity <= 0 || rarity > Param.UNIT_RARE_MAX)
			return 0;
		
		rarity -= 1;
		// The integer overload excludes the upper bound, so a list of 4 ids yields an index of 0
		// to 3.
		int no = UnityEngine.Random.Range(0,m_ParamRareUnitIdList[rarity].Count);
		return (m_ParamRareUnitIdList[rarity])[no];
	}
	
	// 指定レアリティをゲットしたかどうか
	public bool IsRarityUnitOpenFlag(int rarity)
	{
		if(rarity <= 0 || rarity > Param.UNIT_RARE_MAX)
			return false;
		
		bool f = false;
		rarity -= 1;
		for(int i=0;i<m_ParamRareUnitIdList[rarity].Count;i++){
			// Stops at the first unit of this rarity that GameData.I reports as open; a rarity
			// with no units gives false.
			if(GameData.I.IsUnitOpenFlag(m_ParamRareUnitIdList[rarity][i])){
				f = true;
				break;
			}
		}
		return f;
		
	}
}
