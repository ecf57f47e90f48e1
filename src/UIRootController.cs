/*
 * Switches between the top-level menus in response to controller and core-game events. Awake first
 * gives the controller to every UIMenu child, then subscribes to the events, and Start shows the
 * main menu. Starting or continuing a game shows the core-game screen and hides the rest. Game
 * over shows its screen without hiding the others. Clearing a level hides everything, then shows
 * the finish screen.
 */
using TORVEVIK.UnityToolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;

public class UIRootController : MonoBehaviour {
    [SerializeField] private AppController appController;
    public UIMainMenu mainMenu;
    public UICoreGame coreGame;
    public UIGameOver gameOver;
    public UIFinish finish;
    
    void Awake() {
        InitSubMenus();
        
        appController.onGameExited.AddListener(OnGameExited);
        appController.coreGame.onGameStarted.AddListener(OnCoreGameStarted);
        appController.coreGame.onGameContinued.AddListener(OnCoreGameStarted);
        appController.coreGame.onGameOver.AddListener(OnGameOver);
        appController.onLevelCleared.AddListener(OnGameEnded);
    }

    void Start()
    {
        if (mainMenu != null)
        {
            mainMenu.Show();
        }
    }

    void InitSubMenus()
    {
        // Passing true includes inactive menus, which would otherwise never receive Setup.
        var menus = GetComponentsInChildren<UIMenu>(true);

        foreach (var menu in menus)
        {
            menu.Setup(appController);
        }
    }
    
    #region Custom Events
    public void OnGameExited() {
        if (mainMenu != null) {
            mainMenu.Show();
        }
        GetComponent<UIMenusController>().HideAllExcept(mainMenu);
    }

    public void OnCoreGameStarted() {
        if (coreGame != null) {
            coreGame.Show();
        }
        GetComponent<UIMenusController>().HideAllExcept(coreGame);
    }

    
    public void OnGameOver() {
        if (gameOver != null) {
            gameOver.Show();
        }
    }

    public void OnGameEnded() {
        GetComponent<UIMenusController>().HideAll();

        if (finish != null) {
            finish.Show();
        }
    }
    #endregion
}
