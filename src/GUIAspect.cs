/*
 * Picks one of three prebuilt layouts from the screen's width-to-height ratio, keeps only that
 * layout active, and records its RectTransform for GetCurrent to return.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIAspect : MonoBehaviour
{
    public GameObject _4x3;
    public GameObject _3x2;
    public GameObject _16x9;

    protected MainMenuInterfaceManager ui;
    protected RectTransform current;

    public RectTransform GetCurrent()
    {
        return current;
    }

    void Awake()
    {
        ui = FindObjectOfType<MainMenuInterfaceManager>();
        CorrectAspect();
    }

    void Update()
    {
        // Rechecks every frame, so a resize or rotation swaps layouts.
        CorrectAspect();
    }

    void CorrectAspect()
    {
        float WHRatio = (float)Screen.width / Screen.height;
        float interpolation; // to 0 is more 4x3, to 1 is more 3x2, to 2 is more 16x9
        if (WHRatio < 1.5f)
        {
            _16x9.SetActive(false);
            // A 4:3 screen (1.333) maps to 0 and 3:2 maps to 1; below 0.7, roughly ratios under
            // 1.45, the 4x3 layout is used, and ratios narrower than 4:3 give a negative value and
            // also get it.
            interpolation = (WHRatio - 1.33333333333f) / (1.5f - 1.33333333333f);
            if (interpolation < 0.7)
            {
                _4x3.SetActive(true);
                _3x2.SetActive(false);
                current = _4x3.GetComponent<RectTransform>();
            }
            else
            {
                _3x2.SetActive(true);
                _4x3.SetActive(false);
                current = _3x2.GetComponent<RectTransform>();
            }
        }
        else
        {
            interpolation = (WHRatio - 1.5f) / (1.7777778f - 1.5f);
            // Here 1.5 maps to 0 and 16:9 maps to 1, so ratios up to about 1.583 keep 3x2; 16:10
            // (1.6) gives about 0.36 and gets 16x9.
            if (interpolation < 0.3)
            {
                _16x9.SetActive(false);
                _3x2.SetActive(true);
                current = _3x2.GetComponent<RectTransform>();
            }
            else
            {
                _16x9.SetActive(true);
                _3x2.SetActive(false);
                current = _16x9.GetComponent<RectTransform>();
            }
            _4x3.SetActive(false);
        }
    }
}
