/*
 * Renames the object of the stored Transform field to a fixed text.
 */
using UnityEngine;

public class Texxx {

	void DD () {

        s.name = "pp";
	}
	
	Transform s;
}
