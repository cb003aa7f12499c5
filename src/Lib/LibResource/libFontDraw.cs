/*
 * Draws a string as a set of sprites, one per glyph, taken from a LibFontDic, and mirrors the
 * drawn characters into a TextMesh on the root object. SetText splits the text into lines, reads
 * inline color tags into a per-glyph color, places glyphs by alignment and reuses a pool of
 * textMax sprites. Only the first TEXT_NUM sprites are in use. SetColor multiplies each glyph's
 * tag color by one overall color, and Update lets an optional LibColorAnim drive that overall
 * color every frame.
 */
using UnityEngine;
using System.Globalization;
using System.Collections.Generic;

namespace UnityLib
{
	/// <summary>
	/// フォント辞書の文字スプライトで文字列を描画する
	/// '\n' で改行、&lt;color(r,g,b,a)&gt;～&lt;/color&gt; で色指定（0～255）
	/// </summary>
	public sealed class libFontDraw
	{
		public enum E_ALIGN
		{
			LEFT,
			CENTER,
			RIGHT,
		}

		public enum E_VALIGN
		{
			TOP,
			MIDDLE,
		}

		private const string COLOR_START	= "<color(";
		private const string COLOR_END		= "</color>";

		public E_ALIGN	ALIGN	{ get; set; }
		public E_VALIGN	VALIGN	{ get; set; }

		/// <summary>表示中の文字数</summary>
		public int TEXT_NUM { get; private set; }

		private GameObject		m_RootObj;
		private TextMesh		m_TextMesh;
		private LibSprite[]		m_Sprite;
		private Color[]			m_SpriteColor;
		private LibFontDic		m_FontDic;
		private Vector2			m_Mergin;
		private Color			m_Color;
		private LibColorAnim	m_ColorAnim;
		private string			m_SortingLayerName;
		private int				m_SortingOrder;

		/// <param name="objName">オブジェクト名</param>
		/// <param name="textMax">最大文字数</param>
		/// <param name="fontDic">フォント辞書</param>
		/// <param name="parentObj">親</param>
		/// <param name="bTextFont">テキストフォントか（数字フォントは false）</param>
		public libFontDraw(string objName, int textMax, LibFontDic fontDic, GameObject parentObj, bool bTextFont)
		{
			m_RootObj = new GameObject(objName);
			m_TextMesh = m_RootObj.AddComponent<TextMesh>();
			SetParent(parentObj);
			m_FontDic = fontDic;
			// The pool size is fixed here; SetText creates sprites on first use and keeps them.
			m_Sprite = new LibSprite[textMax];
			m_SpriteColor = new Color[textMax];
			m_Mergin = new Vector2(0.0f, 0.0f);
			m_Color = Color.white;
			m_SortingLayerName = "Default";
			ALIGN = E_ALIGN.LEFT;
			VALIGN = E_VALIGN.TOP;
		}

		public void SetParent(GameObject parentObj)
		{
			if (parentObj != null)
			{
				m_RootObj.transform.parent = parentObj.transform;
			}
		}

		/// <summary>文字間(x)と行間(y)の追加ピクセル</summary>
		public void SetMergin(Vector2 mergin)
		{
			m_Mergin = mergin;
		}

		public void SetText(string text, Vector2 pos)
		{
			SetText(text, pos, Color.white, new Vector2(1.0f, 1.0f));
		}

		public void SetText(string text, Vector2 pos, Color color, Vector2 scale)
		{
			ReleaseText();
			m_Color = color;
			// Old text is released first, so null or empty text, or a missing dictionary, leaves
			// nothing shown.
			if (string.IsNullOrEmpty(text) || m_FontDic == null)
			{
				return;
			}

			// 行ごとの文字と色に分ける
			List<List<char>> lines = new List<List<char>>();
			List<List<Color>> lineCols = new List<List<Color>>();
			lines.Add(new List<char>());
			lineCols.Add(new List<Color>());
			Color col = Color.white;
			for (int i = 0; i < text.Length; i++)
			{
				// A tag such as <color(255,0,0,255)> turns the following glyphs red until </color>
				// resets them to white. i jumps to the '>' of ")>", so the loop's i++ lands past
				// the tag.
				if (string.CompareOrdinal(text, i, COLOR_START, 0, COLOR_START.Length) == 0)
				{
					int end = text.IndexOf(")>", i);
					string[] vals = text.Substring(i + COLOR_START.Length, end - i - COLOR_START.Length).Split(',');
					col = new Color(ParseByte(vals[0]), ParseByte(vals[1]), ParseByte(vals[2]), ParseByte(vals[3]));
					i = end + 1;
				}
				else if (string.CompareOrdinal(text, i, COLOR_END, 0, COLOR_END.Length) == 0)
				{
					col = Color.white;
					// Same jump: i ends on the closing '>'.
					i += COLOR_END.Length - 1;
				}
				else if (text[i] == '\n')
				{
					// A newline starts a new line list and is never drawn as a glyph.
					lines.Add(new List<char>());
					lineCols.Add(new List<Color>());
				}
				else
				{
					lines[lines.Count - 1].Add(text[i]);
					lineCols[lines.Count - 1].Add(col);
				}
			}

			// 基準位置に置き、文字はそこからの位置
			m_RootObj.transform.localPosition = new Vector3(pos.x, pos.y, 0.0f);
			float unit = GameManager.BASE_SPRITE_PIXEL_TO_UNITS;
			// Glyph advance in units is (font width + x margin) × scale ÷ pixels per unit. For
			// example, a width of 30 and margin of 2 at scale 1, if pixels per unit were 100,
			// gives 0.32.
			float advance = (m_FontDic.m_FontWidth + m_Mergin.x) * scale.x / unit;
			float lineHeight = (m_FontDic.m_FontHeight + m_Mergin.y) * scale.y / unit;
			// TOP puts the first line's center half a line below the root; MIDDLE centers the
			// whole block on the root, so 3 lines start one line height above it.
			float y = -lineHeight * 0.5f;
			if (VALIGN == E_VALIGN.MIDDLE)
			{
				y = lineHeight * (lines.Count - 1) * 0.5f;
			}

			string shown = "";
			for (int l = 0; l < lines.Count; l++)
			{
				shown += (l > 0) ? "\n" : "";
				float width = advance * lines[l].Count;
				// x is the first glyph's center. LEFT starts half an advance right of the root,
				// CENTER shifts back by half the line width and RIGHT by all of it; 4 centered
				// glyphs at advance a span -2a to 2a.
				float x = advance * 0.5f;
				if (ALIGN == E_ALIGN.CENTER)
				{
					x -= width * 0.5f;
				}
				else if (ALIGN == E_ALIGN.RIGHT)
				{
					x -= width;
				}
				// Drawing stops once the pool is full, so further characters are cut off.
				for (int c = 0; c < lines[l].Count && TEXT_NUM < m_Sprite.Length; c++, x += advance)
				{
					Sprite spr = m_FontDic.GetSprite(lines[l][c]);
					// A character missing from the dictionary is skipped, but x still advances,
					// leaving a gap, and the character is left out of the TextMesh.
					if (spr == null)
					{
						continue;
					}
					// Each sprite gets the sorting layer and order current at this point, so set
					// those before SetText or through the setters below.
					if (m_Sprite[TEXT_NUM] == null)
					{
						m_Sprite[TEXT_NUM] = new LibSprite(spr, m_RootObj, lines[l][c].ToString());
					}
					LibSprite sp = m_Sprite[TEXT_NUM];
					sp.m_GameObject.SetActive(true);
					sp.SetSprite(spr);
					sp.SetPos(new Vector3(x, y, 0.0f));
					sp.SetScale(new Vector3(scale.x, scale.y, 1.0f));
					sp.SetSortingLayerName(m_SortingLayerName);
					sp.SetSortingOrder(m_SortingOrder);
					m_SpriteColor[TEXT_NUM] = lineCols[l][c];
					TEXT_NUM++;
					shown += lines[l][c];
				}
				y -= lineHeight;
			}
			m_TextMesh.text = shown;
			// Applies the stored color to the new glyphs.
			SetColor(m_Color);
		}

		private static float ParseByte(string val)
		{
			// Parsed with the invariant culture and scaled from 0-255 to 0-1, so "255" gives 1.
			return float.Parse(val, CultureInfo.InvariantCulture) / 255.0f;
		}

		public void ReleaseText()
		{
			// Sprites are hidden, not destroyed, so the next SetText can reuse them.
			for (int i = 0; i < TEXT_NUM; i++)
			{
				m_Sprite[i].m_GameObject.SetActive(false);
			}
			TEXT_NUM = 0;
			m_TextMesh.text = "";
		}

		public void Update()
		{
			if (m_ColorAnim != null)
			{
				m_ColorAnim.Update();
				if (m_ColorAnim.StopAnim == false)
				{
					SetColor(m_ColorAnim.CalcNowColor());
					// Once the animation reports its end, it stops, so a later SetColor or
					// SetAlpha is not overwritten on the next frame.
					m_ColorAnim.StopAnim = m_ColorAnim.IsEndAnim;	// 終わったアニメは後の色を上書きしない
				}
			}
		}

		public void AddColorAnim()
		{
			m_ColorAnim = new LibColorAnim();
			// Created stopped, so Update changes no color until PlayColorAnim.
			m_ColorAnim.StopAnim = true;
		}

		public void PlayColorAnim(Color nowColor, Color minColor, Color maxColor, int frame, bool bLoop = false)
		{
			if (m_ColorAnim == null)
			{
				return;
			}
			m_ColorAnim.PlayAnim(nowColor, minColor, maxColor, frame, bLoop);
			m_ColorAnim.StopAnim = false;
			// The start color is applied at once, so the next frame does not show the old color.
			SetColor(m_ColorAnim.CalcNowColor());
		}

		public void StopColorAnim()
		{
			if (m_ColorAnim != null)
			{
				m_ColorAnim.StopAnim = true;
			}
		}

		/// <summary>文字色（&lt;color&gt; 指定とかけ合わせる）</summary>
		public void SetColor(Color color)
		{
			m_Color = color;
			m_TextMesh.color = color;
			for (int i = 0; i < TEXT_NUM; i++)
			{
				Color c = m_SpriteColor[i];
				// Each glyph's color is its tag color times the overall color per channel; for
				// example, a red tag (1,0,0,1) with overall alpha 0.5 gives (1,0,0,0.5).
				m_Sprite[i].SetColor(new Color(c.r * color.r, c.g * color.g, c.b * color.b, c.a * color.a));
			}
		}

		public void SetAlpha(float alpha)
		{
			Color col = m_Color;
			col.a = alpha;
			SetColor(col);
		}

		public float GetAlpha()
		{
			return m_Color.a;
		}

		public void SetActive(bool bActive)
		{
			m_RootObj.SetActive(bActive);
		}

		public void SetSortingLayerName(string layerName)
		{
			// Stored for glyphs placed later and applied now to those in use.
			m_SortingLayerName = layerName;
			for (int i = 0; i < TEXT_NUM; i++)
			{
				m_Sprite[i].SetSortingLayerName(layerName);
			}
		}

		public void SetSortingOrder(int order)
		{
			m_SortingOrder = order;
			for (int i = 0; i < TEXT_NUM; i++)
			{
				m_Sprite[i].SetSortingOrder(order);
			}
		}
	}
}
