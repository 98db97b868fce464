// Stand-in for the screenshot plug-in: Save logs the file it would write instead of writing it.
using System.Collections;
using UnityEngine;

public static class ScreenshotManager
{
    static int count;

    public static IEnumerator Save(string fileName, string albumName, bool callback)
    {
        yield return new WaitForEndOfFrame();
        count++;
        Debug.Log("ScreenshotManager: would save " + albumName + "/" + fileName + "_" + count + ".png");
    }
}
