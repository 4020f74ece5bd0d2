using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>The vote edition's menu parts (Resources "Prefabs/Game/SumoExUI/..."): a bar of the votes graph and the fight
        /// button under each opponent.</summary>
        static void RegisterSumoEx()
        {
            AssetRegistry.RegisterPrefab("Prefabs/Game/SumoExUI/slider_Votes", path => VotesSlider());
            AssetRegistry.RegisterPrefab("Prefabs/Game/SumoExUI/btn_Fight", path => FightButton());
        }

        /// <summary>A bar: the background, the "Fill Area" with its fill image (child 0) and the "txt_Votes" label.</summary>
        static GameObject VotesSlider()
        {
            var go = new GameObject("slider_Votes");
            Slider slider = go.AddComponent<Slider>();
            slider.interactable = false;
            Child<Image>(go, "Background");
            var fillArea = new GameObject("Fill Area");
            fillArea.transform.SetParent(go.transform, false);
            Child<Image>(fillArea, "Fill");
            Child<TextMeshProUGUI>(go, "txt_Votes");
            return go;
        }

        /// <summary>The fight button: its image and the opponent's declaration (child 0).</summary>
        static GameObject FightButton()
        {
            var go = new GameObject("btn_Fight");
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            Child<Text>(go, "Text");
            return go;
        }
    }
}
