/*
 * Keeps a static name-to-texture pool that is filled by direct registration or by reserving a name
 * first and registering the texture afterwards. Removal works by name, by texture, or in bulk by
 * keeping only a list of names. Under PhoneResource and StreamingAssets, entries are only dropped
 * from the dictionary; elsewhere the texture objects are destroyed too. Clear, which
 * ScenarioEngine reaches through the destroy delegate, empties the whole pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScenarioEngine
{
/// <summary>
/// テクスチャ解放管理
/// </summary>
public class ResourcePoolManager
{
	/// <summary>
	/// A name waiting for the next RegistTexture(Texture) call; while it is set, SetReservName
	/// refuses new names.
	/// </summary>
	private static string reservName = null;
    private static Dictionary<string, Texture> dic = new Dictionary<string, Texture>();
    public static void Initialize()
    {
        // Empty pools are left alone; otherwise every texture is destroyed immediately, assets
        // included, except under the two locations whose textures are not released.
        if (dic == null)
        {
            return;
        }
        if (dic.Count > 0)
        {
            if (Setting.location == Setting.DataLocation.PhoneResource
            	|| Setting.location == Setting.DataLocation.StreamingAssets)
            {
                // 解放は行わない
            }
            else
            {
                foreach (var _dic in dic)
                {
                    GameObject.DestroyImmediate(_dic.Value, true);
                }
            }
            // The dictionary is emptied under every location, so GetTexture misses afterwards even
            // when the textures were kept alive.
            dic.Clear();
        }
    }
    
    // call from ScenarioEngine
    public static void Clear()
    {
        Initialize();
    }
    public static ScenarioEngine.OnDestroyDelegate GetScenarioEngineDestroyDelegate()
    {
        // Wraps Clear so that ScenarioEngine can empty the pool when it is destroyed.
        return (new ScenarioEngine.OnDestroyDelegate(Clear));
    }
    
    /// <summary>
    /// Destroys every pooled texture whose name is missing from list; a null or empty list destroys
    /// nothing.
    /// </summary>
    public static void Clear(string[] list)
    {
        Debugger.Log("ResourcePoolManager:Clear");
        if ((list == null) || (list.Length == 0))
        {
            return;
        }
        if ((dic == null) || (dic.Count == 0))
        {
            return;
        }

        // Works on a copy because _DestroyTexture removes entries from dic, which would break
        // enumeration of dic itself.
        Dictionary<string,Texture> clone = new Dictionary<string, Texture>(dic);
         foreach(var item in list)
        {
            if(clone.ContainsKey(item))
            {
                clone.Remove(item);
            }
        }

        if (clone.Count > 0)
        {
            foreach (var _clone in clone)
            {
                Debugger.Log ("ResourcePoolManager:Destroy : " + _clone.Key);
                _DestroyTexture(_clone.Key);
            }
        }
    }
    
    /// <summary>
    /// テクスチャをプールから取ってくる
    /// </summary>
    /// <param name="name">テクスチャ名</param>
    /// <returns>テクスチャ</returns>
    public static Texture GetTexture (string name)
    {
        if ((dic == null) || (dic.Count == 0))
        {
            return null;
        }
        // Returns null for an unknown name, so callers cannot tell an empty pool from a missing
        // entry.
        if (dic.ContainsKey(name))
        {
            return dic[name];
        }
        return null;
    }
    /// <summary>
    /// テクスチャをプールに登録する
    /// </summary>
    /// <param name="name">テクスチャ名</param>
    /// <param name="texture">テクスチャ</param>
    /// <returns>成功した場合true</returns>
    public static bool RegistTexture (string name, Texture texture)
    {
        if (dic == null)
        {
            dic = new Dictionary<string, Texture>();
        }
        // A duplicate name is rejected and the texture already stored stays in place.
        if (dic.ContainsKey(name))
        {
            return false;
        }
        dic.Add(name, texture);
        return true;
    }
    /// <summary>
    /// 先に指定した名前でテクスチャをプールに登録する
    /// </summary>
    /// <param name="texture">テクスチャ</param>
    /// <returns>成功した場合true</returns>
    public static bool RegistTexture (Texture texture)
    {
        if (string.IsNullOrEmpty(reservName))
        {
            return false;
        }
        // The reservation is cleared whether or not registration succeeded, so a duplicate name
        // consumes it.
        bool result = RegistTexture(reservName, texture);
        reservName = null;
        return result;
    }
    /// <summary>
    /// 登録名を指定する
    /// </summary>
    /// <param name="name">テクスチャ名</param>
    /// <returns></returns>
    public static bool SetReservName(string name)
    {
        if (!string.IsNullOrEmpty(reservName))
        {
            return false;
        }
        reservName = name;
        return true;
    }
    /// <summary>
    /// テクスチャを削除する
    /// </summary>
    /// <param name="name">テクスチャ名</param>
    /// <returns>成功したらtrue</returns>
    public static bool DestroyTexture(string name)
    {
        if (dic == null)
        {
            return false;
        }
        if (!dic.ContainsKey(name))
        {
            return false;
        }
        _DestroyTexture(name);
        return true;
    }
    /// <summary>
    /// テクスチャを削除する
    /// </summary>
    /// <param name="texture">テクスチャ</param>
    /// <returns>成功したらtrue</returns>
    public static bool DestroyTexture (Texture texture)
    {
        if (dic == null)
        {
            return false;
        }
        string name = null;
        // Scans every entry and keeps the last match, so a texture stored under two names removes
        // only one of them.
        foreach (var _dic in dic)
        {
            if (_dic.Value == texture)
            {
                name = _dic.Key;
            }
        }
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }
        _DestroyTexture(name);
        return true;
    }
    private static void _DestroyTexture (string name)
    {
        if (Setting.location == Setting.DataLocation.PhoneResource
            || Setting.location == Setting.DataLocation.StreamingAssets)
        {
            // 解放は行わない
        }
        else
        {
            // Destroy is deferred to the end of the frame, unlike the immediate destruction in
            // Initialize.
            GameObject.Destroy(dic[name]);
        }
        // The entry is removed in both branches, so the name can be registered again.
        dic.Remove(name);
    }
}
}
