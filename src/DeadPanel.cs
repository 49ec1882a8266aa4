/*
 * Panel character with no behaviour beyond the shared panel base.
 */
using UnityEngine;

public class DeadPanel : PanelCharacterBase {   
}
