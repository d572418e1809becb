/*
 * Shows only the logo texture whose object name matches the game locale; every locale other than
 * "Korean" counts as "English". The matching texture is loaded from Resources
 * "Images/logo_<locale>", and the other logos are hidden. The latest started instance is kept in a
 * static field so ShowGlobalTitleLogo can refresh it, for instance after the locale changes.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.UnityUtils;
using Melvator.UI;

namespace Melvator.UI
{
    public class TitleLogo : MonoBehaviour
    {
        public List<UITexture> LogoTextures;
    
        private static TitleLogo _instance;

        // Use this for initialization
        void Start()
        {
            _instance = this;
            SetTitleLogo();
        }
        
        public void OnDestroy()
        {
            // Clearing the field stops ShowGlobalTitleLogo from reaching a destroyed logo, and
            // dropping the texture references releases the loaded images.
            _instance = null;
            
            if (LogoTextures != null)
            {
                for (int i = 0; i < LogoTextures.Count; ++i)
                {
                    if (LogoTextures[i] != null)
                    {
                        LogoTextures[i].mainTexture = null;
                    }
                }
            }
        }
        
        private void SetTitleLogo()
        {
            ShowGlobalTitleLogoInner();
        }
        
        private void ShowGlobalTitleLogoInner()
        {
            if (LogoTextures == null)
            {
                return;
            }
            
            string locale = GameSettings.Locale;
            
            // For example, "Japanese" shows the texture object named "English".
            if (locale != "Korean")
            {
                locale = "English";
            }
            
            for (int i = 0; i < LogoTextures.Count; ++i)
            {
                UITexture logoTexture = LogoTextures[i];
                
                if (logoTexture != null)
                {
                    bool isSameLocale = logoTexture.name == locale;
                    
                    if (isSameLocale == true)
                    {
                       	// Only the matching logo loads a texture.
                       	logoTexture.mainTexture = Resources.Load<Texture>( string.Format("Images/logo_{0}", locale) );
                    }
                
                    logoTexture.gameObject.SetActive( isSameLocale );
                }
            }
        }
        
        public static void ShowGlobalTitleLogo()
        {
            // Does nothing while no title logo exists.
            if (_instance != null)
            {
                _instance.ShowGlobalTitleLogoInner();
            }
        }
    }
}
