using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace UnityLib
{
    /// <summary>
    /// Resources に登録されているデータ構造
	/// </summary>
    public struct LibResourceData
    {
        /// <summary>
        /// One cache entry: the loaded object, its runtime type and its source name, which is null
        /// for single-file loads. IsAssetBundle decides whether unloading calls
        /// Resources.UnloadAsset.
        /// </summary>
        private System.Type m_ResType;
        private UnityEngine.Object m_ResObj;
        /// <summary>
        /// Holds the LoadAll folder path for folder loads or the bundle name for bundle entries;
        /// folder unloading matches it with exact string equality.
        /// </summary>
        private string m_ResFolderName;
        private bool m_bAssetBundle;

        public LibResourceData(System.Type type, UnityEngine.Object obj,string folderName,bool bAssetBundle)
        {
            m_ResType = type;
            m_ResObj = obj ;
            m_ResFolderName = folderName;
            m_bAssetBundle = bAssetBundle;
        }

        //プロパティ
        public System.Type ResType
        {
            get { return m_ResType; }
            set { m_ResType = value; }
        }

        public UnityEngine.Object ResObj
        {
            get { return m_ResObj; }
            set { m_ResObj = value; }
        }

        public string ResFolderName
        {
            get { return m_ResFolderName; }
            set { m_ResFolderName = value; }
        }

        public bool IsAssetBundle
        {
            get { return m_bAssetBundle; }
        }

    }

    public sealed class LibResource
    {
        private static LibResource s_instance;

        //プロパティ
        public static LibResource I
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Resourcesに登録された assets/Resources/ の下のデータをキーと名前のペアでクラス保持する
        /// </summary>
        Dictionary<string, LibResourceData> m_Dic ;

        //コンストラクタ
        private LibResource()
        {
            //インスタンス生成
            m_Dic = new Dictionary<string, LibResourceData>();
        }

        //生成
        public static bool Create()
        {
            // Repeated calls keep the existing instance and its cache.
            if (s_instance == null)
            {
                s_instance = new LibResource();
            }
            return (s_instance != null);
        }

        //削除
        public static void Delete()
        {
            // Drops the reference only; cached assets are not unloaded here.
            s_instance = null;
        }

        //----------------------------
        // 一個単位での読み込み/解放
        //---------------------------
        /// <returns><c>true</c>, if from resource was loaded, <c>false</c> otherwise.</returns>
        /// <param name="filePath">File path.</param>
        public bool LoadFromResource(string filePath)
        {
            //file path からファイル名のみを抜き取り、keyにする.
            //特定ディレクトリに同名なしの前提
            string key = Path.GetFileName(filePath);

            //ディクショナリが保持している場合 => 即座に返す
            if (m_Dic.ContainsKey(key))
            {
                // A cached key returns true without loading again, so "A/icon" and then "B/icon"
                // both map to key "icon", and the second call keeps the first object.
                return true;
            }

            //Resource.Load で 読み込み
            UnityEngine.Object obj = Resources.Load(filePath);

            // Resources.Load returns null when nothing exists at that path under a Resources
            // folder, and nothing is cached then.
            if (obj == null)
            {
               LibDebugLog.Log("Resources.Load  null  " + key);
                return false;
            }

            //型情報を取得し
            System.Type objType = obj.GetType();

            //登録ディクショナリに追加
            LibResourceData data = new LibResourceData(objType, obj,null,false);
            m_Dic.Add(key, data);

            return true;
        }

        /// <summary>
        /// ディクショナリに登録したらItemを Resoucesデータを消す
        /// </summary>
        /// <param name="filePath">File path.</param>
        public void UnLoadFromResource(string filePath)
        {

            //file path からファイル名のみを抜き取り、keyにする.
            //特定ディレクトリに同名なしの前提
            string key = Path.GetFileName(filePath);
            LibResourceData ret;
            
            //リソースが無い場合はスルー
            if (!m_Dic.TryGetValue(key, out ret))
            {
                // Unknown names are ignored, so a second unload of the same name does nothing.
                return;
            }

            // Only Resources-loaded entries go through Resources.UnloadAsset; bundle entries are
            // just removed from the cache.
            if(!ret.IsAssetBundle)
            {
                //ディレクトリロードならAll借りたほうを解放
                Resources.UnloadAsset(ret.ResObj);
            }
            else
            {
              
            }

            ret.ResObj = null;
            m_Dic.Remove(key);

        }

        //-------------------------------
        // フォルダ単位での読み込み
        //-------------------------------
        /// <summary>
        /// arg0 フォルダ名 Images/CMN_BG/GF/  など。Resorucesの直下は prefix不要
        /// ファイル名は KEYとするので、ファイル名の衝突をしない工夫はする
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        public bool LoadFolderFromResource(string folderName)
        {
            //Assets/Resources/以下を引数で指定し、ロードする
            //FolderName 例 "Images/CMN_BG/GF"
            UnityEngine.Object[] objs = Resources.LoadAll(folderName);

            // An empty result returns false. If objects load but every one is already cached, true
            // is still returned.
            if ((objs == null) || (objs.Length <= 0))
            {
                Debug.Log("[Resource] " + folderName + " folder couldn't load.");
                return false;
            }

            //ディクショナリーに追加
            foreach (var obj in objs)
            {
                //同じファイル名があった場合はスルー
                if (m_Dic.ContainsKey(obj.name))
                {
                    // Folder entries are keyed by obj.name, so a name already cached from any
                    // folder or bundle keeps its earlier entry.
                    continue;
                }

                //読み込んだデータを型情報とオブジェクトを取得
                System.Type objType = obj.GetType();

                //データに登録
                LibResourceData data = new LibResourceData(objType, obj,folderName,false);
                m_Dic.Add(obj.name, data);

            }

            return true;

        }

        /// <summary>
        /// フォルダ単位で、明示的にリソースを破棄
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        public void UnLoadFolderFromResource(string folderName)
        {
            // Keys are gathered first and removed in a second loop because removing from a
            // Dictionary while enumerating its Keys throws InvalidOperationException.
            List<string> keyList = new List<string>();

            //ディクショナリをまわしKeyを取得し
            foreach (var key in m_Dic.Keys)
            {
                LibResourceData data;
                //削除対象格納
                if (m_Dic.TryGetValue(key, out data)
                    && data.ResFolderName != null
                    && data.ResFolderName.Equals(folderName))
                {
                    keyList.Add(key);
                }
               
            }

            //KeyListから解放 +　Resourcesも解放
            foreach (var item in keyList)
            {
                LibResourceData ret;

                if (m_Dic.TryGetValue(item, out ret))
                {                  
                    if(!ret.IsAssetBundle)
                    {
                        //ディレクトリロードならAll借りたほうを解放
                        Resources.UnloadAsset(ret.ResObj);
                    }
                    else
                    {

                    }

                    ret.ResObj = null;
                    m_Dic.Remove(item);
                }          
            }
        }

        /// <summary>
        /// アセットバンドルで作られたを登録
        /// </summary>
        /// <returns><c>true</c>, if from asset bundle was added, <c>false</c> otherwise.</returns>
        /// <param name="obj">Object.</param>
        /// <param name="assetBundleName">Asset bundle name.</param>
        public bool AddResourceFromAssetBundle(Object obj, string assetBundleName)
        {
            // Null is rejected. A name that is already cached returns true without replacing the
            // entry.
            if(obj == null)
            {
                return false;
            }

            //ディクショナリー存在チェック
            if (m_Dic.ContainsKey(obj.name))
            {
                LibDebugLog.Log("[Resource] Add " + obj.name + " has already existed.");
                return true;
            }


            //読み込んだデータを型情報とオブジェクトを取得
            System.Type objType = obj.GetType();

            //データに登録
            LibResourceData data = new LibResourceData(objType, obj,assetBundleName, true);
            m_Dic.Add(obj.name, data);

            return true;
        }

        /// <summary>
        /// 名前(パス可)でアセットを探す。未登録なら Resources から読み込む。
        /// 同名の Texture2D と Sprite は要求された型で返す。無ければ null
        /// </summary>
        public void SearchAsset<T>(string name, out T asset) where T : UnityEngine.Object
        {
            // Only the file-name part is the key, e.g. "SE/se_click" looks up "se_click", while
            // the full name goes to LoadFromResource on a miss.
            string key = Path.GetFileName(name);
            LibResourceData data;
            if (!m_Dic.TryGetValue(key, out data) && LoadFromResource(name))
            {
                m_Dic.TryGetValue(key, out data);
            }

            // If both the lookup and the load failed, data is the default struct with a null
            // ResObj, so asset ends up null.
            UnityEngine.Object obj = data.ResObj;
            // A Texture2D requested as a Sprite becomes a new Sprite over the whole texture. For
            // example, a 256x128 texture gives Rect(0,0,256,128) with a centred pivot and
            // GameManager.BASE_SPRITE_PIXEL_TO_UNITS pixels per unit, while the cache keeps the
            // Texture2D.
            if (typeof(T) == typeof(Sprite) && obj is Texture2D)
            {
                Texture2D tex = (Texture2D)obj;
                obj = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), LibSprite.CENTER_PIVOT, GameManager.BASE_SPRITE_PIXEL_TO_UNITS);
            }
            asset = obj as T;
        }

        /// <summary>
        /// アセットバンドル名で削除
        /// </summary>
        /// <param name="assetBundleName">Asset bundle name.</param>
        public void UnLoadResourceFromAssetBundle(string assetBundleName)
        {
            // Bundle entries store the bundle name in ResFolderName, so the folder unload finds
            // them by that name.
            UnLoadFolderFromResource(assetBundleName);
        }


    }
}
