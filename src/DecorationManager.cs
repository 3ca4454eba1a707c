/*
 * Loads the player's decoration sprites into UI images, one image per decoration type. Awake calls
 * Reset. For each type below TypeCount, Reset takes the id from the player's save (or from
 * DefaultPartIds), looks up its data and passes it to Show. Show picks the target image by the
 * decoration's type and requests its sprite asynchronously. Reset can be called again to reapply
 * the current save.
 */
using UGui;
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class DecorationManager : MonoBehaviour
{
    /// <summary>
    /// Bounds the Reset loop; DefaultPartIds and ImageDecorations are indexed by type id, so each
    /// needs at least this many entries.
    /// </summary>
    public const int TypeCount = 2;

    public List<Image> ImageDecorations;
    public List<int> DefaultPartIds;

    private void Awake()
    {
        Reset();
    }

    /// <summary>
    /// Reset Part GameObject.
    /// Can Execute Multi times.
    /// </summary>
    public void Reset()
    {
        for (var mDecorationTypeId = 0; mDecorationTypeId < TypeCount; mDecorationTypeId++)
        {
            int mDecorationId = PlayerDecorationId(mDecorationTypeId);
            
            baseDecoration mMesh = ManagerData.GameData.GetDecoration(mDecorationId);

            Show(mMesh);
        }
    }

    public int PlayerDecorationId(int inTypeId)
    {
        // Uses the default list when the save has no applied decorations; otherwise the saved id
        // at the same index is used.
        return ManagerSave.Player.ApplyDecorations == null || inTypeId >= TypeCount ? DefaultPartIds[inTypeId] : ManagerSave.Player.ApplyDecorations[inTypeId];
    }

    public void Show(baseDecoration inPart)
    {
        if (inPart == null)
        {
            return;
        }

        if (ImageDecorations == null)
        {
            Debug.Log("Show decroations failed: ImageDecorations is null.");
            return;
        }

        // The image is chosen by the decoration's Type cast to int, so ImageDecorations must be
        // ordered to match that enum.
        var mPartImage = ImageDecorations[(int)inPart.Type];

        ManagerBundle.GameBundle.GetSpriteAsyncNoDefault(inPart.PictureId, E_BundleKind.Base, mPartImage);
    }

    public void Show(int inDecorationId)
    {
        baseDecoration mPart = ManagerData.GameData.GetDecoration(inDecorationId);

        if (mPart == null)
        {
            return;
        }

        Show(mPart);
    }
}
