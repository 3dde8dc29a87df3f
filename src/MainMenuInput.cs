/*
 * Reads menu input after each frame's Update: Cancel or xButton calls MenuControl.cancelPressed,
 * and while the policy panel shows, up/UTurn and down/xButton move its scrollbar by 0.1, clamped
 * to 0–1.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuInput : MonoBehaviour
{
    public Scrollbar _policyScroll;

    MenuControl mc;
    bool scrollPossible = true;

    // Use this for initialization
    void Start()
    {
        mc = GetComponent<MenuControl>();
        scrollPossible = true;
    }

    void LateUpdate()
    {
        if (mc == null)
        {
            mc = GetComponent<MenuControl>();
        }
        if (Input.GetButtonDown("Cancel") || Input.GetButtonDown("xButton"))
        {
            mc.cancelPressed();
        }
        // scrollPossible is set again when the stick is near centre and cleared by each scroll.
        if (Input.GetAxis("Vertical") > -0.1f && Input.GetAxis("Vertical") < 0.1f) { scrollPossible = true; }
        if (this.mc.isShowingPolicyPanel)
        {
            if (Input.GetKeyDown("up") || Input.GetButtonDown("UTurn")) { this._policyScroll.value = Mathf.Clamp(this._policyScroll.value + 0.1f, 0f, 1f); scrollPossible = false; }
            if (Input.GetKeyDown("down") || Input.GetButtonDown("xButton")) { this._policyScroll.value = Mathf.Clamp(this._policyScroll.value - 0.1f, 0f, 1f); scrollPossible = false; }
        }
    }
}
