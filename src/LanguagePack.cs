/*
 * A Unity component that holds three GameObject references and, on start, checks whether the
 * system language is Russian.
 */
using UnityEngine;

public class LanguagePack : MonoBehaviour
{
    public GameObject mainMenu;
    public GameObject chooseMenu;
    public GameObject gameScreen;

	void Start ()
	{
        // The enum value's name is compared as text, so only SystemLanguage.Russian passes.
        if (Application.systemLanguage.ToString() == "Russian")
        {
        }
    }
}
