/*
 * Reuses the win popup's widgets, buttons and result display for a lost match, changing only the
 * sound it plays on entry.
 */
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoseGamePopup : WinGamePopup
{
    public LoseGamePopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false)
                : base(id, prefabName, isFloat, isRepeatable) { }

    public override void PlaySounds()
    {
        MySoundManager.Instance.StopAllSFXs();
        MySoundManager.Instance.PlaySFX("Sounds/sfx_lose");
    }
}
