/*
 * Keeps one GameManager alive across scene loads and builds the shared state in Awake:
 * LibResource, CmnMsgManager, GameData, ParamManager and Number, then the 32-pixel font and
 * GameHttp, in that order, since later steps such as the save load and the font lookup use
 * instances made before them. SaveGame writes GameData back, and SuspendBattle calls it on pause
 * or quit during a battle; the next Awake reads the same five keys back to restore stage, floor,
 * rules and return position. GetPartyJsonData and the two party checks read party JSON.
 * SpriteCollider2dCheck tracks a touch across frames through state the caller passes by ref.
 */
using UnityEngine;
using UnityLib;
using System.IO;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// ゲーム全体の管理（起動、シーン切り替え、セーブ、タッチ判定）
/// </summary>
public class GameManager : MonoBehaviour
{
	public static readonly float	BASE_SPRITE_PIXEL_TO_UNITS	= 100.0f;
	public static readonly Vector2	BASE_DISPLAT_SIZE			= new Vector2( 1136, 640 );
	public static readonly bool		PORTRAIT					= false;

	/// <summary>セーブファイル名</summary>
	private static readonly string	SAVE_FILE_NAME		= "gamedata";
	/// <summary>テキストフォント</summary>
	private static readonly string	FONT_32_0_TEXT		= "font_32_0";
	private static readonly string	FONT_32_0_TEX		= "tex_font_32_0";
	private static readonly int		FONT_32_0_SIZE		= 32;
	/// <summary>ノーマル・テクニカルの敵パーティ</summary>
	private static readonly string	STAGE_PARTY			= "stage_party";

	/// <summary>メニューに戻った時の表示位置</summary>
	public enum E_MENU_RETURN_POS
	{
		NONE,
		MENU,
		BATTLE_SELECT,
		NORMAL_BATTLE,
		TECHNICAL_BATTLE,

		/// <summary>
		/// An alias, not a new value: MATCHING_BATTLE equals BATTLE_SELECT (2), so a saved 2 casts
		/// back as BATTLE_SELECT and the two names compare equal.
		/// </summary>
		MATCHING_BATTLE = BATTLE_SELECT,
	}

	private static GameManager s_instance = null;
	public static GameManager I { get { return s_instance; } }

	public bool					m_bLogoEnd				= false;
	public bool					m_bTitlePlayBgm			= false;
	public int					m_StageNo				= 1;
	public int					m_TechnicalStageNo		= 1;
	public E_MENU_RETURN_POS	m_MenuReturnPos			= E_MENU_RETURN_POS.NONE;
	public int					m_BattleTurnLimited		= -1;
	public bool					m_bPlayerSkillForbidden	= false;

	/// <summary>今のシーンのカメラ</summary>
	public GameObject CameraObject { get { return Camera.main.gameObject; } }

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad( this );
		gameObject.AddComponent<LibInput>();

		LibResource.Create();
		CmnMsgManager.Create();
		GameData.Create( null );
		GameData.I.Deserialize( libSaveLoad.LoadES2( SAVE_FILE_NAME ) );
		ParamManager.Create();
		Number.Create();

		TextAsset fontText;
		Texture2D fontTex;
		LibResource.I.SearchAsset( FONT_32_0_TEXT, out fontText );
		LibResource.I.SearchAsset( FONT_32_0_TEX, out fontTex );
		LibFontDic fontDic = LibFontDic.Load( new MemoryStream( Encoding.UTF8.GetBytes( fontText.text ) ), fontTex, FONT_32_0_SIZE, FONT_32_0_SIZE );
		LibFontDic.SetFontDic( LibFontDic.E_FONT_DIC_CTG.FONT_32_0, fontDic );

		GameHttp.Create();

		m_StageNo = GameData.I.m_CurrentNormalBattleStage;
		m_TechnicalStageNo = GameData.I.GetVal( GameData.E_VAL.CURRENT_TECHNICAL_BATTLE_FLOOR );

		// 中断したバトルのステージ・階層とルール、戻り先
		if( GameData.I.IsFlag( GameData.E_FLAG.SUSPEND_BATTLE ) && GameData.I.m_SuspendBattleInfo != null )
		{
			// Reads exactly the keys SuspendBattle writes; a missing key throws from the indexer.
			// Numbers go through ToString and int.Parse, so any integral numeric type the parser
			// returns works, while skillForbidden must come back as a bool for the cast.
			Dictionary<string, object> info = (Dictionary<string, object>)MiniJSON.Json.Deserialize( GameData.I.m_SuspendBattleInfo );
			m_StageNo = int.Parse( info["stageNo"].ToString() );
			m_TechnicalStageNo = int.Parse( info["technicalStageNo"].ToString() );
			m_BattleTurnLimited = int.Parse( info["turnLimited"].ToString() );
			m_bPlayerSkillForbidden = (bool)info["skillForbidden"];
			m_MenuReturnPos = (E_MENU_RETURN_POS)int.Parse( info["menuReturnPos"].ToString() );
		}
	}

	/// <summary>シーン切り替え</summary>
	public void ChangeScene( string sceneName )
	{
		Application.LoadLevel( sceneName );
	}

	/// <summary>セーブ</summary>
	public void SaveGame()
	{
		libSaveLoad.SaveES2( SAVE_FILE_NAME, GameData.I.Serialize() );
	}

	/// <summary>
	/// バトルのパーティデータ
	/// 自分側はマッチング用・コストマッチング用・今のパーティ、敵側はマッチング相手かステージのデータ
	/// </summary>
	public Dictionary<string, object> GetPartyJsonData( bool bPlayerSide )
	{
		bool bMatching = GameData.I.IsFlag( GameData.E_FLAG.MATCHING_BATTLE );
		bool bCostMatching = GameData.I.IsFlag( GameData.E_FLAG.COST_MATCHING_BATTLE );
		if( bPlayerSide )
		{
			int partyNo = GameData.I.m_CurrentPartyNo;
			// Matching is tested before cost matching, so with both flags set the player uses
			// MATCHING_USE_PARTY_NO; with neither, the current party.
			if( bMatching )
			{
				partyNo = GameData.I.GetVal( GameData.E_VAL.MATCHING_USE_PARTY_NO );
			}
			else if( bCostMatching )
			{
				partyNo = GameData.COST_MATCHING_PARTY_NO;
			}
			return GameData.I.CreatePartyJsonData( partyNo );
		}

		// Either matching mode takes the opponent from m_MatchingJson. Only when neither flag is
		// set are the stage lists read, so TECHNICAL_BATTLE has no effect during matching.
		if( bMatching || bCostMatching )
		{
			return (Dictionary<string, object>)MiniJSON.Json.Deserialize( GameData.I.m_MatchingJson );
		}

		TextAsset stageText;
		LibResource.I.SearchAsset( STAGE_PARTY, out stageText );
		Dictionary<string, object> stageData = (Dictionary<string, object>)MiniJSON.Json.Deserialize( stageText.text );
		if( GameData.I.IsFlag( GameData.E_FLAG.TECHNICAL_BATTLE ) )
		{
			// Stage and floor numbers are 1-based: m_TechnicalStageNo 1 reads element 0 of
			// "technical", and a number past the list's end throws.
			return (Dictionary<string, object>)( (List<object>)stageData["technical"] )[m_TechnicalStageNo - 1];
		}
		return (Dictionary<string, object>)( (List<object>)stageData["normal"] )[m_StageNo - 1];
	}

	/// <summary>ルール違反のパーティか（人数、コスト、位置）</summary>
	public bool IsIllegalityJson( string json, int partyCostMax )
	{
		// Returns true for an illegal party; `as` makes unparsable JSON or a non-object root count
		// as illegal instead of throwing.
		Dictionary<string, object> party = MiniJSON.Json.Deserialize( json ) as Dictionary<string, object>;
		if( party == null || !( party.ContainsKey( "list" ) && party["list"] is List<object> ) )
		{
			return true;
		}
		List<object> list = (List<object>)party["list"];
		if( list.Count > Party.PARTY_UNIT_MAX )
		{
			return true;
		}
		int cost = 0;
		foreach( object obj in list )
		{
			Dictionary<string, object> unit = obj as Dictionary<string, object>;
			// Each value is appended to "" before TryParse, so a number or a numeric string both
			// pass, while a null value becomes "" and fails, marking the party illegal.
			int row, form, id;
			if( unit == null || !unit.ContainsKey( "row" ) || !unit.ContainsKey( "form" ) || !unit.ContainsKey( "id" )
				|| !int.TryParse( unit["row"] + "", out row ) || !int.TryParse( unit["form"] + "", out form ) || !int.TryParse( unit["id"] + "", out id ) )
			{
				return true;
			}
			if( row < 0 || row >= Unit.ROW_MAX || form < 0 || form >= (int)E_UNIT_FORM.MAX )
			{
				return true;
			}
			// An id with no Param adds no cost and is not illegal here; IsPartyInnerAfterVerUnit
			// is the check that rejects such ids.
			Param param = ParamManager.I.GetParam( id );
			if( param != null )
			{
				cost += param.Rarity;
			}
		}
		// The limit is inclusive: rarities 3, 4 and 5 against a max of 12 sum to 12, which is
		// legal; an empty list costs 0.
		return cost > partyCostMax;
	}

	/// <summary>このバージョンに無いユニットが入っているか</summary>
	public bool IsPartyInnerAfterVerUnit( string json )
	{
		// Hard casts and int.Parse: the JSON must already have an object root whose "list" holds
		// units with "id", or this throws instead of returning.
		Dictionary<string, object> party = (Dictionary<string, object>)MiniJSON.Json.Deserialize( json );
		foreach( object obj in (List<object>)party["list"] )
		{
			int id = int.Parse( ( (Dictionary<string, object>)obj )["id"].ToString() );
			if( id < 0 || id >= ParamManager.I.GetParamMax() || ParamManager.I.GetParam( id ) == null )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>バックグラウンドへ行く時と終了時は、バトル中ならそのターンから再開できるようにセーブする</summary>
	void OnApplicationPause( bool pauseStatus )
	{
		if( pauseStatus )
		{
			SuspendBattle();
		}
		else if( BattleBehaviour.I != null )
		{
			// No SaveGame follows, so a file written on pause still holds the flag until the next
			// save, and OnApplicationQuit's SuspendBattle may set it again.
			GameData.I.SetFlag( GameData.E_FLAG.SUSPEND_BATTLE, false );	// 戻ったら続ける（終了時のセーブに残さない）
		}
	}

	void OnApplicationQuit()
	{
		SuspendBattle();
	}

	private void SuspendBattle()
	{
		// Nothing is saved outside a battle, when the battle disallows it, or before the battle
		// has stored its own m_SuspendBattleInfo; this method only adds the GameManager fields to
		// that JSON.
		if( BattleBehaviour.I == null || !BattleBehaviour.I.IsSuspendBtlEnable || GameData.I.m_SuspendBattleInfo == null )
		{
			return;
		}
		Dictionary<string, object> info = (Dictionary<string, object>)MiniJSON.Json.Deserialize( GameData.I.m_SuspendBattleInfo );
		info["stageNo"] = m_StageNo;
		info["technicalStageNo"] = m_TechnicalStageNo;
		info["turnLimited"] = m_BattleTurnLimited;
		info["skillForbidden"] = m_bPlayerSkillForbidden;
		info["menuReturnPos"] = (int)m_MenuReturnPos;
		GameData.I.m_SuspendBattleInfo = MiniJSON.Json.Serialize( info );
		GameData.I.SetFlag( GameData.E_FLAG.SUSPEND_BATTLE, true );
		SaveGame();
	}

	/// <summary>
	/// スプライトのタッチ判定（表示中のもののみ）
	/// 押した時に bTouchStart を立てて touchNo に押したスプライト番号、離した時に bTouchStart を下ろす。
	/// 戻り値は今の位置が touchNo のスプライト上にあるか。bFollow なら押している間 touchNo が指に付いていく
	/// </summary>
	public static bool SpriteCollider2dCheck( GameObject cameraObj, LibSprite[] sprites, ref bool bTouchStart, ref int touchNo, bool bFollow = false )
	{
		LibInput input = LibInput.I;
		if( !input.IsTouchStart && !bTouchStart )
		{
			return false;
		}

		Vector3 screenPos = Vector3.zero;
		LibInput.GetTouchMovePoint( ref screenPos.x, ref screenPos.y );
		Vector2 worldPos = cameraObj.camera.ScreenToWorldPoint( screenPos );

		int hitNo = -1;
		// The first sprite hit in array order wins, so earlier entries take priority where sprites
		// overlap.
		for( int i = 0; i < sprites.Length && hitNo < 0; i++ )
		{
			if( IsTouchSprite( sprites[i], worldPos ) )
			{
				hitNo = i;
			}
		}

		// On the press frame tracking starts only if a sprite was hit; a press on empty space
		// returns false and leaves bTouchStart and touchNo unchanged.
		if( input.IsTouchStart )
		{
			if( hitNo >= 0 )
			{
				bTouchStart = true;
				touchNo = hitNo;
			}
			return hitNo >= 0;
		}

		if( bFollow && hitNo >= 0 )
		{
			touchNo = hitNo;
		}
		// On the release frame tracking ends but the result below is still computed, so release
		// returns true only over the pressed sprite: press sprite 2, slide off, lift, and it
		// returns false.
		if( !input.IsTouch )
		{
			bTouchStart = false;
		}
		// 押した物の上か（重なった他の物が先に当たっても）
		return touchNo >= 0 && touchNo < sprites.Length && IsTouchSprite( sprites[touchNo], worldPos );
	}

	private static bool IsTouchSprite( LibSprite sprite, Vector2 worldPos )
	{
		return sprite != null && sprite.m_GameObject != null && sprite.m_GameObject.activeInHierarchy && sprite.IsRectCheck( worldPos );
	}
}
