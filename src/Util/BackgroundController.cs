using UnityEngine;
using System.Collections.Generic;
 
namespace Util
{   
    /// <summary>
    /// Tiles copies of one sprite across the camera width and scrolls them by Offset times Rate,
    /// wrapping so the row never shows a gap.
    /// </summary>
    public class BackgroundController : MonoBehaviour
    {
        [Tooltip("背景Sprite")]
        public SpriteRenderer TargetSprite;
        public float Offset;
        [Tooltip("背景的移動速率(相對於Background.Speed)")]
        public float Rate;
        [Tooltip("背景物件的拼貼間隔(相對於背景Sprite的寬度)")]
        public float Frequency;
        [Tooltip("參考的Camera(用來取得Screen size)")]
        public Camera TargetCamera;

        private int _spriteCount;
        private List<SpriteRenderer> _spriteList;
        private float _screenWidth;
        private float _spriteWidth;
        private Vector3 _leftPoint;
        private Vector3 _rightPoint;
 
        void Start()
        {
            _spriteList = new List<SpriteRenderer>();
 
            _leftPoint = TargetCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
            _rightPoint = TargetCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
            _screenWidth = _rightPoint.x - _leftPoint.x;
            // Width in world units, scaled by the local x scale and divided by Frequency;
            // Frequency 2 halves the step so copies overlap by half a sprite.
            _spriteWidth = TargetSprite.sprite.bounds.max.x - TargetSprite.sprite.bounds.min.x;
            _spriteWidth *= TargetSprite.transform.localScale.x;
            _spriteWidth *= 1 / Frequency;
            // One extra copy covers the part scrolled off the left edge, e.g. a 10-unit screen
            // with 3-unit tiles needs ceil(3.33)+1 = 5 sprites.
            _spriteCount = Mathf.CeilToInt(_screenWidth / _spriteWidth) + 1;

            // The original sprite becomes tile 0, so the count of clones is one less than
            // _spriteCount.
            TargetSprite.transform.SetParent(transform, false);
            TargetSprite.transform.localPosition = Vector3.zero;
            TargetSprite.name = "bg_" + 0;
            _spriteList.Add(TargetSprite);
 
            for (int i = 0; i < _spriteCount - 1; i ++)
            {
                GameObject spriteObj = Instantiate(TargetSprite.gameObject) as GameObject;
                if (spriteObj == null)
                {
                    Debug.Log("SpriteRenderer Obj is null");
                    continue;
                }                
                SpriteRenderer sprite = spriteObj.GetComponent<SpriteRenderer>();
                sprite.transform.SetParent(transform, false);
                sprite.transform.position = TargetSprite.transform.position + new Vector3((i + 1) * _spriteWidth, 0, 0);
                sprite.name = "bg_" + (i + 1);
                _spriteList.Add(sprite);
            }
        }
 
        void LateUpdate()
        {
            // C# remainder keeps the sign of the dividend, so negative offsets are shifted into 0
            // to _spriteWidth for leftward motion too.
            float offsetValue = Offset * Rate % _spriteWidth;
            if(offsetValue < 0) offsetValue += _spriteWidth;
            for (int i = 0; i < _spriteList.Count; i++)
            {
                SpriteRenderer sprite = _spriteList[i];
                Vector3 pos = sprite.transform.localPosition;
                // Positions are recomputed from scratch each frame, so tiles never drift; tile i's
                // centre starts half a width right of the screen's left edge.
                pos.x = _leftPoint.x + _spriteWidth / 2 + i * _spriteWidth - offsetValue;
                sprite.transform.localPosition = pos;
            }
        }
    }
}
