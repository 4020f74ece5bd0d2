/*
 * When enabled, titles the popup with the player's current rank name and shows the closed icon of
 * that rank's chest. The chest is found by following the rank table's chest_id into the chest
 * reward table. Receive asks the server for the rank-upgrade reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankChestRewardUI : MonoBehaviour {

	public Text txt_Title;
	public Image img_Chest;


	private void OnEnable() {
		txt_Title.text = Localization.ins().Get_Text("rankchestreward", Localization.ins().Get_Text("name_rank_" + PlayerManager.ins().UserRankId));
		string id_Chest = TableManager.ins().get_Rank_Data(PlayerManager.ins().UserRankId.ToString())["chest_id"];
		string icon_id_close = TableManager.ins().get_Chest_Reward(id_Chest)["icon_id_close"];
		img_Chest.sprite = SpriteManager.ins().LoadChestPackage(icon_id_close, 1, SpriteManager.ChestState.Close);
	}

	public void Receive() {
		RankGameProtocol.GetIns().getRankUpgradeReward();
	}
}
