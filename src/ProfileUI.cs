/*
 * Keeps one ProfileObject slot under the container for each entry in profiles. Existing children
 * are reused, new ones come from the prefab and surplus children are hidden. Index_Use decides
 * which slot is initialized as selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileUI : MonoBehaviour
{

    [SerializeField]
    public GameObject panel_Profile;
    public GameObject prefab_Profile;
    public Transform panel_ProfileContainer;

    [SerializeField]
    public List<int> profiles = new List<int>();
    public int Index_Use;

    private Color color_Select = new Color(0.16f, 1f, 0.6f);

    private void OnEnable()
    {
       
    }
    private void LoadSlot()
    {
        //プロフィールのデータの数分だけプロフィール選択UIを表示
        for (int i = 0; i < profiles.Count; i++)
        {
            ProfileObject po = GetSlot(i);
            // Init receives the slot index i, not the value stored in profiles[i].
            po.Init(i, i == Index_Use);
        }
        //余ったスロットは非表示
        for (int i = profiles.Count; i < panel_ProfileContainer.childCount; i++)
        {
            panel_ProfileContainer.GetChild(i).gameObject.SetActive(false);
        }
    }
    private ProfileObject GetSlot(int Index)
    {
        // LoadSlot requests indices in ascending order, so each newly instantiated child is
        // appended at exactly the requested index.
        if (Index < panel_ProfileContainer.childCount)
            return panel_ProfileContainer.GetChild(Index).GetComponent<ProfileObject>();
        GameObject g = Instantiate(prefab_Profile, panel_ProfileContainer, false);
        return g.GetComponent<ProfileObject>();
    }
}
