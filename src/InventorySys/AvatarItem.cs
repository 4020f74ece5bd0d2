/*
 * Holds an avatar item, built from just a type and model id, from a server SFS object, or from
 * explicit field values. The server constructor reads the database id, owner, table id and
 * creation time from short keys. It then copies name, type, icon, model, user and description from
 * that id's avatar table row. If the table has no row for the id, those fields keep their
 * defaults.
 */
using UnityEngine;

namespace InventorySys
{
    [System.Serializable]
	public class AvatarItem:Item
	{
		public long lid;
		public string	 modelId;
		public string userId;
		public int iOwner = 0; //归属者 1：玩家
		public long lCreateDate = 0;

		public AvatarItem ()
		{
		}

		/// <summary>
		/// 初始化装饰或者身体
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="modelId">Model identifier.</param>
		public AvatarItem (ItemType type, string modelId)
		{
			this.type = type;
			this.modelId = modelId;
		}

		/// <summary>
		/// 初始化来自服务器
		/// </summary>
		/// <param name="resp"></param>
		public AvatarItem(Sfs2X.Entities.Data.ISFSObject resp){
			this.lid = resp.GetLong ("i");
			this.iOwner = resp.GetInt ("o");
			this.id = resp.GetUtfString ("t");
			this.lCreateDate = resp.GetLong ("c");
			isNew = false;

			System.DateTime dt = Util.ConvertToDateTime(this.lCreateDate);

			var info = TableManager.ins ().get_Avatar_Data (this.id);
			if(info != null) {
				name = info ["name"];
				type = (ItemType)int.Parse(info ["type"]);
				equip = 0;
				iconId = info ["icon_id"];
				// Runs after type is parsed, because the icon lookup depends on the type.
				iconSprite = SpriteManager.ins ().LoadAvatarIcon (iconId, type);
				modelId = info ["model_id"];
				userId = info ["user"]; 
				this.info = info ["annotation"];
			}
		}

		public AvatarItem(long lid,string id, string name, ItemType type, int equip, string iconId, string modelId, string equipId,string info, int iOwner,long lCreateDate)
		{
			this.lid = lid;
			this.id = id;
			this.name = name;
			this.type = type;
			this.equip = equip;
			this.iconId = iconId;
			this.iconSprite = SpriteManager.ins ().LoadAvatarIcon (iconId,type);
			this.modelId = modelId;
			// The equipId argument is stored in userId.
			this.userId = equipId;
			this.info = info;
			this.iOwner = iOwner;
			this.lCreateDate = lCreateDate;
		}
	}
}
