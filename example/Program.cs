using System;
using System.Globalization;
using UnityEngine;

// The start: does the engine's part for the game's scripts. Reads lines from standard input:
//   <object> <message> [value]   a tap or an event, sent to the active object of that name
//   wait <seconds>               runs that many seconds of frames
//   show                         prints each active object, its text if any, and its local position
Scenes.Register();
new GameObject("InAppHandler").AddComponent<InAppHandler>();
Application.LoadLevel("Menu");
// The first frame starts InAppHandler and loads the menu; the second starts the menu.
Engine.Frame();
Engine.Frame();

string line;
while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        if (words.Length == 0)
            continue;
        if (words[0] == "wait")
            Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        else if (words[0] == "show")
        {
            foreach (GameObject go in Engine.ActiveObjects())
            {
                TextMesh text = go.GetComponent<TextMesh>();
                Console.WriteLine("  " + go.name + (text != null ? " \"" + text.text + "\"" : "") + " " + go.transform.localPosition);
            }
        }
        else
        {
            GameObject target = GameObject.Find(words[0]);
            if (target == null)
                Debug.LogError("No active object named " + words[0]);
            else
                target.SendMessage(words[1], words.Length > 2 ? Value(words[2]) : null);
        }
    }
    catch (Exception e)
    {
        Debug.LogError(e);
    }
}

// A whole number, a decimal or a word.
static object Value(string word)
{
    if (int.TryParse(word, out int whole))
        return whole;
    if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
        return number;
    return word;
}
