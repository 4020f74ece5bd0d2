/*
 * Spawns AttributeLabel objects from PoolManager pools under one detail panel and passes each
 * request to the matching label method. Init must supply the label prefab and the parent before
 * any display call. Most calls use the "Attribute" pool, but AnimAttribute and one ResetAttrPool
 * overload take a pool name. The ResetAttrPool overloads clear a display by despawning every label
 * in the chosen pool.
 */
using UnityEngine;
using LitJson;

public class AttributeManager : IGameSystemMono
{
	GameObject prefAttributeLabel;
	Transform panel_Detail;

	public void Init (GameObject _prefAttributeLabe, Transform _panel_Detail)
	{
		prefAttributeLabel = _prefAttributeLabe;
		panel_Detail = _panel_Detail;
	}

	public void DisplayAttribute (string attr, AttributeType attrType, short siblingIndex = -1)
	{
		// Non-TYPE values that parse to zero once any % is removed get no label, so "0%" is
		// skipped; non-numeric text throws FormatException.
		if (attrType != AttributeType.TYPE && float.Parse (attr.Replace ("%", string.Empty)) == 0) {
			return;
		}

		AttributeLabel attributeLable = PathologicalGames.PoolManager.Pools ["Attribute"].Spawn (prefAttributeLabel, panel_Detail).GetComponent<AttributeLabel> ();
		attributeLable.DisplayLabel_Tip (attr, attrType, siblingIndex);

	}

	public void DisplayAttribute (AttributeType type, object value, float? fvalue = null, short siblingIndex = -1)
	{
		// value.ToString() goes through the same parse, so a boxed 0 or "0%" is skipped for
		// non-TYPE attributes.
		if (type != AttributeType.TYPE && float.Parse (value.ToString ().Replace ("%", string.Empty)) == 0) {
			return;
		}

		AttributeLabel attributeLable = PathologicalGames.PoolManager.Pools ["Attribute"].Spawn (prefAttributeLabel, panel_Detail).GetComponent<AttributeLabel> ();
		attributeLable.DisplayLabel_Tip (type, value, fvalue, siblingIndex);
	}


	/// <summary>
	/// Animates the attribute.
	/// </summary>
	/// <param name="attr">Attr.</param>
	/// <param name="value">Value.</param>
	/// <param name="attrType">Attr type.</param>
	/// <param name="attribute">Attribute.</param>
	/// <param name="siblingIndex">Sibling index.</param>
	public void AnimAttribute (string attr, string value, AttributeType attrType, string attribute = "Attribute", byte? siblingIndex = null)
	{
		// Only the exact string "0" is skipped here; "0%" or "0.0" still spawn a label.
		if (attr == "0") {
			return;
		}

		AttributeLabel attributeLable = PathologicalGames.PoolManager.Pools [attribute].Spawn (prefAttributeLabel, panel_Detail).GetComponent<AttributeLabel> ();
		attributeLable.DisplayLabel_Lv (attr, value, attrType, siblingIndex);

		// Sets z of the anchored position to 0 and keeps x and y.
		attributeLable.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (attributeLable.GetComponent<RectTransform> ().anchoredPosition3D.x, attributeLable.GetComponent<RectTransform> ().anchoredPosition3D.y, 0);
	}

	public void DisplayAttributeLabel (string attr, string value)
	{
		AttributeLabel attributeLable = PathologicalGames.PoolManager.Pools ["Attribute"].Spawn (prefAttributeLabel, panel_Detail).GetComponent<AttributeLabel> ();
		attributeLable.DisplayLabel (attr, value);
	}

	public void DisplyEquipSkill (Sprite skillIconSpirt)
	{
		AttributeLabel attributeLable = PathologicalGames.PoolManager.Pools ["Attribute"].Spawn (prefAttributeLabel, panel_Detail).GetComponent<AttributeLabel> ();
		attributeLable.DisplaySkill (skillIconSpirt);
	}

	//占位用
	public void DisplayAttribute ()
	{
		// The spawned label is left unfilled; it only takes up a slot in the panel layout.
		AttributeLabel attributeLable = PathologicalGames.PoolManager.Pools ["Attribute"].Spawn (prefAttributeLabel, panel_Detail).GetComponent<AttributeLabel> ();
	}

	public void ResetAttrPool ()
	{
		// Despawns every label from the "Attribute" pool, including those spawned under other
		// parents.
		PathologicalGames.PoolManager.Pools ["Attribute"].DespawnAll ();
	}

	public void ResetAttrPool (string attr)
	{
		PathologicalGames.PoolManager.Pools [attr].DespawnAll ();
	}

	public override void StartSystem ()
	{
	}

	public override void DestorySystem ()
	{
		
	}
}
