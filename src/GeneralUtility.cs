/*
 * Provides static helpers for number rounding, sprite creation, mapping a world point into NGUI
 * camera space, finding a named child component, and keeping an NGUI grid at a wanted child count.
 * The grid helpers work together. PrepareGridChildren adds or deletes children through
 * AddGridChild and DelGridChild, and can reactivate the single child that DelGridChild hides
 * instead of destroying.
 */
using UnityEngine;
using UGui;

public class GeneralUtility : MonoBehaviour
{
    public static float LimitFloat(float f, int d)
    {
        float s = Mathf.Pow(10, d);
        // Rounds to d decimal places: f 3.14159 with d 2 gives Round(314.159) / 100 = 3.14.
        // Mathf.Round sends exact halves to the even neighbour.
        f = Mathf.Round(f * s) / s;
        return f;
    }

    public static Sprite CreateSprite(Texture2D _tex, Vector2 _offV2 = new Vector2())
    {
        Sprite _sprite = null;
        if (_tex)
        {
            Rect rect = new Rect(0, 0, _tex.width, _tex.height);
            // The offset is only tested against zero. Zero gives a centred pivot, and any other
            // value gives a top-right pivot (1, 1). A null texture gives null.
            if (_offV2 == Vector2.zero)
                _sprite = Sprite.Create(_tex, rect, new Vector2(0.5f, 0.5f));
            else
                _sprite = Sprite.Create(_tex, rect, new Vector2(1, 1));
        }
        else
            _sprite = null;

        return _sprite;
    }

    public static Vector3 WorldToNGUIPoint(Transform _trans)
    {
        // Projects the world position to the screen with the main camera, then back into world
        // space through the NGUI camera, or the main camera when none is current. z is forced to
        // 1.
        Vector3 v = Camera.main.WorldToScreenPoint(_trans.position), v2, v3;
        Camera c = UICamera.currentCamera ? UICamera.currentCamera : Camera.main;
        v2 = c.ScreenToWorldPoint(v);
        v3 = new Vector3(v2.x, v2.y, 1);

        return v3;
    }

    /// <summary>
    /// 取得子物件上的某腳本
    /// </summary>
    /// <typeparam name="T">腳本的型態</typeparam>
    /// <param name="_parent">父物件</param>
    /// <param name="_name">在父物件中搜索的子物件名稱</param>
    /// <returns>返回掛載在子物件上所指定腳本的實例</returns>
    public static T GetTypeInChildren<T>(Transform _parent, string _name)
    {
        T _type;
        _type = default(T);
        T[] _t = _parent.GetComponentsInChildren<T>();

        foreach (T _tr in _t)
        {
            // A Unity object's ToString is "Name (Type)", so the text before the last " (" is the
            // object name. Text without " (" makes Substring throw. When no child matches,
            // default(T) is returned.
            string str = _tr.ToString();
            str = str.Substring(0, str.LastIndexOf(" ("));
            if (str.Equals(_name))
            {
                _type = _tr;
                break;
            }
        }
        return _type;
    }

    /// <summary>
    /// 使用NGUI Grid 設定子物件的數量
    /// </summary>
    /// <param name="_childCount">想顯示的數量</param>
    /// <param name="_targetGrid">targetGrid</param>
    /// <param name="_obj">想顯示的物件</param>
    public static void PrepareGridChildren(int _childCount, UIGrid _targetGrid, GameObject _obj)
    {
        // A positive difference adds copies of _obj, and a negative one deletes children from
        // index 0.
        int _add = _childCount - _targetGrid.GetChildList().Count;

        if (_add > 0)
        {
            for (int i = 0; i < _add; i++)
            {
                AddGridChild(_targetGrid, _obj);
            }
        }
        else if (_add < 0)
        {
            _add = Mathf.Abs(_add);
            for (int i = 0; i < _add; i++)
            {
                DelGridChild(_targetGrid, 0);
            }
        }
        else if (_targetGrid.GetChildList().Count > 0)
        {
            // When the counts already match, the first child is reactivated, because DelGridChild
            // hides the last child instead of destroying it.
            _targetGrid.GetChildList()[0].gameObject.SetActive(true);
        }
    }

    public static GameObject AddGridChild(UIGrid _grid, GameObject _obj)
    {
        GameObject newObj = NGUITools.AddChild(_grid.gameObject, _obj);
        // Copies the source's local scale onto the new child, then repositions the grid so the
        // layout includes it.
        newObj.transform.localScale = _obj.transform.localScale;
        _grid.Reposition();
        return newObj;
    }

    public static void DelGridChild(UIGrid _grid, int _idx)
    {
        Transform[] c = _grid.GetChildList().ToArray();
        GameObject del = c[_idx].gameObject;

        // With one child left, it is only deactivated, so the grid keeps an object to reuse.
        if (c.Length == 1)
            del.SetActive(false);
        else
            NGUITools.Destroy(del);

        _grid.Reposition();
    }

    /// <summary>
    /// 取得對應名子的GameObject
    /// 因為部分button或是node在prefab本身佔一個gameobject層級，
    /// 但它的child object相對 transform值為 0,0,0，實際位置會等於parent，
    /// 而確實的平面(或指定)視覺是child，取得當下位置(transform) 會 == 0,0,0
    /// </summary>
    /// <param name="targetObj"></param>
    /// <param name="childName"></param>
    /// <returns></returns>
    public static GameObject FindGameObjectChild(GameObject targetObj, string childName)
    {
        GameObject sourceObj = null;
        // Searches by name or path under the transform. A miss logs a warning and returns null.
        Transform tempTransform = targetObj.transform.FindChild(childName);
        if (tempTransform != null)
        {
            sourceObj = tempTransform.gameObject;
        }
        else
        {
            ManagerInfo.BuhoLog("GeneralUtility", "No matched object 「" + childName + "」 in the children.", ManagerInfo.LogType.Warning);
        }
        return sourceObj;
    }
}
