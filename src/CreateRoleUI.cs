using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The create-role panel a new account gets (AssetLoader.LoadCreateRolePanel): the fighters
/// (AssetLoader.actors, named after their body id) on the role selector, the name field and the
/// confirm button. The fighter turned to the front is the one created. The server's answer comes
/// back as a user-info reply; the panel closes once the account has a character.
/// </summary>
public class CreateRoleUI : MonoBehaviour
{
    public RoleSelector roleSelector;
    public InputField ipt_Name;

    public void CreateRole()
    {
        GameObject[] actors = AssetLoader.ins().actors;
        // The selector turns by equal steps, one fighter per step.
        int index = Mathf.RoundToInt(roleSelector.transform.localEulerAngles.y / (360f / actors.Length)) % actors.Length;
        string roleId = TableManager.ins().get_Character_All().First(t => t["body_id"] == actors[index].name)["id"];
        UserProtocol.GetIns().createRole(ipt_Name.text, short.Parse(roleId));
    }

    private void Update()
    {
        if (PlayerManager.ins().CharLevel > 0)
        {
            gameObject.SetActive(false);
        }
    }
}
