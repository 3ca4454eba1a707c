using UnityEngine;

namespace UGui
{
    /// <summary>
    /// Icon of one item of a GeneralIconListUI grid, with its selected and focused marks.
    /// </summary>
    public class GeneralIcon : BaseChildComponent
    {
        public bool Selected { get; set; }

        public bool Focus { get; set; }

        /// <summary>
        /// Shows inData on the icon.
        /// </summary>
        public void Refresh(object inData)
        {
            SetData(inData);
        }

        /// <summary>
        /// Data as a T, or T's default when Data holds something else.
        /// </summary>
        public T GetData<T>()
        {
            return Data is T ? (T)Data : default(T);
        }

        /// <summary>
        /// Sorts the icon's particle effects above the canvas of the panel that shows it.
        /// </summary>
        public void ReSort(Canvas inPanelCanvas)
        {
            CanvasControl.ParticleRendererResort(gameObject, inPanelCanvas);
        }
    }
}
