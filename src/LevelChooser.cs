/*
 * Shows a level menu of three buttons stacked in the right quarter of the screen, each one loading
 * a scene by name.
 */
using UnityEngine;

public class LevelChooser : MonoBehaviour {

    public string[] levels;

    public string[] levelname;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// levels holds scene names and levelname the labels at the same index; each array needs at
	/// least three entries because indices 0 to 2 are read on every pass.
	/// </summary>
	void OnGUI()
	{
        int widthButton = 3*Screen.width / 4;
        int widthSmallButton = Screen.width / 4;

        int heightButton = Screen.height / 7;

        if (GUI.Button(new Rect(widthButton, heightButton, widthSmallButton, heightButton), levelname[0]))
        {
            Application.LoadLevel(levels[0]);
        }

        if (GUI.Button(new Rect(widthButton, heightButton * 3, widthSmallButton, heightButton), levelname[1]))
        {
            Application.LoadLevel(levels[1]);
        }
        
        if (GUI.Button(new Rect(widthButton, heightButton * 5, widthSmallButton, heightButton), levelname[2]))
        {
            Application.LoadLevel(levels[2]);
        }
	}
}
