/*
 * Builds a bare scene by hand: a main camera, a picker with four role children, and a RoleSelector
 * whose rotate area is a button. It then drives pointer down, a mouse move and pointer up through
 * ExecuteEvents. The checks are that the picker turns while the area is held and settles on a role
 * after release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EventTriggerListenerTest
{
    [Fact]
    public void HoldingAndReleasingTheRotateAreaTurnsThePickerToARole()
    {
        EngineLoop.Reset();
        new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
        GameObject picker = new GameObject("Picker");
        for (int i = 0; i < 4; i++) new GameObject("Role" + i).transform.SetParent(picker.transform);
        RoleSelector selector = picker.AddComponent<RoleSelector>();
        selector.btn_RotateArea = new GameObject("btn_RotateArea", typeof(Button)).GetComponent<Button>();
        // One step runs the selector's start-up before any pointer event reaches it.
        EngineLoop.Step();

        GameObject area = selector.btn_RotateArea.gameObject;
        PointerEventData pointer = new PointerEventData(null) { pointerPress = area };
        Input.mousePosition = new Vector3(600, 300, 0);
        ExecuteEvents.Execute(area, pointer, ExecuteEvents.pointerDownHandler);
        // The mouse moves 200 pixels left after the press, so the run that follows turns the
        // picker while the area is held.
        Input.mousePosition = new Vector3(400, 300, 0);
        EngineLoop.Run(0.1f);
        float turned = picker.transform.eulerAngles.y;
        Assert.NotEqual(0f, turned);

        ExecuteEvents.Execute(area, pointer, ExecuteEvents.pointerUpHandler);
        EngineLoop.Run(1f);
        // A leftward release near 360 degrees snaps on to the next role, past 360 to 90 degrees, and stays there.
        Assert.Equal(90.0, picker.transform.eulerAngles.y, 2);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
