/*
 * Wraps a new GameObject carrying a SpriteRenderer and drives its sprite, scale and colour from
 * optional sprite, scale and colour animators. Constructors take the sprite from LibResource by
 * name (either the whole image or a sub-rect of a texture), from a ready Sprite, or leave it empty
 * with no animators. Each constructor then calls SpriteDefaultSetting to reset the transform and
 * sorting and to leave the scale and colour animators stopped. The owner calls Update once per
 * frame for animation to show, and Destoroy to remove the GameObject. IsRectCheck tests a world
 * point against the sprite's drawn bounds.
 */
using UnityEngine;


namespace UnityLib
{
    /// <summary>
    /// 位置、拡大率、色を変えて、Spriteを描画する下位関数
    /// </summary>
    public sealed class LibSprite
    {
        /// <summary>
        /// Pivot at the centre of the sprite rectangle in normalised 0..1 units; LibResource also
        /// uses it when making Sprites from textures.
        /// </summary>
        public static readonly Vector2 CENTER_PIVOT = new Vector2(0.5f, 0.5f);

        public GameObject m_GameObject;
        /// <summary>
        /// These are null only after the parent-only constructor or Destoroy; Update and
        /// SpriteDefaultSetting check for null before using them.
        /// </summary>
        public LibSpriteAnim m_SpriteAnim;
        public LibScaleAnim m_ScaleAnim;
        public LibColorAnim m_ColorAnim;

        private SpriteRenderer m_SpriteRenderer;

        public LibSprite(string spriteName, GameObject parentObj = null, string objName = "libSprite")
        {
            m_GameObject = new GameObject(objName);
            SetParent(parentObj);

            m_SpriteAnim = new LibSpriteAnim();
            m_ScaleAnim = new LibScaleAnim();
            m_ColorAnim = new LibColorAnim();


            m_GameObject.AddComponent<SpriteRenderer>();
            m_SpriteRenderer = m_GameObject.GetComponent<SpriteRenderer>();

            // An empty name skips the lookup and leaves the renderer without a sprite. Otherwise
            // LibResource.I.SearchAsset supplies it, which needs LibResource.Create first and
            // turns a cached Texture2D into a full-size Sprite.
            if(spriteName != string.Empty)
            {
                Sprite spr;
                LibResource.I.SearchAsset(spriteName, out spr);
                m_SpriteRenderer.sprite = spr;
            }

            //その他設定を行う
            SpriteDefaultSetting();
        }

        public LibSprite(string spriteName, Rect rect, Vector2 pivot, float pixelsToUnits,
            GameObject parentObj = null,
            string objName = "libSprite")
        {
            m_GameObject = new GameObject(objName);
            SetParent(parentObj);

            m_SpriteAnim = new LibSpriteAnim();
            m_ScaleAnim = new LibScaleAnim();
            m_ColorAnim = new LibColorAnim();


            m_GameObject.AddComponent<SpriteRenderer>();
            m_SpriteRenderer = m_GameObject.GetComponent<SpriteRenderer>();

            // オリジナルのスプライトを生成
            Texture2D texture;
            // The image is fetched as a Texture2D and a Sprite is cut from it at rect, which is in
            // texture pixels from the lower-left corner. This lets several LibSprites show
            // different cells of one texture.
            LibResource.I.SearchAsset(spriteName, out texture);
            Sprite sprite = new Sprite();
            sprite = Sprite.Create(texture, new Rect(rect.x, rect.y, rect.width, rect.height),
                pivot, pixelsToUnits);

            m_SpriteRenderer.sprite = sprite;

            //その他設定を行う
            SpriteDefaultSetting();
        }

        public LibSprite(Sprite sprite,
            GameObject parentObj = null,
            string objName = "libSprite")
        {
            m_GameObject = new GameObject(objName);
            SetParent(parentObj);

            m_SpriteAnim = new LibSpriteAnim();
            m_ScaleAnim = new LibScaleAnim();
            m_ColorAnim = new LibColorAnim();


            m_GameObject.AddComponent<SpriteRenderer>();
            m_SpriteRenderer = m_GameObject.GetComponent<SpriteRenderer>();

            m_SpriteRenderer.sprite = sprite;

            //その他設定を行う
            SpriteDefaultSetting();
        }

        //spriteNameを指定しないコンストラクタ
        //m_SpriteAnim等のメンバは初期化しない
        public LibSprite(GameObject parentObj,
            string objName = "libSprite")
        {
            m_GameObject = new GameObject(objName);
            SetParent(parentObj);

            // Without animators, Update does nothing for this sprite and SpriteDefaultSetting
            // skips their set-up.
            m_SpriteAnim = null;
            m_ScaleAnim = null;
            m_ColorAnim = null;

            m_GameObject.AddComponent<SpriteRenderer>();
            m_SpriteRenderer = m_GameObject.GetComponent<SpriteRenderer>();

            m_SpriteRenderer.sprite = null;

            //その他設定を行う
            SpriteDefaultSetting();
        }

        public void Destoroy()
        {
            // The null check allows repeated calls. Afterwards the transform methods such as
            // SetPos need m_GameObject and must not be called.
            if (m_GameObject != null)
            {
                GameObject.Destroy(m_GameObject);
                m_GameObject = null;
            }

            m_SpriteAnim = null;
            m_ScaleAnim = null;
            m_ColorAnim = null;
        }

        public void SetParent(GameObject parent)
        {
            // A null parent leaves the object at the scene root.
            if ((m_GameObject != null) && (parent != null))
            {
                m_GameObject.transform.parent = parent.transform;
            }
        }


        public void SpriteDefaultSetting()
        {
            // Runs after the animators are created in each constructor, so they exist to be primed
            // below.
            SetPos(new Vector3(0.0f, 0.0f, 0.0f));
            SetRot(new Vector3(0.0f, 0.0f, 0.0f));
            SetScale(new Vector3(1.0f, 1.0f, 1.0f));
            SetSortingLayerName("Default");
            SetSortingOrder(0);

            //再生停止させておく
            if (m_ScaleAnim != null)
            {
                // Priming both animators with identity values and then stopping them keeps Update
                // from writing scale or colour until StopAnim is cleared.
                m_ScaleAnim.PlayAnim(new Vector3(1.0f, 1.0f, 1.0f),
                                    new Vector3(1.0f, 1.0f, 1.0f),
                                 new Vector3(1.0f, 1.0f, 1.0f),
                                         0,
                                          false);
                m_ScaleAnim.StopAnim = true;
            }

            //再生停止させておく
            if (m_ColorAnim != null)
            {
                m_ColorAnim.PlayAnim(new Color(1.0f, 1.0f, 1.0f, 1.0f),
                                    new Color(1.0f, 1.0f, 1.0f, 1.0f),
                                    new Color(1.0f, 1.0f, 1.0f, 1.0f),
                                         0,
                                          false);
                m_ColorAnim.StopAnim = true;
            }
        }

        public void Update()
        {
            // Sprite frames are applied only while the sprite animator reports playing. Its Update
            // advances the frame, and CalcNowAnimSprite maps that frame to a sprite.
            if ((m_SpriteAnim != null) && (m_SpriteAnim.IsPlayAnim == true))
            {
                m_SpriteAnim.Update();

                Sprite spr = m_SpriteAnim.CalcNowAnimSprite();
                SetSprite(spr);
            }

            if (m_ScaleAnim != null)
            {
                // Scale and colour animators advance every frame, but their values reach the
                // transform and renderer only while StopAnim is false. A stopped animator
                // therefore leaves values set through SetScale or SetColor alone.
                m_ScaleAnim.Update();
                if(m_ScaleAnim.StopAnim == false)
                {
                    SetScale(m_ScaleAnim.CalcNowScale());
                }
            }

            if (m_ColorAnim != null)
            {
                m_ColorAnim.Update();
                if (m_ColorAnim.StopAnim == false)
                {
                    SetColor(m_ColorAnim.CalcNowColor());
                }
            }
        }

        /// <summary>
        /// 位置を設定する
        /// </summary>
        /// <param name="pos"></param>
        public void SetPos(Vector3 pos)
        {
            // Position is local, relative to the parent given at construction.
            m_GameObject.transform.localPosition = pos;
        }

        public Vector3 GetPos()
        {
            return m_GameObject.transform.localPosition;
        }
        /// <summary>
        /// 位置加算を行う
        /// </summary>
        /// <param name="pos"></param>
        public void AddPos(Vector3 pos)
        {
            m_GameObject.transform.localPosition += pos;
        }
        /// <summary>
        /// 回転を設定する(XYZで回転の設定を行える。)
        /// </summary>
        /// <param name="rot"></param>
        public void SetRot(Vector3 rot)
        {
            // Angles are in degrees; Quaternion.Euler applies them around Z, then X, then Y.
            m_GameObject.transform.localRotation = Quaternion.Euler(rot.x, rot.y, rot.z);
        }

        /// <summary>
        /// 拡大を行う。
        /// </summary>
        /// <param name="scale"></param>
        public void SetScale(Vector3 scale)
        {
            m_GameObject.transform.localScale = scale;
        }

        /// <summary>
        /// SortingLayerを変更する
        /// </summary>
        /// <param name="name"></param>
        public void SetSortingLayerName(string name)
        {
            if (m_SpriteRenderer != null)
            {
                m_SpriteRenderer.sortingLayerName = name;
            }
        }
        /// <summary>
        /// SortingLayerのOrderを変更する
        /// </summary>
        /// <param name="layer"></param>
        public void SetSortingOrder(int layer)
        {
            if (m_SpriteRenderer != null)
            {
                m_SpriteRenderer.sortingOrder = layer;
            }
        }

        /// <summary>
        /// スプライトの入れ替え
        /// </summary>
        /// <param name="sprite"></param>
        public void SetSprite(Sprite sprite)
        {
            if (m_SpriteRenderer != null)
            {
                m_SpriteRenderer.sprite = sprite;
            }
        }

        public Sprite GetSprite()
        {
            if (m_SpriteRenderer != null)
            {
                return m_SpriteRenderer.sprite;
            }
            return null;
        }

        /// <summary>
        /// 加色
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            if (m_SpriteRenderer != null)
            {
                m_SpriteRenderer.color = color;
            }
        }
        public void SetAlpha(float alpha)
        {
            if (m_SpriteRenderer != null)
            {
                // Only alpha changes; the renderer's current RGB is kept.
                Color col = m_SpriteRenderer.color;
                col.a = alpha;
                SetColor(col);
            }
        }

        public Color GetColor()
        {
            // Falls back to opaque white when there is no renderer.
            Color ret = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            if (m_SpriteRenderer != null)
            {
                ret = m_SpriteRenderer.color;
            }
            return ret;
        }


        /// <summary>
        /// 当たり判定 Sprite.RectData引数を用いているので click_range.png のような記載 
        /// </summary>
        /// <returns><c>true</c>, if rect check was ised, <c>false</c> otherwise.</returns>
        /// <param name="point">Point.</param>
        public bool IsRectCheck(Vector2 point)
        {
            bool ans = false;

            if (m_SpriteRenderer != null
               && m_SpriteRenderer.sprite != null)
            {
                Vector3 pos = m_GameObject.transform.position;
                Vector3 scale = m_GameObject.transform.localScale;

                // Size is textureRect pixels times local scale divided by
                // GameManager.BASE_SPRITE_PIXEL_TO_UNITS, centred on the world position. The rect
                // starts at the top-left with a negative height, so its yMin is the top edge and
                // yMax the bottom. For example, at (0,0) with a 2x1-unit size, x spans -1..1 and y
                // spans 0.5 down to -0.5, so (0.5, 0.2) hits.
                float xSize = m_SpriteRenderer.sprite.textureRect.width * scale.x / GameManager.BASE_SPRITE_PIXEL_TO_UNITS;
                float ySize = m_SpriteRenderer.sprite.textureRect.height * scale.y / GameManager.BASE_SPRITE_PIXEL_TO_UNITS;

                //現在の位置・大きさで矩形を生成
                Rect targetRect = new Rect(pos.x - (xSize * 0.5f), pos.y + (ySize * 0.5f), xSize, -ySize);

                //範囲内にあるかどうか
                if (targetRect.xMin <= point.x
                    && targetRect.xMax >= point.x
                    && targetRect.yMin >= point.y
                    && targetRect.yMax <= point.y)
                {
                    ans = true;
                }
            }

            return ans;
        }

        //ColorのBYTE値を float値に計算なおし
        //全部0が入っているとAlpha値消えるので注意
        public static Color CalcColByteToFloat(byte r, byte g, byte b, byte a)
        {
            // Each byte 0..255 is divided by 255, e.g. (255, 128, 0, 255) gives (1, about 0.502,
            // 0, 1); a zero alpha byte yields a fully transparent colour.
            return new Color((float)r / 255.0f, (float)g / 255.0f, (float)b / 255.0f, (float)a / 255.0f);
        }

    }
}
