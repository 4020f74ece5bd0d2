 /*
  * Selects which main interface panel is shown; None falls between Mission and PVT.
  */
 using UnityEngine;
 
 /// <summary>
 /// 介面的類型
 /// </summary>
 public enum PanelUI
{
	Town,
	Actor,
	Equip,
	Map,
	PVP,
	Mail,
	Social,
	Setting,
	Shop,
	Mission,
	None,
	PVT
}
