// Stand-ins for the Android device's plug-ins: AndroidExtras (the system dialog and toast), ShareBunch
// (the share sheet) and SendStat (a second ad network). Each prints what it shows; the dialog waits
// for the player's answer, which the host hands in.
using System;
using UnityEngine;

public class AndroidExtras : MonoBehaviour
{
    private bool dialogOpen;

    public void showAlertDialog(string message, string yes, string no)
    {
        dialogOpen = true;
        Console.WriteLine("Dialog: " + message + " [" + yes + "] [" + no + "]");
    }

    /// <summary>The player's answer to the open dialog; it reaches the game as on the device.</summary>
    public void Answer(bool yes)
    {
        if (dialogOpen)
        {
            dialogOpen = false;
            gameObject.SendMessage(yes ? "alertButtonYes" : "alertButtonNo");
        }
    }

    public void showToast(string message) => Console.WriteLine("Toast: " + message);
}

public class ShareBunch : MonoBehaviour
{
    public void ShareTextWithImage(string text, Texture2D image) => Console.WriteLine("Share: " + text + " [image " + image.width + "x" + image.height + "]");
}

public class SendStat : MonoBehaviour
{
    public void showAD() => Console.WriteLine("SendStat ad shown");
}
