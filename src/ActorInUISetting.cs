/*
 * Holds a private canvas field and a render mode that defaults to screen-space camera.
 */
using UnityEngine;

class ActorInUISetting {
    private Canvas actorInUICanvas;
    private RenderMode aUIRenderMode = RenderMode.ScreenSpaceCamera;
}
