// Stand-in for NGUI's UILabel (no rendering): a component that the game only declares so far.
using UnityEngine;

public class UILabel : MonoBehaviour
{
}
