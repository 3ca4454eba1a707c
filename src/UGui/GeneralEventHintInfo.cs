/*
 * Sets a hint icon's sprite by kind index, sizes it to that sprite and stores the given position
 * in EventObjectPos.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGui
{
    public class GeneralEventHintInfo : BaseChildComponent
    {
        public EnumIcon EventHintKindImage;
	
        public Vector3 EventObjectPos;
        public void RefreshGeneralEventHintInfo(int tmpEventHintKind, Vector3 pos)
        {
            UIHelper.SetEnum(EventHintKindImage, tmpEventHintKind);
            // This follows SetEnum so the size matches the new sprite.
            EventHintKindImage.MyImage.SetNativeSize();
            EventObjectPos = pos;
        }
    }
}
