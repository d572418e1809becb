/*
 * Shows one flag per selectable language. Flag objects are named by locale, and only those listed
 * in SystemOption.LocaleList stay visible, with a "Check" mark on the current one. Choosing a flag
 * closes all UI and opens LanguageLoadUI for that locale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.UnityUtils;
namespace Melvator
{
	namespace UI
	{
		namespace Large
		{
			public class OptionLanguageUI : UIBase
			{
				public UIGrid Grid = null;
				public List<GameObject> Flags = null;
				private List<string> locales = null;
				public void OnClose()
				{
					UIManager.Instance.Close(this);
				}
				/// <summary>
				/// Runs as a coroutine so the grid is laid out a frame after the flags are toggled.
				/// A missing flag list, grid or locale list closes the window instead.
				/// </summary>
				private IEnumerator Start()
				{
					if (null == Flags || Flags.Count <= 0 || null == Grid || true == string.IsNullOrEmpty(SystemOption.LocaleList))
					{
						OnClose();
						yield break;
					}
					// The list is comma separated and each entry is trimmed, so "a, b" yields "a"
					// and "b" to match trimmed flag names.
					string[] list = SystemOption.LocaleList.Split(new char[] { ',' });
					if( null == list || list.Length <= 0 )
					{
						OnClose();
						yield break;
					}
					locales = new List<string>();
					for(int i = 0; i < list.Length; ++i )
					{
						locales.Add(list[i].Trim());
					}
					string currentLocale = GameSettings.Locale;
					for (int i = 0; i < Flags.Count; ++i)
					{
						if (null == Flags[i] || true == string.IsNullOrEmpty(Flags[i].name))
							continue;
						string locale = Flags[i].name.Trim();
						bool isPossibleLocale = (true == locales.Contains(locale));
						if( true == isPossibleLocale )
						{
							UISprite[] childList = Flags[i].GetComponentsInChildren<UISprite>();
							if (null == childList)
								continue;
							for (int j = 0; j < childList.Length; ++j)
							{
								if (childList[j].name == "Check")
									childList[j].gameObject.SetActive(locale == currentLocale);
							}
						}
						Flags[i].gameObject.SetActive(isPossibleLocale);
					}
					yield return null;
					Grid.Reposition();
					yield return null;
				}
				public void OnSelect(GameObject obj)
				{
					if (null == obj || true == string.IsNullOrEmpty(obj.name))
						return;
					string locale = obj.name.Trim();
					// Only locales gathered in Start are accepted.
					if (false == locales.Contains(locale))
						return;
					UIManager.Instance.CloseAll();
					
					LanguageLoadUI dlg = UIManager.Instance.Open<LanguageLoadUI>();
					if (null != dlg)
					{
						dlg.Init(locale);
					}
				}
			}
		}
	}
}
