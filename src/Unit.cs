/*
 * Represents one battle unit placed on a 5-by-5 grid. The constructor slices the unit texture into
 * animation clips, places the sprite by side, row and column, and prepares a text-effect sprite.
 * Update must be called once per frame: it advances the move tween, the projectile pool from
 * SetLongAttackObj, and the timed or delayed text effects. When BattleBehaviour's double speed is
 * on, every counter steps by 2 instead of 1. GoAhead, ShortMove, StartLongAttackObjMove and
 * SetStringEffect only set state that Update then plays out. Destory releases the sprites and the
 * texture resource the constructor loaded.
 */
using UnityEngine;
using UnityLib;
using System.Collections.Generic;

public class Unit
{
	public enum E_UNIT_CTG
	{
		SHORT,
		MIDDLE,
		LONG,
	};

	private static readonly string UNIT_FIRST_NAME = "unit/tex_unit_";
	/// <summary>
	/// Number of sprite slots allocated per animation index. The constructor writes 2 slots for
	/// WAIT and DEAD and 3 for each attack clip, so the value at each index must be at least that.
	/// </summary>
	private static readonly int[] UNIT_ANIM_NUM = new int[]{
		2,
		3,
		3,
		3,
		3,
		3,
		3,
		2,
	};

	public static readonly int ROW_MAX = 5;
	/// <summary>
	/// Position of column 0 in each row on the player side. Rows run from the top (y 1.92) down to
	/// the bottom (y -1.38).
	/// </summary>
	private static readonly Vector3[] UNIT_ROW_POS = new Vector3[]{
		new Vector3( 0.68f, 1.92f, 0f),
		new Vector3( 0.71f, 1.15f, 0f),
		new Vector3( 0.73f, 0.34f, 0f),
		new Vector3( 0.73f, -0.49f, 0f),
		new Vector3( 0.73f, -1.38f, 0f),
	};
	private static readonly int COLUMN_MAX = 5;
	/// <summary>
	/// Per-row spacing between columns, which CalcGetUnitPos multiplies by the column index.
	/// </summary>
	private static readonly float[] UNIT_COL_OFFSET_X = new float[]{
		0.78f,
		0.78f,
		0.81f,
		0.83f,
		0.84f,
	};
	/// <summary>
	/// Frames a move lasts at normal speed. At double speed Update reaches it in 8 steps (2, 4, ...
	/// 16) instead of 15.
	/// </summary>
	private static readonly int UNIT_MOVE_TIME = 15;

	public LibSprite m_UnitSprite;
	private Dictionary<E_UNIT_ANIM, LibSetSpriteAnimClip> m_Dic;
	private E_UNIT_ANIM m_NowAnim;

	public E_UNIT_SIDE m_Side;
	public E_UNIT_FORM m_UnitForm;
	public E_UNIT_FORM m_StartUnitForm;
	public int m_Column;
	public int m_Row;
	public int m_SkillLv;

	public bool m_bMove;
	private int m_Time;
	private Vector3 m_MoveStPos = Vector3.zero;
	private Vector3 m_MoveGlPos = Vector3.zero;
	/// <summary>
	/// Set only by GoAhead, so only those moves decrement m_Column on arrival. ShortMove leaves the
	/// column unchanged.
	/// </summary>
	private bool m_bColumnMove;

	public enum E_LONG_ATK_OBJ
	{
		NONE = -1,
		ARROW_00 = 0,
		MAGIC_00,
		FIRE_00,
		GUN_00,
		MAGIC_2,
		MAGIC_3,
		MAX,
	};
	/// <summary>
	/// Indexed by E_LONG_ATK_OBJ. NONE and MAX have no entry, which is why SetLongAttackObj rejects
	/// them.
	/// </summary>
	private static readonly BattleBehaviour.E_BATTLE_SPRITE[] LONG_ATK_OBJ_ID = new BattleBehaviour.E_BATTLE_SPRITE[]{
		BattleBehaviour.E_BATTLE_SPRITE.ARROW_00,
		BattleBehaviour.E_BATTLE_SPRITE.MAGIC_00,
		BattleBehaviour.E_BATTLE_SPRITE.FIRE_00,
		BattleBehaviour.E_BATTLE_SPRITE.GUN_00,
		BattleBehaviour.E_BATTLE_SPRITE.MAGIC_2,
		BattleBehaviour.E_BATTLE_SPRITE.MAGIC_3,
	};
	private static readonly int LONG_ATK_OBJ_NUM = 8;
	private LibSprite[] m_LongAttackObj;
	/// <summary>
	/// Per-slot state: -1 is free, 10 is waiting out a delay held in m_LongAttackCnt, and 0 is
	/// flying while m_LongAttackCnt counts up to 13.
	/// </summary>
	private int[] m_LongAttackState;
	private int[] m_LongAttackCnt;
	private Vector3[] m_LongAttackStPos;
	private Vector3[] m_LongAttackGlPos;

	private class StringSpriteParam
	{
		public BattleBehaviour.E_BATTLE_SPRITE ctg;
		public int wait;
		public int delay;
	};
	private LibSprite m_StringSprite;
	private int m_StringSpriteWait;

	/// <summary>
	/// Text effects queued by SetStringEffect with a positive delay. Update shows each one when its
	/// delay runs out.
	/// </summary>
	private List<StringSpriteParam> m_StringSpriteList = new List<StringSpriteParam>();

	//=======================================================
	public Unit(E_UNIT_SIDE side, E_UNIT_FORM form, string fileName, GameObject parentObj, string objName, int row)
	{
		m_UnitSprite = new LibSprite("", parentObj, objName);

		m_Side = side;
		m_UnitForm = form;
		m_StartUnitForm = form;

		if (BattleBehaviour.I.m_BattleSpeed2)
		{
			m_UnitSprite.m_SpriteAnim.SetAnimeFrameSpeed(2);
			m_UnitSprite.m_ColorAnim.SetAnimeFrameSpeed(2);
			m_UnitSprite.m_ScaleAnim.SetAnimeFrameSpeed(2);
		}

		m_Dic = new Dictionary<E_UNIT_ANIM, LibSetSpriteAnimClip>();

		LibResource.I.LoadFromResource(UNIT_FIRST_NAME + fileName);
		Texture2D texture;
		LibResource.I.SearchAsset<Texture2D>(UNIT_FIRST_NAME + fileName, out texture);

		for (int i = 0; i < (int)E_UNIT_ANIM.MAX; ++i)
		{
			Sprite[] animSprites = new Sprite[UNIT_ANIM_NUM[i]];

			LibSetSpriteAnimData[] animDatas = null;
			switch ((E_UNIT_ANIM)i)
			{
			case E_UNIT_ANIM.WAIT:
				// Each sprite is a 128-pixel cell of the unit texture. WAIT alternates the two
				// cells at y 128 every 20 frames; the attack clips also use the cell at (0,0).
				animSprites[0] = Sprite.Create( texture, new Rect(0, 128, 128, 128), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );
				animSprites[1] = Sprite.Create( texture, new Rect(128, 128, 128, 128), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );
				animDatas = new LibSetSpriteAnimData[2]{
					new LibSetSpriteAnimData( animSprites[0], 20 ),
					new LibSetSpriteAnimData( animSprites[1], 20 ),
				};
				break;
			case E_UNIT_ANIM.ATTACK_LONG:
			case E_UNIT_ANIM.ATTACK_LONG_2:
			case E_UNIT_ANIM.ATTACK_LONG_3:
			case E_UNIT_ANIM.ATTACK_LONG_4:
				animSprites[0] = Sprite.Create( texture, new Rect(0, 128, 128, 128), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );
				animSprites[1] = Sprite.Create( texture, new Rect(0, 0, 128, 128), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );
				animSprites[2] = Sprite.Create( texture, new Rect(128, 128, 128, 128), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );

				if ((E_UNIT_ANIM)i == E_UNIT_ANIM.ATTACK_LONG)
				{
					// Durations per entry: ATTACK_LONG totals 4+12+4 = 20. Each higher level
					// inserts another 24+12 pair, giving 56, 92 and 128.
					animDatas = new LibSetSpriteAnimData[3]{
						new LibSetSpriteAnimData( animSprites[0], 4 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[2], 4 ),
					};
				}
				else if ((E_UNIT_ANIM)i == E_UNIT_ANIM.ATTACK_LONG_2)
				{
					animDatas = new LibSetSpriteAnimData[5]{
						new LibSetSpriteAnimData( animSprites[0], 4 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[0], 24 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[2], 4 ),
					};
				}
				else if ((E_UNIT_ANIM)i == E_UNIT_ANIM.ATTACK_LONG_3)
				{
					animDatas = new LibSetSpriteAnimData[7]{
						new LibSetSpriteAnimData( animSprites[0], 4 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[0], 24 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[0], 24 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[2], 4 ),
					};
				}
				else if ((E_UNIT_ANIM)i == E_UNIT_ANIM.ATTACK_LONG_4)
				{
					animDatas = new LibSetSpriteAnimData[9]{
						new LibSetSpriteAnimData( animSprites[0], 4 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[0], 24 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[0], 24 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[0], 24 ),
						new LibSetSpriteAnimData( animSprites[1], 12 ),
						new LibSetSpriteAnimData( animSprites[2], 4 ),
					};
				}
				break;
			case E_UNIT_ANIM.ATTACK_SHORT:
			case E_UNIT_ANIM.ATTACK_SHORT_2:
				animSprites[0] = Sprite.Create( texture, new Rect(0, 128, 128, 128), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );
				animSprites[1] = Sprite.Create( texture, new Rect(0, 0, 128, 128), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );
				animSprites[2] = Sprite.Create( texture, new Rect(128, 128, 128, 128), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS );

				if ((E_UNIT_ANIM)i == E_UNIT_ANIM.ATTACK_SHORT)
				{
					// ATTACK_SHORT totals 20 frames. ATTACK_SHORT_2 adds a 24-frame hold in the
					// middle and totals 56.
					animDatas = new LibSetSpriteAnimData[5]{
						new LibSetSpriteAnimData( animSprites[0], 4 ),
						new LibSetSpriteAnimData( animSprites[1], 4 ),
						new LibSetSpriteAnimData( animSprites[0], 4 ),
						new LibSetSpriteAnimData( animSprites[1], 4 ),
						new LibSetSpriteAnimData( animSprites[2], 4 ),
					};
				}
				else
				{
					animDatas = new LibSetSpriteAnimData[9]{
						new LibSetSpriteAnimData( animSprites[0], 4 ),
						new LibSetSpriteAnimData( animSprites[1], 4 ),
						new LibSetSpriteAnimData( animSprites[0], 4 ),
						new LibSetSpriteAnimData( animSprites[1], 4 ),
						new LibSetSpriteAnimData( animSprites[0], 24 ),
						new LibSetSpriteAnimData( animSprites[1], 4 ),
						new LibSetSpriteAnimData( animSprites[0], 4 ),
						new LibSetSpriteAnimData( animSprites[1], 4 ),
						new LibSetSpriteAnimData( animSprites[2], 4 ),
					};
				}
				break;
			case E_UNIT_ANIM.DEAD:
				// The death clip uses shared battle sprites rather than this unit's texture.
				animSprites[0] = BattleBehaviour.I.GetSprite( BattleBehaviour.E_BATTLE_SPRITE.UNIT_DEAD_00 );
				animSprites[1] = BattleBehaviour.I.GetSprite( BattleBehaviour.E_BATTLE_SPRITE.UNIT_DEAD_01 );

				animDatas = new LibSetSpriteAnimData[2]{
					new LibSetSpriteAnimData( animSprites[0], 4 ),
					new LibSetSpriteAnimData( animSprites[1], 4 ),
				};
				break;
			}

			// Indices with no case get no clip, so PlayAnim on them only logs a message.
			if (animDatas != null)
			{
				LibSetSpriteAnimClip animClip = new LibSetSpriteAnimClip( animDatas );
				m_Dic.Add( (E_UNIT_ANIM)i, animClip );
			}
		}
		m_NowAnim = E_UNIT_ANIM.NONE;

		if ( side == E_UNIT_SIDE.ENEMY )
		{
			m_UnitSprite.SetRot( new Vector3( 0f, 180f, 0f ) );
		}

		// PREPARE units start one column lower (column 3) than other forms (column 4). The clamp
		// keeps both within 0..4.
		if ( form == E_UNIT_FORM.PREPARE )
		{
			m_Column = COLUMN_MAX - 2;
		}
		else
		{
			m_Column = COLUMN_MAX - 1;
		}
		m_Column = libMath.Clamp( m_Column, 0, COLUMN_MAX-1 );
		m_Row = row;
		m_Row = libMath.Clamp( m_Row, 0, ROW_MAX-1 );

		m_bMove = false;
		m_bColumnMove = false;
		m_Time = 0;

		m_UnitSprite.SetPos( CalcGetUnitPos( m_Side, m_Column, m_Row ) );

		m_SkillLv = 0;

		m_StringSpriteList.Clear();
		m_StringSprite = new LibSprite( "", m_UnitSprite.m_GameObject, "string" );
		m_StringSprite.SetSortingLayerName( "EffectFore" );
		if ( side == E_UNIT_SIDE.ENEMY )
		{
			m_StringSprite.SetRot( new Vector3( 0f, 180f, 0f ) );
		}
		m_StringSpriteWait = 0;

		if (BattleBehaviour.I.m_BattleSpeed2)
		{
			m_StringSprite.m_SpriteAnim.SetAnimeFrameSpeed(2);
			m_StringSprite.m_ColorAnim.SetAnimeFrameSpeed(2);
			m_StringSprite.m_ScaleAnim.SetAnimeFrameSpeed(2);
		}
	}

	/// <summary>
	/// fileName must be the one passed to the constructor, so that the same texture resource is
	/// unloaded. The unit cannot be updated afterwards because its list and sprites are null.
	/// </summary>
	public void Destory(string fileName)
	{
		m_StringSpriteList = null;
		m_StringSprite = null;

		m_LongAttackObj = null;
		m_LongAttackState = null;
		m_LongAttackCnt = null;
		m_LongAttackStPos = null;
		m_LongAttackGlPos = null;

		m_UnitSprite.Destoroy();
		m_UnitSprite = null;

		m_Dic.Clear();
		LibResource.I.UnLoadFromResource( UNIT_FIRST_NAME + fileName );
	}

	public void SetLongAttackObj(E_LONG_ATK_OBJ ctg, GameObject parentObj, string objName)
	{
		// Out-of-range categories leave the pool unset, and StartLongAttackObjMove then does
		// nothing.
		if (ctg <= E_LONG_ATK_OBJ.NONE || ctg >= E_LONG_ATK_OBJ.MAX)
		{
			return;
		}

		Sprite sprite;
		sprite = BattleBehaviour.I.GetSprite( LONG_ATK_OBJ_ID[(int)ctg] );

		// Each call builds a fresh pool of 8 hidden projectile sprites, all marked free (-1).
		m_LongAttackObj = new LibSprite[ LONG_ATK_OBJ_NUM ];
		m_LongAttackState = new int[ LONG_ATK_OBJ_NUM ];
		m_LongAttackCnt = new int[ LONG_ATK_OBJ_NUM ];
		m_LongAttackStPos = new Vector3[ LONG_ATK_OBJ_NUM ];
		m_LongAttackGlPos = new Vector3[ LONG_ATK_OBJ_NUM ];
		for ( int i = 0; i < m_LongAttackObj.Length; ++i )
		{
			m_LongAttackObj[i] = new LibSprite( sprite, parentObj, objName + i );
			m_LongAttackObj[i].SetSortingLayerName( "EffectFore" );
			m_LongAttackObj[i].m_GameObject.SetActive( false );
			m_LongAttackState[i] = -1;
			m_LongAttackCnt[i] = 0;
		}
	}

	public void Update()
	{
		int speed = BattleBehaviour.I.m_BattleSpeed2 ? 2 : 1;

		m_UnitSprite.Update();

		if ( m_bMove )
		{
			m_Time += speed;
			// On arrival the sprite snaps to the goal so the last step lands exactly. At normal
			// speed m_Time reaches 15 on the 15th update.
			if ( m_Time >= UNIT_MOVE_TIME )
			{
				m_bMove = false;
				m_Time = 0;

				m_UnitSprite.SetPos( m_MoveGlPos );
				if ( m_bColumnMove )
				{
					m_Column--;
				}
				m_bColumnMove = false;
			}
			else
			{
				Vector3 pos = libMath.VelocityVector3( m_MoveStPos, m_MoveGlPos, m_Time, UNIT_MOVE_TIME );
				m_UnitSprite.SetPos( pos );
			}
		}

		if ( m_LongAttackState != null )
		{
			for ( int i = 0; i < m_LongAttackState.Length; ++i )
			{
				switch ( m_LongAttackState[i] )
				{
				case 0:
					m_LongAttackCnt[i] += speed;
					// A projectile flies for 13 frames along SlowdownVector3, then hides, and its
					// slot becomes free again.
					if ( m_LongAttackCnt[i] >= 13 )
					{
						m_LongAttackState[i] = -1;
						m_LongAttackCnt[i] = 0;
						m_LongAttackObj[i].m_GameObject.SetActive( false );
					}
					else
					{
						Vector3 pos = libMath.SlowdownVector3( m_LongAttackStPos[i], m_LongAttackGlPos[i], m_LongAttackCnt[i], 13 );
						m_LongAttackObj[i].SetPos( pos );
					}
					break;
				case 10:
					// The delay counts down here. The sprite is shown only once it starts flying,
					// so delayed shots stay hidden until then.
					m_LongAttackCnt[i] -= speed;
					if ( m_LongAttackCnt[i] <= 0 )
					{
						m_LongAttackState[i] = 0;
						m_LongAttackCnt[i] = 0;
						m_LongAttackObj[i].m_GameObject.SetActive( true );
					}
					break;
				}
			}
		}

		// The shown text effect hides once its wait reaches zero. A wait of 0 or less leaves it
		// shown until another effect replaces it.
		if ( m_StringSpriteWait > 0 )
		{
			m_StringSpriteWait -= speed;
			if ( m_StringSpriteWait <= 0 )
			{
				m_StringSprite.m_GameObject.SetActive( false );
			}
		}
		// Walked backwards so removing an entry does not skip the next one. An expired entry is
		// shown through SetStringEffect with delay 0. When several expire in one frame, index 0 is
		// processed last and stays visible.
		for ( int i = m_StringSpriteList.Count - 1; i >= 0; --i )
		{
			bool bDelete = false;
			m_StringSpriteList[i].delay -= speed;
			if(m_StringSpriteList[i].delay <= 0)
			{
				bDelete = true;
				SetStringEffect( m_StringSpriteList[i].ctg, m_StringSpriteList[i].wait, 0 );
			}
			if ( bDelete )
			{
				m_StringSpriteList.Remove( m_StringSpriteList[i] );
			}
		}
	}

	/// <summary>
	/// m_NowAnim changes only when the clip exists, so a failed call leaves the previous value.
	/// </summary>
	public void PlayAnim(E_UNIT_ANIM eAnim, bool bLoop)
	{
		LibSetSpriteAnimClip animClip;

		if ( m_Dic.TryGetValue( eAnim, out animClip ) )
		{
			m_UnitSprite.m_SpriteAnim.SetAnimClip( animClip, bLoop, false );
			m_NowAnim = eAnim;
		}
		else
		{
			LibDebugLog.Log( "anim clip " + eAnim + " not found" );
		}
	}
	public void StopAnim()
	{
		m_UnitSprite.m_SpriteAnim.StopAnim = true;
	}
	public void SetAnimFrame( int frame )
	{
		m_UnitSprite.m_SpriteAnim.SetAnimFrame( frame );
	}
	public E_UNIT_ANIM GetNowAnim()
	{
		return m_NowAnim;
	}

	/// <summary>
	/// Starts a one-column step toward column 0; m_Column keeps its old value until Update finishes
	/// the move. Nothing happens at column 0 or while moving, and BACK units stop at column 1.
	/// </summary>
	public void GoAhead()
	{
		if ( m_bMove )
		{
			return;
		}
		if ( m_Column <= 0 )
		{
			return;
		}
		if ( m_UnitForm == E_UNIT_FORM.BACK && m_Column <= 1 )
		{
			return;
		}

		m_bMove = true;
		m_bColumnMove = true;
		m_Time = 0;

		m_MoveStPos = m_UnitSprite.GetPos();
		m_MoveGlPos = CalcGetUnitPos( m_Side, m_Column - 1, m_Row );
	}

	/// <summary>
	/// With bAhead true, nudges the unit 0.36 toward x = 0: player x decreases, and enemy x, which
	/// is mirrored, increases. With bAhead false, returns the unit to its grid position. BACK units
	/// never move, and PREPARE units move only at column 1 or lower.
	/// </summary>
	public void ShortMove( bool bAhead )
	{
		if ( m_bMove )
		{
			return;
		}
		if ( m_UnitForm == E_UNIT_FORM.BACK )
		{
			return;
		}
		if ( m_UnitForm == E_UNIT_FORM.PREPARE && m_Column > 1 )
		{
			return;
		}

		m_bMove = true;
		m_Time = 0;

		m_MoveStPos = m_UnitSprite.GetPos();
		if ( bAhead )
		{
			m_MoveGlPos = m_MoveStPos;
			if ( m_Side == E_UNIT_SIDE.PLAYER )
			{
				m_MoveGlPos.x -= 0.36f;
			}
			else
			{
				m_MoveGlPos.x += 0.36f;
			}
		}
		else
		{
			m_MoveGlPos = CalcGetUnitPos( m_Side, m_Column, m_Row );
		}
	}

	/// <summary>
	/// Example: row 2, column 3 gives x = 0.73 + 0.81*3 = 3.16 and y = 0.34; an enemy gets x =
	/// -3.16. Inputs outside 0..4 are clamped, not rejected.
	/// </summary>
	public static Vector3 CalcGetUnitPos(E_UNIT_SIDE side, int column, int row)
	{
		Vector3 pos = Vector3.zero;

		column = libMath.Clamp( column, 0, 4 );
		row = libMath.Clamp( row, 0, 4 );
		pos = UNIT_ROW_POS[row];
		pos.x += ( UNIT_COL_OFFSET_X[row] * column );

		if ( side == E_UNIT_SIDE.ENEMY )
		{
			pos.x = -pos.x;
		}

		return pos;
	}

	/// <summary>
	/// Uses the first free slot. If all 8 are busy or no pool was set up, the shot is silently
	/// dropped. Both start and goal are lowered by 0.22.
	/// </summary>
	public void StartLongAttackObjMove( Vector3 glPos, E_UNIT_SIDE side, int delay )
	{
		if ( m_LongAttackState != null )
		{
			for ( int i = 0; i < m_LongAttackState.Length; ++i )
			{
				if ( m_LongAttackState[i] == -1 )
				{
					if ( delay > 0 )
					{
						m_LongAttackState[i] = 10;
						m_LongAttackCnt[i] = delay;
					}
					else
					{
						m_LongAttackState[i] = 0;
						m_LongAttackCnt[i] = 0;
						m_LongAttackObj[i].m_GameObject.SetActive( true );
					}

					m_LongAttackStPos[i] = m_UnitSprite.GetPos();
					m_LongAttackStPos[i].y -= 0.22f;
					m_LongAttackGlPos[i] = glPos;
					m_LongAttackGlPos[i].y -= 0.22f;
					m_LongAttackObj[i].SetPos( m_LongAttackStPos[i] );
					if ( side == E_UNIT_SIDE.ENEMY )
					{
						m_LongAttackObj[i].SetRot( new Vector3( 0, 180, 0 ) );
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// With delay 0 or less, the effect replaces whatever is shown and restarts the wait; a
	/// category with no sprite shows nothing. A positive delay queues the effect for Update.
	/// </summary>
	public void SetStringEffect(BattleBehaviour.E_BATTLE_SPRITE ctg, int wait, int delay)
	{
		if ( delay <= 0 )
		{
			Sprite sprite = BattleBehaviour.I.GetSprite( ctg );
			if ( sprite != null )
			{
				m_StringSprite.SetSprite( sprite );
				m_StringSprite.m_GameObject.SetActive( true );
				m_StringSpriteWait = wait;
			}
		}
		else
		{
			StringSpriteParam param = new StringSpriteParam();
			param.ctg = ctg;
			param.delay = delay;
			param.wait = wait;

			m_StringSpriteList.Add( param );
		}
	}
}
