/*
 * Static show and hide events for the cross-promo canvas. Triggering an event with no subscribers
 * does nothing, because of the null-conditional invoke.
 */
using System;

namespace Dalmevan.Sauce.Internal.CrossPromo.Canvas
{
  public static class CrossPromoEvents
  {
    public static event Action ShowEvent;
    public static event Action HideEvent;

    public static void TriggerShow()
    {
      ShowEvent?.Invoke();
    }

    public static void TriggerHide()
    {
      HideEvent?.Invoke();
    }
  }
}
