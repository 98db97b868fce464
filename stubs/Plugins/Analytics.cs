// Stand-in for the analytics plug-in: event hits are written to the log instead of being sent.
using UnityEngine;

public class Analytics : MonoBehaviour
{
    public static Analytics gua;

    public string appVersion = string.Empty;
    public string trackingID = string.Empty;
    public string appName = string.Empty;

    void Awake() => gua = this;

    public void sendEventHit(string category, string action, string label, int value) =>
        Debug.Log("Analytics: " + category + " | " + action + " | " + label + " | " + value);
}
