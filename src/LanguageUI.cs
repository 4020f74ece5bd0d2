/*
 * Builds one button ("reel") for each row of the language table and lets the player pick a new
 * language. Each reel shows the row's "content" text and a sprite chosen by its "use" value.
 * Clicking a reel either shows a warning or switches from the list panel to a confirmation panel.
 * The steps field records which panel is showing, and Close uses it to step back one level.
 * Confirm saves the chosen "code" to the stored GameSetting and restarts the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageUI : MonoBehaviour {
    public GameObject panel_Box;
    public Transform ReelContainer;
    public GameObject prefab_Reel;
    public Sprite[] sprite_Reel;

    public GameObject panel_Check;
    public Text txt_Title;
    public Text txt_CLContent;

    List<Dictionary<string, string>> language;
    int selectIndex;
    byte steps;

    void Awake() {
        language = TableManager.ins().get_Language_System_List();
        for (int i = 0; i < language.Count; i++) {
            var reel = Instantiate(prefab_Reel, ReelContainer, false);
            reel.transform.Find("Text").GetComponent<Text>().text = language[i]["content"];
            // "use" is parsed as an index into sprite_Reel, so every value in the table must be
            // within the array; a row with "0" (not open) gets sprite_Reel[0].
            reel.GetComponent<Image>().sprite = sprite_Reel[int.Parse(language[i]["use"])];
            reel.SetActive(true);

            AddListener(reel.GetComponent<Button>(), i);
        }
    }

    void OnEnable() {
        // Each opening starts again from the list view (steps 1), scrolled back to the origin,
        // with the confirmation panel hidden.
        steps = 1;
        panel_Box.SetActive(true);
        ReelContainer.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        panel_Check.SetActive(false);
    }

    /// <summary>
    /// Passing i through a parameter gives each lambda its own copy; a lambda that captured the
    /// for-loop variable i directly would see its final value, language.Count, on every click.
    /// </summary>
    void AddListener(Button Btn, int Index) {
        Btn.onClick.AddListener(() => OnClick(Index));
    }

    void OnClick(int Index) {
        if (language[Index]["use"] == "0") {
            WarningUI.Ins().TextWarningMessage(WarningUI.WarningOption.Warn_NotOpenYet);
            return;
        }
        
        if (language[Index]["code"] == Localization.ins().LanguageSetting) {
            WarningUI.Ins().TextWarningMessage(Localization.ins().Get_Text("warn_yourlanguageis", language[Index]["content"]));
            return;
        }
        // steps 2 makes the next Close return to the list instead of hiding the whole object.
        steps = 2;
        selectIndex = Index;
        panel_Box.SetActive(false);
        panel_Check.SetActive(true);
        txt_Title.text = Localization.ins().Get_Text("changelanguage");
        txt_CLContent.text = Localization.ins().Get_Text("changelanguage_content", language[selectIndex]["content"]);
    }

    public void Confirm() {
        InGameSetting _SettingData = SaveDataSystem.LoadGame("GameSetting") as InGameSetting;
        // selectIndex is the row from the last click that reached the confirmation panel.
        _SettingData.Language = language[selectIndex]["code"];
        SaveDataSystem.SaveData(_SettingData, "GameSetting");

        OptionSetting.ins().RestartGame();
    }

    public void Close() {
        // Example: on the confirmation panel steps goes 2→1 and the list is shown again; on the
        // list it goes 1→0 and the object is hidden.
        steps--;
        switch (steps) {
            case (0):
                gameObject.SetActive(false);
                break;
            case (1):
                panel_Check.SetActive(false);
                panel_Box.SetActive(true);
                break;
        }
    }
}
