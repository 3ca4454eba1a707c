/*
 * Gives UI images a Facebook picture request point. The default sprite is loaded from Resources
 * once, at construction. A player picture is applied only when a cached sprite exists.
 */
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// One picture request: an ID, a picture type defaulting to normal, and the image to fill.
    /// </summary>
    public class FacebookPictureRequestData
    {
        public string ID;
        public eFbPicType ItsType = eFbPicType.normal;
        public UnityEngine.UI.Image ItsImage;
    }
    public class FacebookSingleton : Singleton<FacebookSingleton>
    {
        protected Sprite SpritePlayerCache;
        protected Sprite DefaultSprte;
        protected FacebookSingleton()
        {
            DefaultSprte = Resources.Load<Sprite>(InfoSP.DefaultChokoPath);
        }

        /// <summary>
        /// Sets the image only when SpritePlayerCache is set; with no cache the image is left as it
        /// is.
        /// </summary>
        public void RequestPlayerPicture(UnityEngine.UI.Image inImage)
        {
            if (SpritePlayerCache != null)
            {
                if (inImage != null)
                {
                    inImage.sprite = SpritePlayerCache;
                }
                return;
            }
        }

        /// <summary>
        /// Applies the default sprite whatever the ID and type, provided both the image and the
        /// loaded sprite are present.
        /// </summary>
        public void RequestSetPicture(FacebookPictureRequestData inRequest)
        {
            if (inRequest.ItsImage != null && DefaultSprte != null)
            {
                inRequest.ItsImage.sprite = DefaultSprte;
            }
        }
    }
}
