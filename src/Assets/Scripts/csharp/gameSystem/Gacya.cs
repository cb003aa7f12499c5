/*
 * Draws random unit ids for a gacha pull. Each draw picks a rarity from a weight table row chosen
 * by pull type, then asks ParamManager for a random unit of that rarity. Flags in GameData can
 * switch the row used and exclude certain units.
 */
using UnityEngine;

public sealed class Gacya
{
	public static readonly int GACYA_MAX = 10;

	public enum E_GACYA_TYPE
	{
		NONE = -1,

		NORMAL_1	= 0,
		NORMAL_2,
		RARE_NORMAL,
		RARE_SP,

		MAX,
	}

	/// <summary>
	/// Rows follow E_GACYA_TYPE and columns rarity 1 upward; each row sums to 100, e.g. NORMAL_1
	/// gives 39, 40, 20 and 1 percent for rarities 1 to 4.
	/// </summary>
	private static readonly float[,]	GACYA_TABLE =
	{
		{	39,		40,			20,			  1,		  0f,		0f		 },
		{	0f,		0f,			40,			57,			  3,		0f		 },
		{	0f,		0f,			0f,			35,			  60,		  5,		},
		{	0f,		0f,			0f,			60,			  20,		  20,		},
	};
	
	private static readonly int[]		NORMAL_BATTLE_01_ALL_CLEAR_UNIT = 
	{
		325,
		326,
		327,
		328,
		329,
	};




	/// <summary>
	/// Returns false without drawing for an invalid type, num outside 1 to GACYA_MAX, or idArray
	/// shorter than num; otherwise fills the first num slots.
	/// </summary>
	public static bool GacyaPlay( E_GACYA_TYPE type, int num, ref int[] idArray )
	{
		bool result = true;

		if( type <= E_GACYA_TYPE.NONE || type >= E_GACYA_TYPE.MAX )
		{
			return false;
		}

		if( num <= 0 || num > GACYA_MAX )
		{
			return false;
		}

		if( num > idArray.Length )
		{
			return false;
		}


		bool rare_sp_get = false;

		for( int i = 0;i < num;i++ )
		{
			// The int overload excludes its upper bound, so values run 0 to 1000 and the rate 0.0
			// to 100.0.
			int gacya_val = UnityEngine.Random.Range(0, 1001);
			float gacya_rate = (gacya_val/10f);
			
			float rate_total = 0;
			
			
			E_GACYA_TYPE rare_gacya_type = type;
			
			// While no rarity 6 unit is open and the tutorial flag is off, RARE_NORMAL uses the
			// RARE_SP row until one rarity 6 unit appears in this pull.
			if( type == E_GACYA_TYPE.RARE_NORMAL && !rare_sp_get && !ParamManager.I.IsRarityUnitOpenFlag(6) &&
				!GameData.I.IsFlag(GameData.E_FLAG.TUTORIAL) )
			{
				rare_gacya_type = E_GACYA_TYPE.RARE_SP;
			}
			// Cumulative walk: rate 65.0 on NORMAL_1 passes 39, stops at 79 and yields rarity 2.
			for( int rare = 0;rare < Param.UNIT_RARE_MAX;rare++ )
			{
				if( GACYA_TABLE[(int)rare_gacya_type, rare] <= 0f )
				{
					continue;
				}
				rate_total += GACYA_TABLE[(int)rare_gacya_type, rare];

				if( gacya_rate <= rate_total )
				{
					if( rare+1 == 6 )
					{
						rare_sp_get = true;
					}
					
					int get_id = ParamManager.I.GetRandomUnitId(rare+1);
					while(true)
					{
						bool accepted = true;
						// Until that clear flag is set, ids 325 to 329 are redrawn from the same
						// rarity until another id comes up.
						if( !GameData.I.IsFlag(GameData.E_FLAG.NORMAL_BATTLE_01_ALL_CLEAR) )
						{
							for( int r = 0;r < NORMAL_BATTLE_01_ALL_CLEAR_UNIT.Length;r++ )
							{
								if( NORMAL_BATTLE_01_ALL_CLEAR_UNIT[r] == get_id )
								{
									accepted = false;
									LibDebugLog.Log("\tAllClearUnit Choice Retry : " + get_id);
									get_id = ParamManager.I.GetRandomUnitId(rare+1);
								}
							}
						}
						if( accepted )
						{
							break;
						}
					}
					idArray[i] = get_id;
					
					LibDebugLog.Log( "Type : " + rare_gacya_type + "  Rate : " + gacya_rate + "  Rare : " + (rare+1) + "  id : " + get_id );
					break;
				}
			}
		}
		return result;
	}
}
