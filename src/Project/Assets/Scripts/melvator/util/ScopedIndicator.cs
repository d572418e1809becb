/*
 * Ties the UIManager's loading indicator to object lifetime. Each instance registers itself in a
 * static list. Show and Hide forward to UIManager only on a real state change and only when it is
 * loaded, and Dispose hides and retires the instance. Clear disposes every registered instance and
 * starts a new list.
 */
namespace Melvator.Util {
  using System;
  using System.Collections.Generic;

  public class ScopedIndicator: IDisposable
  {
    private static List<ScopedIndicator> indicators = new List<ScopedIndicator>();
    private bool disposed;
    private bool showIndicator;

    public ScopedIndicator()
    {
      indicators.Add(this);
    }

    public ScopedIndicator Show()
    {
      if (disposed == false && showIndicator == false) {
        showIndicator = true;

        if (UI.UIManager.IsLoaded) {
          UI.UIManager.Instance.ShowIndicator();
        }
      }
      return this;
    }

    public ScopedIndicator Hide()
    {
      if (disposed == false && showIndicator == true) {
        showIndicator = false;

        if (UI.UIManager.IsLoaded) {
          UI.UIManager.Instance.HideIndicator();
        }
      }
      return this;
    }

    public void Dispose(bool disposing)
    {
      if (disposed == false) {
        if (disposing) {
          indicators.Remove(this);
        }

        // Hide runs before disposed is set, because Hide does nothing once disposed is true.
        Hide();
        disposed = true;
      }
    }

    public void Dispose()
    {
      Dispose(true);
    }

    public static void Clear()
    {
      foreach (var indicatorObj in indicators) {
        // Passes false so the instance is not removed from the list being iterated, which would
        // throw; the whole list is replaced afterwards instead.
        indicatorObj.Dispose(false);
      }
      indicators = new List<ScopedIndicator>();
    }
  }
}
