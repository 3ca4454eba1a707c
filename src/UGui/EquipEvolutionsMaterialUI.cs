/*
 * Declares a MonoBehaviour in the UGui namespace with no members.
 */
using UnityEngine;
using ZalviMex;

namespace UGui
{
    public class EquipEvolutionsMaterialUI : MonoBehaviour
    {
    }
}
