/*
 * Holds one unit's stats for battle. One constructor copies a template fetched by id from
 * ParamManager.I, and the other parses a string-keyed dictionary. Both start NowLife at MaxLife,
 * but only the dictionary path clamps Rarity to 1 to UNIT_RARE_MAX. NowLifePercent feeds the
 * life-based checks in BattleCalc.
 */
using UnityEngine;
using System.Collections.Generic;

public class Param
{

	
	//---------------------------------------------
	public Param( int id )
	{
		Param param = ParamManager.I.GetParam( id );
		// When no template is found, every property keeps its default, including MaxLife and
		// NowLife at 0.
		if( param != null )
		{
			Id				= param.Id;
			FileName		= param.FileName;
			Name			= param.Name;
			Rarity			= param.Rarity;
			MaxLife			= param.MaxLife;
			NowLife			= MaxLife;
			Atk				= param.Atk;
			Def				= param.Def;
			Critical		= param.Critical;
			Ctg				= param.Ctg;
			Target			= param.Target;
			SkillId			= param.SkillId;
			Attr 			= param.Attr;
			LongAtkObj		= param.LongAtkObj;
		}
	}
	
	
	
	//---------------------------------------------
	public Param( Dictionary<string, object> dic )
	{
		// Values go through ToString and int.Parse, so numbers and numeric strings both work. A
		// missing key or non-numeric text throws.
		Id				= int.Parse( dic["id"].ToString() );
		FileName		= (string)dic["file_name"];
		Name			= (string)dic["name"];
		Rarity			= int.Parse( dic["rarity"].ToString() );
		MaxLife			= int.Parse( dic["life"].ToString() );
		NowLife			= MaxLife;
		Atk				= int.Parse( dic["atk"].ToString() );
		Def				= int.Parse( dic["def"].ToString() );
		Critical		= int.Parse( dic["critical"].ToString() );
		// Enum casts take the parsed integer as is, with no range check.
		Ctg				= (Unit.E_UNIT_CTG)(int.Parse( dic["ctg"].ToString() ));
		Target			= int.Parse( dic["target"].ToString() );
		SkillId			= int.Parse( dic["skill_id"].ToString() );
		Attr 			= (E_ATTR)(int.Parse( dic["attr"].ToString() ));
		LongAtkObj		= (Unit.E_LONG_ATK_OBJ)(int.Parse( dic["long_atk"].ToString() ));
		

		// For example, a rarity of 0 becomes 1 and 9 becomes 6.
		Rarity = UnityLib.libMath.Clamp<int>(Rarity, 1, UNIT_RARE_MAX);
		
	}
	
	//---------------------------------------------
	public int		Id				{ get; private set; }
	public string	FileName 		{ get; private set; }
	public string	Name			{ get; private set; }
	public int		Rarity			{ get; private set; }
	public int		MaxLife			{ get; set; }
	public int		NowLife			{ get; set; }
	public int		Atk				{ get; private set; }
	public int		Def				{ get; private set; }
	public int		Critical		{ get; private set; }
	public Unit.E_UNIT_CTG	Ctg		{ get; private set; }
	public int		Target			{ get; private set; }
	public int		SkillId			{ get; private set; }
	public E_ATTR	Attr			{ get; private set; }
	public Unit.E_LONG_ATK_OBJ	LongAtkObj	{ get; private set; }
	
	public static readonly int UNIT_RARE_MAX = 6;

	/// <summary>
	/// It has UNIT_RARE_MAX + 1 entries, so any index from 0 to UNIT_RARE_MAX is in range.
	/// </summary>
	public static readonly int[]	UNIT_RESULT_COIN = { 0, 100, 200, 300, 400, 500, 600 };

	public enum E_ATTR
	{
		/// <summary>
		/// With NONE at -1, the members follow as 0, 1, 2 and 3, matching the integers read from
		/// "attr".
		/// </summary>
		NONE = -1,

		ATTR_0,
		ATTR_1,
		ATTR_2,
		
		ALL,
	}



	// 現在のライフ割合
	public float NowLifePercent()
	{
		float rate = 100f;
		
		// Example: NowLife 30 and MaxLife 120 give 25. The clamp keeps overheal or negative life
		// within 0 to 100.
		rate = (float)NowLife / (float)MaxLife * 100f;
		rate = UnityLib.libMath.Clamp<float>(rate, 0f, 100f);
		
		return rate;
	}
}
