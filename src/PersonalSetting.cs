/*
 * Drives the personal settings panel. Awake matches each child of panel_Container named "btn_"
 * plus a ButtonType name, stores its Button and wires its click to OnClick. It then seeds the
 * on/off state of six toggles from OptionSetting and draws their sprites. OnClick flips a toggle
 * and pushes the new value back to OptionSetting or its audio settings, starts a Facebook or
 * Google bind, opens a sub-panel, or shows a WarningUI box whose confirm event runs GoToNovice,
 * LogOut or SureChange. Renaming runs in three steps: Rename checks the input and asks for
 * confirmation, SureChange sends the name through UserProtocol, and RenameSuccess applies it
 * locally. In img_OpenClose, index 0 is the off sprite and index 1 is the on sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 個人設定界面
/// </summary>
public class PersonalSetting : MonoBehaviour {
    /*Pointer title*/
    public Text txt_SelfCode;

    /*設定容器*/
    public Transform panel_Container;

    /*所有功能按鍵的容器，在awake時自動取得，並建立起Script的按鍵實體與Event的連結*/
    Dictionary<ButtonType, Button> Btns = new Dictionary<ButtonType, Button>();

    /*紀錄按鍵的開關狀態*/
    Dictionary<ButtonType, bool> isOpen = new Dictionary<ButtonType, bool>();

    //致謝->創意設計
    public GameObject panel_Credit;
    //用來跳出可以修改名稱的視窗
    public GameObject panel_Rename;
    //輸入新名稱
    public InputField ipt_NewName;
    //語言選單
    public GameObject panel_Language;

    //開關的圖片
    public Sprite[] img_OpenClose;

    /// <summary>
    /// Binding flags are copied from PlayerManager on each enable and set by ChangeOpenIDSwitch;
    /// while a flag is true, clicks on that account button do nothing.
    /// </summary>
    bool bindFB;
    bool bindGoogle;

    //#####################################
    void Awake() {
        //自身的天梯代碼
        txt_SelfCode.text = Localization.ins().Get_Text("selfcode") + " : " + PlayerManager.ins().FriendCode;

        //取出設定視窗內的按鍵，讓Class能夠抓取
        for (int i = 0; i < panel_Container.childCount; i++) {
            GameObject child = panel_Container.GetChild(i).gameObject;
            if (child.GetComponent<Button>() != null) {
                // Each button child is compared against every ButtonType name, and the first match
                // is taken. Children with no matching name are skipped, and two children named for
                // the same type would make Btns.Add throw.
                foreach (ButtonType type in System.Enum.GetValues(typeof(ButtonType))) {
                    if (child.name == "btn_" + type.ToString()) {
                        Btns.Add(type, child.GetComponent<Button>());
                        AddListener(type);
                        break;
                    }
                }
            }
        }

        // ChangeSwitch and OnClick index both Btns and isOpen by type, so each of these six types
        // needs a matching "btn_" child in the container.
        isOpen.Add(ButtonType.Music, OptionSetting.ins().MusicSwitch);
        isOpen.Add(ButtonType.SFX, OptionSetting.ins().SfxSwitch);
        isOpen.Add(ButtonType.Voice, OptionSetting.ins().VoiceSwitch);
        isOpen.Add(ButtonType.JellyEffect, OptionSetting.ins().JellyEffect);
        isOpen.Add(ButtonType.VibrateEffect, OptionSetting.ins().MobileVibrate);
        isOpen.Add(ButtonType.Barrage, OptionSetting.ins().BarrageSwitch);

        using (var it = isOpen.Keys.GetEnumerator()) {
            while (it.MoveNext()) {
                // isChange false keeps the stored value and only draws the matching sprite.
                ChangeSwitch(it.Current, false);
            }
        }
    }

    void OnEnable() {
        bindFB = PlayerManager.ins().BindFB;
        // Re-read on every enable, because the binding status can change while the panel is
        // hidden.
        Btns[ButtonType.Facebook].transform.GetComponent<Image>().sprite = img_OpenClose[bindFB ? 1 : 0];

        bindGoogle = PlayerManager.ins().BindGoogle;
        Btns[ButtonType.Google].transform.GetComponent<Image>().sprite = img_OpenClose[bindGoogle ? 1 : 0];
    }

    void AddListener(ButtonType Type) {
        Btns[Type].onClick.AddListener(() => OnClick(Type));
    }

    void OnClick(ButtonType Type) {
        switch (Type) {
            case ButtonType.Music:
            case ButtonType.SFX:
            case ButtonType.Voice:
                ChangeSwitch(Type, true);
                Btns[Type].transform.GetComponent<Image>().sprite = img_OpenClose[isOpen[Type] ? 1 : 0];
                SetAudioSwitch _SetAudio = OptionSetting.ins().setAudio;
                if (Type == ButtonType.Music) {
                    // Set applies the new audio state, and Save stores it.
                    _SetAudio.SetMusicSwitch(isOpen[Type]);
                    _SetAudio.SaveMusicSwitchSetting();
                } else if (Type == ButtonType.SFX) {
                    _SetAudio.SetSfxSwitch(isOpen[Type]);
                    _SetAudio.SaveSfxSwitchSetting();
                } else if (Type == ButtonType.Voice) {
                    _SetAudio.SetVoiceSwitch(isOpen[Type]);
                    _SetAudio.SaveVoiceSwitchSetting();
                }
                break;
            case ButtonType.JellyEffect:
            case ButtonType.VibrateEffect:
                ChangeSwitch(Type, true);
                if (Type == ButtonType.JellyEffect) {
                    OptionSetting.ins().JellyEffect = isOpen[Type];
                } else {
                    OptionSetting.ins().MobileVibrate = isOpen[Type];
                }
                break;
            case ButtonType.Barrage:
                ChangeSwitch(Type, true);
                OptionSetting.ins().BarrageSwitch = isOpen[Type];
                break;
            case ButtonType.Facebook:
                if (bindFB)
                    return;
                // The bind flag on openIdSetting is set before the login call starts.
                OptionSetting.ins().openIdSetting.bindFB = true;
                OptionSetting.ins().openIdSetting.FBLogin();
                break;
            case ButtonType.Google:
                if (bindGoogle)
                    return;
                OptionSetting.ins().openIdSetting.bindGoogle = true;
                OptionSetting.ins().openIdSetting.GoogleLogin();
                break;
            case ButtonType.ChangeName:
                panel_Rename.SetActive(true);
                break;
            case ButtonType.Language:
                panel_Language.SetActive(true);
                break;
            case ButtonType.Novice:
                WarningUI.Ins().BoxWarningMessage(Localization.ins().Get_Text("warn_go2novice"), WarningUI.ButtonsOption.OkCancel);
                // GoToNovice runs only if the player presses OK in the box.
                WarningUI.Ins().OnClickConfirm += GoToNovice;
                break;
            case ButtonType.Credit:
                panel_Credit.SetActive(true);
                break;
            case ButtonType.Privacy:
                OptionSetting.ins().LoadWeb.LoadWebUrl("privacy");
                break;
            case ButtonType.LogOut:
                WarningUI.Ins().BoxWarningMessage(Localization.ins().Get_Text("warn_accountlogout"), WarningUI.ButtonsOption.OkCancel);
                WarningUI.Ins().OnClickConfirm += LogOut;
                break;
        }
    }

    /// <summary>
    /// 更改開關的狀態
    /// isChange = true 會將目前開啟的狀態反相 = false 讀取當前狀態
    /// </summary>
    public void ChangeSwitch(ButtonType Type, bool isChange = true) {
        if (isChange) {
            isOpen[Type] = !isOpen[Type];
        }

        Btns[Type].transform.GetComponent<Image>().sprite = img_OpenClose[isOpen[Type] ? 1 : 0];
    }

    /// <summary>
    /// Unlike ChangeSwitch this never turns a button off. Any type other than Facebook is treated
    /// as Google, and the on sprite is always shown.
    /// </summary>
    public void ChangeOpenIDSwitch(ButtonType Type) {
        if (Type == ButtonType.Facebook) {
            bindFB = true;
        } else {
            bindGoogle = true;
        }
        Btns[Type].transform.GetComponent<Image>().sprite = img_OpenClose[1];
    }

    //輸入名稱後, 並且驗證名稱是否可以放行用
    public void Rename() {
        var name = ipt_NewName.text;
        // Spaces are removed only for the emptiness check. For example, "   " becomes "" and
        // triggers the warning, while "A B" is kept with its space.
        if (string.IsNullOrEmpty(name.Replace(" ", string.Empty))) {
            WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_PlzEnterNewName);
            return;
        }
        WarningUI.Ins().BoxWarningMessage(Localization.ins().Get_Text("warn_rusurerename", name), WarningUI.ButtonsOption.OkCancel);
        WarningUI.Ins().OnClickConfirm += SureChange;
    }

    void SureChange() {
        // The input field is read at confirm time, so the text it holds when OK is pressed is what
        // gets sent.
        UserProtocol.GetIns().changeCharacterName(ipt_NewName.text);
    }

    /// <summary>
    /// Uses the input field's current text as the new name and copies PlayerManager's name into the
    /// menu's label. It then clears the field for the next rename.
    /// </summary>
    public void RenameSuccess() {
        PlayerManager.ins().ChangeName(ipt_NewName.text);
        MenuUI.ins().panel_Actor.tx_CharName.text = PlayerManager.ins().CharName;
        ipt_NewName.text = null;
        panel_Rename.SetActive(false);
        WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_RenameSuccess);
    }

    public void CloseRenamePanel() {
        panel_Rename.SetActive(false);
    }

    void GoToNovice() {
        OptionSetting.ins().sceneTransition.LoadNoviceScene();
    }

    void LogOut() {
        OptionSetting.ins().openIdSetting.Logout();
        OptionSetting.ins().RestartGame();
    }

    public void ClosePanel() {
        // Setting is recorded as the opened panel before the menu switches to Town.
        MenuUI.ins().OpenedPanel = PanelUI.Setting;
        MenuUI.ins().OpenPanel(PanelUI.Town);
    }
}
