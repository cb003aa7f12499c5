/*
 * Holds the player's whole save state in one process-wide instance and converts it to and from a
 * binary stream. Create installs either a supplied instance or a fresh one, whose constructor
 * sizes every array and then calls Init for default values; Delete clears it. Unit, stage and
 * general flags are packed 32 to an int and reached through bit helpers, while small counters live
 * in an int array indexed by E_VAL. Serialize and Deserialize walk the fields in the same order.
 * Deserialize also accepts two older save layouts by skipping trailing fields they lack. Party
 * slots are filled from, and exported to, JSON-shaped dictionaries.
 */
using System.Collections.Generic;
using System.IO;
//̍ʓI֐
using UnityLib;

using UnityEngine;

public class GameData
{
	/// <summary>
	/// Arrays are sized here once and never reallocated; Init only overwrites their contents, which
	/// is why Deserialize can fall back to Init on a bad version.
	/// </summary>
	private GameData() {
		m_UserName = null;
		m_UnitOpenFlag   = new int[UNIT_FLAG_MAX];
		m_UnitSkillLv    = new int[UNIT_MAX];
		m_UnitGetNumber  = new int[UNIT_MAX];
		m_FloorOpenFlag  = new int[FLOOR_FLAG_MAX];
		m_PartyName      = new string[PARTY_SAVE_MAX];
		m_SaveParty      = new SaveParty[PARTY_SAVE_MAX];
		for(int i = 0; i < m_SaveParty.Length; i++) {
			m_SaveParty  [i]  = new SaveParty();
		}
		m_Flag = new int[FLAG_ARRAY_MAX];
		m_Val  = new int[VAL_ARRAY_MAX];
		m_SuspendBattleInfo = null;

		Init();
	}
	
	static private GameData s_instance = null;
	static public  GameData I {
		get{
			return s_instance;
		}
	}
	
	/// <summary>
	/// Only the first call installs an instance: a non-null data is adopted as is, and null builds
	/// a default one. Later calls leave the existing instance untouched and still return true.
	/// </summary>
	static public bool Create(GameData data) {
		if(s_instance == null) {
			if(data != null) {
				s_instance = data;
			}
			else {
				s_instance = new GameData();
			}
		}
		return (s_instance != null);
	}
	
	static public void Delete() {
		s_instance = null;
	}

//--------------------------------------------------------------
//SvN lHГm
//
	public static readonly string TITLE_VERSION_STR = "Ver1.02";
	/// <summary>
	/// Written first by Serialize and compared first by Deserialize; saves with any other value,
	/// except the two accepted older layouts, are replaced by defaults.
	/// </summary>
	private static readonly string SAVE_VERSION = "1.09";

	public string m_UserName;	//[U[

	public static readonly int UNIT_MAX = 1000;
	/// <summary>
	/// 32 ints of 32 bits give 1024 unit bits, enough for UNIT_MAX of 1000.
	/// </summary>
	private static readonly int UNIT_FLAG_MAX = 32;
	private int[] m_UnitOpenFlag;
	/// <summary>
	/// m_UnitSkillLv and m_UnitGetNumber are indexed directly by unit id; Init sets levels to 1 and
	/// get numbers to -1 until SetUnitOpenFlag assigns one.
	/// </summary>
	public int[]  m_UnitSkillLv;
	public int[]  m_UnitGetNumber;

	public static readonly int FLOOR_MAX = 500;
	/// <summary>
	/// Technical floors share m_FloorOpenFlag with normal stages, offset by this value, so
	/// technical floor n uses bit 250 + n.
	/// </summary>
	public static readonly int TECHNICAL_BATTLE_FLOOR_START = 250;

	/// <summary>
	/// 16 ints give 512 bits, covering FLOOR_MAX of 500 plus the technical offset range.
	/// </summary>
	private static readonly int FLOOR_FLAG_MAX = 16;
	private int[] m_FloorOpenFlag;

	/// <summary>
	/// Total balance; GetFreeGameMoney treats m_PurchaseGameMoney as the purchased part of it and
	/// returns the difference.
	/// </summary>
	private ulong m_GameMoney;			//Q[㎝R̒lΧʂ͂ȂĂ
	private ulong m_PurchaseGameMoney;	//GameMoneył𔃈RԂꍇ͑̒lAGAMEʔ).

	public static readonly int PARTY_SAVE_MAX = 10;

private static readonly string[] PARTY_DEF_NAME = new string[]{
		"パーティ１",
		"パーティ２",
		"パーティ３",
		"パーティ４",
		"パーティ５",
		"パーティ６",
		"パーティ７",
		"パーティ８",
		"パーティ９",
		"パーティ１０",
	};

/// <summary>
/// The last slot, index 9, is the one IsSavePartyChange watches for the cost-matching upload flag.
/// </summary>
public static readonly int COST_MATCHING_PARTY_NO = (PARTY_SAVE_MAX - 1);

	private string[]     m_PartyName;	//[U[p[e̖O
	/// <summary>
	/// Each slot holds unit ids in a ROW_MAX by 2 grid, where -1 marks an empty cell.
	/// </summary>
	private SaveParty[]  m_SaveParty;	//[U[p[e̊eԍŌɕۑȂŁA炩p[eԌĂɌčsB

//Flag[^
	public enum E_FLAG {
		SUSPEND_BATTLE			=  0,	//The battle is in progress.
		TUTORIAL				=  1,	//The game is treated as first.
		NORMAL_BATTLE			=  2,	//The game has done the NormalBattle.
		MATCHING_BATTLE			=  3,
		PARTY_01_OPEN			=  4,	//Use party open
		PARTY_02_OPEN			=  5,
		PARTY_03_OPEN			=  6,
		PARTY_04_OPEN			=  7,
		PARTY_05_OPEN			=  8,
		PARTY_06_OPEN			=  9,
		PARTY_07_OPEN			=  10,
		PARTY_08_OPEN			=  11,
		PARTY_09_OPEN			=  12,
		PARTY_10_OPEN			=  13,
		SUSPEND_RESULT_BATTLE	=  14,	//The battle 's Result is in progress.
		NORMAL_BATTLE_01_ALL_CLEAR = 15,	//Can you do the cross training?
		/// <summary>
		/// Entries from here on take implicit values counting up from 16 and ending at 37, so every
		/// flag fits in the first two ints of m_Flag; inserting an entry shifts all later values
		/// and the saved bits they read.
		/// </summary>
		ALREADY_N_BTL_DOWN_INFO,		//A message indicating that a command was already performed once with normal combat down.
		NOW_N_BTL_DOWN_INFO,			//I. A message indicating the normal combat has been too low.
		FIRST_MATCHING_DIALOG,			//Yes, it is time to start what you call "First time dialogue."
		MATCHING_PARTY_SEND,			//After the battle (win/lose).
		NORMAL_BATTLE_01_AREA_1_CLEAR_BONUS,	//Of elements 1, The area, Whether you've collected the end bonus. 
		NORMAL_BATTLE_01_AREA_2_CLEAR_BONUS,
		NORMAL_BATTLE_01_AREA_3_CLEAR_BONUS,
		NORMAL_BATTLE_01_AREA_4_CLEAR_BONUS,
		NORMAL_BATTLE_01_AREA_5_CLEAR_BONUS,
		FIRST_RANKING_DIALOG,			//Yes, it is time to start what you call "First time dialogue."
		TECHNICAL_BATTLE,				//The game has done the TechnicalBattle.
		FIRST_TECHNICAL_BATTLE_DIALOG,	//Yes, it is time to start what you call "First time dialogue."
		TECHNICAL_BATTLE_AREA_1_CLEAR_BONUS, //Of elements 1, The area, Whether you've collected the end bonus. 
		TECHNICAL_BATTLE_AREA_2_CLEAR_BONUS,
		NEW_VERSION_INFO_MENU,	//New version information (for menus)
		NEW_VERSION_INFO_GACYA,	//Display new version information (when drawn)
		COST_MATCHING_BATTLE,
		COST_MATCHING_PARTY_SEND,
		TECHNICAL_BATTLE_AREA_3_CLEAR_BONUS,
		FIRST_COST_MATCHING_PARTY_SEND,	//Cost collation, upload my own party for the first time.
		FIRST_COST_MATCHING_DIALOG,		//Explanation of the cost when you measure it for the first time.
		FIRST_COST_MATCHING_RANKING_DIALOG,		//Explanation of cost ranking when you open for the first time.
		MAX	= 38,
	};
	public static readonly int PARTY_COST_MAX = 20;
	public static readonly int COST_MATCH_PARTY_COST_MAX = 7;

	/// <summary>
	/// All 30 ints are saved, though E_FLAG values below 38 only reach indices 0 and 1.
	/// </summary>
	private static readonly int FLAG_ARRAY_MAX = 30;
	private static readonly int FLAG_BIT_SIZE  = 32;
	private int[] m_Flag;

//AcLl
//int
	public enum E_VAL {
		TUTORIAL_STEP		=  0,	//`
		MATCHING_USE_PARTY_NO	=  1,	//EBEb`ȂGgZheBwёBĂh[hp[eԍing
		MATCHING_WIN_SEND_RSV_COUNT	=  2,	//EBEb`ɂĂ̂M
		MATCHING_LOSE_SEND_RSV_COUNT	=  3,	//EBEb`Ń̂M
		USE_BATTLE_START_MSG_NO	=  4,	//퓬JnɕK~\bh_CAOԍ
		SET_UNIT_GET_NUMBER		=  5, //Ԗ ͈ UnitGetNumber̒lgpONhݒ肷鎞グ邾
		TUTORIAL_SELECT_PARTY_NO	=  6,   //`I
		TUTORIAL_RARE_GACYA_UNIT_ID		=  7,  //`NANRf[^ID
		NORMAL_BATTLE_01_COUNT = 8,
		MATCHING_BATTLE_COUNT = 9,
		TECHNICAL_BATTLE_COUNT = 10,
		PURCHASE_ADD_COIN_000 = 11,
		PURCHASE_ADD_COIN_001 = 12,
		CURRENT_TECHNICAL_BATTLE_FLOOR = 13,
		PURCHASE_ADD_COIN_002 = 14,
		MATCHING_BATTLE_COST = 15,
		COST_MATCHING_WIN_SEND_RSV_COUNT = 16,
		COST_MATCHING_LOSE_SEND_RSV_COUNT = 17,
		COST_MATCHING_BATTLE_COUNT = 18,

		MAX	= 19,
	};
	
	/// <summary>
	/// Only the first 19 entries have names; the remaining ints up to 100 stay zero and are still
	/// written to every save.
	/// </summary>
	private static readonly int VAL_ARRAY_MAX = 100;
	private int[] m_Val;

/// <summary>
/// Written to saves along with m_CurrentNormalBattleStage; m_MatchingJson is not saved, and
/// m_SuspendBattleInfo is saved only while SUSPEND_BATTLE is set.
/// </summary>
public int m_CurrentPartyNo;	//ݑIĂp[eԍ
public int m_CurrentNormalBattleStage = 1;	//The current normal battle stage.
public string m_MatchingJson;
public string m_SuspendBattleInfo;

	/// <summary>
	/// Resets every field to a new player's defaults. It relies on the constructor's arrays and on
	/// the resource loader, since it ends by reading the tutorial party assets.
	/// </summary>
	private void Init() {
		m_UserName = "ゲストユーザー";		//[U[

		for(int i = 0; i < m_UnitOpenFlag.Length; i++) {
			m_UnitOpenFlag[i] = 0;
		}
		for(int i = 0; i < m_UnitSkillLv.Length; i++) {
			m_UnitSkillLv[i]  = 1;
		}
		for(int i = 0; i < m_UnitGetNumber.Length; i++) {
			m_UnitGetNumber[i]  = -1;
		}

		for(int i = 0; i < m_FloorOpenFlag.Length; i++) {
			m_FloorOpenFlag[i]  = 0;
		}

		m_GameMoney         = 0;
		m_PurchaseGameMoney = 0;

		for(int i = 0; i < m_PartyName.Length; i++) {
			m_PartyName[i] = PARTY_DEF_NAME[i];
		}

		// Every slot starts with only cell [0,0] set to unit 0 and the rest empty; slots 0 to 2
		// are then overwritten by the tutorial parties loaded at the end.
		for(int i = 0; i < PARTY_SAVE_MAX; i++) {
			for(int ro = 0; ro < Unit.ROW_MAX; ro++) {
				for(int form = 0; form < 2; form++) {
					if(ro == 0 && form == 0) {
						m_SaveParty  [i].unitId[ro, form] = 0;
					}
					else {
						m_SaveParty  [i].unitId[ro, form] = -1;
					}
				}
			}
		}

		// Flags and values are cleared before the SetFlag and SetUnitOpenFlag calls below, so the
		// SET_UNIT_GET_NUMBER counter starts at 0.
		for(int i = 0; i < m_Flag.Length; i++) {
			m_Flag  [i] = 0;
		}

		for(int i = 0; i < m_Val.Length; i++) {
			m_Val   [i] = 0;
		}

		m_CurrentPartyNo = 0;
		
		m_CurrentNormalBattleStage = 1;
		m_SuspendBattleInfo = null;

	//The game is treated as first.
		SetFlag(E_FLAG.TUTORIAL, true);
	//Use party open
		SetFlag(E_FLAG.PARTY_01_OPEN, true);
		// With parties 1 to 3 open, GetPartyOpenNum returns 3 for a new player.
		SetFlag(E_FLAG.PARTY_02_OPEN, true);
		SetFlag(E_FLAG.PARTY_03_OPEN, true);

	//Is the matching party (the own party). Has the new user ever uploaded it?
		SetFlag(E_FLAG.MATCHING_PARTY_SEND, true);
	//New version information for the menu.
		SetFlag(E_FLAG.NEW_VERSION_INFO_MENU, false);
	//Display New version information at the time of the gacha.
		SetFlag(E_FLAG.NEW_VERSION_INFO_GACYA, false);
	//The cost is the comparison party (the own party). Has the new user ever uploaded it?
		SetFlag(E_FLAG.COST_MATCHING_PARTY_SEND, true);

		// Unit 0 is the first newly opened unit, so it takes get number 0 and raises the counter
		// to 1; normal stage 1 is bit 1 of the first floor int.
		SetUnitOpenFlag( 0, true);
		SetStageOpenFlag(1, true, true);

		//`
		SetVal(E_VAL.TUTORIAL_STEP, 0);
		SetVal(E_VAL.MATCHING_USE_PARTY_NO, 0);
		SetVal(E_VAL.MATCHING_WIN_SEND_RSV_COUNT, 0);
		SetVal(E_VAL.MATCHING_LOSE_SEND_RSV_COUNT, 0);
		SetVal(E_VAL.USE_BATTLE_START_MSG_NO, -1);

	//`
		string path = null;
		TextAsset asset;
		// Loads assets party_t_000 to party_t_002 into slots 0 to 2; SetParty with bOpen true also
		// opens each listed unit, giving them get numbers after unit 0.
		for(int i = 0; i < 3; i++) {
			path = "party_t_" + string.Format("{0:D3}", i);
			LibResource.I.SearchAsset<TextAsset>(path, out asset);
			SetParty(i, MiniJSON.Json.Deserialize(asset.text) as Dictionary<string, object>, true);
		}
	}

	// Data preservation
	public MemoryStream Serialize() {
		// Field order here is the save layout: version, name, unit flags, skill levels, get
		// numbers, floor flags, money, party names, party cells row by row, flags, values, current
		// party, stage, purchased money, title version, then the optional suspended battle text.
		MemoryStream memStream = new MemoryStream();
		BinaryWriter binWriter = new BinaryWriter(memStream);
		binWriter.Write(SAVE_VERSION);
		binWriter.Write(m_UserName);

		for(int i = 0; i < m_UnitOpenFlag.Length; i++) {
			binWriter.Write(m_UnitOpenFlag[i]);
		}
		for(int i = 0; i < m_UnitSkillLv.Length; i++) {
			binWriter.Write(m_UnitSkillLv[i]);
		}
		for(int i = 0; i < m_UnitGetNumber.Length; i++) {
			binWriter.Write(m_UnitGetNumber[i]);
		}
		for(int i = 0; i < m_FloorOpenFlag.Length; i++) {
			binWriter.Write(m_FloorOpenFlag[i]);
		}

		binWriter.Write(m_GameMoney);

		for(int i = 0; i < m_PartyName.Length; i++) {
			binWriter.Write(m_PartyName[i]);
		}
		for(int i = 0; i < PARTY_SAVE_MAX; i++) {
			for(int ro = 0; ro < Unit.ROW_MAX; ro++) {
				for(int form = 0; form < 2; form++) {
					binWriter.Write(m_SaveParty[i].unitId[ro, form]);
				}
			}
		}
		
		for(int i = 0; i < m_Flag.Length; i++) {
			binWriter.Write(m_Flag[i]);
		}
		for(int i = 0; i < m_Val.Length; i++) {
			binWriter.Write(m_Val[i]);
		}

		binWriter.Write(m_CurrentPartyNo);
		
		binWriter.Write(m_CurrentNormalBattleStage);

		binWriter.Write(m_PurchaseGameMoney);

		//The version will write the saved data.
		binWriter.Write(TITLE_VERSION_STR);
		
		// The suspended battle text is the only optional trailing field; Deserialize reads it only
		// when the same flag is set and bytes remain.
		if(IsFlag(E_FLAG.SUSPEND_BATTLE) && m_SuspendBattleInfo != null) {
			binWriter.Write(m_SuspendBattleInfo);
		}

		// The stream is returned with Position after the last byte written, so a reader has to
		// rewind it or copy its bytes first.
		return memStream;
	}
	
	
	// The data restoration
	public void Deserialize(MemoryStream memStream) {
		// A null stream leaves the current state unchanged.
		if(memStream == null) {
			return;
		}

		BinaryReader binReader = new BinaryReader(memStream);
		string version = binReader.ReadString();
		// These switches record which trailing fields the save holds. A 1.08 save lacks the title
		// version string, and a 1.07 save also lacks purchased money.
		bool bPurchaseMoneyVersion = true;
		bool bVersionInfo = true;
		if(!version.Equals(SAVE_VERSION)) {
			//However, if the version is "1.08," we'll load it as-is.
			if(version.Equals("1.08")) {
				bVersionInfo = false;
			}
			//However, if the version is "1.07," we'll load it as-is.
			else if(version.Equals("1.07")) {
				bPurchaseMoneyVersion = false;
				bVersionInfo = false;
			}
			else {
				LibDebugLog.Log("GameData.Deserialize  version error  version : " + version + "  " + "SAVE_VERSION : " + SAVE_VERSION);
				// Any other version is discarded: state is reset to defaults instead of read.
				Init();
				return;
			}
		}

		m_UserName = binReader.ReadString();

		for(int i = 0; i < m_UnitOpenFlag.Length; i++) {
			m_UnitOpenFlag[i] = binReader.ReadInt32();
		}
		for(int i = 0; i < m_UnitSkillLv.Length; i++) {
			m_UnitSkillLv[i] = binReader.ReadInt32();
		}
		for(int i = 0; i < m_UnitGetNumber.Length; i++) {
			m_UnitGetNumber[i] = binReader.ReadInt32();
		}
		for(int i = 0; i < m_FloorOpenFlag.Length; i++) {
			m_FloorOpenFlag[i] = binReader.ReadInt32();
		}

		m_GameMoney = binReader.ReadUInt64();
		
		for(int i = 0; i < m_PartyName.Length; i++) {
			m_PartyName[i] = binReader.ReadString();
		}
		for(int i = 0; i < PARTY_SAVE_MAX; i++) {
			for(int ro = 0; ro < Unit.ROW_MAX; ro++) {
				for(int form = 0; form < 2; form++) {
					m_SaveParty[i].unitId[ro, form] = binReader.ReadInt32();
				}
			}
		}
		
		for(int i = 0; i < m_Flag.Length; i++) {
			m_Flag[i] = binReader.ReadInt32();
		}
		for(int i = 0; i < m_Val.Length; i++) {
			m_Val[i] = binReader.ReadInt32();
		}
		
		m_CurrentPartyNo = binReader.ReadInt32();
		
		m_CurrentNormalBattleStage = binReader.ReadInt32();
		
		// For 1.07 saves m_PurchaseGameMoney keeps the value it had before the call, which is 0 on
		// a freshly created instance.
		if(bPurchaseMoneyVersion) {
			m_PurchaseGameMoney = binReader.ReadUInt64();
		}

		// A changed title version, or an older layout that lacks one, sets the new-version notices
		// only for players past the tutorial. In both cases it always requests a new cost-matching
		// party upload.
		if(bVersionInfo) {
			string titleVersionStr = binReader.ReadString();
			//This is the new version (a different version).
			if(!titleVersionStr.Equals(TITLE_VERSION_STR)) {
				//Only once the tutorial has finished.
				if(IsFlag(E_FLAG.TUTORIAL) == false) {
					//I said New version for the menu.
					SetFlag(E_FLAG.NEW_VERSION_INFO_MENU, true);
					//Represents the new version of the gacha.
					SetFlag(E_FLAG.NEW_VERSION_INFO_GACYA, true);
				}

				SetFlag(E_FLAG.COST_MATCHING_PARTY_SEND, true);
			}
		}
		else {
			//Only once the tutorial has finished.
			if(IsFlag(E_FLAG.TUTORIAL) == false) {
				//I said New version for the menu.
				SetFlag(E_FLAG.NEW_VERSION_INFO_MENU, true);
				//Represents the new version of the gacha.
				SetFlag(E_FLAG.NEW_VERSION_INFO_GACYA, true);
			}

			SetFlag(E_FLAG.COST_MATCHING_PARTY_SEND, true);
		}

		//Restore the suspended battle info.
		m_SuspendBattleInfo = null;
		// The Position check lets a save with the flag set but no trailing text load with
		// m_SuspendBattleInfo left null.
		if(IsFlag(E_FLAG.SUSPEND_BATTLE) && binReader.BaseStream.Position < binReader.BaseStream.Length) {
			m_SuspendBattleInfo = binReader.ReadString();
		}

		//Once the normal battle is all cleared, open the first Technical Battle floor.
		if(IsFlag(E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR) && (GetVal(E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR) <= 0)) {
			SetVal(E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR, 1);
			SetStageOpenFlag(1, true, false);
		}
	}

	public class SaveParty {
		/// <summary>
		/// ROW_MAX rows times two positions; the second index is what the JSON calls form.
		/// </summary>
		public int[,] unitId = new int[Unit.ROW_MAX, 2];
	}
	
	/// <summary>
	/// Cells are visited row by row, and each non-empty one becomes an entry with id, row, form and
	/// the unit's skill level, looked up by unit id. SetParty reads this shape back but uses only
	/// list.
	/// </summary>
	public Dictionary<string, object> CreatePartyJsonData(int partyNo) {
		Dictionary<string, object> writer = new Dictionary<string, object>();
		List<object> unitList = new List<object>();
	
		int col = 0;
		for(int ro = 0; ro < Unit.ROW_MAX; ro++) {
			for(int form = 0; form < 2; form++) {
				if(m_SaveParty[partyNo].unitId[ro, form] != -1) {
					Dictionary<string, object> unitData = new Dictionary<string, object>();
					unitData.Add("id", m_SaveParty[partyNo].unitId[ro, form]);
					unitData.Add("row", ro);
					unitData.Add("form", form);
					unitData.Add("skillLv", m_UnitSkillLv[m_SaveParty[partyNo].unitId[ro, form]]);
					unitList.Add(unitData);

					col++;
				}
			}
		}
		// An all-empty slot still returns a dictionary with an empty list; only a log line marks
		// it.
		if(col <= 0) {
			LibDebugLog.Log("PartyNo : " + partyNo + "  CreatePartyJsonData Failed!!");
		}

		writer.Add("list", unitList);
	
		writer.Add("UserName", m_UserName);
		writer.Add("PartyName", m_PartyName[partyNo]);
		return writer;
	}
	
	/// <summary>
	/// setNo counts cells in the same row-major order, so setNo = row * 2 + form. For example,
	/// setNo 3 writes row 1, form 1. A setNo past the last cell writes nothing.
	/// </summary>
	public void SetPartyUnitId(int partyNo, int setNo, int unitId) {
		bool  lFindFlg = false;
		int   col = 0;
		
		for(int ro = 0; ro < Unit.ROW_MAX; ro++) {
			for(int form = 0; form < 2; form++) {
				if(col == setNo) {
					lFindFlg = true;
					m_SaveParty[partyNo].unitId[ro, form] = unitId;
					break;
				}
				col++;
			}
			if(lFindFlg) {
				break;
			}
		}
	}

	/// <summary>
	/// The text is Base64 of UTF-8 JSON; invalid Base64 makes Convert.FromBase64String throw
	/// FormatException before m_MatchingJson changes.
	/// </summary>
	public void SetupMatchingJson(string text) {
		byte[] bytes = System.Convert.FromBase64String(text);
		m_MatchingJson = System.Text.Encoding.UTF8.GetString(bytes);
		LibDebugLog.Log(m_MatchingJson);
	}

	/// <summary>
	/// Unit n lives at int n / 32, bit n % 32, so unit 70 is int 2, bit 6. Ids at or above UNIT_MAX
	/// read as closed.
	/// </summary>
	public bool IsUnitOpenFlag(int unitNo) {
		if(unitNo >= UNIT_MAX) {
			return false;
		}
		int index = unitNo / FLAG_BIT_SIZE;
		int bit   = unitNo % FLAG_BIT_SIZE;
		if(index >= UNIT_FLAG_MAX) {
			LibDebugLog.Log("GameData.I.IsUnitOpenFlag  array over!!");
			return false;
		}
		
		return (libFlag.TstFlag(m_UnitOpenFlag[index], 1 << bit));
	}
	
	public void SetUnitOpenFlag(int unitNo, bool bOn) {
		if(unitNo >= UNIT_MAX) {
			return;
		}
		// Whether the unit was closed is checked before its bit is set, so only a closed-to-open
		// change takes the next acquisition number.
		bool bNewUnit = false;
		if(IsUnitOpenFlag(unitNo) == false) {
			bNewUnit = true;
		}
		int index = unitNo / FLAG_BIT_SIZE;
		int bit   = unitNo % FLAG_BIT_SIZE;
		if(index >= UNIT_FLAG_MAX) {
			LibDebugLog.Log("GameData.I.SetUnitOpenFlag  array over!!");
			return;
		}

		if(bOn) {
			libFlag.OrFlag(ref m_UnitOpenFlag[index], 1 << bit);
			//Newly added characters store information about when they acquired them.
			if(bNewUnit) {
				// The counter orders acquisitions: if it holds 5, this unit gets 5 and the counter
				// becomes 6.
				int getNumber = GetVal(E_VAL.SET_UNIT_GET_NUMBER);
				m_UnitGetNumber[unitNo] = getNumber;
				SetVal(E_VAL.SET_UNIT_GET_NUMBER, getNumber + 1);
			}
		}
		else {
			// Clearing the bit leaves m_UnitGetNumber as it was; reopening later assigns a new
			// number.
			libFlag.ClrFlag(ref m_UnitOpenFlag[index], 1 << bit);
		}
	}
	
	/// <summary>
	/// Technical floors are shifted by 250 before the bit math. Technical floor 3 becomes bit 253,
	/// which is int 7, bit 29, while normal stage 3 is int 0, bit 3.
	/// </summary>
	public bool IsStageOpenFlag(int stageNo, bool bNormalBattle) {
		if(bNormalBattle == false) {
			stageNo += TECHNICAL_BATTLE_FLOOR_START;
		}
		int index = stageNo / FLAG_BIT_SIZE;
		int bit   = stageNo % FLAG_BIT_SIZE;
		if(index >= FLOOR_FLAG_MAX) {
			LibDebugLog.Log("GameData.I.IsStageOpenFlag  array over!!");
			return false;
		}
		
		return (libFlag.TstFlag(m_FloorOpenFlag[index], 1 << bit));
	}
	
	public void SetStageOpenFlag(int stageNo, bool bOn, bool bNormalBattle) {
		if(bNormalBattle == false) {
			stageNo += TECHNICAL_BATTLE_FLOOR_START;
		}
		int index = stageNo / FLAG_BIT_SIZE;
		int bit   = stageNo % FLAG_BIT_SIZE;
		if(index >= FLOOR_FLAG_MAX) {
			LibDebugLog.Log("GameData.I.SetStageOpenFlag  array over!!");
			return;
		}
		
		if(bOn) {
			libFlag.OrFlag(ref m_FloorOpenFlag[index], 1 << bit);
		}
		else {
			libFlag.ClrFlag(ref m_FloorOpenFlag[index], 1 << bit);
		}
	}

	/// <summary>
	/// E_FLAG values map to bits the same way: COST_MATCHING_PARTY_SEND, value 33, is int 1, bit 1.
	/// </summary>
	public bool IsFlag(E_FLAG flag) {
		int index = (int)flag / FLAG_BIT_SIZE;
		int bit   = (int)flag % FLAG_BIT_SIZE;
		if(index >= FLAG_ARRAY_MAX) {
			LibDebugLog.Log("GameData.I.IsFlag  array over!!");
			return false;
		}
		
		return (libFlag.TstFlag(m_Flag[index], 1 << bit));
	}
	
	public void SetFlag(E_FLAG flag, bool bOn) {
		int index = (int)flag / FLAG_BIT_SIZE;
		int bit   = (int)flag % FLAG_BIT_SIZE;
		if(index >= FLAG_ARRAY_MAX) {
			LibDebugLog.Log("GameData.I.SetFlag  array over!!");
			return;
		}
		
		if(bOn) {
			libFlag.OrFlag(ref m_Flag[index], 1 << bit);
		}
		else {
			libFlag.ClrFlag(ref m_Flag[index], 1 << bit);
		}
	}

	/// <summary>
	/// Names at or beyond MAX read as -1, the same value USE_BATTLE_START_MSG_NO holds by default.
	/// </summary>
	public int GetVal(E_VAL valNo) {
		if(valNo >= E_VAL.MAX) {
			return (-1);
		}
		if((int)valNo >= VAL_ARRAY_MAX) {
			return (-1);
		}
		return m_Val[(int)valNo];
	}

	/// <summary>
	/// Out-of-range names are ignored without a log.
	/// </summary>
	public void SetVal(E_VAL valNo, int value) {
		if(valNo >= E_VAL.MAX) {
			return;
		}
		if((int)valNo >= VAL_ARRAY_MAX) {
			return;
		}
		m_Val[(int)valNo] = value;
	}

	/// <summary>
	/// Copies cell values into the caller's array, which must already hold PARTY_SAVE_MAX allocated
	/// SaveParty objects, and returns the stored matching party number; this is the same shape
	/// IsSavePartyChange takes.
	/// </summary>
	public void GetSaveParty(ref SaveParty[] saveParty, ref int matchingUsePartyNo) {
		for(int no = 0; no < PARTY_SAVE_MAX; no++) {
			for(int ro = 0; ro < Unit.ROW_MAX; ro++) {
				for(int form = 0; form < 2; form++) {
					saveParty[no].unitId[ro, form] = m_SaveParty[no].unitId[ro, form];
				}
			}
		}
		matchingUsePartyNo = GetVal(E_VAL.MATCHING_USE_PARTY_NO);
	}

	/// <summary>
	/// Compares the given cells and party number with the current ones. A differing slot marks the
	/// matching party for upload if it is matchingUsePartyNo, and otherwise the cost-matching party
	/// if it is slot 9. A matchingUsePartyNo that differs from the stored one also counts and is
	/// stored. Returns true if anything differed.
	/// </summary>
	public bool IsSavePartyChange(ref SaveParty[] saveParty, int matchingUsePartyNo) {
		bool bChange = false;
		bool bMatchingUsePartyChange = false;
		bool bCostMatchingUsePartyChange = false;

		for(int no = 0; no < PARTY_SAVE_MAX; no++) {
			bool bSaveDataChange = false;
			for(int ro = 0; ro < Unit.ROW_MAX; ro++) {
				for(int form = 0; form < 2; form++) {
					if(saveParty[no].unitId[ro, form] != m_SaveParty[no].unitId[ro, form]) {
						bSaveDataChange = true;
						break;
					}
				}
			}
			if(bSaveDataChange) {
				bChange = true;
				if(matchingUsePartyNo == no) {
					bMatchingUsePartyChange = true;
				}
				else if(no == COST_MATCHING_PARTY_NO) {
					bCostMatchingUsePartyChange = true;
				}
			}
		}

		if(bMatchingUsePartyChange == false) {
			if(matchingUsePartyNo != GetVal(E_VAL.MATCHING_USE_PARTY_NO)) {
				bMatchingUsePartyChange = true;
			}
		}

		if(bMatchingUsePartyChange) {
			bChange = true;
			LibDebugLog.Log("MATCHING_PARTY_SEND");
			SetFlag(E_FLAG.MATCHING_PARTY_SEND, true);
			SetVal(E_VAL.MATCHING_USE_PARTY_NO, matchingUsePartyNo);
		}
		if(bCostMatchingUsePartyChange) {
			bChange = true;
			LibDebugLog.Log("COST_MATCHING_PARTY_SEND");
			SetFlag(E_FLAG.COST_MATCHING_PARTY_SEND, true);
		}

		return bChange;
	}
	
	/// <summary>
	/// The highest open party flag decides, without checking the lower ones: with only
	/// PARTY_05_OPEN set the result is 5, and with none set it is 1.
	/// </summary>
	public int GetPartyOpenNum() {
		int partyOpenNum = 1;
		if(IsFlag(E_FLAG.PARTY_10_OPEN)) {
			partyOpenNum = 10;
		}
		else if(IsFlag(E_FLAG.PARTY_09_OPEN)) {
			partyOpenNum = 9;
		}
		else if(IsFlag(E_FLAG.PARTY_08_OPEN)) {
			partyOpenNum = 8;
		}
		else if(IsFlag(E_FLAG.PARTY_07_OPEN)) {
			partyOpenNum = 7;
		}
		else if(IsFlag(E_FLAG.PARTY_06_OPEN)) {
			partyOpenNum = 6;
		}
		else if(IsFlag(E_FLAG.PARTY_05_OPEN)) {
			partyOpenNum = 5;
		}
		else if(IsFlag(E_FLAG.PARTY_04_OPEN)) {
			partyOpenNum = 4;
		}
		else if(IsFlag(E_FLAG.PARTY_03_OPEN)) {
			partyOpenNum = 3;
		}
		else if(IsFlag(E_FLAG.PARTY_02_OPEN)) {
			partyOpenNum = 2;
		}

		return partyOpenNum;
	}

	public ulong GetMoney() {
		return m_GameMoney;
	}

	/// <summary>
	/// Adding clamps the total to MenuBehaviour.MONEY_DRAW_MAX. Subtracting detects ulong
	/// wraparound: 100 minus 150 wraps to a value above 100, so the balance becomes 0 instead.
	/// </summary>
	public void AddMoney(ulong money, bool bAdd) {
		if(bAdd) {
			m_GameMoney += money;
			m_GameMoney = libMath.Clamp(m_GameMoney, (ulong)0, MenuBehaviour.MONEY_DRAW_MAX);
		}
		else if(m_GameMoney - money > m_GameMoney) {
			m_GameMoney = 0;
		}
		else {
			m_GameMoney -= money;
		}
	}

	public ulong GetPurchaseMoney() {
		return m_PurchaseGameMoney;
	}

	/// <summary>
	/// Same add and subtract rules as AddMoney, applied to the purchased balance only; m_GameMoney
	/// is not changed here.
	/// </summary>
	public void AddPurchaseMoney(ulong money, bool bAdd) {
		if(bAdd) {
			m_PurchaseGameMoney += money;
			m_PurchaseGameMoney = libMath.Clamp(m_PurchaseGameMoney, (ulong)0, MenuBehaviour.MONEY_DRAW_MAX);
		}
		else if(m_PurchaseGameMoney - money > m_PurchaseGameMoney) {
			m_PurchaseGameMoney = 0;
		}
		else {
			m_PurchaseGameMoney -= money;
		}
	}

	/// <summary>
	/// For example, 500 total with 200 purchased gives 300; a purchased amount above the total
	/// gives 0 rather than wrapping.
	/// </summary>
	public ulong GetFreeGameMoney() {
		if(m_GameMoney < m_PurchaseGameMoney) {
			return 0;
		}

		return (m_GameMoney - m_PurchaseGameMoney);
	}

	/// <summary>
	/// True when adding money would push either balance past MenuBehaviour.MONEY_DRAW_MAX, where
	/// the Add methods would clamp.
	/// </summary>
	public bool IsAddPurchaseMoneyOver(ulong money) {
		if(m_GameMoney + money > MenuBehaviour.MONEY_DRAW_MAX) {
			return true;
		}

		if(m_PurchaseGameMoney + money > MenuBehaviour.MONEY_DRAW_MAX) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Both guards return before the slot is touched, so an oversized list or slot number leaves it
	/// as it was. Otherwise the slot is wiped to -1 and refilled from each entry's id, row and
	/// form.
	/// </summary>
	public void SetParty(int partyNo, Dictionary<string, object> jsonData, bool bOpen) {
		List<object> list = jsonData["list"] as List<object>;
		if(list.Count > Party.PARTY_UNIT_MAX) {
			LibDebugLog.Log("Party Unit Count Over!!!");
			return;
		}
		if(partyNo >= PARTY_SAVE_MAX) {
			return;
		}
		for(int i = 0; i < Unit.ROW_MAX; i++) {
			for(int j = 0; j < 2; j++) {
				m_SaveParty[partyNo].unitId[i, j] = (-1);
			}
		}

		for(int i = 0; i < list.Count; i++) {
			Dictionary<string, object> obj = list[i] as Dictionary<string, object>;
			// Values go through ToString and int.Parse, so any numeric type the JSON parser
			// returns is accepted as long as its text is an integer.
			int unitId = int.Parse(obj["id"].ToString());
			int ro     = int.Parse(obj["row"].ToString());
			int form   = int.Parse(obj["form"].ToString());
			m_SaveParty[partyNo].unitId[ro, form] = unitId;
			if(bOpen) {
				SetUnitOpenFlag(unitId, true);
			}
		}
	}

	/// <summary>
	/// Clears all unit open bits and resets skill levels to 1, then writes tutorial party asset
	/// number no into all ten slots and reopens its units. m_UnitGetNumber is not reset, so
	/// reopened units take new numbers from the continuing counter.
	/// </summary>
	public void SetTutorialSelectParty(int no) {
		for(int i = 0; i < m_UnitOpenFlag.Length; i++) {
			m_UnitOpenFlag[i] = 0;
		}
		for(int i = 0; i < m_UnitSkillLv.Length; i++) {
			m_UnitSkillLv[i]  = 1;
		}

		//`
		string path = null;
		TextAsset asset;
		// The loop body runs once because of the break.
		for(path = "party_t_" + string.Format("{0:D3}", no); ; ) {
			LibResource.I.SearchAsset<TextAsset>(path, out asset);
			for(int i = 0; i < PARTY_SAVE_MAX; i++) {
				SetParty(i, MiniJSON.Json.Deserialize(asset.text) as Dictionary<string, object>, true);
			}
			break;
		}
	}
}
