/*
 * Loads every message record from the msg_list text asset once, when Create builds the singleton,
 * and serves message text by numeric id. The JSON root holds a "list" array, and each of its
 * entries becomes one MsgParam. Callers must call Create before using I, which is null until then
 * and again after Delete. Help screens map a category to a title id and a body id with
 * GetHelpMsgId, then fetch each text with GetMsg.
 */
using System.Collections.Generic;
using UnityEngine;

public class MsgParam
{
	/// <summary>
	/// Id goes through ToString and int.Parse, so any boxed integer the JSON parser returns is
	/// accepted; Msg must already be a string or the cast throws.
	/// </summary>
	public MsgParam( Dictionary<string, object> dic )
	{
		Id		= int.Parse( dic["id"].ToString() );
		Msg		= (string)dic["msg"];
	}
	
	public int		Id		{ get; private set; }
	public string	Msg		{ get; private set; }
}

public sealed class CmnMsgManager
{
	private static	CmnMsgManager	s_instance;

	private MsgParam[]		m_MsgParam;




	private CmnMsgManager()
	{
		TextAsset jsonData;
		UnityLib.LibResource.I.SearchAsset<TextAsset>("msg_list", out jsonData);
		Dictionary<string, object> dic = (Dictionary<string, object>)MiniJSON.Json.Deserialize( jsonData.text );
		
		// Records are copied in file order, which decides which entry GetMsg finds when ids
		// repeat.
		List<object> msgList = (List<object>)dic["list"];
		m_MsgParam = new MsgParam[msgList.Count];

		for( int i = 0;i < msgList.Count;i++ )
		{
			Dictionary<string, object> set = (Dictionary<string, object>)msgList[i];

			MsgParam param = new MsgParam( set );

			m_MsgParam[i] = param;
		}
	}

	public static CmnMsgManager I
	{
		get{ return s_instance; }
	}

	/// <summary>
	/// Builds and loads the instance only on the first call; later calls keep the loaded messages.
	/// Returns whether an instance now exists.
	/// </summary>
	public static bool Create()
	{
		if( s_instance == null )
		{
			s_instance = new CmnMsgManager();
		}
		return (s_instance!=null);
	}
	
	public static void Delete()
	{
		s_instance = null;
	}

	/// <summary>
	/// Linear scan that returns the first record with a matching id, so with duplicate ids the
	/// earlier entry wins; returns null when no record matches.
	/// </summary>
	public string GetMsg( int id )
	{
		for( int i = 0;i < m_MsgParam.Length;i++ )
		{
			if( m_MsgParam[i].Id == id )
			{
				return m_MsgParam[i].Msg;
			}
		}
		return null;
	}
	
	public enum E_HELP_CTG
	{
		NONE = -1,
		
		BATTLE_BASIC_00 = 0,
		BATTLE_VICTORY_OR_DEFEAT_00,

		FORMATION_MAX_00,
		UNIT_COST_00,
		ATTRIBUTE_00,
		UNIT_TYPE_00,
		ATTACK_TARGET_00,
		
		ATTACK_TARGET_01,
		
		UNIT_TYPE_SHORT_00,
		UNIT_TYPE_SHORT_01,
		
		UNIT_TYPE_MIDDLE_00,
		UNIT_TYPE_MIDDLE_01,
		UNIT_TYPE_MIDDLE_02,

		UNIT_TYPE_LONG_00,

		CRITICAL_DAMAGE_00,
		TENSION_00,
		TENSION_UP_DOWN_00,
		
		SKILL_INVOCATION_00,
		SKILL_LV_00,
		
		GACHA_00,
		
		MATTING_BATTLE_00,
		NORMAL_MATCHING_00,
		LOW_COST_MATCHING_00,
		
		RANKING_00,
		MATTING_RATE_00,
		ADVICE_00,
		APP_DELETE_00,


		MAX,
	}
	/// <summary>
	/// Indexed by the integer value of E_HELP_CTG, so entries must follow the enum order, and both
	/// arrays need a new entry at the same position whenever a category is added before MAX.
	/// </summary>
	private static readonly int[]	HELP_TITLE_MSG_ID =
	{
		100,  //	E_HELP_CTG.BATTLE_BASIC_00,
		102,  //	E_HELP_CTG.BATTLE_VICTORY_OR_DEFEAT_00,
		104,  //	E_HELP_CTG.FORMATION_MAX_00,
		106,  //	E_HELP_CTG.UNIT_COST_00,
		108,  //	E_HELP_CTG.ATTRIBUTE_00,
		110,  //	E_HELP_CTG.UNIT_TYPE_00,
		112,  //	E_HELP_CTG.ATTACK_TARGET_00,
		
		114,  //	E_HELP_CTG.ATTACK_TARGET_01,
		
		116,  //	E_HELP_CTG.UNIT_TYPE_SHORT_00,
		118,  //	E_HELP_CTG.UNIT_TYPE_SHORT_01,
		
		120,  //	E_HELP_CTG.UNIT_TYPE_MIDDLE_00,
		122,  //	E_HELP_CTG.UNIT_TYPE_MIDDLE_01,
		124,  //	E_HELP_CTG.UNIT_TYPE_MIDDLE_02,

		126,  //	E_HELP_CTG.UNIT_TYPE_LONG_00,

		128,  //	E_HELP_CTG.CRITICAL_DAMAGE_00,
		130,  //	E_HELP_CTG.TENSION_00,
		132,  //	E_HELP_CTG.TENSION_UP_DOWN_00,
		134,  //	E_HELP_CTG.SKILL_INVOCATION_00,
		136,  //	E_HELP_CTG.SKILL_LV_00,

		138,  //	E_HELP_CTG.GACHA_00,
		140,  //	E_HELP_CTG.MATTING_BATTLE_00,
		
		260,  //	E_HELP_CTG.NORMAL_MATCHING_00,
		
		262,  //	E_HELP_CTG.LOW_COST_MATCHING_00,
		264,  //	E_HELP_CTG.RANKING_00,
		142,  //	E_HELP_CTG.MATTING_RATE_00,
		
		144,  //	E_HELP_CTG.ADVICE_00,
		146,  //	E_HELP_CTG.APP_DELETE_00,
	};

	/// <summary>
	/// Each body id is the matching title id plus one, e.g. 110 and 111 for UNIT_TYPE_00.
	/// </summary>
	private static readonly int[]	HELP_INFO_MSG_ID =
	{
		101,  //	E_HELP_CTG.BATTLE_BASIC_00,
		103,  //	E_HELP_CTG.BATTLE_VICTORY_OR_DEFEAT_00,
		105,  //	E_HELP_CTG.FORMATION_MAX_00,
		107,  //	E_HELP_CTG.UNIT_COST_00,
		109,  //	E_HELP_CTG.ATTRIBUTE_00,
		111,  //	E_HELP_CTG.UNIT_TYPE_00,
		113,  //	E_HELP_CTG.ATTACK_TARGET_00,

		115,  //	E_HELP_CTG.ATTACK_TARGET_01,
		
		117,  //	E_HELP_CTG.UNIT_TYPE_SHORT_00,
		119,  //	E_HELP_CTG.UNIT_TYPE_SHORT_01,
		
		121,  //	E_HELP_CTG.UNIT_TYPE_MIDDLE_00,
		123,  //	E_HELP_CTG.UNIT_TYPE_MIDDLE_01,
		125,  //	E_HELP_CTG.UNIT_TYPE_MIDDLE_02,

		127,  //	E_HELP_CTG.UNIT_TYPE_LONG_00,

		129,  //	E_HELP_CTG.CRITICAL_DAMAGE_00,
		131,  //	E_HELP_CTG.TENSION_00,
		133,  //	E_HELP_CTG.TENSION_UP_DOWN_00,
		135,  //	E_HELP_CTG.SKILL_INVOCATION_00,
		137,  //	E_HELP_CTG.SKILL_LV_00,

		139,  //	E_HELP_CTG.GACHA_00,
		141,  //	E_HELP_CTG.MATTING_BATTLE_00,
		
		261,  //	E_HELP_CTG.NORMAL_MATCHING_00,
		
		263,  //	E_HELP_CTG.LOW_COST_MATCHING_00,
		265,  //	E_HELP_CTG.RANKING_00,
		143,  //	E_HELP_CTG.MATTING_RATE_00,
		
		145,  //	E_HELP_CTG.ADVICE_00,
		147,  //	E_HELP_CTG.APP_DELETE_00,
	};
	

	public void GetHelpMsgId( E_HELP_CTG ctg, ref int titleId, ref int infoId )
	{
		// NONE, MAX or any out-of-range value leaves titleId and infoId unchanged, so callers keep
		// whatever they preset; UNIT_TYPE_00, value 5, yields 110 and 111.
		if( ctg <= E_HELP_CTG.NONE || ctg >= E_HELP_CTG.MAX )
		{
			return;
		}

		titleId = HELP_TITLE_MSG_ID[(int)ctg];
		infoId = HELP_INFO_MSG_ID[(int)ctg];
	}
}
