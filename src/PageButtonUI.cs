/*
 * Empty component; its constructor and body do nothing.
 */
using UnityEngine;

public class PageButtonUI : MonoBehaviour
{
    public PageButtonUI()
    { }
}
