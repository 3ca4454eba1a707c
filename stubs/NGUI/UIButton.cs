// Stand-in for NGUI's UIButton: the game only keeps references to buttons of this kind.
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
