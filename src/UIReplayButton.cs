/*
 * A CButton subtype that adds no members of its own.
 */
using EvdeNex.CUIElements;
using UnityEngine;

public class UIReplayButton : CButton
{
}
