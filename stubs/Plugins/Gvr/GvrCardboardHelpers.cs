// Stand-in for the Google VR SDK's GvrCardboardHelpers: records the Cardboard viewer profile instead of handing it to the VR device.
using UnityEngine;

public static class GvrCardboardHelpers
{
    /// <summary>The last viewer profile URL set; null until SetViewerProfile is called.</summary>
    public static string ViewerProfile { get; internal set; }

    public static void SetViewerProfile(string viewerProfileUri)
    {
        ViewerProfile = viewerProfileUri;
        Debug.Log("[Gvr] viewer profile: " + viewerProfileUri);
    }
}
