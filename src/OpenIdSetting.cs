/*
 * Drives the login screen by toggling the OpenId panel against the logout and start controls. When
 * the panel closes, two cover characters slide in from the screen edges with DOTween. When it
 * opens, they return to their saved anchors and fixed positions. Guest login goes through
 * ProtocolManager only when the terms box is ticked. Otherwise the privacy page opens and the box
 * is ticked a second later. Logout picks a branch from OptionSetting's LoginAccountType, sets it
 * to -1 and reopens the panel.
 */
using DG.Tweening;
using Heater.Facebook;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OpenIdSetting : MonoBehaviour
{
    [Header("Scenery")]
    public GameObject panel_Character;
    /// <summary>
    /// Taken as the first and second children of panel_Character, so child order matters.
    /// </summary>
    private RectTransform character_One;
    private RectTransform character_Two;
    /// <summary>
    /// Layout captured in Start and restored when the panel reopens.
    /// </summary>
    private Vector2 one_AnchorMin, one_AnchorMax, one_Pivot;
    private Vector2 two_AnchorMin, two_AnchorMax, two_Pivot;

    [Space(10)]
    public GameObject panel_OpenId;
    public HorizontalLayoutGroup panel_Service;
    public GameObject panel_Logout;
    public Text tx_loginId;
    public Image img_Agree;
    public GameObject btn_Start;
    /// <summary>
    /// Starts true, so guest login works without touching the box.
    /// </summary>
    private bool isAgreeService = true;


    /// <summary>
    /// Index 0 shows not agreed, index 1 agreed.
    /// </summary>
    public Sprite[] sprite_Agree;

    [HideInInspector]
    public ProtocolManager pm;

    private string mStatusText = "Ready.";

    private bool isFBLogin;


    private bool mWaitingForAuth;

    public bool bindFB;
    public bool bindGoogle;
    

    private void Start()
    {
        character_One = panel_Character.transform.GetChild(0).GetComponent<RectTransform>();
        character_Two = panel_Character.transform.GetChild(1).GetComponent<RectTransform>();
        one_AnchorMin = character_One.anchorMin;
        one_AnchorMax = character_One.anchorMax;
        one_Pivot = character_One.pivot;
        two_AnchorMin = character_Two.anchorMin;
        two_AnchorMax = character_Two.anchorMax;
        two_Pivot = character_Two.pivot;
    }

    


    /// <summary>
    /// on = true shows the login panel and hides logout and start; false reverses that and plays
    /// the slide-in.
    /// </summary>
    public void OpenIdPanel(bool on)
    {
        DisplayCoverCharacter(on);
        panel_OpenId.SetActive(on);
        StartCoroutine(OpenService(on));
        
        
        panel_Logout.SetActive(!on);
        btn_Start.SetActive(!on);
    }

    private void DisplayCoverCharacter(bool isOn)
    {
        // Character one is anchored at the bottom-left corner and starts one width to its left.
        // Character two is anchored at the bottom-right and starts one width to its right. Both
        // tween to zero over one second.
        if (!isOn) 
        {
            character_One.gameObject.SetActive(true);//角色一      
            character_One.anchorMax = Vector2.zero;
            character_One.anchorMin = Vector2.zero;
            character_One.pivot = Vector2.zero;
            character_One.anchoredPosition3D = new Vector3(-character_One.rect.width, 0);
            character_One.DOAnchorPos3D(Vector3.zero, 1, false);

            character_Two.gameObject.SetActive(true);
            character_Two.anchorMax = Vector2.right;
            character_Two.anchorMin = Vector2.right;
            character_Two.pivot = Vector2.right;
            character_Two.anchoredPosition3D = new Vector3(character_Two.rect.width, 0);
            character_Two.DOAnchorPos3D(Vector3.zero, 1, false);
        }
        else
        {
            // Pauses any running slide, then restores the Start layout with fixed offsets.
            character_One.DOPause();
            character_Two.DOPause();
            character_One.localScale = Vector3.one;
            character_Two.localScale = Vector3.one;
            character_One.anchorMin = one_AnchorMin;
            character_One.anchorMax = one_AnchorMax;
            character_One.pivot = one_Pivot;
            character_Two.anchorMin = two_AnchorMin;
            character_Two.anchorMax = two_AnchorMax;
            character_Two.pivot = two_Pivot;
            character_One.anchoredPosition3D = new Vector3(-500, 188);
            character_Two.anchoredPosition3D = new Vector3(500, 163);
        }

        // The characters stay visible in both cases.
        panel_Character.SetActive(true);
    }

    private IEnumerator OpenService(bool isActive)
    {
        // The layout group is switched off while its object toggles and back on one frame later,
        // so it lays out children after activation.
        panel_Service.enabled = false;
        panel_Service.gameObject.SetActive(isActive);
        yield return null;
        panel_Service.enabled = true;
    }

    public void GuestLogin()
    {
        if (isAgreeService)
        {
            DeviceData deviceData = new DeviceData();
            // Logs in with the device's id and password as a MACHINE_ID account.
            pm.Init(deviceData.LoginId(), deviceData.LoginPwd, AccountType.MACHINE_ID);
            
            tx_loginId.text = "Guest";
            // Records 0 so Logout takes the pm.Logout branch.
            OptionSetting.ins().LoginAccountType = 0;
        }
        else
        {
            StartCoroutine(OpenServiceAndAgree());
        }
    }

    public void FBLogin()
    {
       
    }

    void OnFBLoginComplete(FBUser user)
    {

    }

    void OnFBError(string e)
    {
        Debug.Log("error : " + e);
    }

    public void GoogleLogin()
    {

    }

    public void Logout()
    {
        switch (OptionSetting.ins().LoginAccountType)
        {
            case 0:
                pm.Logout();
                break;
            case 1:
                FBLogout();
                break;
            case 2:
                GoogleLogout();
                break;
        }
        
        // Set to -1 after any branch, including values the switch does not handle.
        OptionSetting.ins().LoginAccountType = -1;
        OpenIdPanel(true);
    }

    public void FBLogout()
    {
    }

    public void GoogleLogout()
    {
    }

    public void LoadMenu()
    {
        OptionSetting.ins().LoadMenu(false, BattleState.PVE);
    }

    public void ResetBind()
    {
        bindFB = false;
        bindGoogle = false;
    }

    /// <summary>
    /// Opens the "privacy" page through OptionSetting's web loader.
    /// </summary>
    public void OpenService()
    {
        OptionSetting.ins().LoadWeb.LoadWebUrl("privacy");
    }

    public void AgreeService()
    {
        AgreeService(!isAgreeService);
    }

    private IEnumerator OpenServiceAndAgree()
    {
        OpenService();
        // Ticks the agree box one second after the privacy page opens; the login itself is not
        // retried.
        yield return new WaitForSeconds(1);
        AgreeService(true);
    }

    private void AgreeService(bool TF)
    {
        isAgreeService = TF;
        if (isAgreeService)
            img_Agree.sprite = sprite_Agree[1];
        else
            img_Agree.sprite = sprite_Agree[0];
    }
}
