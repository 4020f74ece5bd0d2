/*
 * Holds one static ItemAttributeList that code can reach without an instance.
 */
namespace InventorySys
{
	using UnityEngine;
	using PathologicalGames;

    using LitJson;


	public class CreateAttributeDatabase : MonoBehaviour
	{
		public static ItemAttributeList asset;
	}

}
