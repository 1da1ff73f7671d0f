/*
 * Keeps a stack of shown screens for back navigation and shows or hides the tagged back button.
 * The button is hidden when the screen is LobbyPanel and shown otherwise. One shared instance
 * comes from getInstance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenController
{
    private Stack<GameObject> screenStack = new Stack<GameObject>();
    static ScreenController I;
    private GameObject back;

    private ScreenController()
    {
    }

    public void AddScreen(GameObject screen)
    {
        // Found once and kept, so the back button is hidden on LobbyPanel and shown elsewhere.
        if (back == null)
        {
            // FindGameObjectWithTag finds only active objects, so the search repeats on later
            // calls until one is found.
            back = GameObject.FindGameObjectWithTag("ButtonBack");
        }

        if (screen.name == "LobbyPanel")
        {
            if (back != null)
                back.SetActive(false);
        }
        else
        {
            if (back != null)
                back.SetActive(true);
        }

        screenStack.Push(screen);
    }

    public GameObject PrevScreen()
    {
        // Peek throws on an empty stack. From LevelCompletePanel, both it and the screen below it
        // are skipped. For example, [Lobby, Game, LevelComplete] pops LevelComplete and Game, then
        // returns Lobby and leaves the stack empty.
        if(screenStack.Peek().gameObject.name == "LevelCompletePanel")
        {
            screenStack.Pop();
            screenStack.Pop();
        }
        else if (screenStack.Count > 1)
        {
            // With a single entry, nothing is popped here, so that screen itself is returned.
            screenStack.Pop();
        }


        // The returned screen is also removed from the stack.
        var result = screenStack.Pop();

        if(result.name == "LobbyPanel")
        {
            if (back != null)
                back.SetActive(false);
        }
        else 
        {
            if (back != null)
                back.SetActive(true);
        }

        return result;
    }

    public bool FirstScreenActive()
    {
        return screenStack.Count == 1;
    }

    public int GetScreenStackSize()
    {
        return screenStack.Count;
    }

    public void RefreshScreenStack()
    {
        screenStack = new Stack<GameObject>();
    }

    public static ScreenController getInstance()
    {
        if (I == null)
        {
            I = new ScreenController();
        }

        return I;
    }
}
