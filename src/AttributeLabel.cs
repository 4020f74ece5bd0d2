/*
 * Fills a pooled UI label with one attribute's icon, localized name and value, looked up by the
 * attribute enum's integer code in the attribute table. The tooltip calls show a fixed value, and
 * one of them can add a signed change in txt_Float. DisplayLabel_Lv enlarges the icon and text,
 * stores the raw change in addValue and fires the Animator's Play trigger; ShowUpdateValue later
 * appends that change in green. When txt_Value is not assigned, name and value share txt_Name as
 * rich text, and OnDisable sets the icon scale back to 1 and the name font size to 30.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using InventorySys;

public class AttributeLabel : MonoBehaviour
{
	public Image img_Icon;
	public Text txt_Name;
	public Text txt_Value;
	public Text txt_Float;
	/// <summary>
	/// Attribute table row for the current type, keyed by column name; reading "icon" or "name"
	/// throws KeyNotFoundException if the row lacks that column.
	/// </summary>
	Dictionary<string,string> contentCSV = new Dictionary<string,string> ();

	/// <summary>
	/// Change text saved by DisplayLabel_Lv for ShowUpdateValue; null until DisplayLabel_Lv has run
	/// on this label.
	/// </summary>
	string addValue;

	void OnDisable(){
		img_Icon.transform.localScale = new Vector3 (1, 1, 1);
		txt_Name.fontSize = 30;
	}

	/// <summary>
	/// Displays the label.
	/// </summary>
	/// <param name="attr">Attr.</param>
	/// <param name="attrType">Attribute type.</param>
	/// <param name="siblingIndex">Sibling index.</param>
	public void DisplayLabel_Tip (string attr, AttributeType attrType, short siblingIndex = -1)
	{
		// -1 keeps the label at its current place in the parent's child order.
		if (siblingIndex != -1) {
			gameObject.transform.SetSiblingIndex (siblingIndex);
		}

		gameObject.SetActive (true);
		contentCSV = TableManager.ins ().get_Attribute (((int)attrType).ToString ());

		img_Icon.sprite = SpriteManager.ins ().LoadAttributeIcon (contentCSV ["icon"]);
		string name = Localization.ins ().Get_Text (contentCSV ["name"]);

		// TYPE values are localization keys rather than numbers, so they are translated like the
		// name.
		if (attrType == AttributeType.TYPE) {
			attr = Localization.ins ().Get_Text (attr);
		}
		// A prefab with no separate value Text gets both lines in txt_Name: the name at size 27
		// and the value in white below it.
		if (txt_Value == null) {
			txt_Name.text = "<size=27>" + name + "</size>\n<color=white>" + attr + "</color>";
		} else {
			txt_Name.text = name;
			txt_Value.text = attr;
		}
	}

	public void DisplayLabel_Tip (AttributeType type, object value, float? fvalue = null, short siblingIndex = -1)
	{
		if (siblingIndex != -1) {
			transform.SetSiblingIndex (siblingIndex);
		}

		gameObject.SetActive (true);

		Dictionary<string, string> item = TableManager.ins ().get_Attribute (((int)type).ToString());

		img_Icon.sprite = SpriteManager.ins ().LoadAttributeIcon (item ["icon"]);
		txt_Name.text = Localization.ins ().Get_Text (item ["name"]);
		// Cleared first so that a change left from an earlier use of this pooled label does not
		// show when fvalue is null or zero.
		txt_Float.text = null;
		string format = string.Empty;
		// Example: PERCENT 0.25 with "#0%" shows 25%, and ATK_DEFENSE 0.125 with "#0.0%" shows
		// 12.5%.
		switch (type) {
		case AttributeType.PERCENT:
			format = "#0%";
			break;
		case AttributeType.ATK_DEFENSE:
		case AttributeType.FORCE_DEFENSE:
			format = "#0.0%";
			break;
		}
		switch (type) {
		case AttributeType.PERCENT:
		case AttributeType.FORCE_DEFENSE:
		case AttributeType.ATK_DEFENSE:
			// The cast needs value to be a boxed float; a boxed int or double throws
			// InvalidCastException here.
			txt_Value.text = ((float)value).ToString (format);
			if (fvalue != null && fvalue.Value != 0) {
				txt_Float.text = ((fvalue.Value < 0) ? "- " : "+ ") + Mathf.Abs (fvalue.Value).ToString(format);
			}
			break;
		case AttributeType.TYPE:
			txt_Value.text = Localization.ins ().Get_Text (value.ToString ());
			break;
		default:
			// Floors to two decimals and then drops the sign: -3.456 becomes Floor(-345.6)/100 =
			// -3.46 and shows as 3.46, while 3.456 shows as 3.45.
			txt_Value.text = Mathf.Abs(Mathf.Floor(System.Convert.ToSingle(value) * 100) / 100).ToString ();
			if (fvalue != null && fvalue.Value != 0) {
				// The sign becomes an explicit prefix and the size is floored the same way, so
				// -1.5 shows as "- 1.5".
				txt_Float.text = ((fvalue.Value < 0) ? "- " : "+ ") + Mathf.Abs (Mathf.Floor(fvalue.Value * 100) / 100);
			}
			break;
		}
	}


	/// <summary>
	/// Animates the display of the label.
	/// </summary>
	/// <param name="attr">Attr.</param>
	/// <param name="value">Value.</param>
	/// <param name="attrType">Attribute type.</param>
	/// <param name="siblingIndex">Sibling index.</param>
	public void DisplayLabel_Lv (string attr, string value, AttributeType attrType, byte? siblingIndex = null)
	{
		// Null leaves the sibling order unchanged.
		if (siblingIndex != null) {
			transform.SetSiblingIndex (System.Convert.ToInt32 (siblingIndex));
		}

		// Saved for ShowUpdateValue, which reads it later instead of taking a parameter.
		addValue = value;
		contentCSV = TableManager.ins ().get_Attribute (((int)attrType).ToString ());

		img_Icon.sprite = SpriteManager.ins ().LoadAttributeIcon (contentCSV ["icon"]);
		// Enlarged for the level display; OnDisable sets it back to 1.
		img_Icon.transform.localScale = new Vector3 (1.2f, 1.2f, 1);

		string name = Localization.ins ().Get_Text (contentCSV ["name"]);
		if (attrType == AttributeType.TYPE) {
			attr = Localization.ins ().Get_Text (attr);
		}
		if (txt_Value == null) {
			txt_Name.text = "<size=27>" + name + "</size>\n<color=white>" + attr + "</color>";
			txt_Name.fontSize = 40;
		} else {
			txt_Value.fontSize = 40;
			txt_Name.text = "<size=40>" + name + "</size>";
			txt_Value.text = attr;
		}

		// Needs an Animator on the same GameObject that has a "Play" trigger.
		GetComponent<Animator> ().SetTrigger ("Play");
	}

	//装备界面字段显示
	public void DisplayLabel (string attr, string value)
	{
		txt_Name.text = "<size=27>" + attr + "</size>\n<color=yellow>" + value + "</color>";
	}

	//显示技能界面
	public void DisplaySkill (Sprite skillIconSprite)
	{
		// A null sprite keeps whatever icon the label already shows.
		if (skillIconSprite != null) {
			img_Icon.sprite = skillIconSprite;
		}
	}

	/// <summary>
	/// 显示属性整数
	/// </summary>
	public void ShowUpdateValue ()
	{
		// addValue must be a number with an optional trailing %; a null or empty value throws.
		// Example: "-5%" sets isPercent, parses -5 and appends "-5%"; "0" gives "+0", because
		// Mathf.Sign(0) returns 1.
		string tempValue = addValue;
		bool isPercent = false;
		if (tempValue.Substring (tempValue.Length - 1, 1) == "%") {
			isPercent = true;
			tempValue = tempValue.Substring (0, tempValue.Length - 1);
		}

		string displayText = " <color=#00ff00ff> " + ((Mathf.Sign (float.Parse (tempValue)) == 1) ? "+" : "-")
		                     + Mathf.Abs (float.Parse (tempValue)) + ((!isPercent) ? string.Empty : "%")
		                     + " </color>";

		// Appends to the text the display call wrote, so a second call adds the change twice.
		if (txt_Value == null) {
			txt_Name.text += displayText;
		} else {
			txt_Value.text += displayText;
		}
	}
}
