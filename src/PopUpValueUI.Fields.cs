/*
 * Declares one private Color field on this partial popup class.
 */
using UnityEngine;

public partial class PopUpValueUI
{
    Color _color;
}
