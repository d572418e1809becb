using System;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Sound;
using Melvator.Util;

namespace Melvator.UI
{
    /// <summary>
    /// Opens and closes the screens (UIBase): each is the prefab UI/Prefab/UI/{class name}.prefab made under the
    /// manager (a prefab without the screen's script gets it added). Screens opened together stack, the last on
    /// top; pushed screens wait, made but hidden, until no screen is open, and then open in the order they were
    /// pushed. A reusable screen (ReusableUI) is kept when closed and opened again. The manager also shows the
    /// network indicator, the dimmed background and the back key (the top screen's OnBackBtn).
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public delegate void UICloseCallback();

        private const string PrefabPathFormat = "UI/Prefab/UI/{0}.prefab";

        private static UIManager instance;

        public GameObject indicator;
        public UISprite background;
        public UIButton backgroundClicker;
        public string CloseSound = "se040_button_regular.ogg";
        public List<string> PreloadScreens = new List<string> { "AlertUI", "CommonUI", "ConfirmUI", "StoryUI", "QuestUI", "LevelUpUI" };

        private readonly List<UIBase> opened = new List<UIBase>();
        private readonly List<UIBase> pushed = new List<UIBase>();
        private readonly Dictionary<Type, ReusableUI> reusables = new Dictionary<Type, ReusableUI>();
        private readonly Dictionary<UIBase, UICloseCallback> callbacks = new Dictionary<UIBase, UICloseCallback>();
        private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private GameObject waiting;
        private int indicatorCount;
        private bool backKeyDown;

        /// <summary>
        /// The UI atlas is loaded (UIHelper.Init), so the indicator can be shown.
        /// </summary>
        public static bool IsLoaded { get; set; }

        public static UIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UIManager>();
                    if (instance == null)
                    {
                        GameObject go = NGUITools.AddChild(StaticObjects.UIRoot.gameObject);
                        go.name = "UIManager";
                        instance = go.AddComponent<UIManager>();
                    }
                }
                return instance;
            }
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            // Pushed screens wait under an inactive object: they are made, but nothing of theirs runs yet.
            this.waiting = NGUITools.AddChild(gameObject);
            this.waiting.name = "Pushed";
            this.waiting.SetActive(false);

            if (this.indicator != null)
            {
                this.indicator.SetActive(false);
            }
            if (this.background != null)
            {
                this.background.gameObject.SetActive(false);
            }
            if (this.backgroundClicker != null)
            {
                this.backgroundClicker.gameObject.SetActive(false);
                EventDelegate.Set(this.backgroundClicker.onClick, OnBack);
            }
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        void Update()
        {
            bool down = Input.GetKey(KeyCode.Escape);
            if (down && !this.backKeyDown)
            {
                OnBack();
            }
            this.backKeyDown = down;

            this.opened.RemoveAll(x => x == null);
            if (this.opened.Count == 0)
            {
                ShowNextPushed();
            }
        }

        /// <summary>
        /// Opens the screen T (a reusable one already open comes to the top); the callback runs when it closes.
        /// </summary>
        public T Open<T>(UICloseCallback callback = null) where T : UIBase
        {
            T ui = FindReusable<T>();
            if (ui == null)
            {
                ui = Make<T>(gameObject);
                if (ui == null)
                {
                    return null;
                }
            }

            this.pushed.Remove(ui);
            Show(ui);
            SetCallback(ui, callback);
            return ui;
        }

        /// <summary>
        /// Opens the screen of the prefab (its script is the class the prefab is named after).
        /// </summary>
        public UIBase Open(GameObject prefab)
        {
            if (prefab == null)
            {
                return null;
            }

            GameObject go = NGUITools.AddChild(gameObject, prefab);
            UIBase ui = go.GetComponent<UIBase>();
            if (ui == null)
            {
                Type type = FindScreenType(prefab.name);
                if (type == null)
                {
                    Destroy(go);
                    return null;
                }
                ui = (UIBase)go.AddComponent(type);
            }

            UIHelper.ChangeFont(go);
            Show(ui);
            return ui;
        }

        /// <summary>
        /// The screen T to open once no screen is open, after those pushed before it (at once if nothing is open
        /// or waiting): it is made now, so that it can be set up, and waits hidden.
        /// </summary>
        public T Push<T>() where T : UIBase
        {
            this.opened.RemoveAll(x => x == null);
            this.pushed.RemoveAll(x => x == null);
            if (this.opened.Count == 0 && this.pushed.Count == 0)
            {
                return Open<T>();
            }

            T ui = FindReusable<T>();
            if (ui != null)
            {
                if (!this.opened.Contains(ui) && !this.pushed.Contains(ui))
                {
                    ui.transform.SetParent(this.waiting.transform, false);
                    this.pushed.Add(ui);
                }
                return ui;
            }

            ui = Make<T>(this.waiting);
            if (ui != null)
            {
                this.pushed.Add(ui);
            }
            return ui;
        }

        /// <summary>
        /// Drops the screens T that wait to be opened.
        /// </summary>
        public void ClearPushed<T>() where T : UIBase
        {
            foreach (UIBase ui in this.pushed.ToArray())
            {
                if (ui is T)
                {
                    this.pushed.Remove(ui);
                    this.reusables.Remove(ui.GetType());
                    this.callbacks.Remove(ui);
                    Destroy(ui.gameObject);
                }
            }
        }

        public void Close(UIBase ui)
        {
            Close(ui, this.CloseSound);
        }

        /// <summary>
        /// Closes the screen with the sound (none if empty); its close callback runs.
        /// </summary>
        public void Close(UIBase ui, string closeSound)
        {
            if (ui == null || !this.opened.Remove(ui))
            {
                return;
            }

            ui.OnCloseUI();

            ReusableUI reusable = ui as ReusableUI;
            if (reusable != null && this.reusables.ContainsKey(ui.GetType()))
            {
                ui.gameObject.SetActive(false);
            }
            else
            {
                Destroy(ui.gameObject);
            }

            if (!string.IsNullOrEmpty(closeSound))
            {
                SoundManager.Instance.PlaySound(closeSound, SoundType.E_EFFECT_TYPE);
            }

            UICloseCallback callback;
            if (this.callbacks.TryGetValue(ui, out callback))
            {
                this.callbacks.Remove(ui);
                if (callback != null)
                {
                    callback();
                }
            }

            UpdateBackground();
        }

        /// <summary>
        /// Closes every open screen (the pushed ones still wait).
        /// </summary>
        public void CloseAll()
        {
            for (int i = this.opened.Count - 1; i >= 0; --i)
            {
                if (i < this.opened.Count)
                {
                    Close(this.opened[i], string.Empty);
                }
            }
            this.opened.RemoveAll(x => x == null);
            UpdateBackground();
        }

        /// <summary>
        /// The first open screen that is (or holds) a T, the top one first.
        /// </summary>
        public T Get<T>() where T : Component
        {
            for (int i = this.opened.Count - 1; i >= 0; --i)
            {
                UIBase ui = this.opened[i];
                if (ui == null)
                {
                    continue;
                }

                T found = ui.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public bool IsOpened<T>() where T : UIBase
        {
            foreach (UIBase ui in this.opened)
            {
                if (ui != null && ui is T)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The screens open or waiting to be opened.
        /// </summary>
        public int GetOpenUICount()
        {
            this.opened.RemoveAll(x => x == null);
            this.pushed.RemoveAll(x => x == null);
            return this.opened.Count + this.pushed.Count;
        }

        /// <summary>
        /// Shows the waiting indicator; it stays until as many HideIndicator (or ClearIndicator).
        /// </summary>
        public void ShowIndicator()
        {
            ++this.indicatorCount;
            if (this.indicator != null)
            {
                this.indicator.SetActive(true);
            }
        }

        public void HideIndicator()
        {
            if (this.indicatorCount > 0)
            {
                --this.indicatorCount;
            }
            if (this.indicatorCount == 0 && this.indicator != null)
            {
                this.indicator.SetActive(false);
            }
        }

        public void ClearIndicator()
        {
            this.indicatorCount = 0;
            if (this.indicator != null)
            {
                this.indicator.SetActive(false);
            }
        }

        /// <summary>
        /// Loads the prefabs of the screens that open soon after the farm is loaded.
        /// </summary>
        public void Preload()
        {
            foreach (string name in this.PreloadScreens)
            {
                LoadPrefab(name);
            }
        }

        private T Make<T>(GameObject parent) where T : UIBase
        {
            GameObject prefab = LoadPrefab(typeof(T).Name);
            if (prefab == null)
            {
                return null;
            }

            GameObject go = NGUITools.AddChild(parent, prefab);
            T ui = go.GetComponent<T>();
            if (ui == null)
            {
                ui = go.AddComponent<T>();
            }
            UIHelper.ChangeFont(go);

            ReusableUI reusable = ui as ReusableUI;
            if (reusable != null)
            {
                this.reusables[typeof(T)] = reusable;
            }
            return ui;
        }

        private T FindReusable<T>() where T : UIBase
        {
            ReusableUI reusable;
            if (this.reusables.TryGetValue(typeof(T), out reusable) && reusable != null)
            {
                return reusable as T;
            }
            this.reusables.Remove(typeof(T));
            return null;
        }

        private GameObject LoadPrefab(string name)
        {
            GameObject prefab;
            if (this.prefabs.TryGetValue(name, out prefab) && prefab != null)
            {
                return prefab;
            }

            prefab = Assets.Load<GameObject>(string.Format(PrefabPathFormat, name));
            if (prefab != null)
            {
                this.prefabs[name] = prefab;
            }
            return prefab;
        }

        private void Show(UIBase ui)
        {
            if (!ui.canLayered)
            {
                // A screen that can't be layered replaces the open ones.
                foreach (UIBase other in this.opened.ToArray())
                {
                    if (other != ui)
                    {
                        Close(other, string.Empty);
                    }
                }
            }

            bool wasOpened = this.opened.Remove(ui);
            this.opened.Add(ui);

            if (ui.transform.parent != transform)
            {
                ui.transform.SetParent(transform, false);
            }
            ui.transform.SetAsLastSibling();
            ui.gameObject.SetActive(true);

            ReusableUI reusable = ui as ReusableUI;
            if (wasOpened && reusable != null)
            {
                reusable.Reopen();
            }

            UpdateBackground();
        }

        private void ShowNextPushed()
        {
            this.pushed.RemoveAll(x => x == null);
            if (this.pushed.Count == 0)
            {
                return;
            }

            UIBase next = this.pushed[0];
            this.pushed.RemoveAt(0);
            Show(next);
        }

        private void SetCallback(UIBase ui, UICloseCallback callback)
        {
            if (callback != null)
            {
                this.callbacks[ui] = callback;
            }
        }

        private void UpdateBackground()
        {
            bool anyOpen = this.opened.Exists(x => x != null);
            if (this.background != null)
            {
                this.background.gameObject.SetActive(anyOpen);
            }
            if (this.backgroundClicker != null)
            {
                this.backgroundClicker.gameObject.SetActive(anyOpen);
            }
        }

        // The back key, or a tap outside the screens: the top screen handles it.
        private void OnBack()
        {
            for (int i = this.opened.Count - 1; i >= 0; --i)
            {
                UIBase ui = this.opened[i];
                if (ui != null)
                {
                    ui.OnBackBtn();
                    return;
                }
            }
        }

        private static Type FindScreenType(string name)
        {
            foreach (Type type in typeof(UIBase).Assembly.GetTypes())
            {
                if (type.Name == name && typeof(UIBase).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
