/*
 * Shows the stored player name and lets it be edited: NameSet swaps the display Text for an
 * InputField and back, and saves a swear-filtered name when it leaves edit mode.
 */
using UnityEngine;
using UnityEngine.UI;
public class FirstPlayEver : MonoBehaviour {

    void OnEnable()
    {
        currentName.text = PlayerStats.playerName;
        if(currentName.text == string.Empty)
        {
            Close.SetActive(false);
        }
        NameSet();
    }

	void Update () 
    {
	}

    public void NameSet()
    {
        if(currentName.enabled)
        {
            nameField.gameObject.SetActive(true);
            currentName.enabled = false;
            nameField.text = PlayerStats.playerName;
        }
        else
        {
            nameField.gameObject.SetActive(false);
            currentName.enabled = true;
            // An empty entry keeps the old name and leaves Close hidden, so a first name is still
            // required.
            if(nameField.text != string.Empty) 
            {
                PlayerStats.playerName = BannedWords.checkSwearing(nameField.text);
                currentName.text = PlayerStats.playerName;
                Close.SetActive(true);
            }
        }
    }

    public InputField nameField;
    public Text currentName;
    public GameObject Close;
}
