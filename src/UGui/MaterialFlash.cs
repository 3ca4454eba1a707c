/*
 * Plays a timed flash on a renderer. It applies a cloned material, sets its colour to FlashColor,
 * and drives its _TextureFade float along Curve for Duration seconds. Afterwards it restores the
 * float's starting value. Start must run before Run, because Run does nothing without the cloned
 * material. ExecuteInEditMode makes Start run in the editor as well.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ZalviMex;

namespace UGui
{
    [ExecuteInEditMode]
    public class MaterialFlash : MonoBehaviour
    {
        #region - New Version -

        public Renderer MyRenderer;
        public AnimationCurve Curve;
        public Color FlashColor;
        public float Duration;
        protected Coroutine FlashCoroutine;
        public Material MeshMaterial { get; protected set; }

        public Material MeshMaterialPrefab;

        protected float DefaultValue;

        public static string strMatFade = "_TextureFade";
        public static string strMatColor = "_Color";

        void Start()
        {
            if (MeshMaterialPrefab != null)
                MeshMaterial = new Material(MeshMaterialPrefab);
            if (MyRenderer != null)
                MyRenderer.material = MeshMaterial;

            if (MeshMaterial != null)
                DefaultValue = MeshMaterial.GetFloat(strMatFade);
        }

        public void Run()
        {
            // Stops a running flash before starting a new one. Back-to-back calls restart the
            // curve instead of stacking.
            if (FlashCoroutine != null)
                StopCoroutine(FlashCoroutine);

            if (MyRenderer == null || MeshMaterial == null)
                return;

            MeshMaterial.SetColor(strMatColor, FlashColor);

            FlashCoroutine = StartCoroutine(ProcessFlash());
        }

        private IEnumerator ProcessFlash()
        {
            // Real time since startup is unaffected by Time.timeScale, so the flash still plays
            // while the game is paused.
            float startTime = Time.realtimeSinceStartup;

            float elapsedSec = Time.realtimeSinceStartup - startTime;

            //1.顯色
            while (elapsedSec < Duration)
            {
                float timeSacle = elapsedSec / Duration;
                // Samples the curve at normalised time t = elapsed / Duration and clamps it to [0,
                // 1]. At half of a 0.4 s duration, t is 0.5. A Duration of 0 or less skips the
                // loop and restores the value at once.
                float value = Mathf.Clamp(Curve.Evaluate(timeSacle), 0, 1);

                MyRenderer.material.SetFloat(strMatFade, value);

                yield return new WaitForEndOfFrame();

                elapsedSec = Time.realtimeSinceStartup - startTime;
            }

            MyRenderer.material.SetFloat(strMatFade, DefaultValue);
        }

        #endregion
    }
}
