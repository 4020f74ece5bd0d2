/*
 * Fills the profile panel from PlayerManager.SelfInfo, reading wins from index 0, losses from
 * index 1 and the intro text from index 2. The loaded intro is cached so UpdateSelfIntro reacts
 * only when the field's text differs from it. ClosePanel hides the panel and, for friend or NPC
 * views, reloads the player's own character view.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 個人資料界面操作
/// </summary>
public class SelfInfoUI : MonoBehaviour {
    public Text tx_SelfCondition;
    public InputField ip_SelfIntro;

    string selfIntro;
    object[] selfInfoObj = new object[] { };

    /// <summary>
    /// 第一次開啟
    /// </summary>
    void Start() {
    }

    public void LoadInfo() {
        selfInfoObj = PlayerManager.ins().SelfInfo();
        tx_SelfCondition.text = "win : " + selfInfoObj[0].ToString() + " /n lose : " + selfInfoObj[1].ToString();
        ip_SelfIntro.text = selfInfoObj[2].ToString();
        selfIntro = ip_SelfIntro.text;
    }

    /// <summary>
    /// With npc true the array is not reloaded, so whatever selfInfoObj last held is shown again,
    /// and the cached intro is not updated.
    /// </summary>
    public void LoadInfo(int id, bool npc = false) {
        if (npc) {
        } else {
            selfInfoObj = PlayerManager.ins().SelfInfo();
        }
        tx_SelfCondition.text = "win : " + selfInfoObj[0].ToString() + " / lose : " + selfInfoObj[1].ToString();
        ip_SelfIntro.text = selfInfoObj[2].ToString();
    }

    public void UpdateSelfIntro() {
        // Example: if the intro was loaded as "hi" and is edited to "hello", the cache becomes
        // "hello" and one log line is written; the same text again does nothing.
        if (selfIntro != ip_SelfIntro.text) {
            selfIntro = ip_SelfIntro.text;
            Debug.Log("...Update to server ..." + ip_SelfIntro.text);
        }
    }

    public void ClosePanel() {
        // self only hides the panel; friend and npc also switch the menu back to the player's own
        // view.
        switch (MenuUI.ins().charUI) {
            case CharUI.self:
                gameObject.SetActive(false);
                break;
            case CharUI.friend:
                gameObject.SetActive(false);
                MenuUI.ins().LoadCharUI(CharUI.self);
                break;
            case CharUI.npc:
                gameObject.SetActive(false);
                MenuUI.ins().LoadCharUI(CharUI.self);
                break;
        }
    }
}
