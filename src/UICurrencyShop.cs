/*
 * Menu offering currency for a rewarded video. Show displays the button only when
 * appController.CanWinCurrencyWithRV allows it, and shows metaDef.currencyRVCount as the amount.
 */
using TORVEVIK.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UICurrencyShop : UIMenu
{
    [SerializeField] private Button winCurrencyButton;
    [SerializeField] private UIIncrementableCounter currencyToWinCounter;

    public override void OnSetup()
    {
        base.OnSetup();
        winCurrencyButton.onClick.AddListener(WinCurrencyWithRV);
    }

    public override void Show()
    {
        base.Show();
        winCurrencyButton.gameObject.SetActive(appController.CanWinCurrencyWithRV());
        currencyToWinCounter.Init(appController.metaDef.currencyRVCount);
    }

    private void WinCurrencyWithRV()
    {
        // The menu hides once the callback runs, whatever its result.
        appController.WinCurrencyWithRV((res) => { Hide(); });
    }
}
