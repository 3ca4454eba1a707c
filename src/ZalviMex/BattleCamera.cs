using DG.Tweening;
using UnityEngine;

namespace ZalviMex
{
    /// <summary>
    /// The camera of the battle field. It follows the field the team fights on: PlayHorizontalMove
    /// slides it along x to the field's middle (FollowTarget, by default the middle point of the
    /// battle's FighterPositionData), which becomes its field position; PlayMovement moves it for a
    /// camera movement, Original bringing it back to that field position.
    /// </summary>
    public class BattleCamera : MonoBehaviour
    {
        /// <summary>The point the camera centres on; taken from the battle when not set.</summary>
        public Transform FollowTarget;

        /// <summary>The camera's x distance from the point it centres on.</summary>
        public float OffsetX = 0f;

        /// <summary>How long a movement back to the field position takes.</summary>
        public float MovementDuration = 0.3f;

        /// <summary>Where the camera stands for the current field.</summary>
        public Vector3 FieldPosition { get; protected set; }

        private Tweener MoveTween;

        void Awake()
        {
            FieldPosition = transform.position;
        }

        void OnDestroy()
        {
            KillTween();
            FollowTarget = null;
        }

        /// <summary>
        /// Slides the camera along x to the current field over inDuration seconds; 0 puts it there
        /// at once (a resumed battle starts on its field).
        /// </summary>
        public void PlayHorizontalMove(float inDuration)
        {
            Transform target = GetFollowTarget();
            if (target == null)
                return;

            Vector3 pos = transform.position;
            FieldPosition = new Vector3(target.position.x + OffsetX, pos.y, pos.z);
            MoveTo(FieldPosition, inDuration);
        }

        public void PlayMovement(eCameraMovementType inType)
        {
            switch (inType)
            {
                case eCameraMovementType.Original:
                    MoveTo(FieldPosition, MovementDuration);
                    break;
                case eCameraMovementType.None:
                default:
                    break;
            }
        }

        private void MoveTo(Vector3 inPosition, float inDuration)
        {
            KillTween();
            if (inDuration <= 0f)
            {
                transform.position = inPosition;
                return;
            }
            MoveTween = transform.DOMove(inPosition, inDuration).SetEase(Ease.OutQuad);
        }

        private void KillTween()
        {
            if (MoveTween != null)
            {
                MoveTween.Kill();
                MoveTween = null;
            }
        }

        private Transform GetFollowTarget()
        {
            if (FollowTarget != null)
                return FollowTarget;

            GameBattleMode battle = FindObjectOfType<GameBattleMode>();
            if (battle != null && battle.SpawnPositionInfo != null)
                return battle.SpawnPositionInfo.MiddlePosition;

            return null;
        }
    }
}
