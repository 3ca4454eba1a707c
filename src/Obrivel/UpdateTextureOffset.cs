/*
 * Scrolls the _MainTex offset of the object's renderer material on a fixed-step timer. Each step
 * maps the fractional part of Time.time × DeltaSpeed onto a sweep from 1 to -1, or from -1 to 1
 * when Inverse is set, on the enabled axes.
 */
using UnityEngine;

namespace Obrivel
{
    public class UpdateTextureOffset : MonoBehaviour {
        public float DeltaSpeed = 1;
        public bool offsetX;
        public bool offsetY;
        public bool Inverse;

        string TextName = "_MainTex";
        Renderer MyRenderer;
        Vector2 newOffset;

        // Use this for initialization
        void Start () 
        {
            MyRenderer = GetComponent<Renderer>();
            newOffset = Vector2.zero;
        }
	
        // Update is called once per frame
        void FixedUpdate () 
        {
            if (MyRenderer == null)
                return;

            float offset = Time.time * DeltaSpeed;
            // For example, Time.time 2.25 with speed 1 gives 0.25, so x becomes Lerp(1, -1, 0.25)
            // = 0.5. A disabled axis keeps its last value, which starts at 0.
            offset %= 1;
            
		    if (offsetX)
            {
                if (Inverse)
                    newOffset.x = Mathf.Lerp(-1, 1, offset);
                else
                    newOffset.x = Mathf.Lerp(1, -1, offset);
            }
		    if (offsetY)
            {
                if (Inverse)
                    newOffset.y = Mathf.Lerp(-1, 1, offset);
                else
                    newOffset.y = Mathf.Lerp(1, -1, offset);
            }
		    // Renderer.material returns this renderer's own material instance, so other objects
		    // sharing the asset don't scroll.
		    MyRenderer.material.SetTextureOffset (TextName, newOffset);
	    }
    }
}
