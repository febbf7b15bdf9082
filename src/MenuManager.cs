/*
 * Owns the stack of open menus and the prefabs they are created from. Menu<T>.Open calls
 * CreateInstance and then OpenMenu, which hides covered menus and raises the new canvas above the
 * current top. Close calls CloseMenu, which pops only the top menu and reactivates the menus
 * beneath it. Update sends Pause and Back presses to the top menu's OnBackPressed.
 */
using System.Collections.Generic;
using Facepunch.Steamworks;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public static MenuManager Instance { get; private set; }

    [Header("Menu Prefabs")] 
    public PauseMenu pauseMenuPrefab;
    public OptionsTabbedMenu optionsTabbedMenuPrefab;
    public Codex codexPrefab;
    public GameOverMenu gameOverMenuPrefab;
    public ChaptersMenu chaptersMenuPrefab;
    public SelectDifficultyMenu selectDifficultyMenuPrefab;
    public SelectDifficultyMenuNewGame selectDifficultyMenuNewGamePrefab;

    private bool initialized;


    private Stack<Menu> menuStack = new Stack<Menu>();
    /// <summary>
    /// True while no menu is open; the first Update that sees a menu clears it, so input is first
    /// read one frame later.
    /// </summary>
    private bool frameWait = true;
    private bool waitFrameForPause;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void Update()
    {
        // The Update that first sees a non-empty stack returns without reading input, so a press
        // in that frame is not also taken as Back.
        if (frameWait)
        {
            if (menuStack.Count > 0)
            {
                frameWait = false;
            }
            return;
        }

        // Re-arms the one-frame wait once every menu has closed.
        if (menuStack.Count < 1)
        {
            frameWait = true;
        }
        
        if (menuStack.Count > 0)
        {
            // Only the top menu gets the press; each menu's OnBackPressed decides what it means.
            if (InputSystem.instance.playerRewired.GetButtonDown("Pause")
                || InputSystem.instance.playerRewired.GetButtonDown("Back"))
            {
                menuStack.Peek().OnBackPressed();
            }
        }
    }
    
    public void CreateInstance<T>() where T : Menu
    {
        var prefab = GetPrefab<T>();
        // Instantiating under this object runs the menu's Awake, which sets Menu<T>.Instance for
        // Open to use.
        Instantiate(prefab, transform);
    }

    public void OpenMenu(Menu instance)
    {
        // Pause the current menu
        if (menuStack.Count > 0)
        {
            // Menus are hidden from the top down, up to and including the first one that itself
            // hides the menus beneath it.
            if (instance.disableMenusUnderneath)
            {
                print("asd");
                foreach (var menu in menuStack)
                {
                    menu.gameObject.SetActive(false);

                    if (menu.disableMenusUnderneath)
                    {
                        break;
                    }
                }
            }

            var canvas = instance.GetComponent<Canvas>();
            var oldCanvas = menuStack.Peek().GetComponent<Canvas>();
            // Each new menu sorts one above the current top, e.g. 3 becomes 4, so it draws over
            // it.
            canvas.sortingOrder = (oldCanvas.sortingOrder + 1);
        }

        // Push it
        menuStack.Push(instance);
    }

    private T GetPrefab<T>() where T : Menu
    {
        if (typeof(T) == typeof(PauseMenu))
            return pauseMenuPrefab as T;
        if (typeof(T) == typeof(OptionsTabbedMenu))
            return optionsTabbedMenuPrefab as T;
        if (typeof(T) == typeof(Codex))
            return codexPrefab as T;
        if (typeof(T) == typeof(GameOverMenu))
            return gameOverMenuPrefab as T;
        if (typeof(T) == typeof(ChaptersMenu))
            return chaptersMenuPrefab as T;
        if (typeof(T) == typeof(SelectDifficultyMenu))
        {
            // The NewGamePressed flag picks the variant; it matters only when Open has no existing
            // instance to reuse.
            if (PlayerPrefs.GetInt("NewGamePressed") == 0)
            {
                return selectDifficultyMenuPrefab as T;
            }
                
            return selectDifficultyMenuNewGamePrefab as T;
        }

        throw new MissingReferenceException("Prefab not found for type " + typeof(T));
    }

    public void CloseMenu(Menu menu)
    {
        if (menuStack.Count < 1)
        {
            Debug.LogErrorFormat(menu, "{0} cannot be closed because menu stack is empty", menu.GetType());
            return;
        }

        // Only the top menu may close; any other request is logged and ignored.
        if (menuStack.Peek() != menu)
        {
            Debug.LogErrorFormat(menu, "{0} cannot be closed because it is not on top of stack", menu.GetType());
            return;
        }

        CloseTopMenu();
    }

    public void CloseTopMenu()
    {
        var instance = menuStack.Pop();

        Debug.LogFormat("We are closing {0}", instance);
        
        if (instance.destroyWhenClosed)
        {
            // Destroy waits for the frame's end; deactivated, the menu's Update cannot retake the selection.
            instance.gameObject.SetActive(false);
            Destroy(instance.gameObject);
        }
        else
        {
            instance.gameObject.SetActive(false);
        }

        // Resume the next menu
        foreach (var menu in menuStack)
        {
            menu.gameObject.SetActive(true);

            if (menu.disableMenusUnderneath)
            {
                break;
            }
        }
    }
}
