/*
 * Shows a rolling log in a UI Text: Awake hides the text's parent unless IsDebug is set and keeps
 * the first instance as Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugPrint : MonoBehaviour
{
	public bool IsDebug = false;
    public Text ConsoleText;
    string consoleString;
    List<string> console = new List<string>();
    float maxNumberOfLines = 14;

    public static DebugPrint Instance;

	// Use this for initialization
	void Awake()
    {
		if(!IsDebug){
            ConsoleText.transform.parent.gameObject.SetActive(false);
			
		}
		if(Instance == null){
			Instance = this;
		}
    }

	public void Print(string value){
		ConsoleText.text = string.Empty;
		console.Add(value + "\r\n");

        // Only one entry is removed per call, so at most 14 lines are kept; the 15th Print drops
        // the oldest before the text is rebuilt.
        if (console.Count > maxNumberOfLines)
        {
            console.RemoveAt(0);
        }
        foreach(string i in console)
        {
            ConsoleText.text += i;
        }
	}
}
