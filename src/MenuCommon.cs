/*
 * Lays out unit cards on menu screens by filling pooled sprites that MenuBehaviour.I hands out by
 * category and slot number. SetFormationDraw places a party on a grid of rows by two columns,
 * mirrored for the enemy side, and fills the empty cells with blank cards. ZukanDraw pages through
 * a collection list and adds grey-out or unknown markers. Both pass each card to CardDraw, which
 * fills the layers of one slot from the unit's Param. Slot numbers are shared, so later drawing
 * should start from the number SetFormationDraw returns to avoid overwriting its slots.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityLib;

// メニュー共用クラス
public class MenuCommon
{
	/// <summary>
	/// Spacing in world units between card centres; the negative Y step puts each later row lower
	/// on screen.
	/// </summary>
	public static readonly float CARD_OFFSET_X = 1.1f;
	public static readonly float CARD_OFFSET_Y = -1.1f;
	
	//
	// パーティ編成カード表示
	//
	public static int SetFormationDraw( int spriteNo, Dictionary<string, object> jsonData, Vector3 basePos, bool bPlayer, ref List<int> existList, ref List<int> blankList, ref List<int> idList, bool bConfirmation, ref List<int> skillLvList, int maxCost )
	{
		// Members take slots from spriteNo onward in list order and blanks follow them, so 3
		// members and 2 blanks starting at slot 4 use slots 4 to 8 and the method returns 9.
		// existList and blankList receive cells encoded as row * 2 + form, idList receives member
		// ids in list order, and skillLvList receives levels only when it is not null.
		List<object> partyList;

		partyList = (List<object>)jsonData["list"];
		// An oversized list is only logged entry by entry; drawing still goes on over every entry
		// below.
		if( partyList.Count > Party.PARTY_UNIT_MAX )
		{
			//エラー
			LibDebugLog.Log( "Party Unit Count Over!!!   " + partyList.Count );
			for( int i = 0; i < partyList.Count; i++ )
			{
				Dictionary<string, object> partyMember;

				partyMember = (Dictionary<string, object>)partyList[i];
				int id = int.Parse( partyMember["id"].ToString() );
				int row = int.Parse( partyMember["row"].ToString() );
				int form = int.Parse( partyMember["form"].ToString() );
				int skillLv = int.Parse( partyMember["skillLv"].ToString() );
				LibDebugLog.Log( "id : " + id + "  row : " + row + "  form : " + form + "  skillLv : " + skillLv );
			}
		}

		// True only when the party is exactly full; together with bConfirmation and cost it picks
		// the blank sprite.
		bool bParty = (partyList.Count == Party.PARTY_UNIT_MAX);
		bool[,] exist = new bool[Unit.ROW_MAX,2];
		// Remaining cost starts at maxCost and only the player's members subtract their Rarity;
		// maxCost 10 with rarities 3 and 4 leaves 3.
		int cost = maxCost;
		for( int i = 0; i < partyList.Count; i++ )
		{
			Dictionary<string, object> partyMember;

			partyMember = (Dictionary<string, object>)partyList[i];

			int id = int.Parse( partyMember["id"].ToString() );
			int row = int.Parse( partyMember["row"].ToString() );
			int form = int.Parse( partyMember["form"].ToString() );
			int skillLv = int.Parse( partyMember["skillLv"].ToString() );

			Vector3 pos = basePos;
			// The form column is mirrored: the player's form 1 moves right and the enemy's moves
			// left. A player member at row 2, form 1 lands at basePos + (1.1, -2.2).
			if( bPlayer )
			{
				pos.x += form * CARD_OFFSET_X;
			}
			else
			{
				pos.x += form * -CARD_OFFSET_X;
			}
			pos.y += row * CARD_OFFSET_Y;
			CardDraw( spriteNo + i, id, skillLv, pos, bPlayer );
			// exist is indexed [row, form], so row must be below Unit.ROW_MAX and form must be 0
			// or 1; it marks occupied cells for the blank pass below.
			exist[row, form] = true;
			existList.Add( row * 2 + form );
			idList.Add( id );
			if( skillLvList != null )
			{
				skillLvList.Add( skillLv );
			}

			if( bPlayer )
			{
				Param param = ParamManager.I.GetParam( id );
				if( param != null )
				{
					cost -= param.Rarity;
				}
			}
		}
		
		// The clamp keeps cost between 0 and GameData.PARTY_COST_MAX, so an overspent party reads
		// as 0 and gets the CARD_BLANK_2 sprite.
		cost = libMath.Clamp( cost, 0, GameData.PARTY_COST_MAX );
		
		int drawSpriteNo = spriteNo + partyList.Count;
		for( int row = 0; row < Unit.ROW_MAX; row++ )
		{
			Sprite blankSprite = null;
			Vector3 pos = basePos;
			pos.y += row * CARD_OFFSET_Y;
			for( int form = 0; form < 2; form++ )
			{
				// pos is reset for each row, so the single shift on the second column matches the
				// form offset given to members.
				if( form == 1 )
				{
					if( bPlayer )
					{
						pos.x += CARD_OFFSET_X;
					}
					else
					{
						pos.x -= CARD_OFFSET_X;
					}
				}
				
				if( !exist[row,form] )
				{
					LibSprite libSprite = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, drawSpriteNo++ );
					// CARD_BLANK_2 is used when the party is full, in confirmation mode, or when
					// no cost remains; otherwise CARD_BLANK is used. For the enemy, cost is never
					// reduced, so only fullness, confirmation or a maxCost of 0 or less picks it.
					if( bParty || bConfirmation || cost <= 0 )
					{
						blankSprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_BLANK_2 );
					}
					else
					{
						blankSprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_BLANK );
					}
					libSprite.SetSprite( blankSprite );
					// This is the same -0.13/+0.13 offset CardDraw gives the base sprite, so
					// blanks line up with drawn cards.
					libSprite.SetPos( new Vector3( pos.x - 0.13f, pos.y + 0.13f, pos.z ) );
					blankList.Add( row * 2 + form );
				}
			}
		}

		
		return drawSpriteNo;
	}

	//
	// 図鑑カード表示
	//
	public static int ZukanDraw( ref List<ZukanClass> zukanList, int pageNo, Vector3 basePos, ref List<int> idList, bool bFormation, ref List<int> useIdList, int remainCost )
	{
		// An empty list returns 0 without touching any slot.
		if( zukanList.Count <= 0 )
		{
			return 0;
		}

		// With a CARD_MAX of 10 and 25 entries, page 2 covers indices 20 to 24 and returns 5. A
		// page past the end leaves the loop empty and returns 0.
		int startNum = pageNo * MenuBehaviour.CARD_MAX;
		int endNum = startNum + MenuBehaviour.CARD_MAX;
		if( endNum >= zukanList.Count )
		{
			endNum = zukanList.Count;
		}
		int count = 0;
		Vector3 pos = basePos;
		// The layer offsets below are fixed and do not add pos; only base sprites follow the grid
		// position.
		Vector3 toneNumPos = new Vector3( 0.13f, -0.13f, basePos.z );
		for( int i = startNum; i < endNum; i++ )
		{
			bool bDraw = true;
			// Outside formation, unowned entries skip CardDraw and get the unknown base below; in
			// formation every entry is drawn.
			if( !bFormation )
			{
				if( zukanList[ i ].bNotHave )
				{
					bDraw = false;
				}
			}
			// 図鑑情報追加
			idList.Add( zukanList[ i ].unitParam.Id );
			if( bDraw )
			{
				// 図鑑情報表示
				CardDraw( count, zukanList[ i ].unitParam.Id, zukanList[ i ].skillLv, pos, true );
			}
			if( bFormation )
			{
				bool bParty = false;
				// A linear search: the entry is already in the party if its id appears in
				// useIdList.
				for( int j = 0; j < useIdList.Count; j++ )
				{
					if( zukanList[ i ].unitParam.Id == useIdList[ j ] )
					{
						bParty = true;
						break;
					}
				}

				bool bCost = false;
				// Only units not already in the party are cost-checked. A rarity above remainCost
				// greys them out, and a missing Param never does.
				if( !bParty )
				{
					Param param = ParamManager.I.GetParam( zukanList[ i ].unitParam.Id );
					if( param != null )
					{
						if( param.Rarity > remainCost )
						{
							bCost = true;
						}
					}
				}
				if( bParty || bCost )
				{
					LibSprite libToneDown, libStr;
					Sprite toneDownSprite = null;
					libToneDown = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.TONE_DOWN, count );
					libStr = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.STRING_00, count );
					toneDownSprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_TONEDOWN );

					libToneDown.m_GameObject.SetActive( true );
					libToneDown.SetSprite( toneDownSprite );
					libToneDown.SetPos( toneNumPos );
					// The party label takes priority because party members skip the cost check.
					if( bParty )
					{
						toneDownSprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_PARTY_STR );
					}
					else
					{
						toneDownSprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_COST_STR );
					}
					libStr.m_GameObject.SetActive( true );
					libStr.SetSprite( toneDownSprite );
					libStr.SetPos( toneNumPos );
				}
			}
			else
			{
				if( zukanList[ i ].bNotHave )
				{
					LibSprite libCardBase = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, count );
					libCardBase.SetSprite( MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.ZUKAN_UNKNOWN ) );
					libCardBase.SetPos( new Vector3( pos.x - 0.13f, pos.y + 0.13f, pos.z ) );
				}
				// The LV layer is reused for the collection-number label, LV_MAX is hidden, and
				// the font shows Id + 1, so id 0 displays as number 1.
				LibSprite libLv = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.LV, count );
				libLv.SetSprite( MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.ZUKAN_NO ) );
				libLv.SetPos( new Vector3( -0.22f, -0.44f, basePos.z ) );
				LibSprite libLvMax = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.LV_MAX, count );
				libLvMax.SetSprite( null );
				libLvMax.m_GameObject.SetActive( false );
				libFontDraw fontNum = MenuBehaviour.I.GetUnitNumFont( count );
				fontNum.SetText( Number.ConvString( zukanList[ i ].unitParam.Id + 1, false, 3, true, new Color( 255f, 255f, 255f, 255f ) ), new Vector2( 0.009999998f, -0.44f ) );
				fontNum.SetAlpha( 0f );
			}

			// The slot advances once per entry. After every CARD_COLUMN_MAX cards, x returns to
			// basePos.x and y steps down one row.
			count++;
			pos.x += CARD_OFFSET_X;
			if( count % MenuBehaviour.CARD_COLUMN_MAX == 0 )
			{
				pos.x = basePos.x;
				pos.y += CARD_OFFSET_Y;
			}
		}

		return count;
	}

	//
	// 1枚カード表示
	//
	public static void CardDraw( int spriteNo, int id, int skillLv, Vector3 basePos, bool bPlayer )
	{
		// For an unknown id nothing is set, so the slot keeps whatever it showed before.
		Param param = ParamManager.I.GetParam( id );
		if( param != null )
		{
			Sprite sprite = null;
			LibSprite libUnit, libWaku, libBase, libRare, libCtg, libLv, libLvMax;
			libFontDraw fontNum;
			
			libUnit = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.UNIT, spriteNo );
			libWaku = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.WAKU, spriteNo );
			libBase = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.BASE, spriteNo );
			libRare = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.RARE, spriteNo );
			libCtg = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.CTG, spriteNo );
			libLv = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.LV, spriteNo );
			libLvMax = MenuBehaviour.I.GetUnitSprite( MenuBehaviour.E_CARD_CTG.LV_MAX, spriteNo );
			fontNum = MenuBehaviour.I.GetUnitNumFont( spriteNo );

			Vector3 toneNumPos = new Vector3( 0.13f, -0.13f, basePos.z );
			if( libUnit != null )
			{
				// flag 0 is used for the player and 1 for the enemy, which selects the unit image
				// variant from GetUnitSprite(id, flag).
				int flag = 0;
				if( !bPlayer )
				{
					flag = 1 ;
				}
				sprite = MenuBehaviour.I.GetUnitSprite( id, flag );
				libUnit.SetSprite( sprite );
				libUnit.SetPos( toneNumPos );
			}
			// The attribute number offsets from CARD_WAKU_0 and CARD_BASE_0, so those sprite enums
			// must list frames and bases in attribute order.
			int attrNo = (int)param.Attr;
			if( libWaku != null )
			{
				sprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_WAKU_0 + attrNo );
				libWaku.SetSprite( sprite );
				libWaku.SetPos( toneNumPos );
			}
			if( libBase != null )
			{
				sprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_BASE_0 + attrNo );
				libBase.SetSprite( sprite );
				libBase.SetPos( new Vector3( basePos.x - 0.13f, basePos.y + 0.13f, basePos.z ) );
			}
			if( libRare != null )
			{
				// Rarity 1 maps to CARD_RARE_1 and rarity 3 to two entries after it, so rarities
				// are expected to start at 1.
				sprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_RARE_1 + (param.Rarity - 1) );
				libRare.SetSprite( sprite );
				libRare.SetPos( new Vector3( toneNumPos.x + 0.17f, toneNumPos.y + 0.48f, basePos.z ) );
			}
			if( libCtg != null )
			{
				sprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_UNIT_CTG_S + (int)param.Ctg );
				libCtg.SetSprite( sprite );
				libCtg.SetPos( new Vector3( toneNumPos.x + 0.18f, toneNumPos.y - 0.18f, basePos.z ) );
			}
			// A skillLv of -1 means no level is shown, and the LV layers are left untouched.
			if( skillLv != -1 )
			{
				SkillParam skillParam = ParamManager.I.GetSkillParam( param.SkillId );
				if( skillParam != null )
				{
					if( libLv != null )
					{
						sprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_LV );
						libLv.SetSprite( sprite );
						libLv.SetPos( new Vector3( toneNumPos.x - 0.26f, toneNumPos.y - 0.27f, basePos.z ) );
					}
					if( libLvMax != null )
					{
						// At or above the max level, LV_MAX replaces the LV sprite and the number
						// is suppressed by nulling fontNum.
						if( skillLv >= skillParam.MaxSkillLv )
						{
							sprite = MenuBehaviour.I.GetSprite( MenuBehaviour.E_SPRITE.CARD_LV_MAX );
							libLvMax.SetSprite( sprite );
							libLvMax.SetPos( new Vector3( toneNumPos.x - 0.26f, toneNumPos.y - 0.27f, basePos.z ) );
							fontNum = null;
							libLv.SetSprite( null );
						}
					}
					if( fontNum != null )
					{
						fontNum.SetText( Number.ConvString( skillLv, false, 2, false, new Color( 255f, 255f, 255f, 128f ) ), new Vector2( toneNumPos.x - 0.26f, toneNumPos.y - 0.27f ) );
						fontNum.SetAlpha( 0f );
					}
				}
			}
		}
	}
}
