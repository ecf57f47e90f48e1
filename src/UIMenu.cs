/*
 * A base menu that stores the controller given to Setup, then calls the OnSetup hook for
 * subclasses.
 */
using TORVEVIK.UnityToolkit.UI;

public class UIMenu : UIMenuBase
{
    protected AppController appController;
    
    public void Setup(AppController controller)
    {
        appController = controller;
        OnSetup();
    }

    public virtual void OnSetup()
    {
    }
}
