using System;

namespace ProjectViewer_android.Classes.Velvario
{
    /// <summary>
    /// Tells whether a managed wrapper still has its Java peer: a disposed view must not be used.
    /// </summary>
    public static class PeerConnectionHelper
    {
        public static bool HasPeerConnection(Java.Lang.Object obj)
        {
            return obj != null && obj.Handle != IntPtr.Zero;
        }
    }
}
