// Stand-in for the Voxel Busters Native Plugins (share sheet and toast): what would be shown is printed, no phone UI is opened.
using System;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eShareOptions
    {
        UNDEFINED,
        MESSAGE,
        MAIL,
        FB,
        TWITTER,
        WHATSAPP
    }

    public enum eShareResult
    {
        CLOSED
    }

    public enum eToastMessageLength
    {
        SHORT,
        LONG
    }

    public class ShareSheet
    {
        public string Text { get; set; }
        public eShareOptions[] ExcludedShareOptions { get; set; }
        public Texture2D Image { get; private set; }

        public void AttachImage(Texture2D image)
        {
            Image = image;
        }
    }

    public class UIHandler
    {
        /// <summary>Popovers only exist on tablets; there is nothing to point here.</summary>
        public void SetPopoverPointAtLastTouchPosition()
        {
        }

        public void ShowToast(string message, eToastMessageLength length)
        {
            Debug.Log("[NativePlugins] toast (" + length + "): " + message);
        }
    }

    public class Sharing
    {
        /// <summary>Prints what would be shared, then calls back on the next frame as a sheet the user closed.</summary>
        public void ShowView(ShareSheet sheet, Action<eShareResult> onCompletion)
        {
            string image = sheet.Image ? sheet.Image.width + "x" + sheet.Image.height : "none";
            string excluded = sheet.ExcludedShareOptions == null || sheet.ExcludedShareOptions.Length == 0
                ? "none" : string.Join(", ", sheet.ExcludedShareOptions.Select(o => o.ToString()));
            Debug.Log("[NativePlugins] share sheet: text \"" + sheet.Text + "\", image " + image + ", excluded " + excluded);
            if (onCompletion != null)
                Engine.Later(() => onCompletion(eShareResult.CLOSED));
        }
    }

    public static class NPBinding
    {
        public static readonly UIHandler UI = new UIHandler();
        public static readonly Sharing Sharing = new Sharing();
    }
}
