/*
 * Runs the player-name entry screen as a state machine. SetMove switches m_State and does each
 * state's one-time entry work, while Update polls the current state and only acts while the screen
 * object is active. InMenuTop starts the flow. A tap on the field opens the OS touch keyboard, and
 * the finished text is checked for length, forbidden words and font support; the decision button
 * opens the confirmation dialog only after a name has passed. Confirming stores the name, advances
 * the tutorial step and saves, then a fade runs for MenuBehaviour.MENU_ALL_MOVE_TIME updates
 * before IsEnd turns true.
 */
using UnityEngine;
using UnityLib;

public sealed class NameInput
{
	private GameObject m_GameObject = null;
	private E_STATE m_State = E_STATE.NONE;
	private LibSprite[] m_UI = null;
	private libFontDraw[] m_Font = null;
	/// <summary>
	/// Written by GameManager.SpriteCollider2dCheck through ref; compared with the previous value
	/// to find touch-start and release edges.
	/// </summary>
	private bool m_bTouchStart = false;
	/// <summary>
	/// Index into Update's two-element target array recorded at touch start; -1 when no touch is
	/// tracked.
	/// </summary>
	private int m_TouchButtonNo = -1;
	/// <summary>
	/// Counts Update calls during the EXIT fade.
	/// </summary>
	private int m_MoveCount = 0;
	private bool m_bModeEnd = false;

	private TouchScreenKeyboard m_Keyboard = null;
	/// <summary>
	/// Text shown in the field; it holds the placeholder message until a valid name is accepted.
	/// </summary>
	private string m_InputName = null;
	/// <summary>
	/// Gates the decision button and chooses its colour.
	/// </summary>
	private bool m_bInputNameSuccess = false;

	private enum E_FONT
	{
		INPUT_NAME = 0,
		MAX,
	}
	public enum E_UI
	{
		NONE				= -1,
		NAME_INPUT_WINDOW	= 0,	//名前を入力してくださいウィンドウ
		NAME_INPUT_FIELD,			//入力フィールド
		COMMON_DECISION_BUTTON,		//共通決定ボタン
		MAX
	}
	private enum E_STATE
	{
		NONE = 0,
		TO_NAME_INPUT,					//名前入力画面遷移
		NAME_INPUT_MAIN,				//名前入力メイン
		NAME_INPUT_KEYBOARD,			//キーボード
		NAME_INPUT_ERROR_DIALOG,		//名前入力エラーダイアログ
		NAME_INPUT_OVER_ERROR_DIALOG,	//名前入力オーバーエラーダイアログ
		NAME_INPUT_DECISION_DIALOG,		//名前決定ダイアログ
		EXIT,
	}

	/// <summary>
	/// Builds every sprite hidden. The field, the button and the text are parented to the window,
	/// so they follow its transform. Sort orders 0, 10 and 20 keep the name text drawn over the
	/// field.
	/// </summary>
	public NameInput()
	{
		m_GameObject = new GameObject( "NameInput" );
		m_GameObject.transform.parent = MenuBehaviour.I.gameObject.transform;
		m_GameObject.SetActive( false );
		
		MenuBehaviour.E_SPRITE[] uiSprite =
		{
			MenuBehaviour.E_SPRITE.NAME_INPUT_WINDOW,		//名前を入力してくださいウィンドウ
			MenuBehaviour.E_SPRITE.NAME_INPUT_FIELD,		//入力フィールド
			MenuBehaviour.E_SPRITE.COMMON_DECISION_BUTTON,	//共通決定ボタン
		};
		string[] sortingLayer =
		{
			"UiFore",	//名前を入力してくださいウィンドウ
			"UiFore",	//入力フィールド
			"UiFore",	//共通決定ボタン
		};
		int[] sortingLayerNo =
		{
			0,	//名前を入力してくださいウィンドウ
			10,	//入力フィールド
			10,	//共通決定ボタン
		};
		// The three setup arrays above are indexed in E_UI order and must keep E_UI.MAX entries.
		m_UI = new LibSprite[ (int)E_UI.MAX ];
		for( int m = 0; m < (int)E_UI.MAX; m++ )
		{
			m_UI[ m ] = new LibSprite ( MenuBehaviour.I.GetSprite( uiSprite[ m ] ), m_GameObject, "ui" + m );
			m_UI[ m ].m_GameObject.SetActive( false );
			m_UI[ m ].SetSortingLayerName( sortingLayer[ m ] );
			m_UI[ m ].SetSortingOrder( sortingLayerNo[ m ] );
			if( m != (int)E_UI.NAME_INPUT_WINDOW )
			{
				m_UI[ m ].m_GameObject.transform.parent = m_UI[ (int)E_UI.NAME_INPUT_WINDOW ].m_GameObject.transform;
			}
		}

		string[] fontSortingLayer =
		{
			"UiFore",
		};
		int[] fontSortingLayerNo =
		{
			20,
		};
		int[] fontTextMax =
		{
			12,
		};
		libFontDraw.E_ALIGN[] fontAlign =
		{
			libFontDraw.E_ALIGN.CENTER,
		};
		libFontDraw.E_VALIGN[] fontVAlign =
		{
			libFontDraw.E_VALIGN.MIDDLE,
		};
		m_Font = new libFontDraw[ (int)E_FONT.MAX ];
		for( int i = 0; i < m_Font.Length; i++ )
		{
			// The text holds up to 12 characters, more than the 10 the keyboard check allows.
			m_Font[ i ] = new libFontDraw( "font" + i, fontTextMax[ i ], LibFontDic.GetFontDic( LibFontDic.E_FONT_DIC_CTG.FONT_32_0 ), m_UI[ (int)E_UI.NAME_INPUT_WINDOW ].m_GameObject, true );
			m_Font[ i ].SetSortingLayerName( fontSortingLayer[ i ] );
			m_Font[ i ].SetSortingOrder( fontSortingLayerNo[ i ] );
			m_Font[ i ].ALIGN = fontAlign[ i ];
			m_Font[ i ].VALIGN = fontVAlign[ i ];
			m_Font[ i ].SetMergin( LibFontDic.DEF_MERGIN[ 0 ] );
			m_Font[ i ].AddColorAnim();
		}

		m_State = E_STATE.NONE;
		m_bTouchStart = false;
		m_TouchButtonNo = -1;
		m_MoveCount = 0;
		m_bModeEnd = false;
		m_Keyboard = null;
		m_InputName = null;
		m_bInputNameSuccess = false;
	}

	public bool IsEnd
	{
		get { return m_bModeEnd; }
	}

	~NameInput()
	{
		m_Keyboard = null;
		m_Font = null;
		m_UI = null;
		m_GameObject = null;
	}

	public void Update()
	{
		// Nothing, not even sprite updates, runs while the screen is hidden, so states advance
		// only after InMenuTop has activated it.
		if( m_GameObject.activeInHierarchy )
		{
			switch( m_State )
			{
			// SetMove has already done the entry setup; moving to the main state also clears touch
			// tracking.
			case E_STATE.TO_NAME_INPUT:
				SetMove( E_STATE.NAME_INPUT_MAIN );
				break;
			case E_STATE.NAME_INPUT_MAIN:
				{
					LibSprite[] targets;
					bool bTouch;
					int touchButtonNo;

					targets = new LibSprite[ 2 ] { m_UI[ (int)E_UI.NAME_INPUT_FIELD ], m_UI[ (int)E_UI.COMMON_DECISION_BUTTON ] };
					// The previous touch state is kept so edges can be found. A start edge records
					// the button, and a release edge with bInputEnd acts on the button recorded at
					// the start.
					bTouch = m_bTouchStart;
					touchButtonNo = m_TouchButtonNo;
					bool bInputEnd = GameManager.SpriteCollider2dCheck( GameManager.I.CameraObject, targets, ref m_bTouchStart, ref touchButtonNo );
					if( !bTouch && m_bTouchStart )
					{
						//タッチ開始
						m_TouchButtonNo = touchButtonNo;
					}
					else if( bTouch && !m_bTouchStart && bInputEnd )
					{
						//タッチ完了
						if( targets[ m_TouchButtonNo ] == m_UI[ (int)E_UI.NAME_INPUT_FIELD ] )
						{
							libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ) );
							SetMove( E_STATE.NAME_INPUT_KEYBOARD );
						}
						else if( targets[ m_TouchButtonNo ] == m_UI[ (int)E_UI.COMMON_DECISION_BUTTON ] )
						{
							// The decision button is ignored until a name has passed every check.
							if( m_bInputNameSuccess )
							{
								libSEPlayer.Play( GameSound.GetSeName( E_SE_ID.OK ) );
								SetMove( E_STATE.NAME_INPUT_DECISION_DIALOG );
							}
						}
					}
				}
				break;
			case E_STATE.NAME_INPUT_KEYBOARD:
				if( m_Keyboard != null )
				{
					// Polls each update until the keyboard reports done; with no keyboard open,
					// nothing happens.
					if( m_Keyboard.done == true )
					{
						if( m_Keyboard.text != null && m_Keyboard.text != string.Empty )
						{
							bool bErr = false;
							//10文字を超えるとエラー
							if( m_Keyboard.text.Length > 10 )
							{
								m_bInputNameSuccess = false;
								// Every failure resets m_InputName to the same message
								// TO_NAME_INPUT shows, so rejected text is never kept.
								m_InputName = CmnMsgManager.I.GetMsg( 48 );
								SetMove( E_STATE.NAME_INPUT_OVER_ERROR_DIALOG );
							}
							else
							{
								if( !libForbiddenName.IsForbiddenWord( m_Keyboard.text ) )
								{
									// Only text passing the forbidden-word check reaches
									// CheckString, and its returned string, not the raw keyboard
									// text, becomes the name.
									m_InputName = LibFontDic.CheckString( m_Keyboard.text, ref bErr, LibFontDic.GetFontDic( LibFontDic.E_FONT_DIC_CTG.FONT_32_0 ) );
									if( bErr )
									{
										//エラー
										m_bInputNameSuccess = false;
										m_InputName = CmnMsgManager.I.GetMsg( 48 );
										SetMove( E_STATE.NAME_INPUT_ERROR_DIALOG );
									}
									else
									{
										//問題なし
										m_bInputNameSuccess = true;
										SetMove( E_STATE.NAME_INPUT_MAIN );
									}
								}
								else
								{
									//禁止ワードをいれていた場合
									m_bInputNameSuccess = false;
									m_InputName = CmnMsgManager.I.GetMsg( 48 );
									SetMove( E_STATE.NAME_INPUT_ERROR_DIALOG );
								}
							}
						}
						else
						{
							//空文字ならノータッチ
							SetMove( E_STATE.NAME_INPUT_MAIN );
						}
						// The redraw runs for every outcome. Empty text leaves m_InputName and
						// m_bInputNameSuccess unchanged, so an earlier valid name stays valid.
						m_Font[ (int)E_FONT.INPUT_NAME ].SetText( m_InputName, new Vector2( 0f, 0.15f ) );
						// Cleared so the next tap on the field opens a fresh keyboard.
						m_Keyboard = null;
						if( !m_bInputNameSuccess )
						{
							m_UI[ (int)E_UI.COMMON_DECISION_BUTTON ].SetColor( MatchingRanking.TAB_DISABLE_COL );
						}
						else
						{
							m_UI[ (int)E_UI.COMMON_DECISION_BUTTON ].SetColor( LibSprite.CalcColByteToFloat( 255, 255, 255, 255 ) );
						}
					}
				}
				break;
			case E_STATE.NAME_INPUT_ERROR_DIALOG:
			case E_STATE.NAME_INPUT_OVER_ERROR_DIALOG:
				// Waits for the error dialog to close, then returns to the main state.
				if( !DialogBehaviour.I.IsDialog )
				{
					SetMove( E_STATE.NAME_INPUT_MAIN );
				}
				break;
			case E_STATE.NAME_INPUT_DECISION_DIALOG:
				if( !DialogBehaviour.I.IsDialog )
				{
					// Button 0 confirms; any other button returns to the main state and keeps the
					// name.
					if( DialogBehaviour.I.TapButtonNo == 0 )
					{
						// The name and tutorial step are set before SaveGame, so both are included
						// in the save.
						GameData.I.m_UserName = m_InputName;
						GameData.I.SetVal( GameData.E_VAL.TUTORIAL_STEP, 1 );
						GameManager.I.SaveGame();
						SetMove( E_STATE.EXIT );
					}
					else
					{
						SetMove( E_STATE.NAME_INPUT_MAIN );
					}
				}
				break;
			
			case E_STATE.EXIT:
				m_MoveCount++;
				// The wait matches the fade length started in SetMove. Afterwards IsEnd turns
				// true, the sprites are hidden and the text is released.
				if( m_MoveCount >= MenuBehaviour.MENU_ALL_MOVE_TIME )
				{
					m_bModeEnd = true;

					for( int m = 0; m < m_UI.Length; m++ )
					{
						m_UI[ m ].m_GameObject.SetActive( false );
					}
					for( int m = 0; m < m_Font.Length; m++ )
					{
						m_Font[ m ].ReleaseText();
					}
					m_GameObject.SetActive( false );
				}
				break;
			}

			// Sprites and fonts are updated on every active call so their colour animations
			// advance.
			for( int i = 0; i < m_UI.Length; i++ )
			{
				m_UI[ i ].Update();
			}

			for( int i = 0; i < m_Font.Length; i++ )
			{
				m_Font[ i ].Update();
			}
		}
	}

	/// <summary>
	/// Can be called again to restart, since TO_NAME_INPUT resets all input state.
	/// </summary>
	public void InMenuTop()
	{
		SetMove( E_STATE.TO_NAME_INPUT );
	}

	private void SetMove( E_STATE state )
	{
		m_State = state;
		switch( m_State )
		{
		case E_STATE.TO_NAME_INPUT:
			m_GameObject.SetActive( true );
			m_MoveCount = 0;
			m_bModeEnd = false;

			m_InputName = null;
			m_bInputNameSuccess = false;
			m_Keyboard = null;
			m_InputName = CmnMsgManager.I.GetMsg( 48 );

			E_UI[] window_field_button =
			{
				E_UI.NAME_INPUT_WINDOW,
				E_UI.NAME_INPUT_FIELD,
				E_UI.COMMON_DECISION_BUTTON,
			};
			Vector3[] window_field_button_pos =
			{
				new Vector3( 0f, -0.39f, 0f ),
				new Vector3( 0f, 0.15f, 0f ),
				new Vector3( 0f, -1.15f, 0f ),
			};
			for( int i = 0; i < window_field_button.Length; i++ )
			{
				m_UI[ (int)window_field_button[ i ] ].m_GameObject.SetActive( true );
				// Stopping the animation and forcing alpha 1 undoes a fade left by an earlier
				// EXIT, so a reopened screen is visible.
				m_UI[ (int)window_field_button[ i ] ].m_ColorAnim.StopAnim = true;
				m_UI[ (int)window_field_button[ i ] ].SetAlpha( 1 );
				m_UI[ (int)window_field_button[ i ] ].SetPos( window_field_button_pos[ i ] );
			}
			m_Font[ (int)E_FONT.INPUT_NAME ].SetText( m_InputName, new Vector2( 0f, 0.15f ) );
			// Always true here because success was just reset, so the decision button starts in
			// the disabled colour.
			if( !m_bInputNameSuccess )
			{
				m_UI[ (int)E_UI.COMMON_DECISION_BUTTON ].SetColor( MatchingRanking.TAB_DISABLE_COL );
			}
			break;
		case E_STATE.NAME_INPUT_MAIN:
			// Clears touch tracking so every return to the main state waits for a new touch-start
			// edge.
			m_bTouchStart = false;
			m_TouchButtonNo = -1;
			break;
		case E_STATE.NAME_INPUT_KEYBOARD:
			// Opens with empty initial text, so an earlier name is not prefilled.
			m_Keyboard = TouchScreenKeyboard.Open( "", TouchScreenKeyboardType.Default );
			break;
		case E_STATE.NAME_INPUT_ERROR_DIALOG:
			DialogBehaviour.I.StartDialogSimple( 49, 50, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
			break;
		case E_STATE.NAME_INPUT_OVER_ERROR_DIALOG:
			DialogBehaviour.I.StartDialogSimple( 49, 51, DialogBehaviour.E_IN_TYPE.ALPHA_IN );
			break;
		case E_STATE.NAME_INPUT_DECISION_DIALOG:
			// The dialog shows m_InputName; the chosen button is read back through TapButtonNo in
			// Update.
			DialogBehaviour.I.NameInputDecisionDialog( m_InputName );
			break;

		case E_STATE.EXIT:
			// Fades everything from white to transparent over MENU_ALL_MOVE_TIME, the same count
			// Update waits for.
			m_MoveCount = 0;
			m_bModeEnd = false;
			Color white = new Color( 1f, 1f, 1f, 1f );
			Color clear = new Color( 1f, 1f, 1f, 0f );

			E_UI[] ui =
			{
				E_UI.NAME_INPUT_WINDOW,
				E_UI.NAME_INPUT_FIELD,
				E_UI.COMMON_DECISION_BUTTON,
			};
			for( int i = 0; i < ui.Length; i++ )
			{
				m_UI[ (int)( ui[ i ] ) ].m_ColorAnim.PlayAnim( white, white, clear, MenuBehaviour.MENU_ALL_MOVE_TIME );
			}
			m_Font[ (int)E_FONT.INPUT_NAME ].PlayColorAnim( white, white, clear, MenuBehaviour.MENU_ALL_MOVE_TIME );
			break;
		}
	}
}
