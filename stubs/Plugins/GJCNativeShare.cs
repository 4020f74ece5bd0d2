// Stand-in for the native share plug-in (global GJCNativeShare): the shared instance holding the handlers of a share's outcome,
// each given the name of the app shared to. No share sheet exists here, so no share ever completes.
using System;

public class GJCNativeShare
{
    static readonly GJCNativeShare instance = new GJCNativeShare();
    public static GJCNativeShare Instance => instance;

    public Action<string> onShareSuccess;
    public Action<string> onShareCancel;
}
