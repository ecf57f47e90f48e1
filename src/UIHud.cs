/*
 * Keeps the HUD currency counter in step with the controller and spawns popup counters for gained
 * currency. Awake subscribes to the eat-currency, currencies-changed and rewarded-video events, so
 * appController must be assigned before Awake runs. Each gained unit takes a pooled popup. The
 * popup is placed over the eaten object, or at a random offset when there is no object, as with
 * rewarded-video wins.
 */
using System;
using TORVEVIK.UnityToolkit;
using TORVEVIK.UnityToolkit.UI;
using TORVEVIK.UnityToolkit.Pooling;
using UnityEngine;
using UnityEngine.UI;


public class UIHud : MonoBehaviour
{
    [SerializeField] private AppController appController;
    [SerializeField] private UIIncrementableCounter currency;
    [SerializeField] private Transform spawnCont;
    [SerializeField] private float spawnRandomRange;
    [SerializeField] private UIIncrementableCounter poppingCurrencyPrefab;
    [SerializeField] private Button shopButton;
    [SerializeField] private UICurrencyShop shop;
    
    public void Awake()
    {
        appController.coreGame.onEatCurrency.AddListener(OnEatCurrency);
        appController.onCurrenciesChanged.AddListener(UpdateCurrency);
        appController.onWonCurrencyWithRV.AddListener(OnWonRVCurrency);
        shopButton.onClick.AddListener(OpenShop);
        
        currency.Init(appController.GetCurrencies());
    }

    void UpdateCurrency()
    {
        currency.SetTargetValue(appController.GetCurrencies());
    }

    private void OnWonRVCurrency(int count)
    {
        // Passing null sends rewarded-video wins to the random-placement branch.
        OnEatCurrency(count, null, false);
    }
    
    void OnEatCurrency(int score, Transform obj, bool special)
    {
        // One popup is spawned per unit, so a score of 0 spawns none. Each popup displays its unit.
        for(var i = 0; i < score; i++)
        {
            var counter = PoolsManager.InstantiatePrefab(poppingCurrencyPrefab, spawnCont);
            counter.Init(1);
            var rt = counter.GetComponent<RectTransform>();
            if (obj != null)
            {
                UIUtils.AlignToWorldObject(obj, rt);
            }
            else
            {
                // The offset is uniform within a square of half-width spawnRandomRange around the
                // container's origin.
                rt.localPosition = new Vector3(UnityEngine.Random.Range(-spawnRandomRange, spawnRandomRange), UnityEngine.Random.Range(-spawnRandomRange, spawnRandomRange), 0);
            }
            counter.gameObject.SetActive(true);
            // The total counter is retargeted for each popup, reading the controller's current
            // total every time.
            UpdateCurrency();
        }        
    }

    private void OpenShop()
    {
        shop.Show();
    }
}
