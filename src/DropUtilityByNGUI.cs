/*
 * Makes an NGUI drag item that also moves a linked world object (DropItemObj). Pressing starts a
 * repeating timer, and starting a drag stops it and records where both objects began. Each drag
 * step moves the item by the pointer delta only while its new local position stays inside a fixed
 * box. The same delta, scaled by GetChange, moves DropItemObj. On release the item tweens back to
 * its start point.
 */
using UnityEngine;
using DG.Tweening;

public class DropUtilityByNGUI : UIDragDropItem
{
    [SerializeField]
    private GameObject DropItemObj;

    private Transform UIRoot;
    private Camera Cam;
    private float TestNum = 0;
    [SerializeField]
    private int DropItemIndex; //0:x , 1:y , 2:z , 3:右
    private float _pressTime;
    private bool _IsDragging;
    private Vector3 _startPoint = Vector3.zero;
    private Vector3 _objPoint = Vector3.zero;
    private float _switchRange = 0.8f;//Value: 0~1
   
    void Awake()
    {
        // Looks up the object named "UI Root" by name. GetChange reads its scale later, so the
        // scene must contain that object before any drag moves.
        UIRoot = GameObject.Find("UI Root").GetComponent<Transform>();
    }

    protected override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
        if (isPressed)
        {
            _IsDragging = false;
            _pressTime = 0;
            // Calls SumPressTime every 0.1 s until release, until a drag starts, or until the
            // summed time passes 1.
            InvokeRepeating("SumPressTime", 0f, 0.1f);
            
        }
        else
        {
            CancelInvoke("SumPressTime");
            if (_IsDragging)
                return;
        }
        
    }

    private void SumPressTime()
    {
        // Each call adds the current frame's delta rather than the 0.1 s interval.
        _pressTime += Time.deltaTime;
        if (_pressTime > 1.0f)
            CancelInvoke("SumPressTime");
    }

    protected override void OnDragDropStart()
    {
        _IsDragging = true;
        if (DropItemObj != null)
        {
            // The base drag start runs only when a linked object exists. Without one, only
            // _startPoint is recorded.
            base.OnDragDropStart();
            _objPoint = DropItemObj.transform.position;
            CancelInvoke("SumPressTime");
        }
        _startPoint = transform.position;
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        // Tests the position the item would reach before moving it. A delta that would leave the
        // box x in [-219, 223], y in [-184, 8] is dropped whole, not clamped.
        Vector3 localpos = mTrans.localPosition + (Vector3)delta;
        if (localpos.y > 8)//座標修正(上)
            return;

        if (localpos.y < -184)//座標修正(下)
        {            
            return;
        }

        if (localpos.x > 223)//座標修正(右)
        {
            return;
        }

        if (localpos.x < -219)//座標修正(左)
        {
            return;
        }
        mTrans.localPosition += (Vector3)delta;
        ///改變目前位置 偏差*Scale (UI位移) 
        DropItemObj.transform.localPosition += GetChange((Vector3)delta);
    }


    protected override void OnDragDropRelease(GameObject surface)
    {
        float x = 0;
        float y = 0;
        float z = 0;
        // Every case leaves x, y and z at 0.
        switch (DropItemIndex)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
        }

        // Tweens the item back to where the drag began over 0.2 s. DropItemObj returns only when
        // all three values exceed _switchRange.
        transform.DOMove(_startPoint, 0.2f);
        if (x > _switchRange && y > _switchRange && z > _switchRange)
            ItemObjBack();
    }

    private void ItemObjBack()
    {
        DropItemObj.transform.DOMove(_objPoint,0.2f);
    }

    private Vector3 GetChange(Vector3 aPoint)
    {
        if (Cam == null)
            Cam = Camera.main;
        // Caches the factor while it is nonzero. For example, root scale 0.0026 and orthographic
        // size 5 give 0.013, so a UI delta of (10, 0) becomes (0.13, 0, 0); z is always 0.
        if (TestNum == 0)
            TestNum = UIRoot.transform.localScale.x * Cam.orthographicSize;
        return new Vector3(aPoint.x * (TestNum), aPoint.y * (TestNum));
    }
}
